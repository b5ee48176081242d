// Stands in for the obfuscator's runtime hooks woven into ML2Mini: the start-up initialisers (Bootstrap,
// aeopAONpQLSi1dLFGST) and the hooks it put at the top of some constructors. They did nothing the program needs: no-ops.
namespace Bootstrap
{
    internal static class DiagnosticLog
    {
        internal static void Fr6PE1qz4WEm0() { }

        internal static void Initialize() => Fr6PE1qz4WEm0();
    }
}

namespace aeopAONpQLSi1dLFGST
{
    internal static class r7YBwaN9oxns0SwTod6
    {
        internal static void kLjw4iIsCLsZtxc4lksN0j() { }
    }
}

namespace AddressRanges
{
    internal partial class RangeMerger
    {
        private static void svqg1tdC099EBHUeGPh(object instance) { }
    }
}

namespace ScriptEvents
{
    internal partial class StorageChecker
    {
        private static void eqjKMGdrNeggjleZ0C7(object instance) { }
    }
}

namespace IsoTpExchange
{
    internal partial class IsoTpPacketBuilder
    {
        private static void nTqYRyEyZXJLCEPiQG1(object instance) { }
    }
}
