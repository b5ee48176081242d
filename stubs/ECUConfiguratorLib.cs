// Stands in for ECUConfiguratorLib, the car adapter maker's COM library of ECU protocol definitions: the protocol
// and its script, whose host (ScriptAPILib) the ECU helpers read.
namespace ECUConfiguratorLib
{
    public interface IScript
    {
        ScriptAPILib.IScriptHost ScriptHost { get; }
    }

    public interface IProtocol
    {
        IScript Script { get; }
    }

    public class CoScriptClass : IScript
    {
        public ScriptAPILib.IScriptHost ScriptHost { get; } = new ScriptAPILib.CoScriptHostClass();
    }

    public class CoProtocolClass : IProtocol
    {
        public IScript Script { get; } = new CoScriptClass();
    }
}
