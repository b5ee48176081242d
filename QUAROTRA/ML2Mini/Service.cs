/*
 * A Windows Forms service dialog that shows a device's license state and serial number, uploads a
 * license update file, and exports a log. On load, it either reads licensing data through
 * ServiceAPILib or, in opened-device mode, disables licensing and shows the Log tab. Reading and
 * uploading both open a PortAPILib device only to read its guid, close it, then open a
 * CoSenselockUtilityClass with that id. After a successful upload the load handler runs again, so
 * the labels show the new state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ML2Mini
{
    /// <summary>
    /// Form whose licensing tab is filled from the device on each Load, while its log tab works
    /// without a device.
    /// </summary>
    public class Service : Form
    {
        #region members
        /// <summary>
        /// When true, the licensing panel stays disabled and no device is queried on load.
        /// </summary>
        bool openedDeviceMode = false;
        #endregion

        #region constructor
        /// <summary>
        /// The flag only matters once the Load event fires, which happens after InitializeComponent
        /// has wired Licensing_Load.
        /// </summary>
        public Service(bool openedDeviceMode)
        {
            this.openedDeviceMode = openedDeviceMode;
            InitializeComponent();
        }
        #endregion

        #region form event handlers
        /// <summary>
        /// Also called directly with null arguments after an upload; neither argument is read, so
        /// that is harmless.
        /// </summary>
        private void Licensing_Load(object sender, EventArgs e)
        {
            // Tab Licensing
            if (openedDeviceMode)
            {
                panelLicensing.Enabled = false;
                // TabPages is indexed by control Name, so this key must match the Name set in
                // InitializeComponent.
                tabControlService.SelectedTab = this.tabControlService.TabPages["tabPageLog"];
            }
            else
            {
                LoadLicensingInformation();
                panelLicensing.Enabled = true;
                tabControlService.SelectedTab = this.tabControlService.TabPages["tabPageLicensing"];
            }
        }

        private void linkLabelCopySN_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The label is empty before any load, in opened-device mode, and when no valid license
            // file was found.
            if (string.Empty != labelDeviceSN.Text)
            {
                // The label may carry an update index, so "0AFF / 3" becomes "SN 0AFF / 3 -
                // CoMFI_ML2".
                string serial = "SN " + labelDeviceSN.Text + " - CoMFI_ML2";
                Clipboard.SetText(serial);
                MessageBox.Show("Copied the following string into the clipboard:\n" + serial);
            }
            else
            {
                MessageBox.Show("No device serial number available!");
            }
        }

        /// <summary>
        /// Runs only after the user picks a file, and uploads only when CheckUpdateFile returns
        /// LfsiNoValidUpdateFile.
        /// </summary>
        private void linkLabelUploadLicenseFile_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (DialogResult.OK != openFileDialogLicenseFile.ShowDialog())
                return;

            PortAPILib.CoSiDevice device = new PortAPILib.CoSiDevice();
            // The second identifier is tried only if the first Open throws; if both throw, the
            // handler stops before touching the file.
            try
            {
                device.Open("V0022020", "CoMFI_ML2", false);
            }
            catch (Exception)
            {
                try
                {
                    device.Open("V0023001", "CoMFI_ML2", false);
                }
                catch (Exception)
                {
                    MessageBox.Show("Device is not open!", "Error in Upload License File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            // Only the guid is carried on; the port device is closed before the utility opens the
            // same device by that id.
            object deviceID = device.guid;
            device.Close();
            #region uploading file to device
            ServiceAPILib.CoSenselockUtilityClass megazordIron = new ServiceAPILib.CoSenselockUtilityClass();
            try
            {
                // A false return and a thrown exception get different messages, and both end the
                // handler.
                if (!megazordIron.Open(deviceID))
                {
                    MessageBox.Show("Device is not open!");
                    return;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("A proper licensing server was not found! The update file is saved on your system and will be uploaded in the next run on a medical device.");
                return;
            }

            // using MSXML2.DOMDocument60 to check a correct syntax and well-formedness
            MSXML2.IXMLDOMDocument doc = new MSXML2.DOMDocumentClass();

            try
            {
                // If load throws, the utility is closed before returning, because it was already
                // opened above.
                doc.load(openFileDialogLicenseFile.FileName);
            }
            catch (Exception)
            {
                MessageBox.Show("Expected a valid XML!");
                megazordIron.Close();
                return;
            }
            // The document's first child node is cast to the ServiceAPILib node type that
            // CheckUpdateFile and UploadUpdate accept.
            ServiceAPILib.LicenseFileStateInfo updateState = megazordIron.CheckUpdateFile((ServiceAPILib.IXMLDOMNode)(doc.firstChild)); // returns the update state

            // Every state except LfsiNoValidUpdateFile gets a message here and no upload; any
            // state not listed reads as a device mismatch.
            switch (updateState)
            {
                case ServiceAPILib.LicenseFileStateInfo.LfsiValid:
                    MessageBox.Show("The license file on the device is already up to date.");
                    break;
                case ServiceAPILib.LicenseFileStateInfo.LfsiOutdated:
                    MessageBox.Show("The update file is outdated!");
                    break;
                case ServiceAPILib.LicenseFileStateInfo.LfsiCorrupted:
                    MessageBox.Show("The update file is corrupted!");
                    break;
                case ServiceAPILib.LicenseFileStateInfo.LfsiNoValidUpdateFile:
                    break;
                default:
                    MessageBox.Show("The update file does not match this device!");
                    break;
            }

            if (ServiceAPILib.LicenseFileStateInfo.LfsiNoValidUpdateFile == updateState)
            {
                // The utility is closed before Licensing_Load runs, because
                // LoadLicensingInformation opens its own utility instance.
                megazordIron.UploadUpdate((ServiceAPILib.IXMLDOMNode)(doc.firstChild));
                megazordIron.Close();

                // update state display
                Licensing_Load(null, null);
                MessageBox.Show("The license update file was uploaded successfully.");
            }
            else
            {
                megazordIron.Close();
            }
            #endregion
        }
        private void linkLabelSaveLog_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A right-click skips the dialog, writes to the fixed path and opens the file.
            if (e.Button == MouseButtons.Right)
            {
                SaveAndOpenLogFile();
                return;
            }
            if (DialogResult.OK != saveFileDialogLogFile.ShowDialog())
                return;

            SaveLogFile(saveFileDialogLogFile.FileName);
            MessageBox.Show("File saved: " + saveFileDialogLogFile.FileName, "Save Log File");
        }
        #endregion

        #region helper methods
        /// <summary>
        /// Uses the same two-step open as the upload handler, then maps LicenseFileState to label
        /// text and chooses whether to show the serial.
        /// </summary>
        private void LoadLicensingInformation()
        {
            PortAPILib.CoSiDevice device = new PortAPILib.CoSiDevice();
            try
            {
                device.Open("V0022020", "CoMFI_ML2", false);
            }
            catch (Exception)
            {
                try
                {
                    device.Open("V0023001", "CoMFI_ML2", false);
                }
                catch (Exception)
                {
                    MessageBox.Show("Device is not open!", "Error in Upload License File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            object deviceID = device.guid;
            device.Close();

            ServiceAPILib.CoSenselockUtilityClass utility = new ServiceAPILib.CoSenselockUtilityClass();
            try
            {
                if (!utility.Open(deviceID))
                {
                    MessageBox.Show("Device is not open!");
                    return;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("A proper licensing server was not found! The update file is saved on your system and will be uploaded in the next run on a medical device.");
                return;
            }

            string updateInfo = "";
            bool showSerial = false;
            switch (utility.LicenseFileState)
            {
                case ServiceAPILib.LicenseFileStateInfo.LfsiOutdated:
                    labelLicenseFileState.Text = "License file outdated";
                    showSerial = true;
                    break;
                case ServiceAPILib.LicenseFileStateInfo.LfsiExpired:
                    labelLicenseFileState.Text = "License file expired";
                    showSerial = true;
                    break;
                case ServiceAPILib.LicenseFileStateInfo.LfsiValid:
                    labelLicenseFileState.Text = "License file valid";
                    showSerial = true;
                    break;
                case ServiceAPILib.LicenseFileStateInfo.LfsiNoValidUpdateFile:
                    labelLicenseFileState.Text = "License file valid, update pending";
                    // Only the update-pending state appends " / " and the update index to the
                    // serial text.
                    updateInfo = " / " + utility.LicenseFileUpdateIndex;
                    showSerial = true;
                    break;
                default:
                    labelLicenseFileState.Text = "No valid license file";
                    showSerial = false;
                    break;
            }

            // Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} gives "0AFF", or "0AFF /
            // 3" with an index of 3. The cast throws if deviceSerial is not a byte array.
            if (showSerial)
                labelDeviceSN.Text = string.Join(string.Empty, Array.ConvertAll((byte[])utility.deviceSerial, b => b.ToString("X2"))) + updateInfo;
            else
                labelDeviceSN.Text = string.Empty;

            // The utility is closed only on this path; the early returns above happen before it is
            // opened or after Open failed.
            utility.Close();
        }

        public void SaveAndOpenLogFile()
        {
            // If the environment variable is unset, null concatenates as empty and the path starts
            // with "\Scripts".
            string path = Environment.GetEnvironmentVariable("COSENSELOCK_HOME") + @"\Scripts\Service.log";
            SaveLogFile(path);
            // Starting a file path opens it in the application associated with its extension.
            System.Diagnostics.Process.Start(path);
        }
        /// <summary>
        /// Both the dialog path and the fixed right-click path go through here, using a fresh log
        /// helper each time.
        /// </summary>
        private void SaveLogFile(string path)
        {
            ServiceAPILib.CoLogHelperClass log = new ServiceAPILib.CoLogHelperClass();
            log.ExportToFile(path);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Disposed in Dispose when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.OpenFileDialog openFileDialogLicenseFile;
        private System.Windows.Forms.SaveFileDialog saveFileDialogLogFile;
        private System.Windows.Forms.TabControl tabControlService;
        private System.Windows.Forms.TabPage tabPageLicensing;
        private System.Windows.Forms.TabPage tabPageLog;
        private System.Windows.Forms.LinkLabel linkLabelSaveLog;
        private System.Windows.Forms.Panel panelLicensing;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.LinkLabel linkLabelUploadLicenseFile;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel linkLabelCopySN;
        private System.Windows.Forms.Label labelLicenseFileState;
        private System.Windows.Forms.Label labelDeviceSN;
        private System.Windows.Forms.StatusStrip statusStrip1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and sets their names, which the TabPages lookup in Licensing_Load
        /// depends on. It wires the three link handlers and the Load event, suspending layout while
        /// the controls are built.
        /// </summary>
        private void InitializeComponent()
        {
            this.openFileDialogLicenseFile = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialogLogFile = new System.Windows.Forms.SaveFileDialog();
            this.tabControlService = new System.Windows.Forms.TabControl();
            this.tabPageLicensing = new System.Windows.Forms.TabPage();
            this.panelLicensing = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.linkLabelUploadLicenseFile = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.linkLabelCopySN = new System.Windows.Forms.LinkLabel();
            this.labelLicenseFileState = new System.Windows.Forms.Label();
            this.labelDeviceSN = new System.Windows.Forms.Label();
            this.tabPageLog = new System.Windows.Forms.TabPage();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.linkLabelSaveLog = new System.Windows.Forms.LinkLabel();
            this.tabControlService.SuspendLayout();
            this.tabPageLicensing.SuspendLayout();
            this.panelLicensing.SuspendLayout();
            this.tabPageLog.SuspendLayout();
            this.SuspendLayout();
            // 
            // openFileDialogLicenseFile
            // 
            this.openFileDialogLicenseFile.FileName = "LicenseUpdate.xml";
            this.openFileDialogLicenseFile.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            // 
            // saveFileDialogLogFile
            // 
            this.saveFileDialogLogFile.DefaultExt = "log";
            this.saveFileDialogLogFile.Filter = "Log files (*.log)|*.log|All files (*.*)|*.*";
            // 
            // tabControlService
            // 
            this.tabControlService.Controls.Add(this.tabPageLicensing);
            this.tabControlService.Controls.Add(this.tabPageLog);
            this.tabControlService.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlService.Location = new System.Drawing.Point(0, 0);
            this.tabControlService.Name = "tabControlService";
            this.tabControlService.SelectedIndex = 0;
            this.tabControlService.Size = new System.Drawing.Size(486, 126);
            this.tabControlService.TabIndex = 7;
            // 
            // tabPageLicensing
            // 
            this.tabPageLicensing.Controls.Add(this.panelLicensing);
            this.tabPageLicensing.Location = new System.Drawing.Point(4, 22);
            this.tabPageLicensing.Name = "tabPageLicensing";
            this.tabPageLicensing.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageLicensing.Size = new System.Drawing.Size(478, 100);
            this.tabPageLicensing.TabIndex = 0;
            this.tabPageLicensing.Text = "Licensing";
            this.tabPageLicensing.UseVisualStyleBackColor = true;
            // 
            // panelLicensing
            // 
            this.panelLicensing.Controls.Add(this.label2);
            this.panelLicensing.Controls.Add(this.linkLabelUploadLicenseFile);
            this.panelLicensing.Controls.Add(this.label1);
            this.panelLicensing.Controls.Add(this.linkLabelCopySN);
            this.panelLicensing.Controls.Add(this.labelLicenseFileState);
            this.panelLicensing.Controls.Add(this.labelDeviceSN);
            this.panelLicensing.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLicensing.Location = new System.Drawing.Point(3, 3);
            this.panelLicensing.Name = "panelLicensing";
            this.panelLicensing.Size = new System.Drawing.Size(472, 94);
            this.panelLicensing.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(150, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Device serial number:";
            // 
            // linkLabelUploadLicenseFile
            // 
            this.linkLabelUploadLicenseFile.AutoSize = true;
            this.linkLabelUploadLicenseFile.Location = new System.Drawing.Point(166, 55);
            this.linkLabelUploadLicenseFile.Name = "linkLabelUploadLicenseFile";
            this.linkLabelUploadLicenseFile.Size = new System.Drawing.Size(147, 13);
            this.linkLabelUploadLicenseFile.TabIndex = 11;
            this.linkLabelUploadLicenseFile.TabStop = true;
            this.linkLabelUploadLicenseFile.Text = "Upload license update file";
            this.linkLabelUploadLicenseFile.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelUploadLicenseFile_LinkClicked);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 31);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(150, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "License file state:";
            // 
            // linkLabelCopySN
            // 
            this.linkLabelCopySN.AutoSize = true;
            this.linkLabelCopySN.Location = new System.Drawing.Point(5, 55);
            this.linkLabelCopySN.Name = "linkLabelCopySN";
            this.linkLabelCopySN.Size = new System.Drawing.Size(148, 13);
            this.linkLabelCopySN.TabIndex = 10;
            this.linkLabelCopySN.TabStop = true;
            this.linkLabelCopySN.Text = "Copy serial number";
            this.linkLabelCopySN.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelCopySN_LinkClicked);
            // 
            // labelLicenseFileState
            // 
            this.labelLicenseFileState.AutoSize = true;
            this.labelLicenseFileState.Location = new System.Drawing.Point(161, 31);
            this.labelLicenseFileState.Name = "labelLicenseFileState";
            this.labelLicenseFileState.Size = new System.Drawing.Size(10, 13);
            this.labelLicenseFileState.TabIndex = 7;
            this.labelLicenseFileState.Text = string.Empty;
            // 
            // labelDeviceSN
            // 
            this.labelDeviceSN.AutoSize = true;
            this.labelDeviceSN.Location = new System.Drawing.Point(161, 9);
            this.labelDeviceSN.Name = "labelDeviceSN";
            this.labelDeviceSN.Size = new System.Drawing.Size(10, 13);
            this.labelDeviceSN.TabIndex = 9;
            this.labelDeviceSN.Text = string.Empty;
            // 
            // tabPageLog
            // 
            this.tabPageLog.Controls.Add(this.statusStrip1);
            this.tabPageLog.Controls.Add(this.linkLabelSaveLog);
            this.tabPageLog.Location = new System.Drawing.Point(4, 22);
            this.tabPageLog.Name = "tabPageLog";
            this.tabPageLog.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageLog.Size = new System.Drawing.Size(478, 100);
            this.tabPageLog.TabIndex = 1;
            this.tabPageLog.Text = "Log";
            this.tabPageLog.UseVisualStyleBackColor = true;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Location = new System.Drawing.Point(3, 75);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(472, 22);
            this.statusStrip1.TabIndex = 8;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // linkLabelSaveLog
            // 
            this.linkLabelSaveLog.AutoSize = true;
            this.linkLabelSaveLog.Location = new System.Drawing.Point(170, 35);
            this.linkLabelSaveLog.Name = "linkLabelSaveLog";
            this.linkLabelSaveLog.Size = new System.Drawing.Size(120, 13);
            this.linkLabelSaveLog.TabIndex = 7;
            this.linkLabelSaveLog.TabStop = true;
            this.linkLabelSaveLog.Text = "Save log file";
            this.linkLabelSaveLog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelSaveLog_LinkClicked);
            // 
            // Service
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(486, 126);
            this.Controls.Add(this.tabControlService);
            this.Name = "Service";
            this.Text = "Service";
            this.Load += new System.EventHandler(this.Licensing_Load);
            this.tabControlService.ResumeLayout(false);
            this.tabPageLicensing.ResumeLayout(false);
            this.panelLicensing.ResumeLayout(false);
            this.panelLicensing.PerformLayout();
            this.tabPageLog.ResumeLayout(false);
            this.tabPageLog.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
