/*
 * Wraps a creatable COM class that acts as a byte stream, and every member is an extern call into
 * the native object. Public methods open and close it, read and write data, and clear received
 * data. WriteDataEx adds a transmit mode to a plain write. Baudrate, RealBaudrate, TxDelay,
 * RxDataLength and TxLineBreak are declared only as explicit IUART members, so they are reached
 * through an IUART reference.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PortAPILib
{
	[Guid("F61D8583-E1F8-4428-B07C-F1C89AAA7C4E")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	public class CoSMCANUARTClass : ISMCANUART, CoSMCANUART, IUART
	{
		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void ClearRxData();

		/// <summary>
		/// The bytes come back as an object marshalled from a VARIANT; length and timeout are
		/// passed to the native side unchanged.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		public virtual extern object ReadData([In] uint length, [In] double timeout);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(7)]
		public virtual extern uint WriteData([In] [MarshalAs(UnmanagedType.Struct)] object data);

		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void Open();

		[DispId(11)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void Close();

		/// <summary>
		/// The payload is marshalled the same way as in WriteData, and txMode is chosen from
		/// SMCANUART_TxMode. Like WriteData, it returns the uint from the native call.
		/// </summary>
		[DispId(16)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern uint WriteDataEx([In] SMCANUART_TxMode txMode, [In] [MarshalAs(UnmanagedType.Struct)] object data);

		extern double IUART.Baudrate
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		/// <summary>
		/// Unlike Baudrate, this property has no setter, so it can only be read.
		/// </summary>
		extern double IUART.RealBaudrate
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		extern double IUART.TxDelay
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[param: In]
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		[MethodImpl(MethodImplOptions.InternalCall)]
		extern void IUART.ClearRxData();

		extern uint IUART.RxDataLength
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		extern object IUART.ReadData([In] uint length, [In] double timeout);

		[MethodImpl(MethodImplOptions.InternalCall)]
		extern uint IUART.WriteData([In] [MarshalAs(UnmanagedType.Struct)] object data);

		extern bool IUART.TxLineBreak
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[param: In]
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}
	}
}
