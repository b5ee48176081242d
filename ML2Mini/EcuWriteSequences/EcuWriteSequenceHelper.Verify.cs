#region used namespaces
#endregion

namespace EcuWriteSequences
{
    internal partial class EcuWriteSequenceHelper
    {
        public EcuWriteSequenceHelper(ML2Mini.ECUHelper.ECUType ecuType) : base(ecuType)
        {
        }

        /// <summary>
        /// Проверка записанного блока по CRC-32, как у M7.9.7: 31 [01 s2 s1 s0 e2 e1 e0 crc] и результат 33 [01].
        /// </summary>
        private bool VerifyWrittenBlock(CarExchangeStorageLib.IExchangeStorage storage, uint startAddress, uint dataEndAddress, byte[] flash, uint writeStartOffset, bool RequestDownload, double timeout)
        {
            if (!IsInFlashRange(startAddress, dataEndAddress))
                return false;

            uint checksum = EcuFlashing.FlashWriter.ComputeCrc32(flash, writeStartOffset, dataEndAddress - startAddress + 1);
            byte[] verifyRequest = { 1, GetByte(startAddress, 2), GetByte(startAddress, 1), GetByte(startAddress, 0),
                                       GetByte(dataEndAddress, 2), GetByte(dataEndAddress, 1), GetByte(dataEndAddress, 0),
                                       GetByte(checksum, 3), GetByte(checksum, 2), GetByte(checksum, 1), GetByte(checksum, 0) };
            if (!AddExchange(storage, 49, verifyRequest, new byte[] { 1 }, true))
                return false;

            SetScriptEvent(GetExchangeItem(storage, GetItemCount(storage) - 1), ResourceStrings.StringTable.GetString(4774), ConcatStrings(ResourceStrings.StringTable.GetString(6864), timeout, ResourceStrings.StringTable.GetString(5480)));

            if (!AddExchange(storage, 51, new byte[] { 1 }, new byte[] { 1 }, true))
                return false;

            SetScriptEvent(GetExchangeItem(storage, GetItemCount(storage) - 1), ResourceStrings.StringTable.GetString(4508), ResourceStrings.StringTable.GetString(12226));

            return true;
        }
    }
}
