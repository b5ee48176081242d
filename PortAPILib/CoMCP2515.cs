using System.Runtime.InteropServices;

namespace PortAPILib
{
	[ComImport]
	[Guid("CDFF9446-7293-48A0-9E99-03ECDCA1A11C")]
	[CoClass(typeof(CoMCP2515Class))]
	public interface CoMCP2515 : IMCP2515
	{
	}
}
