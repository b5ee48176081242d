/*
 * Declares a dual COM interface whose members bind to the native object by declaration order and
 * by DispIds 1 to 5. A port is opened by byte index, Reset returns a bool, data moves in and out
 * as VARIANTs, and ClosePort ends the session.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PortAPILib
{
	[Guid("AC19F21F-FAF8-4C22-A9CD-F5CDB94BCB10")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface I1WireViaComPort
	{
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool Reset();

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void WriteData([In] [MarshalAs(UnmanagedType.Struct)] object data);

		/// <summary>
		/// ReadData takes a count but no timeout, unlike the UART-style ReadData members.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		object ReadData([In] uint count);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		void OpenPort([In] byte portIndex);

		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ClosePort();
	}
}
