#pragma warning disable 1591

namespace PortAPILib
{
    using System.Security;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Dispatch-only event interface, so its one member is reached by DispId 1 through
    /// IDispatch::Invoke and never through a vtable slot. PreserveSig keeps the void signature as
    /// written instead of translating a returned HRESULT into an exception.
    /// </summary>
    [ComImport()]
    [Guid("A54C658B-CCFC-434C-89E6-B33990DC3477")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _IELM327Events
    {
        
        /// <summary>
        /// The data VARIANT arrives as a boxed object whose concrete type is decided by the COM
        /// side; timestamp is passed through unchanged as a double.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall|MethodImplOptions.PreserveSig, MethodCodeType=MethodCodeType.Runtime)]
        void OnMonitorDataReceived([MarshalAs(UnmanagedType.Struct)] object data, double timestamp);
    }
    
    /// <summary>
    /// Must stay parameter-for-parameter identical to OnMonitorDataReceived, including the VARIANT
    /// marshalling of data, so a handler of this type can stand in for the sink method.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IELM327Events_OnMonitorDataReceivedEventHandler([MarshalAs(UnmanagedType.Struct)] object data, double timestamp);
    
    /// <summary>
    /// Declared without InterfaceType, so it is treated as a dual interface. Its vtable slots
    /// follow declaration order after the IDispatch methods, so reordering, inserting or removing
    /// members shifts every later slot. FNonExtensible means late-bound callers can reach only the
    /// DispIds listed here.
    /// </summary>
    [ComImport()]
    [Guid("006889B5-B596-4F22-BB24-2A5C3F3BACB6")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ISPI
    {
        
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Open();
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Close();
        
        /// <summary>
        /// Read-only, so it takes a single vtable slot; giving it a setter would add a slot and
        /// move every member declared after it.
        /// </summary>
        [DispId(3)]
        bool Opened
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(3)]
            get;
        }
        
        /// <summary>
        /// Getter and setter each take their own vtable slot, in the declared order, and share
        /// DispId 4 for late binding.
        /// </summary>
        [DispId(4)]
        double Baudrate
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(4)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(4)]
            [param: In]
            set;
        }
        
        [DispId(5)]
        bool MasterMode
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(5)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(5)]
            [param: In]
            set;
        }
        
        [DispId(6)]
        bool UseCSSignal
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(6)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(6)]
            [param: In]
            set;
        }
        
        /// <summary>
        /// CKPOL and CKPHA are kept with the names the type library gives them. Both are plain
        /// booleans read and written through separate accessor slots.
        /// </summary>
        [DispId(7)]
        bool CKPOL
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(7)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(7)]
            [param: In]
            set;
        }
        
        [DispId(8)]
        bool CKPHA
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(8)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(8)]
            [param: In]
            set;
        }
        
        [DispId(9)]
        bool HighCSAtIDLE
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(9)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(9)]
            [param: In]
            set;
        }
        
        [DispId(10)]
        bool SpyMode
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(10)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(10)]
            [param: In]
            set;
        }
        
        /// <summary>
        /// Both the argument and the result are VARIANTs, so the signature fixes neither the
        /// element type nor the length of what is sent or returned.
        /// </summary>
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        object Exchange([In, MarshalAs(UnmanagedType.Struct)] object sendData);
    }
    
    /// <summary>
    /// The DispIds run 2, 3, 5, 6 and 12 with gaps. For early-bound calls only the declaration
    /// order decides the vtable slot, while DispIds are used only for late-bound calls.
    /// </summary>
    [ComImport()]
    [Guid("FAFB3AD3-4ED1-4C2C-8A27-0814B418B610")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ISiDevice
    {
        
        /// <summary>
        /// The index is an unsigned 32-bit value. The returned BSTR is converted to a managed
        /// string.
        /// </summary>
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        string SerialByIndex([In] uint index);
        
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        string LinkNameByIndex([In] uint index);
        
        /// <summary>
        /// Serial and guid are sent as BSTRs, and waitDevice is marshalled as a COM boolean.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Open([In, MarshalAs(UnmanagedType.BStr)] string Serial, [In, MarshalAs(UnmanagedType.BStr)] string guid, [In] bool waitDevice);
        
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Close();
        
        /// <summary>
        /// rxData is [In, Out], so the caller's initial value is sent in and the value the COM
        /// object writes back replaces it after the call. data is declared [In] only, and rxTimeout
        /// is a double passed by value.
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Exchange([In] byte bRequest, [In] ushort wValue, [In] ushort wIndex, [In, MarshalAs(UnmanagedType.Struct)] ref object data, [In, Out, MarshalAs(UnmanagedType.Struct)] ref object rxData, [In] double rxTimeout);
    }
    
    /// <summary>
    /// Dispatch-only event interface with one callback at DispId 1; its matching delegate is
    /// declared just below.
    /// </summary>
    [ComImport()]
    [Guid("95C21666-348C-4CAA-AD80-3BA9D864E066")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _I1WireEvents
    {
        
        /// <summary>
        /// deviceID is a VARIANT, so its concrete type is decided by the COM side.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall|MethodImplOptions.PreserveSig, MethodCodeType=MethodCodeType.Runtime)]
        void OnDevicePresent(
                [MarshalAs(UnmanagedType.Struct)] object deviceID);
    }
    
    /// <summary>
    /// Kept identical in shape to OnDevicePresent so a handler of this type matches the sink
    /// method.
    /// </summary>
    [ComVisible(false)]
    public delegate void _I1WireEvents_OnDevicePresentEventHandler([MarshalAs(UnmanagedType.Struct)] object deviceID);
    
    /// <summary>
    /// The enum SMCANUART_Parity.
    /// </summary>
    public enum SMCANUART_Parity
    {
        /// <summary>
        /// The SMCANUART_Parity_None.
        /// </summary>
        SMCANUART_Parity_None = 0,
        /// <summary>
        /// The SMCANUART_Parity_Even.
        /// </summary>
        SMCANUART_Parity_Even = 1,
        /// <summary>
        /// The SMCANUART_Parity_Odd.
        /// </summary>
        SMCANUART_Parity_Odd = 2,
        /// <summary>
        /// The SMCANUART_Parity_Mark.
        /// </summary>
        SMCANUART_Parity_Mark = 3,
        /// <summary>
        /// The SMCANUART_Parity_Space.
        /// </summary>
        SMCANUART_Parity_Space = 4,
    }
    
    /// <summary>
    /// The enum SMCANUART_TxMode.
    /// </summary>
    public enum SMCANUART_TxMode
    {
        /// <summary>
        /// The SMCANUART_TxMode_Raw.
        /// </summary>
        SMCANUART_TxMode_Raw = 0,
        /// <summary>
        /// The SMCANUART_TxMode_FastIni.
        /// </summary>
        SMCANUART_TxMode_FastIni = 1,
    }
    
    /// <summary>
    /// Base interface of ISMCANUART. Baudrate can be set, while RealBaudrate is get-only and is a
    /// separate property at DispId 2.
    /// </summary>
    [ComImport()]
    [Guid("485A5A00-B385-4FB7-B7DF-0CC4F5D4300B")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IUART
    {
        
        [DispId(1)]
        double Baudrate
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(1)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(1)]
            [param: In]
            set;
        }
        
        [DispId(2)]
        double RealBaudrate
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(2)]
            get;
        }
        
        [DispId(3)]
        double TxDelay
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(3)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(3)]
            [param: In]
            set;
        }
        
        /// <summary>
        /// DispIds 4, 6 and 7 are declared again with the same signatures in ISMCANUART.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ClearRxData();
        
        [DispId(5)]
        uint RxDataLength
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(5)]
            get;
        }
        
        /// <summary>
        /// length and timeout are passed by value; the result comes back as a VARIANT.
        /// </summary>
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        object ReadData([In] uint length, [In] double timeout);
        
        /// <summary>
        /// The data to send goes in as a VARIANT and the call returns an unsigned count from the
        /// COM object.
        /// </summary>
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        uint WriteData([In, MarshalAs(UnmanagedType.Struct)] object data);
        
        [DispId(8)]
        bool TxLineBreak
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(8)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(8)]
            [param: In]
            set;
        }
    }
    
    /// <summary>
    /// A managed interface that inherits another does not inherit its COM vtable slots.
    /// ISMCANUART's own slots hold only the members declared in its body, in order. ClearRxData,
    /// ReadData and WriteData are therefore repeated here with IUART's DispIds so they are callable
    /// through this interface. Inherited members such as Baudrate and TxDelay are still called
    /// through the IUART interface of the same object.
    /// </summary>
    [Guid("97AA0795-4677-4BE7-846A-AA96C32003D5")]
    [ComImport()]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ISMCANUART : IUART
    {
        
        /// <summary>
        /// Hides IUART.ClearRxData and keeps DispId 4, so early- and late-bound calls reach the
        /// same COM member.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ClearRxData();
        
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        object ReadData([In] uint length, [In] double timeout);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(7)]
        uint WriteData([In, MarshalAs(UnmanagedType.Struct)] object data);
        
        /// <summary>
        /// Open and Close use DispIds 10 and 11, which are not used by IUART's declared members.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(10)]
        void Open();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(11)]
        void Close();
        
        /// <summary>
        /// txMode is marshalled as the enum's integer value, for example SMCANUART_TxMode_FastIni
        /// as 1. The uint result is returned as the method value.
        /// </summary>
        [DispId(16)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        uint WriteDataEx([In] SMCANUART_TxMode txMode, [In, MarshalAs(UnmanagedType.Struct)] object data);
    }
    
    /// <summary>
    /// Dispatch-only callback interface. Because the attributes come in a different order from the
    /// other event interfaces, it is easy to miss that it is also IDispatch-only.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("524BD39E-FE37-4C64-81CC-69A4C3281C7B")]
    [ComImport()]
    public interface _IComPortEvents
    {
        
        /// <summary>
        /// Four arguments by DispId 1: the received VARIANT, an unsigned separator sequence index,
        /// a timeout flag and a double timestamp.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall|MethodImplOptions.PreserveSig, MethodCodeType=MethodCodeType.Runtime)]
        void OnDataReceived(
                [MarshalAs(UnmanagedType.Struct)] object data, 
                uint separatorSequenceIndex, 
                bool timeoutFlag, 
                double timestamp);
    }
    
    /// <summary>
    /// Must match OnDataReceived in parameter order and marshalling, including data as a VARIANT,
    /// for handlers to bind.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IComPortEvents_OnDataReceivedEventHandler([MarshalAs(UnmanagedType.Struct)] object data, uint separatorSequenceIndex, bool timeoutFlag, double timestamp);
    
    /// <summary>
    /// The enum MCP2515_OperationMode.
    /// </summary>
    public enum MCP2515_OperationMode
    {
        /// <summary>
        /// The UndefinedMode.
        /// </summary>
        UndefinedMode = 0,
        /// <summary>
        /// The ConfigurationMode.
        /// </summary>
        ConfigurationMode = 1,
        /// <summary>
        /// The NormalMode.
        /// </summary>
        NormalMode = 2,
        /// <summary>
        /// The SleepMode.
        /// </summary>
        SleepMode = 3,
        /// <summary>
        /// The ListenOnlyMode.
        /// </summary>
        ListenOnlyMode = 4,
        /// <summary>
        /// The LoopbackMode.
        /// </summary>
        LoopbackMode = 5,
    }
    
    /// <summary>
    /// Only the members below occupy this interface's own vtable slots, in this order. Members
    /// inherited from ICANPort are reached through that interface.
    /// </summary>
    [Guid("CDFF9446-7293-48A0-9E99-03ECDCA1A11C")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [ComImport()]
    public interface IMCP2515 : ICANPort
    {
        
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool IsBaudrateSupported([In] double value);
        
        /// <summary>
        /// data is passed by reference but marked [In] only. waitForCompletion and timeout are
        /// plain value arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(3)]
        void SendPacket([In] uint id, [In] bool extendedID, [In] bool rtr, [In, MarshalAs(UnmanagedType.Struct)] ref object data, [In] bool waitForCompletion, [In] double timeout);
        
        /// <summary>
        /// Written as an explicit get_ method with SpecialName because C# cannot declare a property
        /// that takes parameters. It is the getter of an indexed Filters property selected by
        /// extendedID and filterIndex.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [SpecialName]
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_Filters([In] bool extendedID, [In] uint filterIndex);
        
        /// <summary>
        /// AddFilter and DeleteFilter take the same extendedID, mask and value triple.
        /// </summary>
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AddFilter([In] bool extendedID, [In] uint mask, [In] uint value);
        
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void DeleteFilter([In] bool extendedID, [In] uint mask, [In] uint value);
        
        /// <summary>
        /// Without PreserveSig, a failed HRESULT becomes an exception, and the bool is the method's
        /// return value. The five out parameters are filled from the COM call.
        /// </summary>
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool PopRxPacket(out uint id, out bool extendedID, out bool rtr, [MarshalAs(UnmanagedType.Struct)] out object data, out byte filterIndex);
        
        /// <summary>
        /// Takes an id with its extendedID flag and returns the result as a single VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object PopRxPacketsByID([In] uint id, [In] bool extendedID);
        
        /// <summary>
        /// ClearRxPackets and Reset take no arguments and return nothing. Failures surface as
        /// exceptions from the translated HRESULT.
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ClearRxPackets();
        
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Reset();
    }
}
