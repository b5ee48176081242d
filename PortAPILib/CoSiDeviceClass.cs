/*
 * Exposes a COM class to .NET so that `new CoSiDeviceClass()` activates the registered COM object
 * by the Guid below. Every member is extern, so each call is forwarded to that object through the
 * ISiDevice interface, and any state lives on the COM side.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PortAPILib
{
	[Guid("7080F76B-70C1-40EF-9711-C23839B5DF41")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	public class CoSiDeviceClass : ISiDevice, CoSiDevice
	{
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		public virtual extern string SerialByIndex([In] uint index);

		[return: MarshalAs(UnmanagedType.BStr)]
		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern string LinkNameByIndex([In] uint index);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		public virtual extern void Open([In] [MarshalAs(UnmanagedType.BStr)] string Serial, [In] [MarshalAs(UnmanagedType.BStr)] string guid, [In] bool waitDevice);

		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void Close();

		/// <summary>
		/// Both object parameters travel as VARIANTs, and rxData is passed by reference so the COM
		/// side can replace it with its own value.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(12)]
		public virtual extern void Exchange([In] byte bRequest, [In] ushort wValue, [In] ushort wIndex, [In] [MarshalAs(UnmanagedType.Struct)] ref object data, [In] [MarshalAs(UnmanagedType.Struct)] [Out] ref object rxData, [In] double rxTimeout);

		public virtual extern bool Connected
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		public virtual extern bool Opened
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// Returned as a VARIANT, so the runtime type of the managed object depends on what the COM
		/// object stores.
		/// </summary>
		public virtual extern object guid
		{
			[return: MarshalAs(UnmanagedType.Struct)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}
	}
}
