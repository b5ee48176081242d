/*
 * Defines the dual COM interface that CoMCP2515Class implements for CAN-packet ports. Callers
 * query and set a baud rate, send packets with a standard or extended ID, and manage mask/value
 * filters per ID kind. They empty a receive queue with PopRxPacket, PopRxPacketsByID or
 * ClearRxPackets. Because the interface is ComImport and dual, members map to slots in declaration
 * order, so reordering or inserting members changes which native method each call reaches.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PortAPILib
{
	[Guid("7AEF3B06-1BD9-487C-86CC-A8E2C86A70A2")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface ICANPort
	{
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool IsBaudrateSupported([In] double value);

		/// <summary>
		/// The property and both accessors share DispId 2, which is the usual layout for a COM
		/// get/put pair.
		/// </summary>
		[DispId(2)]
		double Baudrate
		{
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[param: In]
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SendPacket([In] uint id, [In] bool extendedID, [In] bool rtr, [In] [MarshalAs(UnmanagedType.Struct)] ref object data, [In] bool waitForCompletion, [In] double timeout);

		/// <summary>
		/// IndexerName makes the property FiltersCount, so C# reads it as port[extendedID] while
		/// COM sees FiltersCount.
		/// </summary>
		[DispId(4)]
		[IndexerName("FiltersCount")]
		uint this[[In] bool extendedID]
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(4)]
			get;
		}

		/// <summary>
		/// Filters is a parameterized property, so C# sees only this get_ accessor, indexed by ID
		/// kind and filter position.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Struct)]
		[DispId(5)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		object get_Filters([In] bool extendedID, [In] uint filterIndex);

		/// <summary>
		/// AddFilter and DeleteFilter take the same (extendedID, mask, value) triple, so a deletion
		/// names a filter by its contents rather than by its index.
		/// </summary>
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddFilter([In] bool extendedID, [In] uint mask, [In] uint value);

		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void DeleteFilter([In] bool extendedID, [In] uint mask, [In] uint value);

		/// <summary>
		/// Both accessors share DispId 8, and the double is passed to the native side unchanged.
		/// </summary>
		[DispId(8)]
		double RxPacketLiveTime
		{
			[DispId(8)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[param: In]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(8)]
			set;
		}

		[DispId(9)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool PopRxPacket(out uint id, out bool extendedID, out bool rtr, [MarshalAs(UnmanagedType.Struct)] out object data, out byte filterIndex);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[DispId(10)]
		object PopRxPacketsByID([In] uint id, [In] bool extendedID);

		[DispId(11)]
		uint RxPacketCount
		{
			[DispId(11)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(12)]
		void ClearRxPackets();
	}
}
