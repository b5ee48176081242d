namespace ML2Mini
{
	using System;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;
	using System.Collections.Generic;

	public partial class ML2Mini : System.Windows.Forms.Form
	{
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ConnectButton = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.WriteButton = new System.Windows.Forms.Button();
            this.OpenDialog = new System.Windows.Forms.OpenFileDialog();
            this.ecuComboBox = new System.Windows.Forms.ComboBox();
            this.ecuTypeLabel = new System.Windows.Forms.Label();
            this.stepProgressLabel = new System.Windows.Forms.Label();
            this.topMostCheckBox = new System.Windows.Forms.CheckBox();
            this.serviceLinkLabel = new System.Windows.Forms.LinkLabel();
            this.HelpBrowser = new System.Windows.Forms.WebBrowser();
            this.helpLinkLabel = new System.Windows.Forms.LinkLabel();
            this.ReadButton = new System.Windows.Forms.Button();
            this.SaveDialog = new System.Windows.Forms.SaveFileDialog();
            this.elapsedLabel = new System.Windows.Forms.Label();
            this.elapsedTimer = new System.Windows.Forms.Timer(this.components);
            this.UtilitiesButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ConnectButton
            // 
            this.ConnectButton.Location = new System.Drawing.Point(12, 46);
            this.ConnectButton.Name = ResourceStrings.StringTable.GetString(18366);
            this.ConnectButton.Size = new System.Drawing.Size(78, 23);
            this.ConnectButton.TabIndex = 1;
            this.ConnectButton.Text = ResourceStrings.StringTable.GetString(18402);
            this.ConnectButton.UseVisualStyleBackColor = true;
            this.ConnectButton.Click += new System.EventHandler(this.OnConnectClick);
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new System.Drawing.Point(202, 51);
            this.statusLabel.Name = ResourceStrings.StringTable.GetString(18430);
            this.statusLabel.Size = new System.Drawing.Size(63, 13);
            this.statusLabel.TabIndex = 4;
            this.statusLabel.Text = ResourceStrings.StringTable.GetString(17460);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(96, 46);
            this.progressBar.Name = ResourceStrings.StringTable.GetString(18470);
            this.progressBar.Size = new System.Drawing.Size(100, 23);
            this.progressBar.TabIndex = 3;
            // 
            // WriteButton
            // 
            this.WriteButton.Location = new System.Drawing.Point(83, 80);
            this.WriteButton.Name = ResourceStrings.StringTable.GetString(18526);
            this.WriteButton.Size = new System.Drawing.Size(65, 23);
            this.WriteButton.TabIndex = 2;
            this.WriteButton.Text = ResourceStrings.StringTable.GetString(18562);
            this.WriteButton.UseVisualStyleBackColor = true;
            this.WriteButton.Click += new System.EventHandler(this.HandleWriteClick);
            // 
            // OpenDialog
            // 
            this.OpenDialog.DefaultExt = ResourceStrings.StringTable.GetString(18578);
            this.OpenDialog.Filter = ResourceStrings.StringTable.GetString(18588);
            // 
            // ecuComboBox
            // 
            this.ecuComboBox.BackColor = System.Drawing.SystemColors.Window;
            this.ecuComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ecuComboBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.ecuComboBox.FormattingEnabled = true;
            this.ecuComboBox.ItemHeight = 13;
            this.ecuComboBox.Items.AddRange(new object[] {
            ResourceStrings.StringTable.GetString(18720),
            ResourceStrings.StringTable.GetString(18752),
            ResourceStrings.StringTable.GetString(18788),
            ResourceStrings.StringTable.GetString(18826)});
            this.ecuComboBox.Location = new System.Drawing.Point(96, 12);
            this.ecuComboBox.Name = ResourceStrings.StringTable.GetString(18868);
            this.ecuComboBox.Size = new System.Drawing.Size(169, 19);
            this.ecuComboBox.TabIndex = 0;
            this.ecuComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.HandleDrawItem);
            this.ecuComboBox.SelectedIndexChanged += new System.EventHandler(this.HandleFunctionChanged);
            this.ecuComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.HandleKeyPress);
            this.ecuComboBox.SelectionChangeCommitted += new System.EventHandler(this.HandleSelectionCommitted);
            // 
            // ecuTypeLabel
            // 
            this.ecuTypeLabel.AutoSize = true;
            this.ecuTypeLabel.Location = new System.Drawing.Point(36, 20);
            this.ecuTypeLabel.Name = ResourceStrings.StringTable.GetString(18902);
            this.ecuTypeLabel.Size = new System.Drawing.Size(54, 13);
            this.ecuTypeLabel.TabIndex = 5;
            this.ecuTypeLabel.Text = ResourceStrings.StringTable.GetString(18918);
            // 
            // stepProgressLabel
            // 
            this.stepProgressLabel.AutoSize = true;
            this.stepProgressLabel.Location = new System.Drawing.Point(203, 64);
            this.stepProgressLabel.Name = ResourceStrings.StringTable.GetString(18938);
            this.stepProgressLabel.Size = new System.Drawing.Size(0, 13);
            this.stepProgressLabel.TabIndex = 6;
            // 
            // topMostCheckBox
            // 
            this.topMostCheckBox.AutoSize = true;
            this.topMostCheckBox.Location = new System.Drawing.Point(12, 113);
            this.topMostCheckBox.Name = ResourceStrings.StringTable.GetString(18976);
            this.topMostCheckBox.Size = new System.Drawing.Size(89, 17);
            this.topMostCheckBox.TabIndex = 7;
            this.topMostCheckBox.Text = ResourceStrings.StringTable.GetString(19010);
            this.topMostCheckBox.UseVisualStyleBackColor = true;
            this.topMostCheckBox.CheckedChanged += new System.EventHandler(this.HandleTopMostChanged);
            // 
            // serviceLinkLabel
            // 
            this.serviceLinkLabel.AutoSize = true;
            this.serviceLinkLabel.Location = new System.Drawing.Point(166, 113);
            this.serviceLinkLabel.Name = ResourceStrings.StringTable.GetString(19036);
            this.serviceLinkLabel.Size = new System.Drawing.Size(44, 13);
            this.serviceLinkLabel.TabIndex = 8;
            this.serviceLinkLabel.TabStop = true;
            this.serviceLinkLabel.Text = ResourceStrings.StringTable.GetString(19074);
            this.serviceLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleServiceLinkClicked);
            // 
            // HelpBrowser
            // 
            this.HelpBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.HelpBrowser.Location = new System.Drawing.Point(12, 136);
            this.HelpBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.HelpBrowser.Name = ResourceStrings.StringTable.GetString(19090);
            this.HelpBrowser.Size = new System.Drawing.Size(689, 623);
            this.HelpBrowser.TabIndex = 9;
            this.HelpBrowser.WebBrowserShortcutsEnabled = false;
            // 
            // helpLinkLabel
            // 
            this.helpLinkLabel.AutoSize = true;
            this.helpLinkLabel.Location = new System.Drawing.Point(216, 113);
            this.helpLinkLabel.Name = ResourceStrings.StringTable.GetString(19122);
            this.helpLinkLabel.Size = new System.Drawing.Size(73, 13);
            this.helpLinkLabel.TabIndex = 10;
            this.helpLinkLabel.TabStop = true;
            this.helpLinkLabel.Text = ResourceStrings.StringTable.GetString(18154);
            this.helpLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleHelpLinkClicked);
            // 
            // ReadButton
            // 
            this.ReadButton.Location = new System.Drawing.Point(12, 80);
            this.ReadButton.Name = ResourceStrings.StringTable.GetString(19152);
            this.ReadButton.Size = new System.Drawing.Size(65, 23);
            this.ReadButton.TabIndex = 11;
            this.ReadButton.Text = ResourceStrings.StringTable.GetString(19186);
            this.ReadButton.UseVisualStyleBackColor = true;
            this.ReadButton.Click += new System.EventHandler(this.HandleReadClick);
            // 
            // SaveDialog
            // 
            this.SaveDialog.DefaultExt = ResourceStrings.StringTable.GetString(18578);
            this.SaveDialog.Filter = ResourceStrings.StringTable.GetString(19202);
            // 
            // elapsedLabel
            // 
            this.elapsedLabel.AutoSize = true;
            this.elapsedLabel.Location = new System.Drawing.Point(234, 85);
            this.elapsedLabel.Name = ResourceStrings.StringTable.GetString(19296);
            this.elapsedLabel.Size = new System.Drawing.Size(0, 13);
            this.elapsedLabel.TabIndex = 12;
            // 
            // elapsedTimer
            // 
            this.elapsedTimer.Interval = 10;
            this.elapsedTimer.Tick += new System.EventHandler(this.UpdateElapsedTime);
            // 
            // UtilitiesButton
            // 
            this.UtilitiesButton.Location = new System.Drawing.Point(154, 80);
            this.UtilitiesButton.Name = ResourceStrings.StringTable.GetString(19328);
            this.UtilitiesButton.Size = new System.Drawing.Size(65, 23);
            this.UtilitiesButton.TabIndex = 13;
            this.UtilitiesButton.Text = ResourceStrings.StringTable.GetString(19362);
            this.UtilitiesButton.UseVisualStyleBackColor = true;
            this.UtilitiesButton.Click += new System.EventHandler(this.HandleUtilitiesClick);
            // 
            // ML2Mini
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(713, 771);
            this.Controls.Add(this.UtilitiesButton);
            this.Controls.Add(this.elapsedLabel);
            this.Controls.Add(this.ReadButton);
            this.Controls.Add(this.helpLinkLabel);
            this.Controls.Add(this.HelpBrowser);
            this.Controls.Add(this.serviceLinkLabel);
            this.Controls.Add(this.topMostCheckBox);
            this.Controls.Add(this.stepProgressLabel);
            this.Controls.Add(this.ecuTypeLabel);
            this.Controls.Add(this.ecuComboBox);
            this.Controls.Add(this.WriteButton);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.ConnectButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = ResourceStrings.StringTable.GetString(19380);
            this.Text = ResourceStrings.StringTable.GetString(19380);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
