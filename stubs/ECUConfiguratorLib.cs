// Stands in for ECUConfiguratorLib, the car adapter maker's COM library of ECU protocol definitions: the protocol
// and its script, whose host (ScriptAPILib) the ECU helpers read, and the response parameters it defines.
using System.Collections.Generic;

namespace ECUConfiguratorLib
{
    /// <summary>A value the ECU's responses carry (identification …), with its last text.</summary>
    public class CoResponseParameter
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsEmpty => string.IsNullOrEmpty(Value);
    }

    public interface IScript
    {
        ScriptAPILib.IScriptHost ScriptHost { get; }
    }

    public interface IProtocol
    {
        IScript Script { get; }
        List<CoResponseParameter> ResponseParameters { get; }
    }

    public class CoScriptClass : IScript
    {
        public ScriptAPILib.IScriptHost ScriptHost { get; } = new ScriptAPILib.CoScriptHostClass();
    }

    public class CoProtocolClass : IProtocol
    {
        public IScript Script { get; } = new CoScriptClass();
        public List<CoResponseParameter> ResponseParameters { get; } = new List<CoResponseParameter>();
    }
}
