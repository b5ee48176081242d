using ML2Mini;

namespace EcuDataWriting
{
    /// <summary>
    /// Delphi MR140 / HV240 и их восстановление: чтение и запись, как у Delphi MT05.2, по своей раскладке памяти.
    /// </summary>
    internal class EcuDataWriter : EcuScriptBridge.EcuReadSequenceHelper
    {
        public EcuDataWriter(ECUHelper.ECUType ecuType) : base(ecuType)
        {
        }
    }
}
