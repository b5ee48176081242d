/*
 * A tool window that shows a scrolling column of seven buttons and decides which of them are
 * visible from a list of configuration names. SetInterface first calls RestInterface to hide every
 * button and re-enable the two that I2CLock can disable. It then shows each button whose
 * configuration name matches a resource-table string. Every button's click handler raises the one
 * ButtonMouseClick event, so subscribers tell the buttons apart by sender.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUAROTRA
{
    public class RWControls : ToolWindow
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button buttonRead;
        private System.Windows.Forms.Button buttonWM;
        private System.Windows.Forms.Button buttonWS;
        private System.Windows.Forms.Button buttonRI2CS;
        private System.Windows.Forms.Button buttonUartSend;
        private System.Windows.Forms.Button buttonUartRecive;
        private System.Windows.Forms.Button buttonUartTransfer;

        /// <summary>
        /// Raised for a click on any of the seven buttons; sender is the clicked Button, not this
        /// window.
        /// </summary>
        public event System.EventHandler ButtonMouseClick;

        public RWControls()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only changes Enabled, so the buttons stay visible but greyed out until RestInterface or
        /// SetInterface runs again.
        /// </summary>
        public void I2CLock()
        {
            buttonWS.Enabled = false;
            buttonRI2CS.Enabled = false;
        }

        public void RestInterface()
        {
            buttonRead.Visible = false;
            buttonWM.Visible = false;
            buttonWS.Visible = false;
            buttonRI2CS.Visible = false;
            buttonWS.Enabled = true;
            buttonRI2CS.Enabled = true;
            buttonUartRecive.Visible = false;
            buttonUartSend.Visible = false;
            buttonUartTransfer.Visible = false;
        }

        /// <summary>
        /// Matching is exact string equality, and a name that fits no comparison shows nothing
        /// beyond buttonRead. A null or empty array leaves every button hidden.
        /// </summary>
        public void SetInterface(string[] msInterfaceConfigNames)
        {
            RestInterface();
            if (msInterfaceConfigNames != null && msInterfaceConfigNames.Length != 0)
                buttonRead.Visible = true;

            // The ?? lets a null array fall through the loop with no iterations instead of
            // throwing.
            foreach (string configName in msInterfaceConfigNames ?? new string[0])
            {
                if (configName == ResourceStrings.StringTable.GetString(3466))
                    buttonWM.Visible = true;

                if (configName == ResourceStrings.StringTable.GetString(14644)
                    || configName == ResourceStrings.StringTable.GetString(14662)
                    || configName == ResourceStrings.StringTable.GetString(14678))
                    buttonWS.Visible = true;

                if (configName == ResourceStrings.StringTable.GetString(14708))
                    buttonRI2CS.Visible = true;

                if (configName == ResourceStrings.StringTable.GetString(4636))
                {
                    buttonRead.Visible = false;
                    buttonUartRecive.Visible = true;
                    buttonUartSend.Visible = true;
                    buttonUartTransfer.Visible = true;
                }
            }

            Invalidate();
        }

        void buttonRead_Click(object sender, EventArgs e)
        {
            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot cause a NullReferenceException; the six handlers below use
            // the same pattern.
            System.EventHandler handler = ButtonMouseClick;
            if (handler != null)
                handler(sender, e);
        }

        void buttonWM_Click(object sender, EventArgs e)
        {
            System.EventHandler handler = ButtonMouseClick;
            if (handler != null)
                handler(sender, e);
        }

        void buttonWS_Click(object sender, EventArgs e)
        {
            System.EventHandler handler = ButtonMouseClick;
            if (handler != null)
                handler(sender, e);
        }

        void buttonRI2CS_Click(object sender, EventArgs e)
        {
            System.EventHandler handler = ButtonMouseClick;
            if (handler != null)
                handler(sender, e);
        }

        void buttonUartSend_Click(object sender, EventArgs e)
        {
            System.EventHandler handler = ButtonMouseClick;
            if (handler != null)
                handler(sender, e);
        }

        void buttonUartRecive_Click(object sender, EventArgs e)
        {
            System.EventHandler handler = ButtonMouseClick;
            if (handler != null)
                handler(sender, e);
        }

        void buttonUartTransfer_Click(object sender, EventArgs e)
        {
            System.EventHandler handler = ButtonMouseClick;
            if (handler != null)
                handler(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All seven buttons go into a docked FlowLayoutPanel, which positions its children itself,
        /// so the fixed Location values only matter in the designer. SuspendLayout and ResumeLayout
        /// bracket the setup so that layout is computed once, at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonRead = new System.Windows.Forms.Button();
            this.buttonWM = new System.Windows.Forms.Button();
            this.buttonWS = new System.Windows.Forms.Button();
            this.buttonRI2CS = new System.Windows.Forms.Button();
            this.buttonUartSend = new System.Windows.Forms.Button();
            this.buttonUartRecive = new System.Windows.Forms.Button();
            this.buttonUartTransfer = new System.Windows.Forms.Button();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.Controls.Add(this.buttonRead);
            this.flowLayoutPanel1.Controls.Add(this.buttonWM);
            this.flowLayoutPanel1.Controls.Add(this.buttonWS);
            this.flowLayoutPanel1.Controls.Add(this.buttonRI2CS);
            this.flowLayoutPanel1.Controls.Add(this.buttonUartSend);
            this.flowLayoutPanel1.Controls.Add(this.buttonUartRecive);
            this.flowLayoutPanel1.Controls.Add(this.buttonUartTransfer);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = ResourceStrings.StringTable.GetString(14724);
            this.flowLayoutPanel1.Size = new System.Drawing.Size(178, 385);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // buttonRead
            // 
            this.buttonRead.Location = new System.Drawing.Point(3, 3);
            this.buttonRead.Name = ResourceStrings.StringTable.GetString(8118);
            this.buttonRead.Size = new System.Drawing.Size(169, 19);
            this.buttonRead.TabIndex = 4;
            this.buttonRead.Text = ResourceStrings.StringTable.GetString(14760);
            this.buttonRead.UseVisualStyleBackColor = true;
            this.buttonRead.Click += new System.EventHandler(this.buttonRead_Click);
            // 
            // buttonWM
            // 
            this.buttonWM.Location = new System.Drawing.Point(3, 28);
            this.buttonWM.Name = ResourceStrings.StringTable.GetString(8142);
            this.buttonWM.Size = new System.Drawing.Size(169, 19);
            this.buttonWM.TabIndex = 5;
            this.buttonWM.Text = ResourceStrings.StringTable.GetString(14790);
            this.buttonWM.UseVisualStyleBackColor = true;
            this.buttonWM.Click += new System.EventHandler(this.buttonWM_Click);
            // 
            // buttonWS
            // 
            this.buttonWS.Location = new System.Drawing.Point(3, 53);
            this.buttonWS.Name = ResourceStrings.StringTable.GetString(8162);
            this.buttonWS.Size = new System.Drawing.Size(169, 19);
            this.buttonWS.TabIndex = 6;
            this.buttonWS.Text = ResourceStrings.StringTable.GetString(14844);
            this.buttonWS.UseVisualStyleBackColor = true;
            this.buttonWS.Click += new System.EventHandler(this.buttonWS_Click);
            // 
            // buttonRI2CS
            // 
            this.buttonRI2CS.Location = new System.Drawing.Point(3, 78);
            this.buttonRI2CS.Name = ResourceStrings.StringTable.GetString(8182);
            this.buttonRI2CS.Size = new System.Drawing.Size(169, 19);
            this.buttonRI2CS.TabIndex = 8;
            this.buttonRI2CS.Text = ResourceStrings.StringTable.GetString(14892);
            this.buttonRI2CS.UseVisualStyleBackColor = true;
            this.buttonRI2CS.Click += new System.EventHandler(this.buttonRI2CS_Click);
            // 
            // buttonUartSend
            // 
            this.buttonUartSend.Location = new System.Drawing.Point(3, 103);
            this.buttonUartSend.Name = ResourceStrings.StringTable.GetString(8244);
            this.buttonUartSend.Size = new System.Drawing.Size(169, 19);
            this.buttonUartSend.TabIndex = 9;
            this.buttonUartSend.Text = ResourceStrings.StringTable.GetString(14934);
            this.buttonUartSend.UseVisualStyleBackColor = true;
            this.buttonUartSend.Click += new System.EventHandler(this.buttonUartSend_Click);
            // 
            // buttonUartRecive
            // 
            this.buttonUartRecive.Location = new System.Drawing.Point(3, 128);
            this.buttonUartRecive.Name = ResourceStrings.StringTable.GetString(8208);
            this.buttonUartRecive.Size = new System.Drawing.Size(169, 19);
            this.buttonUartRecive.TabIndex = 10;
            this.buttonUartRecive.Text = ResourceStrings.StringTable.GetString(14972);
            this.buttonUartRecive.UseVisualStyleBackColor = true;
            this.buttonUartRecive.Click += new System.EventHandler(this.buttonUartRecive_Click);
            // 
            // buttonUartTransfer
            // 
            this.buttonUartTransfer.Location = new System.Drawing.Point(3, 153);
            this.buttonUartTransfer.Name = ResourceStrings.StringTable.GetString(8276);
            this.buttonUartTransfer.Size = new System.Drawing.Size(169, 19);
            this.buttonUartTransfer.TabIndex = 11;
            this.buttonUartTransfer.Text = ResourceStrings.StringTable.GetString(15008);
            this.buttonUartTransfer.UseVisualStyleBackColor = true;
            this.buttonUartTransfer.Click += new System.EventHandler(this.buttonUartTransfer_Click);
            // 
            // RWControls
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(178, 385);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = ResourceStrings.StringTable.GetString(15038);
            this.Text = ResourceStrings.StringTable.GetString(9986);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
