/*
 * Declares a dual COM interface for a command-driven device opened on a byte port index.
 * SendCommand transmits a BSTR command with three flags and a timeout, and returns a bool.
 * Received data and monitor data are cleared by separate calls.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PortAPILib
{
	[Guid("58C9022F-0C67-4E28-8B1B-95EF66625287")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface IELM327
	{
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Open([In] byte portIndex);

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Close();

		/// <summary>
		/// The command string is marshalled as a BSTR, and the three bools and the timeout are
		/// passed to the native side unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(7)]
		bool SendCommand([In] [MarshalAs(UnmanagedType.BStr)] string command, [In] bool acceptableCommand, [In] bool waitUserPromptAfter, [In] bool forceSending, [In] double timeout);

		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ClearReceivedData();

		/// <summary>
		/// MonitorDataItems is a parameterized property, so C# calls its get_ accessor directly
		/// with an index and the itemAutoDeleting flag.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Struct)]
		[DispId(13)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		object get_MonitorDataItems([In] uint index, [In] bool itemAutoDeleting);

		[DispId(14)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ClearMonitorData();
	}
}
