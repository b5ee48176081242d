/*
 * Opens, closes and checks a vehicle diagnostics connection by creating one of four device
 * objects, attaching it to a protocol manager and that manager's security manager, and reading
 * battery voltage through a power-management interface. OpenDevice picks an attach routine by
 * device type; each routine fills diagDevice and securityDiagDevice, and only the ScanMaster CAN
 * routine fills powerManager. CloseDevice undoes this in two steps: first the power pointer and
 * the manager attachments, then the device objects themselves. CheckPowerSupply keeps the last
 * logged voltage in a field between calls. The internal static helpers cast their object arguments
 * to the library interfaces and forward one call each, so an argument of the wrong type throws
 * InvalidCastException.
 */
using CarAPILib;
using ServiceAPILib;

namespace CarAPIUtilities
{
    public partial class CarAPIUtilities
    {        
        /// <summary>
        /// Device used for protocol traffic; whether it is set is all that DeviceOpened and
        /// IsConnected look at.
        /// </summary>
        public CarAPILib.IDiagnosticsDevice diagDevice;

        /// <summary>
        /// Device handed to the security manager; on the SM CAN and ScanMaster CAN paths it is the
        /// same object as diagDevice, on the COM and ELM327 paths it is a separate SM CAN device.
        /// </summary>
        public CarAPILib.IDiagnosticsDevice securityDiagDevice;

        public CoProtocolManager protocolManager;

        /// <summary>
        /// Set only by the ScanMaster CAN attach path; DetachDiagnostics hands it back through
        /// diagDevice and clears it.
        /// </summary>
        public CarAPILib.IPowerManagment powerManager;

        private CoLogHelper logger;

        /// <summary>
        /// Baseline voltage for jump detection: the first reading, then the value at the last
        /// logged jump; -1 from the constructor means no reading yet.
        /// </summary>
        private double fPrevBattValue;

