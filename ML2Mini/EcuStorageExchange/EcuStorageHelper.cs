namespace EcuStorageExchange;

using ML2Mini;

/// <summary>
/// Восстановление M7.9.8: сценарии восстановления ME17.9.7 по протоколу и раскладке памяти M7.9.8.
/// </summary>
internal class EcuStorageHelper : EcuDataExchange.EcuProtocolHandler
{
    public EcuStorageHelper(ECUType ecuType) : base(ecuType)
    {
    }

    public override string GetProtocolData()
    {
        return global::ML2Mini.Properties.Resources._7_9_8_PROT;
    }
}
