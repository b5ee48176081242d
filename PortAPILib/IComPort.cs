/*
 * Declares a dual COM serial-port interface that extends IUART and redeclares ClearRxData,
 * ReadData and WriteData with DispIds 4, 6 and 7. Open takes the port index and baud rate
 * together. The interface also adds Purge with a flags word, a break on/off timing query, and
 * receive separator sequences that can be added to and cleared.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PortAPILib
{
	[Guid("1B9A1253-E803-4676-B742-5AF1F3AD7D96")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface IComPort : IUART
	{
		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ClearRxData();

		[DispId(6)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		object ReadData([In] uint length, [In] double timeout);

		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		uint WriteData([In] [MarshalAs(UnmanagedType.Struct)] object data);

		/// <summary>
		/// Unlike the parameterless Open on CoSMCANUARTClass, this Open takes the port index and
		/// baud rate as arguments.
		/// </summary>
		[DispId(9)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Open([In] byte portIndex, [In] double portBaudrate);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(10)]
		void Close();

		[DispId(15)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Purge([In] uint flags);

		[DispId(16)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		double GetBreakOnOffTime();

		/// <summary>
		/// Both the sequence and the mask travel as VARIANTs, and flushEmptySequenceData is passed
		/// unchanged. The uint result comes straight from the native call.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(21)]
		uint PortEvents_AddReceiveSeparatorSequence([In] [MarshalAs(UnmanagedType.Struct)] object separatorSequence, [In] [MarshalAs(UnmanagedType.Struct)] object separatorMask, [In] bool flushEmptySequenceData);

		[DispId(22)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void PortEvents_ClearReceiveSeparatorSequences();
	}
}