        #region Attach/Detach
        /// <summary>
        /// Reports only whether diagDevice is set, not whether the managers accepted it.
        /// </summary>
        public bool DeviceOpened()
        {
            if (diagDevice == null)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Order matters: DetachDiagnostics releases the power pointer through diagDevice, which
        /// detachDevice then detaches and nulls.
        /// </summary>
        public void CloseDevice()
        {
            DetachDiagnostics();

            detachDevice();
        }

        public bool IsConnected
        {
            get { return DeviceOpened(); }
        }

        public bool OpenDevice(DeviceType deviceType, string deviceName, string deviceParameter)
        {
            bool attached;
            switch (deviceType)
            {
                case DeviceType.dvSMCAN: attached = AttachDiagnosticsDeviceToDiagCAN(deviceName, deviceParameter); break;
                case DeviceType.dvCOM: attached = AttachDiagnosticsDeviceToCOM(deviceName, deviceParameter); break;
                case DeviceType.dvELM327: attached = AttachDiagnosticsDeviceToELM327(deviceName, deviceParameter); break;
                case DeviceType.dvScanMasterCAN: attached = AttachDiagnosticsDeviceToScanMasterCAN(deviceName, deviceParameter); break;
                // Unknown device types return false without touching any field.
                default: return false;
            }
            if (!attached)
            {
                return false;
            }
            // The || short-circuits, so the security manager is attached only if the protocol
            // manager accepted diagDevice; either failure tears the whole connection down through
            // CloseDevice.
            if (!AttachDiagnosticsToProtocolManager(protocolManager, diagDevice) || !AttachDiagnosticsToSecurityManager(GetSecurityManager(protocolManager), securityDiagDevice))
            {
                CloseDevice();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Works with no device open as well; the power pointer is released only when one was
        /// caught.
        /// </summary>
        public void DetachDiagnostics()
        {
            if (powerManager != null)
            {
                ReleaseDevicePointer(diagDevice, DeviceFunctionality.dfPowerManagement, powerManager);
                powerManager = null;
            }
            DetachProtocolDiagnostics(protocolManager);
            DetachSecurityDiagnostics(GetSecurityManager(protocolManager));
        }

        public object GetErrorDescription()
        {
            return protocolManager.ErrorDescription;
        }
        #endregion

        #region power-management
        /// <summary>
        /// Returns an empty string when no device is open or the OBD channel gives no value;
        /// otherwise a status text followed by the formatted voltage and a suffix.
        /// </summary>
        public string CheckPowerSupply()
        {
            string result = "";
            
            if ((DeviceOpened() == false))
            {
                return "";
            }

            object _adcValue = null;
            _adcValue = GetAdcValue(powerManager, "OBD");
            if ((_adcValue == null))
            {
                return "";
            }

            // Unboxing needs the channel to return a boxed double; any other boxed type throws
            // InvalidCastException here.
            double _fBattValue = (double)_adcValue;
            result = (string)ConcatStrings(_fBattValue.ToString(ResourceStrings.StringTable.GetString(25706)), ResourceStrings.StringTable.GetString(25714));

            // The first reading only seeds the baseline, so it can never be logged as a jump.
            if ((fPrevBattValue < 0))
            {
                fPrevBattValue = _fBattValue;
            }

            // The baseline moves only when a jump is logged, so slow drift adds up: with baseline
            // 12.5, readings of 12.6 and 12.7 pass silently, but 12.75 differs by 0.25, is logged,
            // and becomes the new baseline.
            if ((0.2 < AbsoluteValue(_fBattValue - fPrevBattValue)))
            {
                PostLogString(logger, LogStringType.lstLogTimeStamp, ConcatStrings("Power Supply Behavior Abnormal. Either an insufficient battery capacity or bad chassis ground.", result));
                fPrevBattValue = _fBattValue;
            }

            // Both limits are exclusive: exactly 12.0 V or 14.0 V takes the normal branch.
            if ((12.0 > _fBattValue))
            {
                result = (string)ConcatStrings("Power Supply Problem : VMEASURE2(battery terminals)<12V", result);
            }
            else
            {
                if ((14.0 < _fBattValue))
                {
                    result = (string)ConcatStrings("Power Supply Problem : VMEASURE2(battery terminals)>14V", result);
                }
                else
                {
                    result = (string)ConcatStrings(ResourceStrings.StringTable.GetString(25910), result);
                }
            }
            
            return result;
        }
        #endregion
        
        #region constructor
        /// <summary>
        /// Creates the protocol manager and logger up front, so OpenDevice and the detach calls can
        /// reach them before any device exists.
        /// </summary>
        public CarAPIUtilities()
        {
            protocolManager = new CoProtocolManagerClass();
            logger = new CoLogHelperClass();
            fPrevBattValue = -1;
        }
        #endregion

        /// <summary>
        /// Detaches and clears each device field that is set, so it also works after a partial
        /// attach where only one of the two is set.
        /// </summary>
        private void detachDevice()
        {
            if (diagDevice != null)
            {
                DetachDeviceHelper(diagDevice);
                diagDevice = null;
            }

            if (securityDiagDevice != null)
            {
                DetachDeviceHelper(securityDiagDevice);
                securityDiagDevice = null;
            }
        }
        
        /// <summary>
        /// Uses one SM CAN device for both roles unless a security device already exists. If
        /// AttachDevice returns false, both fields are cleared without calling DetachDevice; if
        /// DiagCAN cannot be opened or anything throws, detachDevice undoes the attach.
        /// </summary>
        private bool AttachDiagnosticsDeviceToDiagCAN(string deviceName, string deviceParameter)
        {
            try
            {
                diagDevice = new CoDiagnosticsDevice_SMClass();
                if (securityDiagDevice == null)
                {
                    securityDiagDevice = diagDevice;
                }

                if (CallAttachDevice(diagDevice, DeviceType.dvSMCAN, deviceName, deviceParameter) == false)
                {
                    diagDevice = null;
                    securityDiagDevice = null;
                    return false;
                }

                if (IsFunctionalityAvailable(diagDevice, DeviceFunctionality.dfDiagCAN) == false)
                {
                    detachDevice();
                    return false;
                }

                OpenFunctionality(diagDevice, DeviceFunctionality.dfDiagCAN);
            }
            catch (System.Exception)
            {
                detachDevice();
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// A separate SM CAN device is attached first to serve the security manager, using resource
        /// string 16332 as both name and parameter; if that fails, the user sees a message box and
        /// the COM device is never created.
        /// </summary>
        private bool AttachDiagnosticsDeviceToCOM(string deviceName, string deviceParameter)
        {
            try
            {
                if (securityDiagDevice == null)
                {
                    securityDiagDevice = new CoDiagnosticsDevice_SMClass();
                    if (CallAttachDevice(securityDiagDevice, DeviceType.dvSMCAN, ResourceStrings.StringTable.GetString(16332), ResourceStrings.StringTable.GetString(16332)) == false)
                    {
                        securityDiagDevice = null;
                        ShowMessage(ResourceStrings.StringTable.GetString(25564));
                        return false;
                    }
                }

                diagDevice = new CoDiagnosticsDevice_COMClass();
                // deviceParameter is not passed on; the COM device is attached with an empty
                // parameter.
                if (CallAttachDevice(diagDevice, DeviceType.dvCOM, deviceName, "") == false)
                {
                    detachDevice();
                    return false;
                }

                if (IsFunctionalityAvailable(diagDevice, DeviceFunctionality.dfDiagCAN) == false)
                {
                    detachDevice();
                    return false;
                }

                OpenFunctionality(diagDevice, DeviceFunctionality.dfDiagCAN);
            }
            catch (System.Exception)
            {
                detachDevice();
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Follows the same sequence as the COM path, but with the ELM327 device and the DiagELM327
        /// functionality.
        /// </summary>
        private bool AttachDiagnosticsDeviceToELM327(string deviceName, string deviceParameter)
        {
            try
            {
                if (securityDiagDevice == null)
                {
                    securityDiagDevice = new CoDiagnosticsDevice_SMClass();
                    if (CallAttachDevice(securityDiagDevice, DeviceType.dvSMCAN, ResourceStrings.StringTable.GetString(16332), ResourceStrings.StringTable.GetString(16332)) == false)
                    {
                        securityDiagDevice = null;
                        ShowMessage(ResourceStrings.StringTable.GetString(25564));
                        return false;
                    }
                }

                diagDevice = new CoDiagnosticsDevice_ELM327Class();
                if (CallAttachDevice(diagDevice, DeviceType.dvELM327, deviceName, "") == false)
                {
                    detachDevice();
                    return false;
                }

                if (IsFunctionalityAvailable(diagDevice, DeviceFunctionality.dfDiagELM327) == false)
                {
                    detachDevice();
                    return false;
                }

                OpenFunctionality(diagDevice, DeviceFunctionality.dfDiagELM327);
            }
            catch (System.Exception)
            {
                detachDevice();
                return false;
            }

            return true;
        }
        
        private bool AttachDiagnosticsDeviceToScanMasterCAN(string deviceName, string deviceParameter)
        {
            try
            {
                // Rejects any device name other than resource string 16318 before any field is
                // changed.
                if (AreStringsDifferent(ResourceStrings.StringTable.GetString(16318), deviceName))
                {
                    return false;
                }

                diagDevice = new CoDiagnosticsDevice_ScanMasterCANClass();
                if (securityDiagDevice == null)
                {
                    securityDiagDevice = diagDevice;
                }

                if (CallAttachDevice(diagDevice, DeviceType.dvScanMasterCAN, deviceName, deviceParameter) == false)
                {
                    diagDevice = null;
                    securityDiagDevice = null;
                    return false;
                }

                // Unlike the other paths, no functionality is opened here; instead the
                // power-management pointer is caught, and CheckPowerSupply later reads voltage
                // from it.
                powerManager = (CarAPILib.IPowerManagment)CatchDevicePointer(diagDevice, DeviceFunctionality.dfPowerManagement);
            }
            catch (System.Exception)
            {
                detachDevice();
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// deviceName and deviceParameter are cast to string, so non-string objects throw
        /// InvalidCastException, while null passes through to AttachDevice.
        /// </summary>
        internal static bool CallAttachDevice(object device, CarAPILib.DeviceType deviceType, object deviceName, object deviceParameter)
        {
            return ((CarAPILib.IDiagnosticsDevice)device).AttachDevice(deviceType, (string)deviceName, (string)deviceParameter);
        }
        
        /// <summary>
        /// string.Concat treats a null part as empty, so the result is never null.
        /// </summary>
        internal static object ConcatStrings(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }
        
        /// <summary>
        /// Blocks the calling thread until the user closes the message box.
        /// </summary>
        internal static System.Windows.Forms.DialogResult ShowMessage(object text)
        {
            return System.Windows.Forms.MessageBox.Show((string)text);
        }

        internal static object GetSecurityManager(object manager)
        {
            return ((CarAPILib.IProtocolManager)manager).SecurityManager;
        }
        
        internal static bool AttachDiagnosticsToSecurityManager(object manager, object device)
        {
            return ((CarAPILib.ISecurityManager)manager).AttachDiagnostics((CarAPILib.IDiagnosticsDevice)device);
        }
        
        internal static bool AttachDiagnosticsToProtocolManager(object manager, object device)
        {
            return ((CarAPILib.IProtocolManager)manager).AttachDiagnostics((CarAPILib.IDiagnosticsDevice)device);
        }
        
        internal static void DetachDeviceHelper(object device)
        {
            ((CarAPILib.IDiagnosticsDevice)device).DetachDevice();
        }

        internal static void ReleaseDevicePointer(object device, CarAPILib.DeviceFunctionality functionality, object pointer)
        {
            ((CarAPILib.IDiagnosticsDevice)device).ReleaseInternalDevicePointer(functionality, pointer);
        }

        internal static void DetachProtocolDiagnostics(object manager)
        {
            ((CarAPILib.IProtocolManager)manager).DetachDiagnostics();
        }
        
        internal static void DetachSecurityDiagnostics(object manager)
        {
            ((CarAPILib.ISecurityManager)manager).DetachDiagnostics();
        }
        
        internal static bool IsFunctionalityAvailable(object device, CarAPILib.DeviceFunctionality functionality)
        {
            return ((CarAPILib.IDiagnosticsDevice)device).IsDeviceFunctionalityAvailableForOpening(functionality);
        }
        
        internal static void OpenFunctionality(object device, CarAPILib.DeviceFunctionality functionality)
        {
            ((CarAPILib.IDiagnosticsDevice)device).OpenDeviceFunctionality(functionality);
        }

        /// <summary>
        /// Uses string inequality, so the comparison is ordinal and case-sensitive, and two nulls
        /// count as equal.
        /// </summary>
        internal static bool AreStringsDifferent(object first, object second)
        {
            return (string)first != (string)second;
        }
        
        /// <summary>
        /// DetachDiagnostics later returns this pointer through ReleaseDevicePointer with the same
        /// dfPowerManagement value.
        /// </summary>
        internal static object CatchDevicePointer(object device, CarAPILib.DeviceFunctionality functionality)
        {
            return ((CarAPILib.IDiagnosticsDevice)device).CatchInternalDevicePointer(functionality);
        }

        /// <summary>
        /// The channel name is cast to string before it reaches GetADCValue; the result comes back
        /// boxed and unconverted.
        /// </summary>
        internal static object GetAdcValue(object manager, object channel)
        {
            return ((CarAPILib.IPowerManagment)manager).GetADCValue((string)channel);
        }

        internal static double AbsoluteValue(double value)
        {
            return System.Math.Abs(value);
        }

        internal static void PostLogString(object logHelper, ServiceAPILib.LogStringType type, object text)
        {
            ((ServiceAPILib.ILogHelper)logHelper).PostString(type, (string)text);
        }
    }
}
