// Build shim until the main window's issue compiles the window partials and CarAPIUtilities.cs: empty parts of
// those two partial classes, so that Startup.Main (DecompiledSource.cs) and ECUHelper.api resolve. Delete it then.
namespace ML2Mini
{
    public partial class ML2Mini : System.Windows.Forms.Form
    {
    }
}

namespace CarAPIUtilities
{
    public partial class CarAPIUtilities
    {
    }
}
