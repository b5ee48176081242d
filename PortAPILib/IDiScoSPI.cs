/*
 * Declares a dual COM interface that extends ISPI with Open and Close and several data calls.
 * Exchange sends a VARIANT and returns another, and SendKLineData sends data at a given speed. Two
 * MCP2515 members read a buffer and send a packet.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PortAPILib
{
	[Guid("6381976F-EC2D-4407-A25A-660682B8C2D8")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface IDiScoSPI : ISPI
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		void Open();

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Close();

		/// <summary>
		/// The reply comes back as a separate VARIANT return value, while sendData is passed in
		/// only.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Struct)]
		[DispId(11)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		object Exchange([In] [MarshalAs(UnmanagedType.Struct)] object sendData);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(15)]
		void SendKLineData([In] [MarshalAs(UnmanagedType.Struct)] object data, [In] double speed);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[DispId(17)]
		object ReadMCP2515Buffer();

		/// <summary>
		/// As in ICANPort.SendPacket, data is a VARIANT passed by reference. No ID or flag
		/// arguments are taken here.
		/// </summary>
		[DispId(19)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SendMCP2515Packet([In] [MarshalAs(UnmanagedType.Struct)] ref object data, [In] bool waitForCompletion, [In] double timeout);
	}
}
