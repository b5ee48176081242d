using System.Runtime.InteropServices;

namespace PortAPILib
{
	[ComImport]
	[Guid("FAFB3AD3-4ED1-4C2C-8A27-0814B418B610")]
	[CoClass(typeof(CoSiDeviceClass))]
	public interface CoSiDevice : ISiDevice
	{
		// Members the callers use that ISiDevice lacks (their DispIds and vtable order are in the vendor typelib).
		bool Connected { get; }

		bool Opened { get; }

		object guid { get; }
	}
}
