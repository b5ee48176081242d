using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CarAPILib;
using Xunit;
using ST = ResourceStrings.StringTable;
using T = ML2Mini.ECUHelper.ECUType;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ML2Mini.Tests
{
    /// <summary>The window's jobs, through its own handlers; dialogs are answered as they open.</summary>
    public class WindowTests
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        // Mono's file dialog opens on the folder it showed last, or on the desktop once that folder is gone (these tests delete theirs), and hangs without a desktop folder.
        static WindowTests() => Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop, Environment.SpecialFolderOption.Create));

        static object Call(object o, string name, params object[] args) => o.GetType().GetMethod(name, Any).Invoke(o, args);
        static object Get(object o, string name) => typeof(ML2Mini).GetField(name, Any)?.GetValue(o) ?? o.GetType().GetField(name, Any).GetValue(o);
        static TC Ctl<TC>(object o, string name) => (TC)o.GetType().GetField(name, Any).GetValue(o);
        static void Set(object o, string name, object value) => typeof(ML2Mini).GetField(name, Any).SetValue(o, value);

        static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        static Action<Form> Answer(DialogResult result, List<string> texts = null) => f =>
        {
            texts?.Add((string)f.GetType().GetField("msgbox_text", Any)?.GetValue(f) ?? f.Text);
            f.DialogResult = result;
        };

        /// <summary>Fills a file dialog's name and presses its Save/Open button.</summary>
        static Action<Form> File(string path) => f =>
        {
            All(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            All(f).OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
        };

        /// <summary>Runs the job, answering each modal dialog in turn; the job may wait with Until.</summary>
        static void Run(Action job, params Action<Form>[] answers)
        {
            Queue<Action<Form>> queue = new Queue<Action<Form>>(answers);
            HashSet<Form> seen = new HashSet<Form>();
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                        if (f.Modal && f.Visible && queue.Count > 0 && seen.Add(f))
                            queue.Dequeue()(f);
                };
                timer.Start();
                job();
                Until(() => queue.Count == 0);
            }
            Assert.Empty(queue);
        }

        static void Until(Func<bool> done)
        {
            for (DateTime end = DateTime.Now.AddSeconds(60); !done() && DateTime.Now < end; Thread.Sleep(2))
                Application.DoEvents();
        }

        static CarAPIUtilities.CarAPIUtilities Api => (CarAPIUtilities.CarAPIUtilities)Get(null, "oCarAPIUtilities");

        /// <summary>The window as ConnectEcu leaves it after the Senselock check: helper, adapter, protocol, connection.</summary>
        static ML2Mini Connected(T type)
        {
            ML2Mini w = new ML2Mini();
            w.Show();
            ECUHelper helper = (ECUHelper)Call(w, "CreateEcuHelper", type);
            Set(w, "ecuHelper", helper);
            Assert.True(ML2Mini.OpenDevice(Api, DeviceType.dvScanMasterCAN, ST.GetString(16318), ST.GetString(16332)));
            Assert.True(ML2Mini.InitializeHelper(helper, Api));
            object connection = ML2Mini.GetConnectionControl(ML2Mini.GetPrioritySender(Api.protocolManager));
            Set(null, "connectionControl", connection);
            Set(null, "sequenceExecutor", ML2Mini.GetSequenceExecutor(ML2Mini.GetExchange(connection)));
            Call(w, "SubscribeConnectionEvents");
            Call(w, "SubscribeResponseValues");
            Assert.True(ML2Mini.ConnectControl(connection));
            Until(() => Ctl<Label>(w, "statusLabel").Text == "Connected to a VEC");
            Assert.Equal("Connected to a VEC", Ctl<Label>(w, "statusLabel").Text);
            return w;
        }

        static void Close(ML2Mini w)
        {
            Call(w, "Disconnect");
            Assert.Equal(("Disconnected", ST.GetString(18402), true), (Ctl<Label>(w, "statusLabel").Text, Ctl<Button>(w, "ConnectButton").Text, Ctl<ComboBox>(w, "ecuComboBox").Enabled));
            Assert.False(Api.IsConnected);
            w.Close();
        }

        static bool Idle(ML2Mini w) => Get(w, "exchangeStorages") == null && !(bool)Get(w, "IsBusy");

        [Fact]
        public void Start_ShowsTheGroupedListGreyedWithoutLicence()
        {
            using (ML2Mini w = new ML2Mini())
            {
                w.Show();
                Assert.Equal("N/A", w.Text);   // no changelog here
                ComboBox list = Ctl<ComboBox>(w, "ecuComboBox");
                List<ML2Mini.ComboBoxItem> items = list.Items.Cast<ML2Mini.ComboBoxItem>().ToList();
                Assert.Equal(38, items.Count);
                Assert.Equal(8, items.Count(i => i.IsGroup && i.IsSeparator && i.Parent == null));
                Assert.All(items.Where(i => !i.IsGroup), i => Assert.False(i.IsEcu));
                Assert.All(items.Where(i => i.Parent != null), i => Assert.True(i.Parent.IsGroup));
                Assert.False(Ctl<WebBrowser>(w, "HelpBrowser").Visible);
            }
        }

        [Fact]
        public void ChooseEcu_ButtonsFollowTheHelperAndTheChoiceIsKept()
        {
            using (ML2Mini w = new ML2Mini())
            {
                w.Show();
                string[] classes = { "EcuWriteSequenceHelper", "EcuProtocolHandler", "EcuFlashHandler", "FlashWriter", "EcuFlashHelper", "EcuSequenceProvider",
                    "EcuWriteProtocol", "EcuStorageHelper", "M74OrCanHelper", "ProtocolSequenceHelper", "SequenceProtocolHelper", "EcuDataWriter", "EcuReadSequenceHelper" };
                string expected = "- 0 0 0 0 1 2 3 - 4 4 5 - 6 7 - 8 9 9 9 - 9 9 - 9 9 - 10 9 9 - 11 11 11 11 12 12";
                Assert.Equal(expected, string.Join(" ", Enum.GetValues(typeof(T)).Cast<T>()
                    .Select(t => Call(w, "CreateEcuHelper", t)?.GetType().Name).Select(n => n == null ? "-" : Array.IndexOf(classes, n).ToString())));

                // behind the licence check: the functions that turn the buttons on
                Assert.Equal(new[] { ECUHelper.ECUFunctions.Read, ECUHelper.ECUFunctions.Write }, ((ECUHelper)Call(w, "CreateEcuHelper", T.ME17_9_71)).AllowedECUFunctions);

                ComboBox list = Ctl<ComboBox>(w, "ecuComboBox");
                list.SelectedIndex = 1;
                list.SelectedIndex = 6;   // ME17.9.71: greyed, its buttons stay off; the choice is kept
                Assert.All(new[] { "ConnectButton", "ReadButton", "WriteButton", "UtilitiesButton" }, b => Assert.False(Ctl<Button>(w, b).Enabled));
                Assert.Equal((int)T.ME17_9_71, Properties.Settings.Default.Web);

                list.SelectedIndex = 37;  // MT05.2 repair: its own type, so a new window comes back to it
                using (ML2Mini again = new ML2Mini())
                {
                    again.Show();
                    Assert.Equal(37, Ctl<ComboBox>(again, "ecuComboBox").SelectedIndex);
                }
            }
        }

        [Fact]
        public void Connect_StopsAtTheSenselockCheck()
        {
            using (ML2Mini w = new ML2Mini())
            {
                w.Show();
                ComboBox list = Ctl<ComboBox>(w, "ecuComboBox");
                list.SelectedIndex = 6;
                List<string> messages = new List<string>();
                Run(() => Call(w, "HandleKeyPress", list, new KeyPressEventArgs('\r')), Answer(DialogResult.OK, messages));
                Assert.Equal(new[] { ST.GetString(16338) }, messages);
                Assert.Null(Get(w, "ecuHelper"));
                Assert.False(Api.IsConnected);
                Assert.All(list.Items.Cast<ML2Mini.ComboBoxItem>(), i => Assert.False(i.IsEcu));
            }
        }

        [Fact]
        public void ReadWriteUtilities_RunTheStepsOnTheStandInEcu()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ml2w" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            ML2Mini w = Connected(T.ME17_9_71);
            try
            {
                List<string> status = new List<string>();
                Ctl<Label>(w, "statusLabel").TextChanged += (s, e) => status.Add(((Label)s).Text);

                // write calibrations (0x8000 at A0018000, 0x20000 at A0020000) from a made image
                byte[] image = Enumerable.Range(0, 0x28000).Select(i => (byte)(i * 13 + (i >> 9))).ToArray();
                System.IO.File.WriteAllBytes(Path.Combine(dir, "cal.bin"), image);
                Run(() => { Call(w, "HandleWriteClick", null, EventArgs.Empty); Until(() => Idle(w)); }, File(Path.Combine(dir, "cal.bin")), Answer(DialogResult.OK));
                Assert.Contains("100% (Test 51/51 executed)", status);

                // read the whole flash and the calibrations: the sequence's save steps write what the ECU returned
                status.Clear();
                Run(() => { Call(w, "HandleReadClick", null, EventArgs.Empty); Until(() => Idle(w)); }, File(Path.Combine(dir, "ecu.bin")), Answer(DialogResult.OK));
                Assert.Contains("1% (Test 5/389 executed)", status);
                Assert.Equal("100% (Test 389/389 executed)", status.Last(t => t.EndsWith("executed)")));
                Assert.Equal(image, System.IO.File.ReadAllBytes(Path.Combine(dir, "ecu.cal.bin")));
                byte[] flash = System.IO.File.ReadAllBytes(Path.Combine(dir, "ecu.bin"));
                Assert.Equal(0x180000, flash.Length);
                Assert.Equal(image, flash.Skip(0x18000).Take(0x28000));
                Assert.All(flash.Take(0x18000), b => Assert.Equal(0xFF, b));
                Assert.Equal("", Ctl<Label>(w, "stepProgressLabel").Text);

                // utilities: the helper's choice list, nothing to send
                Run(() => Call(w, "HandleUtilitiesClick", null, EventArgs.Empty), Answer(DialogResult.OK));
                Assert.Empty((List<CarExchangeStorageLib.IExchangeStorage>)Get(w, "exchangeStorages"));

                // a failing step is reported; "Yes" opens the Service dialog on its log page
                List<string> messages = new List<string>();
                string page = null;
                Run(() => { Call(w, "HandleReadClick", null, EventArgs.Empty); Until(() => Idle(w)); }, File(Path.Combine(dir, "gone", "x.bin")), Answer(DialogResult.OK),
                    Answer(DialogResult.Yes, messages), f => { page = Ctl<TabControl>(f, "tabControl1").SelectedTab.Name; f.Close(); });
                Assert.StartsWith(ST.GetString(17506) + "1/1 : item 387: ", messages.Single());
                Assert.Equal(ST.GetString(20104), page);

                // a file the helper cannot take (ME17.9.7, too short): the error is logged and nothing runs
                Set(w, "ecuHelper", Call(w, "CreateEcuHelper", T.ME17_9_7_VAZ));
                System.IO.File.WriteAllBytes(Path.Combine(dir, "short.bin"), new byte[0x100]);
                Run(() => Call(w, "HandleWriteClick", null, EventArgs.Empty), File(Path.Combine(dir, "short.bin")));
                Assert.Null(Get(w, "exchangeStorages"));
            }
            finally
            {
                Close(w);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ServiceDialog_ShowsRefusedLicenceCopiesSerialUploadsAndSavesTheLog()
        {
            string log = Path.GetTempFileName();
            try
            {
                List<string> messages = new List<string>();
                using (Service service = new Service(false, new CarAPIUtilities.CarAPIUtilities().protocolManager.PrioritySender.ConnectionControl))
                {
                    Run(() => service.Show(), Answer(DialogResult.OK, messages));
                    Assert.Equal("-", Ctl<Label>(service, "lblSerialNumber").Text);
                    Assert.Equal("-", Ctl<Label>(service, "lblLibServerStatus").Text);
                    LinkLabelLinkClickedEventArgs click = new LinkLabelLinkClickedEventArgs(null, MouseButtons.Left);
                    Run(() => Call(service, "llblCopySerialNumber_LinkClicked", null, click), Answer(DialogResult.OK, messages));
                    Run(() => Call(service, "llblcheckForUpdates_Click", null, click), File(log), Answer(DialogResult.OK, messages));
                    Run(() => Call(service, "llblSaveLog_LinkClicked", null, click), File(log + ".log"), Answer(DialogResult.OK, messages));
                }
                Assert.Equal(new[] { "Unable to connect to SenseLock Service\n", ST.GetString(20710), "Unable to connect to SenseLock Service\n", ST.GetString(21540) + log + ".log" }, messages);
                Assert.Contains("ExchangeData.xml", System.IO.File.ReadAllText(log + ".log"));   // with the connection's last exchange
            }
            finally
            {
                System.IO.File.Delete(log);
                System.IO.File.Delete(log + ".log");
            }
        }

        [Fact]
        public void AlwaysOnTopAndHelpLink()
        {
            using (ML2Mini w = new ML2Mini())
            {
                w.Show();
                CheckBox onTop = Ctl<CheckBox>(w, "topMostCheckBox");
                onTop.Checked = true;
                Assert.True(w.TopMost);
                LinkLabel help = Ctl<LinkLabel>(w, "helpLinkLabel");
                Call(w, "HandleHelpLinkClicked", help, null);
                Assert.True(Ctl<WebBrowser>(w, "HelpBrowser").Visible);
                Assert.Equal(ST.GetString(18116), help.Text);
                Call(w, "HandleHelpLinkClicked", help, null);
                Assert.Equal((false, ST.GetString(18154)), (Ctl<WebBrowser>(w, "HelpBrowser").Visible, help.Text));
            }
        }

        [Fact]
        public void PowerSupply_WarnsBelowAndAboveTwelveToFourteenVolts()
        {
            CarAPIUtilities.CarAPIUtilities u = new CarAPIUtilities.CarAPIUtilities();
            Assert.Equal("", u.CheckPowerSupply());   // no adapter
            Assert.True(u.OpenDevice(DeviceType.dvScanMasterCAN, ST.GetString(16318), ST.GetString(16332)));
            PowerManagement power = (PowerManagement)u.powerManager;
            string Check(double volts) { power.Voltage = volts; return u.CheckPowerSupply(); }
            Assert.StartsWith("Power Supply Problem : VMEASURE2(battery terminals)<12V", Check(11.5));
            Assert.StartsWith(ST.GetString(25910), Check(12.0));
            Assert.StartsWith("Power Supply Problem : VMEASURE2(battery terminals)>14V", Check(14.5));
            u.CloseDevice();
            Assert.Null(u.powerManager);
        }
    }
}
