// Stands in for CarAPILib, the car adapter maker's COM library: here only the protocol manager's chain that the
// ECU helpers read (protocol, priority sender, connection, exchange, sequence executor and its script host).
// The adapter itself (devices, connecting, running exchange storages) joins with the main window.
namespace CarAPILib
{
    public interface IProtocolManager
    {
        IPrioritySender PrioritySender { get; }
        ECUConfiguratorLib.IProtocol Protocol { get; }
    }

    public interface IPrioritySender
    {
        IConnectionControl ConnectionControl { get; }
    }

    public interface IConnectionControl
    {
        IExchange Exchange { get; }
    }

    public interface IExchange
    {
        ISequenceExecutor SequenceExecutor { get; }
    }

    public interface ISequenceExecutor
    {
        ScriptAPILib.IScriptHost ScriptHost { get; }
    }
}
