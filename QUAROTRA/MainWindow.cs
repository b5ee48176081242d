using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MMHexCL;
using ScriptParser;
using WeifenLuo.WinFormsUI.Docking;
using ZenlaVio;
using static QUAROTRA.ToolWindow;

namespace QUAROTRA
{
    /// <summary>
    /// The main window: hosts the tool windows on a DockPanel and joins them to CmdExec and the chip database.
    /// </summary>
    public class MainWindow : Form
    {
        internal readonly DBCon dbCon = new DBCon();
        internal readonly CmdExec cmdExec = new CmdExec(null);
        internal readonly OutputWindow outputWindow = new OutputWindow();
        internal readonly RWControls rwControls = new RWControls();
        internal readonly SREGWindow sregWindow = new SREGWindow();
        internal readonly BinaryViewer binaryViewer = new BinaryViewer();
        internal readonly CalcWindow calcWindow;
        internal readonly ToolStripComboBox chipBox = new ToolStripComboBox();
        internal EEPROM eeprom;
        private readonly DockPanel dockPanel = new DockPanel();
        private readonly ToolStripStatusLabel statusLabel = new ToolStripStatusLabel();
        private string readRegion;

        public MainWindow(string dbFileName)
        {
            Text = "QUAROTRA";
            ClientSize = new Size(960, 640);
            dockPanel.Dock = DockStyle.Fill;
            ToolStrip toolStrip = new ToolStrip();
            toolStrip.Items.Add(new ToolStripButton("Open dump", Properties.Resources.open_book_green, (s, e) => FileDialog(new OpenFileDialog(), OpenDump)));
            toolStrip.Items.Add(new ToolStripButton("Save dump", Properties.Resources.Write3, (s, e) => FileDialog(new SaveFileDialog(), SaveDump)));
            toolStrip.Items.Add(new ToolStripLabel("Chip:"));
            toolStrip.Items.Add(chipBox);
            toolStrip.Items.Add(new ToolStripButton("Service", null, (s, e) => new ML2Mini.Service(cmdExec.Device.Opened).ShowDialog(this)));
            StatusStrip statusStrip = new StatusStrip();
            statusStrip.Items.Add(statusLabel);
            Controls.Add(dockPanel);
            Controls.Add(toolStrip);
            Controls.Add(statusStrip);

            dbCon.ConnectDb(dbFileName);
            calcWindow = new CalcWindow(dbCon);
            foreach (ToolWindow window in new ToolWindow[] { outputWindow, rwControls, sregWindow, calcWindow, binaryViewer })
                window.OtputEvent += (s, e) => outputWindow.AddOtputLine(e.Output);
            outputWindow.LogEvent += (s, e) => statusLabel.Text = e.Output.msg.Split(new[] { Environment.NewLine }, StringSplitOptions.None)[0];
            outputWindow.ErrorEvent += (s, e) =>
            {
                if (Properties.Settings.Default.ShowError)
                    MessageBox.Show(this, e.Output.msg, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            };
            rwControls.ButtonMouseClick += RWControls_ButtonMouseClick;
            foreach (Control button in rwControls.Controls[0].Controls)
                button.Height = 25;     // Mono draws no text on a button lower than its font's line and border
            sregWindow.SREGWEvent += (s, e) => eeprom.SetAreaData(SregRegion(e.MSInterface), e.Data);
            binaryViewer.DataChangedEvent += (s, e) => eeprom.SetAreaData(eeprom.MainInterface, binaryViewer.Data);
            calcWindow.CalcMnuGet += (s, e) => OpenCalc(e.name, e.calc);
            // CmdExec raises these on its worker thread
            cmdExec.ExchangeEvent += (s, e) => Invoke(new Action(() => LogExchange(e)));
            cmdExec.EcxangeReadFinishedEvent += (s, e) => Invoke(new Action(() => ReadFinished(e.Data, e.Verifyed)));

            chipBox.DropDownStyle = ComboBoxStyle.DropDownList;
            chipBox.Items.AddRange(dbCon.GetEEPROMS().Keys.ToArray());
            chipBox.SelectedIndexChanged += (s, e) => { if (eeprom == null || eeprom.name != (string)chipBox.SelectedItem) ChooseChip((string)chipBox.SelectedItem); };

            binaryViewer.Show(dockPanel, DockState.DockTop);
            calcWindow.Show(dockPanel, DockState.DockLeft);
            sregWindow.Show(dockPanel, DockState.DockRight);
            rwControls.Show(dockPanel, DockState.DockLeft);
            outputWindow.Show(dockPanel, DockState.DockBottom);
            calcWindow.ParseStructs(null);
            rwControls.RestInterface();
            sregWindow.SetInterface(string.Empty, null);
        }

        internal void ChooseChip(string name)
        {
            eeprom = dbCon.GetEEPROM(name);
            cmdExec.Eeprom = eeprom;
            rwControls.SetInterface(eeprom.GetRegions().Select(r => r.ConfigName).ToArray());
            sregWindow.mwMaxSize = (byte)(eeprom.GetRegion(eeprom.MainInterface).size - 1);
            ShowData();
            chipBox.SelectedItem = name;
            Text = "QUAROTRA - " + name;
            outputWindow.AddOtputLine(otputType.message, "Chip " + name + ": " + string.Join(", ", eeprom.GetRegions().Select(r => r.busTypeName + " " + r.byteSize + " bytes")));
        }

        // The main region's data goes to the binary viewer, the SREG region's to the SREG editor.
        private void ShowData()
        {
            binaryViewer.Data = eeprom.GetRegion(eeprom.MainInterface).Data;
            binaryViewer.Editor.Visible = binaryViewer.Editor.Enabled = true;
            BusTypeConfig sreg = eeprom.GetRegion(SregRegion(eeprom.msinterface));
            sregWindow.SetInterface(sreg == null ? string.Empty : eeprom.msinterface, sreg == null ? null : sreg.Data);
        }

        private static string SregRegion(string msinterface)
        {
            switch (msinterface)
            {
                case InterfaceNames.MW: return BusType.BusTypeToString(BusType.busType.MWS);
                case InterfaceNames.I2C: return BusType.BusTypeToString(BusType.busType.I2CS);
                case InterfaceNames.SPI: return BusType.BusTypeToString(BusType.busType.SPIS);
            }
            return string.Empty;
        }

        private void RWControls_ButtonMouseClick(object sender, EventArgs e)
        {
            string sreg = SregRegion(eeprom.msinterface);
            switch (((Control)sender).Name)
            {
                case "buttonRead": Read(eeprom.MainInterface); break;
                case "buttonWM": Write(eeprom.MainInterface, binaryViewer.Data); break;
                case "buttonWS": Write(sreg, eeprom.GetRegion(sreg).Data); break;
                case "buttonRI2CS": Read(sreg); break;
                case "buttonUartSend":
                    outputWindow.AddOtputLine(otputType.message, "UART send " + ExchExec.BTS(new[] { binaryViewer.Data[0] }) + ": " + cmdExec.SendUart(binaryViewer.Data[0]));
                    break;
                case "buttonUartRecive": UartByte("UART receive", cmdExec.ReciveUart()); break;
                case "buttonUartTransfer": UartByte("UART exchange " + ExchExec.BTS(new[] { binaryViewer.Data[0] }), cmdExec.ExchangeUart(binaryViewer.Data[0])); break;
            }
        }

        private void UartByte(string what, byte b)
        {
            outputWindow.AddOtputLine(otputType.message, what + ": " + ExchExec.BTS(new[] { b }));
            eeprom.SetAreaData(eeprom.MainInterface, new[] { b });
            ShowData();
        }

        private void Read(string region)
        {
            readRegion = region;
            outputWindow.AddOtputLine(otputType.message, "Read " + region);
            cmdExec.ReadAsync(region);
        }

        private void Write(string region, byte[] data)
        {
            outputWindow.AddOtputLine(otputType.message, "Write " + region + ": " + data.Length + " bytes " + ExchExec.BTS(data));
            cmdExec.WriteAsync(data, region);
        }

        private void ReadFinished(byte[] data, bool verified)
        {
            if (data == null)
            {
                outputWindow.AddOtputLine(otputType.error, "Read " + readRegion + " failed");
                return;
            }
            eeprom.SetAreaData(readRegion, data);
            ShowData();
            outputWindow.AddOtputLine(verified ? otputType.message : otputType.warning, "Read " + readRegion + ": " + data.Length + " bytes" + (verified ? ", verified" : ", NOT verified"));
        }

        private void LogExchange(CmdExec.EcxangeEventArgs e)
        {
            bool failed = e.Status != 0 || new TaltaLia.Response(e.CMD, e.Response).hasError;
            outputWindow.AddOtputLine(failed ? otputType.error : otputType.debug, failed ? CmdExec.ParseResponse(e.CMD, e.Response) : e.CMD + ": " + ExchExec.BTS(e.Response));
        }

        // A calc's dialog works on the binary viewer's data; what it applies goes back there (and to the chip's main region).
        internal void OpenCalc(string name, string calc)
        {
            try
            {
                ScriptForm form = new ScriptForm(name, Parser.Parse(calc), binaryViewer.Data, dbCon.GetImages());
                form.Applied += (s, e) =>
                {
                    binaryViewer.Data = form.Data;
                    if (eeprom != null)
                        eeprom.SetAreaData(eeprom.MainInterface, form.Data);
                    outputWindow.AddOtputLine(otputType.message, "Calc " + name + " applied");
                };
                form.ScriptError += (s, e) => outputWindow.AddOtputLine(otputType.error, "Calc " + name + ": " + e.Exception.Message);
                form.Show(this);
            }
            catch (Exception ex)
            {
                outputWindow.AddOtputLine(otputType.error, "Calc " + name + ": " + ex.Message);
            }
        }

        // A dump is Intel HEX: its 06 record carries the chip id, each 07 record starts a region (id = bus type code).
        internal void SaveDump(string fileName)
        {
            DataBlocks dbs = new DataBlocks { id = ushort.Parse(eeprom.id) };
            foreach (BusTypeConfig region in eeprom.GetRegions())
            {
                DataBlock db = new DataBlock { id = region.busTypeCode };
                db.AppendData(region.Data);
                dbs.AddBlock(db.id, db);
            }
            File.WriteAllText(fileName, HexParser.DataBlocksToString(dbs, 16));
            outputWindow.AddOtputLine(otputType.message, "Saved " + fileName);
        }

        internal void OpenDump(string fileName)
        {
            DataBlocks dbs = HexParser.ParseHexSource(File.ReadAllText(fileName));
            string chip = dbCon.GetEEPROM(dbs.id).name;
            if (chip == null)
                throw new InvalidDataException(fileName + ": the dump names no known chip");
            ChooseChip(chip);
            foreach (DataBlock db in dbs.regions.Values)
                eeprom.SetAreaData(eeprom.GetRegions().Find(r => r.busTypeCode == db.id).busTypeName, db.data);
            ShowData();
            outputWindow.AddOtputLine(otputType.message, "Opened " + fileName);
        }

        private void FileDialog(FileDialog dialog, Action<string> action)
        {
            dialog.Filter = "Intel HEX (*.hex)|*.hex|All files (*.*)|*.*";
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return;
            try
            {
                action(dialog.FileName);
            }
            catch (Exception ex)
            {
                outputWindow.AddOtputLine(otputType.error, ex.Message);
            }
        }
    }
}
