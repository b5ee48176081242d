/*
 * Builds flash-programming sequences for several ECU types as lists of exchange storages filled
 * with KWP2000 request/expected-response pairs, without sending anything itself.
 * GenerateWriteSequence picks a per-type block layout, and each block goes through WriteBlock: an
 * erase request, a result request, a transfer header, fixed-size data packets and a closing
 * request, then an optional verify step. Items are appended to a storage in order, and EraseBlock
 * reads back the item just added by index count-1 to attach script events. The static helpers
 * below each cast their object arguments to one library interface and do a single get, set or
 * call.
 */
#region used namespaces
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;

using CarExchangeStorageLib;
#endregion

namespace EcuWriteSequences
{
    internal partial class EcuWriteSequenceHelper : ML2Mini.ECUHelper
    {
        /// <summary>
        /// Advertises only the Write function, so this helper is only offered for writing.
        /// </summary>
        public override ML2Mini.ECUHelper.ECUFunctions[] ecuFunctions
        {
            get
            {
                return new ML2Mini.ECUHelper.ECUFunctions[] { ML2Mini.ECUHelper.ECUFunctions.Write };
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the protocol resource is not a string.
        /// </summary>
        public override string GetProtocolData()
        {
            return (string)GetProtocolResource();
        }

        /// <summary>
        /// The list is passed by ref but never replaced; storages are appended to it. The third
        /// argument is ignored. The result is false for a null list, for an ECU type with no case
        /// below (the list is left untouched), or when any block fails.
        /// </summary>
        public override bool GenerateWriteSequence(ref List<CarExchangeStorageLib.IExchangeStorage> exchange, byte[] flash, object _)
        {
            bool success = false;

            if (exchange == null)
                return false;

            // Any ECU type not listed falls through the switch, so success keeps its initial
            // false.
            ML2Mini.ECUHelper.ECUType type = ecuType;

            switch (type)
            {
                case ML2Mini.ECUHelper.ECUType.ME17_9_7_UAZ_M_ME_E4:
                    success = GenerateWriteSequence_UAZ_M_ME_E4(ref exchange, flash);
                    break;
                case ML2Mini.ECUHelper.ECUType.ME17_9_7_VAZ:
                    success = GenerateWriteSequence_ME_VAZ(ref exchange, flash);
                    break;
                case ML2Mini.ECUHelper.ECUType.ME17_9_7_UAZ_M_E3:
                    success = GenerateWriteSequence_UAZ_M_E3(ref exchange, flash);
                    break;
                case ML2Mini.ECUHelper.ECUType.ME17_9_7_UAZ_ME_E3:
                    success = GenerateWriteSequence_UAZ_ME_E3(ref exchange, flash);
                    break;
            }
            return success;
        }

        /// <summary>
        /// Fills a single storage with three blocks in this order: 0xA0000000 boot area,
        /// 0xA0040000–0xA00FFFFF, then 0xA0020000–0xA003FFFF. In every block the flash offset
        /// equals the address minus 0xA0000000, so the flash array must hold at least 0x100000
        /// bytes.
        /// </summary>
        private bool GenerateWriteSequence_ME_VAZ(ref List<CarExchangeStorageLib.IExchangeStorage> exchange, byte[] flash)
        {
            exchange.Add(new CoExchangeStorage());

            // Uses element 0, not the storage just added, so on a non-empty list the blocks go
            // into the caller's existing first storage.
            CarExchangeStorageLib.IExchangeStorage storage = exchange[0];

            // Arguments: erase range, data end, flash offset, 0xF0 (240) bytes per packet, verify
            // enabled, RequestDownload flag, erase timeout, verify timeout.
            if (!WriteBlock(storage, flash, 0xA0000000, 0xA0007FFF, 0xA0007FFF, flash, 0x00000000, 0xF0, true, false, 15000, 15000))
                return false;

            if (!WriteBlock(storage, flash, 0xA0040000, 0xA00FFFFF, 0xA00FFFFF, flash, 0x00040000, 0xF0, true, false, 15000, 15000))
                return false;

            if (!WriteBlock(storage, flash, 0xA0020000, 0xA003FFFF, 0xA003FFFF, flash, 0x00020000, 0xF0, true, false, 15000, 15000))
                return false;

            return true;
        }

        /// <summary>
        /// Same three blocks, order and timeouts as the ME_VAZ layout.
        /// </summary>
        private bool GenerateWriteSequence_UAZ_M_E3(ref List<CarExchangeStorageLib.IExchangeStorage> exchange, byte[] flash)
        {
            exchange.Add(new CoExchangeStorage());

            CarExchangeStorageLib.IExchangeStorage storage = exchange[0];

            if (!WriteBlock(storage, flash, 0xA0000000, 0xA0007FFF, 0xA0007FFF, flash, 0x00000000, 0xF0, true, false, 15000, 15000))
                return false;

            if (!WriteBlock(storage, flash, 0xA0040000, 0xA00FFFFF, 0xA00FFFFF, flash, 0x00040000, 0xF0, true, false, 15000, 15000))
                return false;

            if (!WriteBlock(storage, flash, 0xA0020000, 0xA003FFFF, 0xA003FFFF, flash, 0x00020000, 0xF0, true, false, 15000, 15000))
                return false;

            return true;
        }

        /// <summary>
        /// Writes four blocks starting with 0xA0008000–0xA0013FFF, all into storage 0, with the
        /// RequestDownload flag set to true for verification.
        /// </summary>
        private bool GenerateWriteSequence_UAZ_ME_E3(ref List<CarExchangeStorageLib.IExchangeStorage> exchange, byte[] flash)
        {
            exchange.Add(new CoExchangeStorage());

            CarExchangeStorageLib.IExchangeStorage storage = exchange[0];

            if (!WriteBlock(storage, flash, 0xA0008000, 0xA0013FFF, 0xA0013FFF, flash, 0x00008000, 0xF0, true, true, 15000, 15000))
                return false;

            if (!WriteBlock(storage, flash, 0xA0040000, 0xA00FFFFF, 0xA00FFFFF, flash, 0x00040000, 0xF0, true, true, 15000, 15000))
                return false;

            if (!WriteBlock(storage, flash, 0xA0000000, 0xA0007FFF, 0xA0007FFF, flash, 0x00000000, 0xF0, true, true, 15000, 15000))
                return false;

            if (!WriteBlock(storage, flash, 0xA0020000, 0xA003FFFF, 0xA003FFFF, flash, 0x00020000, 0xF0, true, true, 15000, 15000))
                return false;

            return true;
        }

        /// <summary>
        /// Unlike the other layouts, each block gets its own new storage, so on success four
        /// storages are appended. The verify timeout here is 3000 instead of 15000. Indexes 0–3
        /// assume the list was empty on entry.
        /// </summary>
        private bool GenerateWriteSequence_UAZ_M_ME_E4(ref List<CarExchangeStorageLib.IExchangeStorage> exchange, byte[] flash)
        {
            exchange.Add(new CoExchangeStorage());
            if (!WriteBlock(exchange[0], flash, 0xA0008000, 0xA0013FFF, 0xA0013FFF, flash, 0x00008000, 0xF0, true, false, 15000, 3000))
                return false;

            exchange.Add(new CoExchangeStorage());
            if (!WriteBlock(exchange[1], flash, 0xA0000000, 0xA0007FFF, 0xA0007FFF, flash, 0x00000000, 0xF0, true, false, 15000, 3000))
                return false;

            exchange.Add(new CoExchangeStorage());
            if (!WriteBlock(exchange[2], flash, 0xA0040000, 0xA00FFFFF, 0xA00FFFFF, flash, 0x00040000, 0xF0, true, false, 15000, 3000))
                return false;

            exchange.Add(new CoExchangeStorage());
            if (!WriteBlock(exchange[3], flash, 0xA0020000, 0xA003FFFF, 0xA003FFFF, flash, 0x00020000, 0xF0, true, false, 15000, 3000))
                return false;

            return true;
        }

        /// <summary>
        /// Erase covers startAddress..endAddress, but transfer and verify cover
        /// startAddress..dataEndAddress, so data can be shorter than the erased area. Every caller
        /// passes equal values. The first failing step stops the block and leaves the items already
        /// added in storage.
        /// </summary>
        private bool WriteBlock(CarExchangeStorageLib.IExchangeStorage storage, byte[] flash, uint startAddress, uint endAddress, uint dataEndAddress, byte[] data, uint writeStartOffset, uint maxPacketSize, bool waitForECUToRespond, bool RequestDownload, double timeout1, double timeout2)
        {
            if (!EraseBlock(storage, startAddress, endAddress, timeout1))
                return false;

            if (!TransferBlock(storage, startAddress, dataEndAddress, flash, writeStartOffset, maxPacketSize))
                return false;

            // Verification is only added when waitForECUToRespond is true; every caller passes
            // true.
            if (waitForECUToRespond && !VerifyWrittenBlock(storage, startAddress, dataEndAddress, flash, writeStartOffset, RequestDownload, timeout2))
                return false;

            return true;
        }

        /// <summary>
        /// Adds two items: a scriptable erase request with two script events, then a scriptable
        /// result request with one script event.
        /// </summary>
        private bool EraseBlock(CarExchangeStorageLib.IExchangeStorage storage, uint startAddress, uint endAddress, double timeout)
        {
            if (!IsInFlashRange(startAddress, endAddress))
                return false;

            // Request data is a leading 2 followed by three bytes taken from startAddress and
            // three from endAddress via GetByte at indexes 2, 1, 0. The expected response is the
            // single byte 2.
            byte[] eraseRequest = { 2, GetByte(startAddress, 2), GetByte(startAddress, 1), GetByte(startAddress, 0),
                                       GetByte(endAddress, 2), GetByte(endAddress, 1), GetByte(endAddress, 0) };
            if (!AddExchange(storage, 49, eraseRequest, new byte[] { 2 }, true))
                return false;

            // AddExchange has just appended, so count-1 is the erase item. The cast works because
            // addScriptable was true, so the item is a CoScriptableExchangeData.
            CarExchangeStorageLib.IScriptableExchangeData eraseItem = (CarExchangeStorageLib.IScriptableExchangeData)GetExchangeItem(storage, GetItemCount(storage) - 1);
            // The script text is the timeout placed between two resource strings. For 15000 the
            // middle part is "15000".
            SetScriptEvent(eraseItem, ResourceStrings.StringTable.GetString(4774), ConcatStrings(ResourceStrings.StringTable.GetString(6864), timeout, ResourceStrings.StringTable.GetString(5480)));
            SetScriptEvent(eraseItem, ResourceStrings.StringTable.GetString(4426), ResourceStrings.StringTable.GetString(12192));

            if (!AddExchange(storage, 51, new byte[] { 2 }, new byte[] { 2 }, true))
                return false;

            CarExchangeStorageLib.IScriptableExchangeData resultItem = (CarExchangeStorageLib.IScriptableExchangeData)GetExchangeItem(storage, GetItemCount(storage) - 1);
            SetScriptEvent(resultItem, ResourceStrings.StringTable.GetString(4508), ResourceStrings.StringTable.GetString(12226));

            return true;
        }

        /// <summary>
        /// Adds a header item, then data packets of at most maxPacketSize bytes, then a closing
        /// item with empty request and response. Example: 0xA0040000..0xA00FFFFF gives 0xC0000 =
        /// 786432 bytes, which at 240 per packet makes 3276 full packets and a final one of 192
        /// bytes.
        /// </summary>
        private bool TransferBlock(CarExchangeStorageLib.IExchangeStorage storage, uint startAddress, uint dataEndAddress, byte[] flash, uint writeStartOffset, uint maxPacketSize)
        {
            // If dataEndAddress is below startAddress, this wraps around. startAddress +
            // sizeToWrite then wraps back to dataEndAddress+1, which is below startAddress, so the
            // range check rejects it.
            uint sizeToWrite = dataEndAddress - startAddress + 1;

            // Checks one past the last byte, so dataEndAddress must stay below 0xA0FFFFFF for the
            // range check to pass.
            if (!IsInFlashRange(startAddress, startAddress + sizeToWrite))
                return false;

            // Zero would never advance the loop; more than 254 is rejected as well, so packets are
            // 1–254 bytes.
            if (maxPacketSize == 0)
                return false;

            if (maxPacketSize > 254)
                return false;

            // Bytes 0–2 come from the start address and bytes 4–6 from the size; byte 3 stays
            // zero.
            byte[] header = new byte[7];
            header[0] = GetByte(startAddress, 2);
            header[1] = GetByte(startAddress, 1);
            header[2] = GetByte(startAddress, 0);
            header[4] = GetByte(sizeToWrite, 2);
            header[5] = GetByte(sizeToWrite, 1);
            header[6] = GetByte(sizeToWrite, 0);

            if (!AddExchange(storage, 52, header, new byte[] { 254 }, false))
                return false;

            // Counts bytes already queued and indexes into flash together with writeStartOffset.
            int written = 0;
            while (written < sizeToWrite)
            {
                // The last packet takes the remainder, e.g. 0x8000 bytes at 240 each ends with a
                // 128-byte packet after 136 full ones.
                uint packetSize = (uint)(sizeToWrite - written);
                if (packetSize > maxPacketSize)
                    packetSize = maxPacketSize;

                byte[] fileToSend = new byte[packetSize];
                // Array.Copy throws if flash is shorter than writeStartOffset + sizeToWrite.
                System.Array.Copy(flash, written + writeStartOffset, fileToSend, 0L, packetSize);

                if (!AddExchange(storage, 54, fileToSend, new byte[0], false))
                    return false;

                written += (int)packetSize;
            }

            if (!AddExchange(storage, 55, new byte[0], new byte[0], false))
                return false;

            return true;
        }

        /// <summary>
        /// Adds a request with SID 17 and data 1 expecting 1, then a SID 130 request with no
        /// expected response.
        /// </summary>
        private bool ResetEcu(CarExchangeStorageLib.IExchangeStorage storage)
        {
            byte[] FinishedMessage = { 1 };
            byte[] FinishedResponse = { 1 };

            if (!AddExchange(storage, 17, FinishedMessage, FinishedResponse, false))
                return false;

            // A null response leaves the item's Response unset, unlike an empty array, which still
            // creates a positive response with no data.
            if (!AddExchange(storage, 130, new byte[0], null, false))
                return false;

            return true;
        }

        /// <summary>
        /// Every path returns true, so callers' failure branches after AddExchange are never taken
        /// from here.
        /// </summary>
        private bool AddExchange(CarExchangeStorageLib.IExchangeStorage storage, byte messageID, byte[] requestData, byte[] responseData, bool addScriptable)
        {
            // Scriptable items wrap the plain exchange data so script events can be attached later
            // by index.
            if (addScriptable)
            {
                CarExchangeStorageLib.CoScriptableExchangeData scriptableData = new CarExchangeStorageLib.CoScriptableExchangeData();
                SetExchangeData(scriptableData, CreateExchangeData(messageID, requestData, responseData));
                AddExchangeItem(storage, scriptableData);
            }
            else
            {
                AddExchangeItem(storage, CreateExchangeData(messageID, requestData, responseData));
            }

            return true;
        }

        /// <summary>
        /// The request SID is always set. The data and the Request property are only assigned when
        /// requestData is not null.
        /// </summary>
        private CarExchangeStorageLib.IExchangeData CreateExchangeData(byte messageID, byte[] requestData, byte[] responseData)
        {
            CarExchangeStorageLib.CoExchangeData exchangeData = new CarExchangeStorageLib.CoExchangeData();

            CarExchangeStorageLib.CoKWP2000Packet request = new CarExchangeStorageLib.CoKWP2000Packet();
            
            request.KWP2000Type = CarExchangeStorageLib.KWP2000Packet_PacketType.KWP2000Packet_PacketType_Request;
            request.SID = messageID;
            
            if (requestData != null)
            {
                request.data = requestData;
                exchangeData.Request = request;
            }

            // The response is derived from the request packet, so its SID follows messageID even
            // when requestData is null.
            if (responseData != null)
            {
                CarExchangeStorageLib.CoKWP2000Packet response = (CarExchangeStorageLib.CoKWP2000Packet)request.CreateEmptyPositiveResponse();

                response.data = responseData;

                exchangeData.Response = response;
            }
            
            return exchangeData;
        }

        /// <summary>
        /// Accepts only ranges inside 0xA0000000–0xA0FFFFFF inclusive (16 MiB) with start not after
        /// end. Any other range writes a trace message and returns false.
        /// </summary>
        private bool IsInFlashRange(uint startAddress, uint endAddress)
        {
            if (startAddress <= endAddress
                && startAddress >= 0xA0000000
                && endAddress >= 0xA0000000
                && startAddress <= 0xA0FFFFFF
                && endAddress <= 0xA0FFFFFF)
            {
                return true;
            }

            WriteTrace(ResourceStrings.StringTable.GetString(7344));
            return false;
        }

        /// <summary>
        /// Casts both arguments and forwards the error to FireOnError; throws InvalidCastException
        /// if either has the wrong type.
        /// </summary>
        internal static void RaiseErrorEvent(
            Object helper,
            Object args)
        {
            ((ML2Mini.ECUHelper)helper).FireOnError(
                (ML2Mini.ErrorEventArgs)args);
        }

        internal static bool AlwaysFalse()
        {
            return false;
        }

        /// <summary>
        /// GetProtocolData casts this result to string.
        /// </summary>
        internal static object GetProtocolResource()
        {
            return ML2Mini.Properties.Resources.GetProtocolDefinition();
        }

        /// <summary>
        /// This accessor and the next four form a chain: each takes the previous result, from
        /// protocol manager through priority sender, connection control, exchange and sequence
        /// executor to the script host used by EvaluateScript.
        /// </summary>
        internal static object GetPrioritySender(
            object protocolManager)
        {
            return ((CarAPILib.IProtocolManager)protocolManager).PrioritySender;
        }

        internal static object GetConnectionControl(
            object prioritySender)
        {
            return ((CarAPILib.IPrioritySender)prioritySender).ConnectionControl;
        }

        internal static object GetExchange(
            object connectionControl)
        {
            return ((CarAPILib.IConnectionControl)connectionControl).Exchange;
        }

        internal static object GetSequenceExecutor(
            object exchange)
        {
            return ((CarAPILib.IExchange)exchange).SequenceExecutor;
        }

        internal static object GetScriptHost(
            object sequenceExecutor)
        {
            return ((CarAPILib.ISequenceExecutor)sequenceExecutor).ScriptHost;
        }

        internal static object EvaluateScript(
            object scriptHost,
            object expression,
            double value)
        {
            // The expression is cast to string and evaluated with value passed alongside it.
            return ((ScriptAPILib.IScriptHost)scriptHost).Evaluate((string)expression, value);
        }

        internal static uint GetItemCount(
            object storage)
        {
            return ((CarExchangeStorageLib.IExchangeStorage)storage).count;
        }

        /// <summary>
        /// The index is zero-based; EraseBlock passes count-1 to reach the newest item.
        /// </summary>
        internal static object GetExchangeItem(
            object storage,
            uint index)
        {
            return ((CarExchangeStorageLib.IExchangeStorage)storage).get_Items(index);
        }

        /// <summary>
        /// string.Concat turns each argument into text, so a double timeout is formatted with the
        /// current culture.
        /// </summary>
        internal static object ConcatStrings(
            object first,
            object second,
            object third)
        {
            return string.Concat(first, second, third);
        }

        internal static void SetScriptEvent(
            object item,
            object eventName,
            object script)
        {
            ((CarExchangeStorageLib.IScriptableExchangeData)item).SetScriptEventByName((string)eventName, (string)script);
        }

        /// <summary>
        /// Uses the long-index overload of Array.Copy; both objects must be arrays, or the cast
        /// throws.
        /// </summary>
        internal static void CopyArrayData(
            object source,
            long sourceIndex,
            object destination,
            long destinationIndex,
            long length)
        {
            System.Array.Copy(
                (System.Array)source,
                sourceIndex,
                (System.Array)destination,
                destinationIndex,
                length);
        }

        internal static object GetExchangeData(
            object scriptable)
        {
            return ((CarExchangeStorageLib.IScriptableExchangeData)scriptable).exchangeData;
        }

        internal static object GetResponse(
            object exchangeData)
        {
            return ((CarExchangeStorageLib.IGeneralExchangeData)exchangeData).Response;
        }

        /// <summary>
        /// Sets the mask used when comparing packet data; the mask is stored as an untyped object.
        /// </summary>
        internal static void SetDataVerificationMask(
            object packet,
            object mask)
        {
            ((CarExchangeStorageLib.IKWP2000Packet)packet).IsEqualOption_DataVerificationMask = mask;
        }

        /// <summary>
        /// Appends to the end of the storage, which is what makes count-1 the newest item.
        /// </summary>
        internal static void AddExchangeItem(
            object storage,
            object item)
        {
            ((CarExchangeStorageLib.IExchangeStorage)storage).AddItem(
                (CarExchangeStorageLib.IExchangeData)item);
        }

        internal static void SetExchangeData(
            object scriptable,
            object exchangeData)
        {
            ((CarExchangeStorageLib.IScriptableExchangeData)scriptable).exchangeData =
                (CarExchangeStorageLib.IExchangeData)exchangeData;
        }

        /// <summary>
        /// These setters mirror the steps CreateExchangeData performs directly on typed objects.
        /// </summary>
        internal static void SetPacketType(
            object packet,
            CarExchangeStorageLib.KWP2000Packet_PacketType packetType)
        {
            ((CarExchangeStorageLib.IKWP2000Packet)packet).KWP2000Type = packetType;
        }

        internal static void SetServiceId(
            object packet,
            byte serviceId)
        {
            ((CarExchangeStorageLib.IKWP2000Packet)packet).SID = serviceId;
        }

        internal static void SetPacketData(
            object packet,
            object data)
        {
            ((CarExchangeStorageLib.IKWP2000Packet)packet).data = data;
        }

        internal static void SetRequest(
            object exchangeData,
            object packet)
        {
            ((CarExchangeStorageLib.IGeneralExchangeData)exchangeData).Request = (CarExchangeStorageLib.IPacket)packet;
        }

        internal static object CreateEmptyPositiveResponse(
            object packet)
        {
            return ((CarExchangeStorageLib.IKWP2000Packet)packet).CreateEmptyPositiveResponse();
        }

        internal static void SetResponse(
            object exchangeData,
            object packet)
        {
            ((CarExchangeStorageLib.IGeneralExchangeData)exchangeData).Response = (CarExchangeStorageLib.IPacket)packet;
        }

        /// <summary>
        /// The message is cast to string before going to Trace.WriteLine, so a non-string argument
        /// throws.
        /// </summary>
        internal static void WriteTrace(
            object message)
        {
            System.Diagnostics.Trace.WriteLine((string)message);
        }
    }
}
