/*
 * A Windows Forms dialog with two tabs. The first shows a device's serial number and license-file
 * state, and lets the user copy the serial or upload a license update file. The second writes a
 * diagnostic log to disk. Showing the device info and uploading an update follow the same
 * sequence: initialize a DiscoAPILib device to read its GUID, release the device, open the service
 * utility with that GUID, query or update the license, then close the utility. On load, the
 * opened-device flag picks the active tab and decides whether the device panel is usable. The log
 * writer adds an XML export of the exchange storage when a connection control was supplied.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DiscoAPILib;
using ServiceAPILib;
using CarAPILib;
using CarExchangeStorageLib;

namespace ML2Mini
{
    public class Service : Form
    {
        /// <summary>
        /// Both arguments are only stored here, and nothing touches the device until the form's
        /// Load event fires, so the caller must fix the mode before showing the form.
        /// </summary>
        public Service(bool openedDeviceMode, IConnectionControl connectionControl)
        {
            InitializeComponent();
            _openedDeviceMode = openedDeviceMode;
            _connectionControl = connectionControl;
        }

        #region private members

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabpage1;
        private System.Windows.Forms.TabPage tabpage2;
        private System.Windows.Forms.LinkLabel llblSaveLog;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblSerialNumberCaption;
        private System.Windows.Forms.LinkLabel llblcheckForUpdates;
        private System.Windows.Forms.Label lblLicenseStatusCaption;
        private System.Windows.Forms.LinkLabel llblCopySerialNumber;
        private System.Windows.Forms.Label lblLibServerStatus;
        private System.Windows.Forms.Label lblSerialNumber;
        private System.Windows.Forms.StatusStrip statusStrip1;

        /// <summary>
        /// When true, the device panel is disabled and the log tab is selected, and
        /// Service_FormLoad skips DisplayDeviceInfo.
        /// </summary>
        private bool _openedDeviceMode;

        /// <summary>
        /// May be null, in which case WriteLog exports the log without the exchange-storage
        /// section.
        /// </summary>
        private IConnectionControl _connectionControl;

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout in which every visible text and control name comes from
        /// ResourceStrings by numeric id. lblSerialNumber starts with string 20068, which the copy
        /// handler treats as the marker for "no serial read yet".
        /// </summary>
        private void InitializeComponent()
        {
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabpage1 = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblSerialNumberCaption = new System.Windows.Forms.Label();
            this.llblcheckForUpdates = new System.Windows.Forms.LinkLabel();
            this.lblLicenseStatusCaption = new System.Windows.Forms.Label();
            this.llblCopySerialNumber = new System.Windows.Forms.LinkLabel();
            this.lblLibServerStatus = new System.Windows.Forms.Label();
            this.lblSerialNumber = new System.Windows.Forms.Label();
            this.tabpage2 = new System.Windows.Forms.TabPage();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.llblSaveLog = new System.Windows.Forms.LinkLabel();
            this.tabControl1.SuspendLayout();
            this.tabpage1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabpage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = ResourceStrings.StringTable.GetString(19398);
            this.openFileDialog1.Filter = ResourceStrings.StringTable.GetString(19432);
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = ResourceStrings.StringTable.GetString(19500);
            this.saveFileDialog1.Filter = ResourceStrings.StringTable.GetString(19510);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabpage1);
            this.tabControl1.Controls.Add(this.tabpage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = ResourceStrings.StringTable.GetString(19566);
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(486, 126);
            this.tabControl1.TabIndex = 7;
            // 
            // tabpage1
            // 
            this.tabpage1.Controls.Add(this.panel1);
            this.tabpage1.Location = new System.Drawing.Point(4, 22);
            this.tabpage1.Name = ResourceStrings.StringTable.GetString(19604);
            this.tabpage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabpage1.Size = new System.Drawing.Size(478, 100);
            this.tabpage1.TabIndex = 0;
            this.tabpage1.Text = ResourceStrings.StringTable.GetString(19640);
            this.tabpage1.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblSerialNumberCaption);
            this.panel1.Controls.Add(this.llblcheckForUpdates);
            this.panel1.Controls.Add(this.lblLicenseStatusCaption);
            this.panel1.Controls.Add(this.llblCopySerialNumber);
            this.panel1.Controls.Add(this.lblLibServerStatus);
            this.panel1.Controls.Add(this.lblSerialNumber);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = ResourceStrings.StringTable.GetString(19672);
            this.panel1.Size = new System.Drawing.Size(472, 94);
            this.panel1.TabIndex = 0;
            // 
            // lblSerialNumberCaption
            // 
            this.lblSerialNumberCaption.AutoSize = true;
            this.lblSerialNumberCaption.Location = new System.Drawing.Point(5, 9);
            this.lblSerialNumberCaption.Name = ResourceStrings.StringTable.GetString(19704);
            this.lblSerialNumberCaption.Size = new System.Drawing.Size(150, 13);
            this.lblSerialNumberCaption.TabIndex = 8;
            this.lblSerialNumberCaption.Text = ResourceStrings.StringTable.GetString(19720);
            // 
            // llblcheckForUpdates
            // 
            this.llblcheckForUpdates.AutoSize = true;
            this.llblcheckForUpdates.Location = new System.Drawing.Point(166, 55);
            this.llblcheckForUpdates.Name = ResourceStrings.StringTable.GetString(19774);
            this.llblcheckForUpdates.Size = new System.Drawing.Size(147, 13);
            this.llblcheckForUpdates.TabIndex = 11;
            this.llblcheckForUpdates.TabStop = true;
            this.llblcheckForUpdates.Text = ResourceStrings.StringTable.GetString(19830);
            this.llblcheckForUpdates.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblcheckForUpdates_Click);
            // 
            // lblLicenseStatusCaption
            // 
            this.lblLicenseStatusCaption.AutoSize = true;
            this.lblLicenseStatusCaption.Location = new System.Drawing.Point(5, 31);
            this.lblLicenseStatusCaption.Name = ResourceStrings.StringTable.GetString(18902);
            this.lblLicenseStatusCaption.Size = new System.Drawing.Size(150, 13);
            this.lblLicenseStatusCaption.TabIndex = 6;
            this.lblLicenseStatusCaption.Text = ResourceStrings.StringTable.GetString(19882);
            // 
            // llblCopySerialNumber
            // 
            this.llblCopySerialNumber.AutoSize = true;
            this.llblCopySerialNumber.Location = new System.Drawing.Point(5, 55);
            this.llblCopySerialNumber.Name = ResourceStrings.StringTable.GetString(19936);
            this.llblCopySerialNumber.Size = new System.Drawing.Size(148, 13);
            this.llblCopySerialNumber.TabIndex = 10;
            this.llblCopySerialNumber.TabStop = true;
            this.llblCopySerialNumber.Text = ResourceStrings.StringTable.GetString(19970);
            this.llblCopySerialNumber.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblCopySerialNumber_LinkClicked);
            // 
            // lblLibServerStatus
            // 
            this.lblLibServerStatus.AutoSize = true;
            this.lblLibServerStatus.Location = new System.Drawing.Point(161, 31);
            this.lblLibServerStatus.Name = ResourceStrings.StringTable.GetString(20022);
            this.lblLibServerStatus.Size = new System.Drawing.Size(10, 13);
            this.lblLibServerStatus.TabIndex = 7;
            this.lblLibServerStatus.Text = ResourceStrings.StringTable.GetString(20068);
            // 
            // lblSerialNumber
            // 
            this.lblSerialNumber.AutoSize = true;
            this.lblSerialNumber.Location = new System.Drawing.Point(161, 9);
            this.lblSerialNumber.Name = ResourceStrings.StringTable.GetString(20074);
            this.lblSerialNumber.Size = new System.Drawing.Size(10, 13);
            this.lblSerialNumber.TabIndex = 9;
            this.lblSerialNumber.Text = ResourceStrings.StringTable.GetString(20068);
            // 
            // tabpage2
            // 
            this.tabpage2.Controls.Add(this.statusStrip1);
            this.tabpage2.Controls.Add(this.llblSaveLog);
            this.tabpage2.Location = new System.Drawing.Point(4, 22);
            this.tabpage2.Name = ResourceStrings.StringTable.GetString(20104);
            this.tabpage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabpage2.Size = new System.Drawing.Size(478, 100);
            this.tabpage2.TabIndex = 1;
            this.tabpage2.Text = ResourceStrings.StringTable.GetString(20128);
            this.tabpage2.UseVisualStyleBackColor = true;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Location = new System.Drawing.Point(3, 75);
            this.statusStrip1.Name = ResourceStrings.StringTable.GetString(20152);
            this.statusStrip1.Size = new System.Drawing.Size(472, 22);
            this.statusStrip1.TabIndex = 8;
            this.statusStrip1.Text = ResourceStrings.StringTable.GetString(20152);
            // 
            // llblSaveLog
            // 
            this.llblSaveLog.AutoSize = true;
            this.llblSaveLog.Location = new System.Drawing.Point(170, 35);
            this.llblSaveLog.Name = ResourceStrings.StringTable.GetString(20180);
            this.llblSaveLog.Size = new System.Drawing.Size(120, 13);
            this.llblSaveLog.TabIndex = 7;
            this.llblSaveLog.TabStop = true;
            this.llblSaveLog.Text = ResourceStrings.StringTable.GetString(20216);
            this.llblSaveLog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblSaveLog_LinkClicked);
            // 
            // Service
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(486, 126);
            this.Controls.Add(this.tabControl1);
            this.Name = ResourceStrings.StringTable.GetString(20260);
            this.Text = ResourceStrings.StringTable.GetString(19074);
            this.Load += new System.EventHandler(this.Service_FormLoad);
            this.tabControl1.ResumeLayout(false);
            this.tabpage1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabpage2.ResumeLayout(false);
            this.tabpage2.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The update handler also calls this directly with null arguments after a successful
        /// upload, to re-read and redisplay the license state. That works because this method reads
        /// neither argument.
        /// </summary>
        private void Service_FormLoad(object sender, EventArgs e)
        {
            if (_openedDeviceMode)
            {
                this.panel1.Enabled = false;
                this.tabControl1.SelectedTab = this.tabpage2;
            }
            else
            {
                DisplayDeviceInfo();
                this.panel1.Enabled = true;
                this.tabControl1.SelectedTab = this.tabpage1;
            }
        }

        /// <summary>
        /// The device is initialized only to obtain its GUID and is released with Uninit before the
        /// utility is opened with that GUID. The license state then fills lblLibServerStatus, and
        /// lblSerialNumber receives either the serial or the marker string.
        /// </summary>
        private void DisplayDeviceInfo()
        {
            DiscoAPILib.IDevice device = new DiscoAPILib.CoDiscoAPIClass();

            string type = ResourceStrings.StringTable.GetString(16318);
            string mode = ResourceStrings.StringTable.GetString(16332);

            // InitEx takes type and mode by ref, so the error message shows whatever value type
            // holds after the failed call.
            bool callOk = device.InitEx(ref type, ref mode, DeviceOpenMode.DeviceModeGetLicense, DeviceUpdateMode.DeviceUpdateModeCheckForUpdate);

            if (!callOk)
            {
                MessageBox.Show(ResourceStrings.StringTable.GetString(20278) + type + ResourceStrings.StringTable.GetString(20342), ResourceStrings.StringTable.GetString(6652), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            byte[] guid = (byte[])device.GUID;
            device.Uninit();

            ServiceAPILib.CoSenselockUtilityClass senseLck = new CoSenselockUtilityClass();

            // A false return from Open and an exception from Open are reported the same way, and
            // both end the method before any label is changed.
            try
            {
                if (senseLck.Open(guid) == false)
                {
                    MessageBox.Show("Unable to connect to SenseLock Service\n");
                    return;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Unable to connect to SenseLock Service\n");
                return;
            }

            string versionNumber = "";
            bool licenseFound = false;

            // Invalid, Empty, Valid and Expired all count as a found license, so the serial is
            // shown even for an unusable license, and only Valid appends the update index. Any
            // other state shows string 20664 and resets the serial label.
            switch (senseLck.LicenseFileState)
            {
                case LicenseFileStateInfo.LicenseFileStateInvalid:
                    this.lblLibServerStatus.Text = ResourceStrings.StringTable.GetString(20408);
                    licenseFound = true;
                    break;

                case LicenseFileStateInfo.LicenseFileStateEmpty:
                    this.lblLibServerStatus.Text = ResourceStrings.StringTable.GetString(20544);
                    licenseFound = true;
                    break;

                case LicenseFileStateInfo.LicenseFileStateValid:
                    this.lblLibServerStatus.Text = ResourceStrings.StringTable.GetString(20598);
                    versionNumber = ResourceStrings.StringTable.GetString(20658) + senseLck.LicenseFileUpdateIndex;
                    licenseFound = true;
                    break;

                case LicenseFileStateInfo.LicenseFileStateExpired:
                    this.lblLibServerStatus.Text = ResourceStrings.StringTable.GetString(20480);
                    licenseFound = true;
                    break;

                default:
                    this.lblLibServerStatus.Text = ResourceStrings.StringTable.GetString(20664);
                    licenseFound = false;
                    break;
            }

            if (licenseFound)
            {
                byte[] serial = (byte[])senseLck.deviceSerial;
                // Each serial byte is formatted with the format string from resource 21800, and
                // the pieces are joined with no separator. The version suffix is then appended; it
                // stays empty unless the state was Valid.
                this.lblSerialNumber.Text = string.Join(string.Empty, System.Array.ConvertAll(serial, b => b.ToString(ResourceStrings.StringTable.GetString(21800)))) + versionNumber;
            }
            else
            {
                // Resetting the label to string 20068 is what makes
                // llblCopySerialNumber_LinkClicked refuse to copy.
                this.lblSerialNumber.Text = ResourceStrings.StringTable.GetString(20068);
            }

            senseLck.Close();
        }

        /// <summary>
        /// The text check refuses copying until DisplayDeviceInfo has found a license. Otherwise
        /// the label text is wrapped between resource strings 20794 and 20818, placed on the
        /// clipboard and echoed in a message box.
        /// </summary>
        private void llblCopySerialNumber_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (this.lblSerialNumber.Text == ResourceStrings.StringTable.GetString(20068))
            {
                MessageBox.Show(ResourceStrings.StringTable.GetString(20710));
                return;
            }

            string serialNumber = ResourceStrings.StringTable.GetString(20794) + this.lblSerialNumber.Text + ResourceStrings.StringTable.GetString(20818);
            Clipboard.SetText(serialNumber);
            MessageBox.Show(ResourceStrings.StringTable.GetString(20824) + serialNumber);
        }

        /// <summary>
        /// Uses the same device, GUID and open sequence as DisplayDeviceInfo, but only after the
        /// user confirms a file, so cancelling the dialog leaves the device untouched.
        /// </summary>
        private void llblcheckForUpdates_Click(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (System.Windows.Forms.DialogResult.OK != this.openFileDialog1.ShowDialog())
                return;

            DiscoAPILib.IDevice device = new DiscoAPILib.CoDiscoAPIClass();

            string type = ResourceStrings.StringTable.GetString(16318);
            string mode = ResourceStrings.StringTable.GetString(16332);

            bool callOk = device.InitEx(ref type, ref mode, DeviceOpenMode.DeviceModeGetLicense, DeviceUpdateMode.DeviceUpdateModeCheckForUpdate);

            if (!callOk)
            {
                MessageBox.Show(ResourceStrings.StringTable.GetString(20278) + type + ResourceStrings.StringTable.GetString(20342), ResourceStrings.StringTable.GetString(6652), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            byte[] guid = (byte[])device.GUID;
            device.Uninit();

            ServiceAPILib.CoSenselockUtilityClass senseLck = new CoSenselockUtilityClass();

            try
            {
                if (senseLck.Open(guid) == false)
                {
                    MessageBox.Show("Unable to connect to SenseLock Service\n");
                    return;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Unable to connect to SenseLock Service\n");
                return;
            }

            // The chosen file is loaded into an MSXML DOM, and its first child is passed to the
            // utility, cast to the ServiceAPILib node interface.
            MSXML2.IXMLDOMDocument bomDocPTemp = new MSXML2.DOMDocumentClass();

            try
            {
                bomDocPTemp.load((string)this.openFileDialog1.FileName);
            }
            catch (System.Exception)
            {
                MessageBox.Show("Could not create temporary XML document when uploading update file");
                senseLck.Close();
                return;
            }

            // Only a Valid verdict uploads the file. The utility is closed first, then
            // Service_FormLoad reruns DisplayDeviceInfo, which opens its own utility instance to
            // show the new state. Every other verdict shows a message and falls through to the
            // final Close.
            LicenseFileStateInfo updateStatus = senseLck.CheckUpdateFile((ServiceAPILib.IXMLDOMNode)bomDocPTemp.firstChild);

            switch (updateStatus)
            {
                case LicenseFileStateInfo.LicenseFileStateValid:
                    senseLck.UploadUpdate((ServiceAPILib.IXMLDOMNode)bomDocPTemp.firstChild);
                    senseLck.Close();
                    Service_FormLoad(null, null);
                    MessageBox.Show(ResourceStrings.StringTable.GetString(21480));
                    return;

                case LicenseFileStateInfo.LicenseFileStateEmpty:
                    MessageBox.Show(ResourceStrings.StringTable.GetString(21140));
                    break;

                case LicenseFileStateInfo.LicenseFileStateInvalid:
                    MessageBox.Show(ResourceStrings.StringTable.GetString(21232));
                    break;

                case LicenseFileStateInfo.LicenseFileStateCorrupted:
                    MessageBox.Show(ResourceStrings.StringTable.GetString(21326));
                    break;

                default:
                    MessageBox.Show(ResourceStrings.StringTable.GetString(21402));
                    break;
            }

            senseLck.Close();
        }

        /// <summary>
        /// A right-click writes the log to the fixed path and opens it. Any other button asks for a
        /// destination through saveFileDialog1 and, after writing, reports the chosen path.
        /// </summary>
        private void llblSaveLog_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.SaveAndOpenLogFile();
                return;
            }

            if (System.Windows.Forms.DialogResult.OK != this.saveFileDialog1.ShowDialog())
                return;

            string fileName = this.saveFileDialog1.FileName;

            WriteLog(fileName);

            MessageBox.Show(ResourceStrings.StringTable.GetString(21540) + fileName, ResourceStrings.StringTable.GetString(21620));
        }

        public void SaveAndOpenLogFile()
        {
            // If CAR_API is unset, GetEnvironmentVariable returns null and the concatenation
            // yields just "\LogBin.Log".
            string logPath = Environment.GetEnvironmentVariable("CAR_API") + @"\LogBin.Log";

            WriteLog(logPath);

            // Process.Start with a file path opens the file with the shell's default handler for
            // its extension.
            System.Diagnostics.Process.Start(logPath);
        }

        /// <summary>
        /// With a connection control, the exchange storage is exported as XML, prefixed with
        /// resource string 21716, encoded as UTF-8 and posted to the log helper under the name from
        /// resource 21680. The helper then writes its contents to fileName in either case.
        /// </summary>
        private void WriteLog(string fileName)
        {
            var logHelper = new CoLogHelperClass();

            if (_connectionControl != null)
            {
                var exchange = _connectionControl.Exchange;
                var xmlDocument = (CarExchangeStorageLib.IXMLDOMNode)((CarExchangeStorageLib.IExchangeStorage)exchange.exchangeStorage).ExportToXML();

                UTF8Encoding enc = new UTF8Encoding(true);

                logHelper.PostData(ResourceStrings.StringTable.GetString(21680), enc.GetBytes(ResourceStrings.StringTable.GetString(21716) + xmlDocument.xml));
            }

            logHelper.ExportToFile(fileName);
        }
    }
}
