using System.Runtime.InteropServices;

namespace PortAPILib
{
	[ComImport]
	[Guid("97AA0795-4677-4BE7-846A-AA96C32003D5")]
	[CoClass(typeof(CoSMCANUARTClass))]
	public interface CoSMCANUART : ISMCANUART
	{
	}
}
