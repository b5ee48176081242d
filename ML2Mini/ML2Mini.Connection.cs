using CarAPILib;
using DiscoAPILib;
using ServiceAPILib;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ML2Mini
{
    public partial class ML2Mini : Form
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConnectClick(object sender, EventArgs args)
        {
            try
            {
                elapsedLabel.Text = "";
                if (iEpQXNl2bSNaBZmo3BZ(ecuComboBox) == null)
                {
                    MessageBox.Show(ResourceStrings.StringTable.GetString(16758));
                }
                else if (!o6yXqHlmVpmurX9Uajn(oCarAPIUtilities))
                {
                    ConnectEcu((ECUHelper.ECUType)Qw6x0EluRyjG2KL4lsx((ComboBoxItem)iEpQXNl2bSNaBZmo3BZ(ecuComboBox)));
                }
                else
                {
                    Disconnect();
                }
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ConnectEcu(ECUHelper.ECUType ecuType)
        {
            DiscoAPILib.IDevice device = new CoDiscoAPIClass();
            string deviceName = ResourceStrings.StringTable.GetString(16318);
            string deviceOptions = ResourceStrings.StringTable.GetString(16332);
            if (device.InitEx(ref deviceName, ref deviceOptions, (DiscoAPILib.DeviceOpenMode)2, (DiscoAPILib.DeviceUpdateMode)0))
            {
                byte[] deviceId = (byte[])BIjFFolEgl2oaXJ2HC0(device);
                ojOgDXldtTCnjljAJF8(device);
                CoSenselockUtilityClass senselock = new CoSenselockUtilityClass();
                try
                {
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
            ecuHelper = CreateEcuHelper(ecuType);
            if (ecuHelper == null)
            {
                rd6ZwLlrCO1LF9Ki3pj(ResourceStrings.StringTable.GetString(16814));
                return false;
            }
            if (!Smy164ls3AaRTtmHbQF(oCarAPIUtilities, (CarAPILib.DeviceType)5, ResourceStrings.StringTable.GetString(16318), ResourceStrings.StringTable.GetString(16332)))
            {
                rd6ZwLlrCO1LF9Ki3pj(ResourceStrings.StringTable.GetString(16876));
                return false;
            }
            try
            {
                if (!KPF8nKlieneIR038xki(ecuHelper, oCarAPIUtilities))
                {
                    rd6ZwLlrCO1LF9Ki3pj(ResourceStrings.StringTable.GetString(16928));
                    UIOGvBlxQ9X4hJOdemW(oCarAPIUtilities);
                    return false;
                }
                connectionControl = (CarAPILib.IConnectionControl)WrrrYVloRUUhHpsmO2j(fB7QF6lfhoNpVtRoNlM(oCarAPIUtilities.protocolManager));
                sequenceExecutor = (CarAPILib.CoSequenceExecutor)wgr66LlnbIi3ypyhKLV(uDhDEylHc8WH9A4Vp2E(connectionControl));
                uiLZn2QeBR();
                L1pZkoJBle();
                if (!hlpVUmlclD8UB5Hu7id(connectionControl))
                {
                    return false;
                }
            }
            catch (Exception)
            {
                rd6ZwLlrCO1LF9Ki3pj(ResourceStrings.StringTable.GetString(17004));
                UIOGvBlxQ9X4hJOdemW(oCarAPIUtilities);
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Disconnect()
        {
            oUpcnylNLdFxOLXiMqk(WrrrYVloRUUhHpsmO2j(fB7QF6lfhoNpVtRoNlM(oCarAPIUtilities.protocolManager)));
            while (Kwln3clLCMLDbTsL1bW(connectionControl) != (CarAPILib.ConnectionState)6)
            {
                E49EnllV8tD6n2uTLUF(10);
            }
            CvkZLQ436a();
            lmCZ7Hmq6K();
            connectionControl = null;
            ecuHelper = null;
            UIOGvBlxQ9X4hJOdemW(oCarAPIUtilities);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SyncEntries()
        {
            int[] keys = ecuSessions.Keys.ToArray();
            for (int index = 0; index < keys.Length; index++)
            {
                int key = keys[index];
                ResponseEntry entry = ecuSessions[key];
                aIGQxWl0nwcVBDlkZmo(entry.response, ResourceStrings.StringTable.GetString(17124));
                entry.data = null;
                ecuSessions[key] = entry;
            }
            SetFormField("");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportEntries()
        {
            string text = ResourceStrings.StringTable.GetString(17134);
            ResponseEntry[] entries = ecuSessions.Values.ToArray();
            for (int index = 0; index < entries.Length; index++)
            {
                ResponseEntry entry = entries[index];
                if (entry.data == null)
                {
                    continue;
                }
                if (IhtSOmlqEq0Bu87D74Q(entry.response))
                {
                    JZB3xal8dVhtx9SH95W(entry.response, ResourceStrings.StringTable.GetString(17124));
                }
                string value = entry.data.ToString();
                if (R67MhhlptTtN3K7Rnhh(value, ResourceStrings.StringTable.GetString(17174)) == 0)
                {
                    object[] parts = new object[4];
                    parts[0] = THQvcQlPCH8PGtTdkiN(ahq7QXlIekKyr6ZEOAl(value, 2), 16);
                    parts[1] = ResourceStrings.StringTable.GetString(17182);
                    parts[2] = value;
                    parts[3] = ResourceStrings.StringTable.GetString(17190);
                    value = string.Concat(parts);
                }
                string[] line = new string[6];
                line[0] = text;
                line[1] = ResourceStrings.StringTable.GetString(17196);
                line[2] = (string)wlxfyJl52l3gr0t3Vfq(entry.response);
                line[3] = ResourceStrings.StringTable.GetString(17216);
                line[4] = value;
                line[5] = ResourceStrings.StringTable.GetString(17238);
                text = string.Concat(line);
            }
            text = text + ResourceStrings.StringTable.GetString(17262);
            SetFormField(text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetEntryValue(int key, object value, double time)
        {
            if (ecuSessions[key].data == value)
            {
                return;
            }
            ResponseEntry entry = ecuSessions[key];
            entry.data = value;
            ecuSessions[key] = entry;
            this.Invoke(new MethodInvoker(MNquVhXLN0));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateProgress(CarAPILib.ConnectionState state, double progress)
        {
            ConnectionProgressHandler handler = new ConnectionProgressHandler();
            handler.connectionState = state;
            handler.progress = progress;
            handler.owner = this;
            this.Invoke(new MethodInvoker(handler.ReportProgress));
        }

        #region proxies
        private void uiLZn2QeBR() { connectionControl.OnConnectionStateChanged += UpdateProgress; connectionControl.Exchange.OnExchangeStep += UpdateStepProgress; connectionControl.Exchange.OnExchangeComplete += ReportCompletion; }
        private void L1pZkoJBle() { foreach (ECUConfiguratorLib.CoResponseParameter p in oCarAPIUtilities.protocolManager.Protocol.ResponseParameters) ecuSessions[p.Id] = new ResponseEntry { response = p }; sequenceExecutor.OnValueChanged += SetEntryValue; }
        private void CvkZLQ436a() { connectionControl.OnConnectionStateChanged -= UpdateProgress; connectionControl.Exchange.OnExchangeStep -= UpdateStepProgress; connectionControl.Exchange.OnExchangeComplete -= ReportCompletion; }
        private void lmCZ7Hmq6K() { sequenceExecutor.OnValueChanged -= SetEntryValue; ecuSessions.Clear(); }
        private void MNquVhXLN0() => ExportEntries();
        internal static object iEpQXNl2bSNaBZmo3BZ(object comboBox) => ((ComboBox)comboBox).SelectedItem;
        internal static object Qw6x0EluRyjG2KL4lsx(object item) => ((ComboBoxItem)item).Value;
        internal static bool o6yXqHlmVpmurX9Uajn(object utilities) => ((CarAPIUtilities.CarAPIUtilities)utilities).IsConnected;
        internal static void UIOGvBlxQ9X4hJOdemW(object utilities) => ((CarAPIUtilities.CarAPIUtilities)utilities).CloseDevice();
        internal static bool Smy164ls3AaRTtmHbQF(object utilities, CarAPILib.DeviceType type, object name, object parameter) => ((CarAPIUtilities.CarAPIUtilities)utilities).OpenDevice(type, (string)name, (string)parameter);
        internal static object BIjFFolEgl2oaXJ2HC0(object device) => ((DiscoAPILib.IDevice)device).GUID;
        internal static void ojOgDXldtTCnjljAJF8(object device) => ((DiscoAPILib.IDevice)device).Uninit();
        internal static bool siqGo2lSJHbvY5kyy7s(object senselock, object deviceId) => ((CoSenselockUtilityClass)senselock).Open(deviceId);
        internal static void rrp5nmlCmJ8xLRJXBpb(object senselock) => ((CoSenselockUtilityClass)senselock).Close();
        internal static DialogResult rd6ZwLlrCO1LF9Ki3pj(object text) => MessageBox.Show((string)text);
        internal static bool KPF8nKlieneIR038xki(object helper, object utilities) => ((ECUHelper)helper).Initialize((CarAPIUtilities.CarAPIUtilities)utilities);
        internal static object fB7QF6lfhoNpVtRoNlM(object manager) => ((CarAPILib.IProtocolManager)manager).PrioritySender;
        internal static object WrrrYVloRUUhHpsmO2j(object sender) => ((CarAPILib.IPrioritySender)sender).ConnectionControl;
        internal static object uDhDEylHc8WH9A4Vp2E(object connection) => ((CarAPILib.IConnectionControl)connection).Exchange;
        internal static object wgr66LlnbIi3ypyhKLV(object exchange) => ((CarAPILib.IExchange)exchange).SequenceExecutor;
        internal static bool hlpVUmlclD8UB5Hu7id(object connection) => ((CarAPILib.IConnectionControl)connection).Connect();
        internal static void oUpcnylNLdFxOLXiMqk(object connection) => ((CarAPILib.IConnectionControl)connection).Disconnect();
        internal static CarAPILib.ConnectionState Kwln3clLCMLDbTsL1bW(object connection) => ((CarAPILib.IConnectionControl)connection).state;
        internal static void E49EnllV8tD6n2uTLUF(int milliseconds) => System.Threading.Thread.Sleep(milliseconds);
        internal static void aIGQxWl0nwcVBDlkZmo(object response, object text) => ((ECUConfiguratorLib.CoResponseParameter)response).Value = (string)text;
        internal static void JZB3xal8dVhtx9SH95W(object response, object text) => ((ECUConfiguratorLib.CoResponseParameter)response).Value = (string)text;
        internal static bool IhtSOmlqEq0Bu87D74Q(object response) => ((ECUConfiguratorLib.CoResponseParameter)response).IsEmpty;
        internal static object wlxfyJl52l3gr0t3Vfq(object response) => ((ECUConfiguratorLib.CoResponseParameter)response).Name;
        internal static int R67MhhlptTtN3K7Rnhh(object text, object value) => ((string)text).IndexOf((string)value);
        internal static object ahq7QXlIekKyr6ZEOAl(object text, int start) => ((string)text).Substring(start);
        internal static long THQvcQlPCH8PGtTdkiN(object text, int fromBase) => Convert.ToInt64((string)text, fromBase);
        #endregion
    }
}
