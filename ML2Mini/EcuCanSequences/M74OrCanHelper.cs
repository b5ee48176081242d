namespace EcuCanSequences
{
    /// <summary>
    /// M7.4 с прошивкой CAN: последовательности M7.4.5 CAN (протокол CAN, своя раскладка памяти).
    /// </summary>
    internal class M74OrCanHelper : ProtocolSequences.ProtocolSequenceHelper
    {
        public M74OrCanHelper(ML2Mini.ECUHelper.ECUType ecuType) : base(ecuType)
        {
        }
    }
}
