using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;
using ZenlaVio;
using static QUAROTRA.ToolWindow;

// The adapter stand-in is one device shared by all tests: they take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QUAROTRA.Tests
{
    // The main window's jobs, driven through its tool windows as a user would.
    public class QuarotraWindowTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "quarotra-w-" + Guid.NewGuid().ToString("N"));
        readonly List<output> log = new List<output>();
        MainWindow w;

        public QuarotraWindowTests()
        {
            Directory.CreateDirectory(dir);
            Properties.Settings.Default.ShowError = false;
        }

        public void Dispose()
        {
            w?.Dispose();
            Directory.Delete(dir, true);
        }

        string DbFile()
        {
            return DBScript.MakeDb(Path.Combine(dir, "q.db"), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QUAROTRA.sql"));
        }

        MainWindow Window(string chip = null)
        {
            w = new MainWindow(DbFile());
            w.outputWindow.LogEvent += (s, e) => log.Add(e.Output);
            w.Show();
            if (chip != null)
                w.chipBox.SelectedItem = chip;
            return w;
        }

        static T F<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static void Pump(Func<bool> done)
        {
            for (int i = 0; i < 1000 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        void Click(string button) { F<Button>(w.rwControls, button).PerformClick(); }

        bool Logged(string text) { return log.Any(o => o.msg == text); }

        // Clicks a button whose job ends with a read, and waits for the read.
        void ClickAndRead(string button, string region, int bytes)
        {
            log.Clear();
            Click(button);
            Pump(() => Logged("Read " + region + ": " + bytes + " bytes, verified"));
        }

        // Clicks a write button and waits for the write session's end (deinit, cmd 0x89).
        void ClickAndWrite(string button)
        {
            bool done = false;
            EventHandler<CmdExec.EcxangeEventArgs> h = (s, e) => done |= e.CMD.cmd == 0x89;
            w.cmdExec.ExchangeEvent += h;
            Click(button);
            Pump(() => done);
            w.cmdExec.ExchangeEvent -= h;
        }

        string[] Buttons()
        {
            return w.rwControls.Controls[0].Controls.Cast<Control>().Where(c => c.Visible).Select(c => c.Name).ToArray();
        }

        [Fact]
        public void Start_DocksTheToolWindows()
        {
            Window();

            foreach (ToolWindow t in new ToolWindow[] { w.outputWindow, w.rwControls, w.sregWindow, w.calcWindow, w.binaryViewer })
                Assert.True(t.Parent is DockPanel && t.Visible && t.DockState != DockState.Float, t.Name);
            Assert.Equal(DockState.DockBottom, w.outputWindow.DockState);
            Assert.Empty(Buttons());
            Assert.True(F<Label>(w.sregWindow, "labelNoSREG").Visible);
        }

        [Fact]
        public void ChooseChip_ButtonsAndSregEditorFollowItsRegions()
        {
            Window("93CS56");
            Assert.Same(w.eeprom, w.cmdExec.Eeprom);
            Assert.Equal(new[] { "buttonRead", "buttonWM", "buttonWS" }, Buttons());
            Assert.True(F<GroupBox>(w.sregWindow, "groupBoxMW").Visible);
            w.chipBox.SelectedItem = "24C08";
            Assert.Equal(new[] { "buttonRead", "buttonWM", "buttonWS", "buttonRI2CS" }, Buttons());
            Assert.True(F<GroupBox>(w.sregWindow, "groupBoxI2C").Visible);
            w.chipBox.SelectedItem = "25LC080";
            Assert.True(F<GroupBox>(w.sregWindow, "groupBoxSPI").Visible);
            w.chipBox.SelectedItem = "BMUL";
            Assert.Equal(new[] { "buttonUartSend", "buttonUartRecive", "buttonUartTransfer" }, Buttons());
            Label none = F<Label>(w.sregWindow, "labelNoSREG");
            Assert.True(none.Visible);
            Assert.Equal("SREG data not available for this interface", none.Text);
            w.rwControls.SetInterface(new string[0]);
            Assert.Empty(Buttons());
            w.rwControls.SetInterface(null);
            Assert.Empty(Buttons());
        }

        [Fact]
        public void Read_PutsTheChipsBytesIntoTheBinaryViewer_AndLogsTheExchange()
        {
            Window("24C08");
            byte[] chip = new CmdExec(w.eeprom).Read("I2CA8");
            ClickAndRead("buttonRead", "I2CA8", 1024);
            Assert.Equal(chip, w.binaryViewer.Data);
            Assert.Equal(chip, w.eeprom.GetRegion("I2CA8").Data);
            Assert.True(w.binaryViewer.Editor.Visible);
            Assert.Equal(9, log.Count(o => o.type == otputType.debug && o.msg.StartsWith("85 ")));   // 3 chunks, read 3 times
        }

        [Fact]
        public void EditABit_WriteMain_ReadsItBack()
        {
            Window("93CS56");
            ClickAndRead("buttonRead", "MWM18", 256);
            byte[] before = w.binaryViewer.Data;
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(w.binaryViewer.Editor, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0) });
            byte[] edited = w.eeprom.GetRegion("MWM18").Data;
            Assert.Equal(before[0] ^ 0x80, edited[0]);

            ClickAndWrite("buttonWM");
            ClickAndRead("buttonRead", "MWM18", 256);
            Assert.Equal(edited, w.binaryViewer.Data);
        }

        [Fact]
        public void SregEditor_EditsReachTheSregRegion_MwI2cSpi()
        {
            Window("93CS56");
            F<CheckBox>(w.sregWindow, "checkBoxMWSWP").Checked = false;    // not protected: max address, bit 7
            Assert.Equal(new byte[] { 0x7F, 0x80 }, w.eeprom.GetRegion("MWS").Data);
            typeof(SREGWindow).GetMethod("buttonWrite_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(w.sregWindow, new object[] { null, EventArgs.Empty });
            Assert.Equal(new byte[] { 0x7F, 0x80 }, w.eeprom.GetRegion("MWS").Data);
            ClickAndWrite("buttonWS");
            Assert.Equal(new byte[] { 0x7F, 0x80 }, new CmdExec(w.eeprom).Read("MWS"));

            w.chipBox.SelectedItem = "24C08";
            ClickAndRead("buttonRI2CS", "I2CS", 3);
            TextBox he = F<TextBox>(w.sregWindow, "textBoxI2CHEBN");
            string old = he.Text;
            he.Text = old == "05" ? "06" : "05";
            byte[] sreg = w.eeprom.GetRegion("I2CS").Data;
            Assert.Equal(Convert.ToByte(he.Text, 16), sreg[2]);
            ClickAndWrite("buttonWS");
            he.Text = old;
            ClickAndRead("buttonRI2CS", "I2CS", 3);
            Assert.Equal(sreg, w.eeprom.GetRegion("I2CS").Data);
            Assert.Equal(ExchExec.BTS(new[] { sreg[2] }), he.Text);

            w.chipBox.SelectedItem = "25LC080";
            F<RadioButton>(w.sregWindow, "radioButtonSPIS05up").Checked = true;
            Assert.Equal(new byte[] { 0x08 }, w.eeprom.GetRegion("SPIS").Data);
        }

        [Fact]
        public void UartButtons_SendReceiveExchange_AndTheAdaptersErrorText()
        {
            Window("BMUL");
            w.binaryViewer.Data = new byte[] { 0x5A };
            Click("buttonUartSend");
            Assert.True(Logged("UART send 5A: True"));
            Click("buttonUartRecive");
            Assert.Equal(new byte[] { 0x5A }, w.binaryViewer.Data);
            Click("buttonUartRecive");     // nothing left on the line
            Assert.Contains(log, o => o.type == otputType.error && o.msg.Contains("Soft UART RX timeout error"));
            w.binaryViewer.Data = new byte[] { 0x33 };
            Click("buttonUartTransfer");
            Assert.Equal(new byte[] { 0x33 }, w.binaryViewer.Data);
        }

        [Fact]
        public void Dump_SavedAsIntelHexWithChipIdAndRegions_OpensAgain()
        {
            Window("93CS56");
            byte[] data = Enumerable.Range(0, 256).Select(i => (byte)(i * 7)).ToArray();
            w.eeprom.SetAreaData("MWM18", data);
            F<CheckBox>(w.sregWindow, "checkBoxMWSWP").Checked = false;
            string file = Path.Combine(dir, "d.hex");
            w.SaveDump(file);
            Assert.StartsWith(":00000106F9", File.ReadAllText(file));    // 06 record: chip id 1
            Assert.Contains(":0400140700000000E1", File.ReadAllText(file)); // 07 record: region MWS (0x14)

            w.chipBox.SelectedItem = "25LC080";
            w.OpenDump(file);
            Assert.Equal("93CS56", w.chipBox.SelectedItem);
            Assert.Equal(data, w.binaryViewer.Data);
            Assert.Equal(new byte[] { 0x7F, 0x80 }, w.eeprom.GetRegion("MWS").Data);
            Assert.False(F<CheckBox>(w.sregWindow, "checkBoxMWSWP").Checked);

            File.WriteAllText(file, ":0400000001020304F2\n:00000001FF\n");    // a plain HEX: no chip record
            Assert.Throws<InvalidDataException>(() => w.OpenDump(file));
            Assert.Equal("93CS56", w.eeprom.name);
            Assert.Equal(data, w.binaryViewer.Data);
        }

        [Fact]
        public void LogPane_TypeFilterAndClear()
        {
            Window();
            OutputWindow o = w.outputWindow;
            DataGridView grid = F<DataGridView>(o, "DGV");
            ComboBox filter = F<ComboBox>(o, "comboBox");
            F<ToolStripMenuItem>(o, "clearToolStripMenuItem").PerformClick();     // the start's lines
            o.AddOtputLine(otputType.error, "e1");
            o.AddOtputLine(otputType.debug, "d1");
            filter.SelectedItem = "Error";
            Assert.Equal(1, grid.Rows.Count);
            o.AddOtputLine(otputType.debug, "d2");
            o.AddOtputLine(otputType.error, "e2");
            Assert.Equal(new[] { "e1", "e2" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[2].Value));
            filter.SelectedItem = "All Types";
            Assert.Equal(4, grid.Rows.Count);

            F<ToolStripMenuItem>(o, "clearToolStripMenuItem").PerformClick();
            Assert.Equal(0, grid.Rows.Count);
            filter.SelectedItem = "Error";
            Assert.Equal(0, grid.Rows.Count);
        }

        [Fact]
        public void ServiceDialog_LicenceRefused_NoSerialToCopy_SavesTheLog()
        {
            Window("25LC080");
            int boxes = 0;
            var closer = new System.Windows.Forms.Timer { Interval = 50 };
            closer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name.Contains("MessageBox"));
                if (box != null) { boxes++; box.Close(); }
            };
            closer.Start();
            var service = new ML2Mini.Service(w.cmdExec.Device.Opened);
            service.Show();     // Load: the Senselock utility refuses to open -> "Device is not open!"
            Assert.Equal(1, boxes);
            Assert.Equal("tabPageLicensing", F<TabControl>(service, "tabControlService").SelectedTab.Name);
            Assert.Equal("", F<Label>(service, "labelLicenseFileState").Text);
            Assert.Equal("", F<Label>(service, "labelDeviceSN").Text);
            service.GetType().GetMethod("linkLabelCopySN_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(service, new object[] { null, null });     // "No device serial number available!"
            Assert.Equal(2, boxes);
            closer.Stop();

            string file = Path.Combine(dir, "service.log");
            service.GetType().GetMethod("SaveLogFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { file });
            Assert.Contains("Chip 25LC080: SPA16 1024 bytes, SPIS 1 bytes", File.ReadAllText(file));
            service.Dispose();
        }
    }
}
