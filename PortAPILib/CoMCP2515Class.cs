/*
 * Declares the managed side of a COM class that the runtime creates by its GUID. Every member is
 * an extern call into the native object, so nothing here has a managed body. The CAN port surface
 * appears twice. Public virtual methods serve callers that hold the class type, and explicit
 * ICANPort members serve callers that hold the interface. Baudrate, RxPacketLiveTime,
 * RxPacketCount and the filter count are declared only on the ICANPort side, so code must cast to
 * ICANPort to reach them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PortAPILib
{
	/// <summary>
	/// ComImport with this GUID makes new CoMCP2515Class() activate the registered native class.
	/// ClassInterfaceType.None means no class interface is exposed, so callers reach it through the
	/// interfaces it implements.
	/// </summary>
	[Guid("26A33669-0240-4686-B605-73D71B9E4EC8")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	public class CoMCP2515Class : IMCP2515, CoMCP2515, ICANPort
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		public virtual extern bool IsBaudrateSupported([In] double value);

		/// <summary>
		/// The DispId must match the one on ICANPort, because late-bound callers dispatch by this
		/// number. data is marshalled as a VARIANT passed by reference.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		public virtual extern void SendPacket([In] uint id, [In] bool extendedID, [In] bool rtr, [MarshalAs(UnmanagedType.Struct), In] ref object data, [In] bool waitForCompletion, [In] double timeout);

		/// <summary>
		/// SpecialName marks get_Filters as a property accessor, but because it takes two arguments
		/// (extendedID, filterIndex) C# calls it as a method.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(5)]
		[return: MarshalAs(UnmanagedType.Struct)]
		public virtual extern object get_Filters([In] bool extendedID, [In] uint filterIndex);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		public virtual extern void AddFilter([In] bool extendedID, [In] uint mask, [In] uint value);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(7)]
		public virtual extern void DeleteFilter([In] bool extendedID, [In] uint mask, [In] uint value);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(9)]
		public virtual extern bool PopRxPacket(out uint id, out bool extendedID, out bool rtr, [MarshalAs(UnmanagedType.Struct)] out object data, out byte filterIndex);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(10)]
		[return: MarshalAs(UnmanagedType.Struct)]
		public virtual extern object PopRxPacketsByID([In] uint id, [In] bool extendedID);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(12)]
		public virtual extern void ClearRxPackets();

		[DispId(13)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void Reset();

		/// <summary>
		/// These explicit implementations carry no DispId of their own. Calls through an ICANPort
		/// reference follow the slot layout that ICANPort declares.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		extern bool ICANPort.IsBaudrateSupported([In] double value);

		extern double ICANPort.Baudrate
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		[MethodImpl(MethodImplOptions.InternalCall)]
		extern void ICANPort.SendPacket([In] uint id, [In] bool extendedID, [In] bool rtr, [MarshalAs(UnmanagedType.Struct), In] ref object data, [In] bool waitForCompletion, [In] double timeout);

		/// <summary>
		/// This indexer is keyed by ID kind and is read-only; ICANPort names it FiltersCount.
		/// </summary>
		extern uint ICANPort.this[[In] bool extendedID]
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[MethodImpl(MethodImplOptions.InternalCall)]
		extern void ICANPort.AddFilter([In] bool extendedID, [In] uint mask, [In] uint value);

		[MethodImpl(MethodImplOptions.InternalCall)]
		extern void ICANPort.DeleteFilter([In] bool extendedID, [In] uint mask, [In] uint value);

		extern double ICANPort.RxPacketLiveTime
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		[MethodImpl(MethodImplOptions.InternalCall)]
		extern bool ICANPort.PopRxPacket(out uint id, out bool extendedID, out bool rtr, [MarshalAs(UnmanagedType.Struct)] out object data, out byte filterIndex);

		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		extern object ICANPort.PopRxPacketsByID([In] uint id, [In] bool extendedID);

		extern uint ICANPort.RxPacketCount
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[MethodImpl(MethodImplOptions.InternalCall)]
		extern void ICANPort.ClearRxPackets();
	}
}
