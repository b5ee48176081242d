/*
 * Connects the form to a selected engine control unit through a CarAPI device, tears that
 * connection down again, and turns the values the unit reports into a text block shown on the
 * form. A connect click calls ConnectEcu when no device is connected and Disconnect otherwise.
 * ConnectEcu checks a Senselock key against the GUID of a Disco device, builds the type-specific
 * ECUHelper, and opens the ScanMaster CAN device. It then initializes the helper, caches
 * connectionControl and sequenceExecutor, subscribes events and calls Connect. Reported values
 * arrive in SetEntryValue, which stores them in responseEntries and has ExportEntries rebuild the
 * text on the form's thread.
 */
using CarAPILib;
using DiscoAPILib;
using ServiceAPILib;
using System;
using System.Linq;
using System.Windows.Forms;

namespace ML2Mini
{
    public partial class ML2Mini : Form
    {
        /// <summary>
        /// Acts as a connect/disconnect toggle keyed on the device state. Every exception from the
        /// chosen path is shown as a message box, and the bool returned by ConnectEcu is not used.
        /// </summary>
        private void OnConnectClick(object sender, EventArgs args)
        {
            try
            {
                elapsedLabel.Text = "";
                if (GetSelectedItem(ecuComboBox) == null)
                {
                    MessageBox.Show(ResourceStrings.StringTable.GetString(16758));
                }
                else if (!IsDeviceConnected(oCarAPIUtilities))
                {
                    // The selected item must be a ComboBoxItem whose Value is an
                    // ECUHelper.ECUType; any other item type throws InvalidCastException, which
                    // the catch below reports.
                    ConnectEcu((ECUHelper.ECUType)GetItemValue(GetSelectedItem(ecuComboBox)));
                }
                else
                {
                    Disconnect();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns true once Connect succeeds; each failure shows its own message through
        /// rd6ZwLlrCO1LF9Ki3pj and returns false.
        /// </summary>
        private bool ConnectEcu(ECUHelper.ECUType ecuType)
        {
            DiscoAPILib.IDevice device = new CoDiscoAPIClass();
            string deviceName = ResourceStrings.StringTable.GetString(16318);
            string deviceOptions = ResourceStrings.StringTable.GetString(16332);
            // The Senselock check runs only when InitEx succeeds; if it fails, execution skips the
            // whole check and goes on to create the helper.
            if (device.InitEx(ref deviceName, ref deviceOptions, (DiscoAPILib.DeviceOpenMode)2, (DiscoAPILib.DeviceUpdateMode)0))
            {
                // The GUID is read before Uninit releases the device, and that GUID is what the
                // key check receives.
                byte[] deviceId = (byte[])BIjFFolEgl2oaXJ2HC0(device);
                ojOgDXldtTCnjljAJF8(device);
                CoSenselockUtilityClass senselock = new CoSenselockUtilityClass();
                try
                {
                    // Open returning false and Open throwing both stop the connect, each with a
                    // different message. Close is reached only after Open succeeded.
                    if (!siqGo2lSJHbvY5kyy7s(senselock, deviceId))
                    {
                        rd6ZwLlrCO1LF9Ki3pj(ResourceStrings.StringTable.GetString(16338));
                        return false;
                    }
                }
                catch (Exception)
                {
                    rd6ZwLlrCO1LF9Ki3pj(ResourceStrings.StringTable.GetString(16560));
                    return false;
                }
                rrp5nmlCmJ8xLRJXBpb(senselock);
            }
            // The field keeps this helper even if a later step fails; only Disconnect sets it back
            // to null.
            ecuHelper = CreateEcuHelper(ecuType);
            if (ecuHelper == null)
            {
                rd6ZwLlrCO1LF9Ki3pj(ResourceStrings.StringTable.GetString(16814));
                return false;
            }
            // Opens the device with the same string table entries for name and options that InitEx
            // used above.
            if (!OpenDevice(oCarAPIUtilities, CarAPILib.DeviceType.dvScanMasterCAN, ResourceStrings.StringTable.GetString(16318), ResourceStrings.StringTable.GetString(16332)))
            {
                rd6ZwLlrCO1LF9Ki3pj(ResourceStrings.StringTable.GetString(16876));
                return false;
            }
            try
            {
                // A failure here needs only CloseDevice, because no events have been subscribed
                // yet.
                if (!InitializeHelper(ecuHelper, oCarAPIUtilities))
                {
                    rd6ZwLlrCO1LF9Ki3pj(ResourceStrings.StringTable.GetString(16928));
                    CloseDevice(oCarAPIUtilities);
                    return false;
                }
                // Walks protocolManager, PrioritySender, ConnectionControl, Exchange,
                // SequenceExecutor. Both fields must be set before the Subscribe calls, because
                // those methods dereference them.
                connectionControl = (CarAPILib.IConnectionControl)GetConnectionControl(GetPrioritySender(oCarAPIUtilities.protocolManager));
                sequenceExecutor = (CarAPILib.CoSequenceExecutor)GetSequenceExecutor(GetExchange(connectionControl));
                // Subscribing before Connect lets state changes and values raised during the
                // connect itself reach UpdateProgress and SetEntryValue.
                SubscribeConnectionEvents();
                SubscribeResponseValues();
                // A false Connect shows no message. It removes the handlers, empties
                // responseEntries and closes the device.
                if (!ConnectControl(connectionControl))
                {
                    UnsubscribeConnectionEvents();
                    UnsubscribeResponseValues();
                    CloseDevice(oCarAPIUtilities);
                    return false;
                }
            }
            catch (Exception)
            {
                // This path closes the device, but any subscriptions already made stay in place.
                rd6ZwLlrCO1LF9Ki3pj(ResourceStrings.StringTable.GetString(17004));
                CloseDevice(oCarAPIUtilities);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps each ECU type to its helper class. ProtocolSequenceHelper serves the M74_5 family,
        /// M75, Mikas12 and the protected M86 types, while M86_NoProtect gets
        /// SequenceProtocolHelper. Any unlisted type yields null, which ConnectEcu reports as an
        /// error.
        /// </summary>
        private ECUHelper CreateEcuHelper(ECUHelper.ECUType ecuType)
        {
            switch (ecuType)
            {
                case ECUHelper.ECUType.ME17_9_7_VAZ:
                case ECUHelper.ECUType.ME17_9_7_UAZ_M_E3:
                case ECUHelper.ECUType.ME17_9_7_UAZ_ME_E3:
                case ECUHelper.ECUType.ME17_9_7_UAZ_M_ME_E4:
                    return new EcuWriteSequences.EcuWriteSequenceHelper(ecuType);
                case ECUHelper.ECUType.ME17_9_7_Repair:
                    return new EcuDataExchange.EcuProtocolHandler(ecuType);
                case ECUHelper.ECUType.M7_9_7:
                    return new EcuFlashing.FlashWriter(ecuType);
                case ECUHelper.ECUType.EMS3120:
                case ECUHelper.ECUType.EMS3125:
                    return new EcuProgramming.EcuFlashHelper(ecuType);
                case ECUHelper.ECUType.EMS3132:
                    return new EcuProtocol2.EcuSequenceProvider(ecuType);
                case ECUHelper.ECUType.M7_9_8:
                    return new EcuProtocol.EcuWriteProtocol(ecuType);
                case ECUHelper.ECUType.M7_9_8_Repair:
                    return new EcuStorageExchange.EcuStorageHelper(ecuType);
                case ECUHelper.ECUType.ME17_9_71:
                    return new EcuFlashing2.EcuFlashHandler(ecuType);
                case ECUHelper.ECUType.M74_orCAN:
                    return new EcuCanSequences.M74OrCanHelper(ecuType);
                case ECUHelper.ECUType.M74_5:
                case ECUHelper.ECUType.M74_5_CAN:
                case ECUHelper.ECUType.M74_5_Repair:
                case ECUHelper.ECUType.M75:
                case ECUHelper.ECUType.M75_Repair:
                case ECUHelper.ECUType.Mikas12:
                case ECUHelper.ECUType.Mikas12_Repair:
                    return new ProtocolSequences.ProtocolSequenceHelper(ecuType);
                case ECUHelper.ECUType.M86_NoProtect:
                    return new ExchangeProtocol.SequenceProtocolHelper(ecuType);
                case ECUHelper.ECUType.M86_Protect:
                case ECUHelper.ECUType.M86_Protect_Repair:
                    return new ProtocolSequences.ProtocolSequenceHelper(ecuType);
                case ECUHelper.ECUType.Delphi_MR140:
                case ECUHelper.ECUType.Delphi_HV240:
                case ECUHelper.ECUType.Delphi_MR140_Repair:
                case ECUHelper.ECUType.Delphi_HV240_Repair:
                    return new EcuDataWriting.EcuDataWriter(ecuType);
                case ECUHelper.ECUType.Delphi_MT05_opdot2:
                case ECUHelper.ECUType.Delphi_MT05_opdot2_Repair:
                    return new EcuScriptBridge.EcuReadSequenceHelper(ecuType);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Requests the disconnect on a control fetched fresh from protocolManager, but polls the
        /// cached connectionControl every 10 ms. The loop has no timeout and returns only once the
        /// state reaches cnsDisconnected.
        /// </summary>
        private bool Disconnect()
        {
            DisconnectControl(GetConnectionControl(GetPrioritySender(oCarAPIUtilities.protocolManager)));
            while (GetConnectionState(connectionControl) != CarAPILib.ConnectionState.cnsDisconnected)
            {
                Sleep(10);
            }
            // Unsubscribing must come before connectionControl is set to null, since both methods
            // dereference the cached fields. sequenceExecutor keeps its value.
            UnsubscribeConnectionEvents();
            UnsubscribeResponseValues();
            connectionControl = null;
            ecuHelper = null;
            CloseDevice(oCarAPIUtilities);
            return true;
        }

        /// <summary>
        /// Copies the keys into an array first, because writing responseEntries[key] while
        /// enumerating Keys would invalidate the enumerator. Each entry's parameter gets the
        /// placeholder text 17124 and its data is cleared.
        /// </summary>
        private void ResetEntries()
        {
            int[] keys = responseEntries.Keys.ToArray();
            for (int index = 0; index < keys.Length; index++)
            {
                int key = keys[index];
                ResponseEntry entry = responseEntries[key];
                ResetResponseValue(entry.response, ResourceStrings.StringTable.GetString(17124));
                entry.data = null;
                // Writes the modified copy back, so the change is kept even if ResponseEntry is a
                // value type.
                responseEntries[key] = entry;
            }
            SetEcuInformation("");
        }

        /// <summary>
        /// Builds the information text as a header, one line per entry that has data, then a
        /// trailer, and passes it to SetEcuInformation. Lines follow the enumeration order of
        /// responseEntries.
        /// </summary>
        private void ExportEntries()
        {
            string text = ResourceStrings.StringTable.GetString(17134);
            ResponseEntry[] entries = responseEntries.Values.ToArray();
            for (int index = 0; index < entries.Length; index++)
            {
                ResponseEntry entry = entries[index];
                if (entry.data == null)
                {
                    continue;
                }
                // An empty parameter gets the same placeholder text that ResetEntries uses.
                if (IsResponseEmpty(entry.response))
                {
                    SetResponseValue(entry.response, ResourceStrings.StringTable.GetString(17124));
                }
                string value = entry.data.ToString();
                // Only a value starting with string 17174 is expanded. Its text after the first
                // two characters is parsed as hex; for example, a remainder of 1F gives 31. The
                // line then shows 31, string 17182, the original text and string 17190. Non-hex
                // text throws FormatException out of this method.
                if (IndexOf(value, ResourceStrings.StringTable.GetString(17174)) == 0)
                {
                    object[] parts = new object[4];
                    parts[0] = ToInt64(Substring(value, 2), 16);
                    parts[1] = ResourceStrings.StringTable.GetString(17182);
                    parts[2] = value;
                    parts[3] = ResourceStrings.StringTable.GetString(17190);
                    value = string.Concat(parts);
                }
                // Each line is string 17196, the parameter name, string 17216, the value and
                // string 17238, appended to the text built so far.
                string[] line = new string[6];
                line[0] = text;
                line[1] = ResourceStrings.StringTable.GetString(17196);
                line[2] = (string)GetResponseName(entry.response);
                line[3] = ResourceStrings.StringTable.GetString(17216);
                line[4] = value;
                line[5] = ResourceStrings.StringTable.GetString(17238);
                text = string.Concat(line);
            }
            text = text + ResourceStrings.StringTable.GetString(17262);
            SetEcuInformation(text);
        }

        /// <summary>
        /// Handles OnValueChanged. The == compares object references, so an equal value in a new
        /// boxed object still counts as a change. Invoke runs RefreshEntries on the form's thread
        /// and waits for it to finish. The time argument is not read.
        /// </summary>
        private void SetEntryValue(int key, object value, double time)
        {
            if (responseEntries[key].data == value)
            {
                return;
            }
            ResponseEntry entry = responseEntries[key];
            entry.data = value;
            responseEntries[key] = entry;
            this.Invoke(new MethodInvoker(RefreshEntries));
        }

        /// <summary>
        /// Packs the state and progress into a ConnectionProgressHandler, whose ReportProgress then
        /// runs on the form's thread through Invoke.
        /// </summary>
        private void UpdateProgress(CarAPILib.ConnectionState state, double progress)
        {
            ConnectionProgressHandler handler = new ConnectionProgressHandler();
            handler.connectionState = state;
            handler.progress = progress;
            handler.owner = this;
            this.Invoke(new MethodInvoker(handler.ReportProgress));
        }

        #region event wiring and call wrappers
        private void SubscribeConnectionEvents() { connectionControl.OnConnectionStateChanged += UpdateProgress; connectionControl.Exchange.OnExchangeStep += UpdateStepProgress; connectionControl.Exchange.OnExchangeComplete += ReportCompletion; }
        /// <summary>
        /// Creates one entry with null data per response parameter of the current protocol, keyed
        /// by Id, so a repeated Id keeps only the last parameter. It then starts receiving values.
        /// </summary>
        private void SubscribeResponseValues() { foreach (ECUConfiguratorLib.CoResponseParameter p in oCarAPIUtilities.protocolManager.Protocol.ResponseParameters) responseEntries[p.Id] = new ResponseEntry { response = p }; sequenceExecutor.OnValueChanged += SetEntryValue; }
        /// <summary>
        /// Removes exactly the three handlers that SubscribeConnectionEvents adds.
        /// </summary>
        private void UnsubscribeConnectionEvents() { connectionControl.OnConnectionStateChanged -= UpdateProgress; connectionControl.Exchange.OnExchangeStep -= UpdateStepProgress; connectionControl.Exchange.OnExchangeComplete -= ReportCompletion; }
        /// <summary>
        /// Also empties responseEntries, so the next connect starts from the new protocol's
        /// parameters only.
        /// </summary>
        private void UnsubscribeResponseValues() { sequenceExecutor.OnValueChanged -= SetEntryValue; responseEntries.Clear(); }
        private void RefreshEntries() => ExportEntries();
        /// <summary>
        /// These wrappers take object arguments and cast them, so an argument of the wrong type
        /// throws InvalidCastException at the call.
        /// </summary>
        internal static object GetSelectedItem(object comboBox) => ((ComboBox)comboBox).SelectedItem;
        internal static object GetItemValue(object item) => ((ComboBoxItem)item).Value;
        internal static bool IsDeviceConnected(object utilities) => ((CarAPIUtilities.CarAPIUtilities)utilities).IsConnected;
        internal static void CloseDevice(object utilities) => ((CarAPIUtilities.CarAPIUtilities)utilities).CloseDevice();
        internal static bool OpenDevice(object utilities, CarAPILib.DeviceType type, object name, object parameter) => ((CarAPIUtilities.CarAPIUtilities)utilities).OpenDevice(type, (string)name, (string)parameter);
        internal static object BIjFFolEgl2oaXJ2HC0(object device) => ((DiscoAPILib.IDevice)device).GUID;
        internal static void ojOgDXldtTCnjljAJF8(object device) => ((DiscoAPILib.IDevice)device).Uninit();
        internal static bool siqGo2lSJHbvY5kyy7s(object senselock, object deviceId) => ((CoSenselockUtilityClass)senselock).Open(deviceId);
        internal static void rrp5nmlCmJ8xLRJXBpb(object senselock) => ((CoSenselockUtilityClass)senselock).Close();
        /// <summary>
        /// Shows every connect failure message in ConnectEcu.
        /// </summary>
        internal static DialogResult rd6ZwLlrCO1LF9Ki3pj(object text) => MessageBox.Show((string)text);
        internal static bool InitializeHelper(object helper, object utilities) => ((ECUHelper)helper).Initialize((CarAPIUtilities.CarAPIUtilities)utilities);
        internal static object GetPrioritySender(object manager) => ((CarAPILib.IProtocolManager)manager).PrioritySender;
        internal static object GetConnectionControl(object sender) => ((CarAPILib.IPrioritySender)sender).ConnectionControl;
        internal static object GetExchange(object connection) => ((CarAPILib.IConnectionControl)connection).Exchange;
        internal static object GetSequenceExecutor(object exchange) => ((CarAPILib.IExchange)exchange).SequenceExecutor;
        internal static bool ConnectControl(object connection) => ((CarAPILib.IConnectionControl)connection).Connect();
        internal static void DisconnectControl(object connection) => ((CarAPILib.IConnectionControl)connection).Disconnect();
        internal static CarAPILib.ConnectionState GetConnectionState(object connection) => ((CarAPILib.IConnectionControl)connection).state;
        /// <summary>
        /// Blocks the calling thread, which in Disconnect is the thread that handled the click.
        /// </summary>
        internal static void Sleep(int milliseconds) => System.Threading.Thread.Sleep(milliseconds);
        internal static void ResetResponseValue(object response, object text) => ((ECUConfiguratorLib.CoResponseParameter)response).Value = (string)text;
        internal static void SetResponseValue(object response, object text) => ((ECUConfiguratorLib.CoResponseParameter)response).Value = (string)text;
        internal static bool IsResponseEmpty(object response) => ((ECUConfiguratorLib.CoResponseParameter)response).IsEmpty;
        internal static object GetResponseName(object response) => ((ECUConfiguratorLib.CoResponseParameter)response).Name;
        /// <summary>
        /// Uses string.IndexOf(string), which compares with the current culture.
        /// </summary>
        internal static int IndexOf(object text, object value) => ((string)text).IndexOf((string)value);
        internal static object Substring(object text, int start) => ((string)text).Substring(start);
        /// <summary>
        /// With base 16, Convert.ToInt64 reads a full 16-digit value as two's complement, so
        /// FFFFFFFFFFFFFFFF gives -1, and any non-hex character throws FormatException.
        /// </summary>
        internal static long ToInt64(object text, int fromBase) => Convert.ToInt64((string)text, fromBase);
        #endregion
    }
}
