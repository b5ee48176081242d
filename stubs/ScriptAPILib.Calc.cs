// TEMPORARY: ScriptAPILib calc-script types; merged into stubs/ScriptAPILib.cs by the integrator
namespace ScriptAPILib { public interface CoScriptHost {} public interface CoGlobal {} }
