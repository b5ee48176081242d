using System;

namespace QUAROTRA
{
    public class BinaryViewer : ToolWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public BinaryViewer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mmbv = new MMBinaryViewer.HexEditor();
            this.SuspendLayout();
            // 
            // mmbv
            // 
            this.mmbv.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.mmbv.AutoScrollMargin = new System.Drawing.Size(0, 0);
            this.mmbv.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.mmbv.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mmbv.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.mmbv.BitMask = 0;
            this.mmbv.CausesValidation = false;
            this.mmbv.Data = new byte[1];
            this.mmbv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mmbv.Enabled = false;
            this.mmbv.Endian = MMBinaryViewer.Endian.Big;
            this.mmbv.Font = new System.Drawing.Font("Segoe UI", 22F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mmbv.Location = new System.Drawing.Point(0, 0);
            this.mmbv.Margin = new System.Windows.Forms.Padding(0);
            this.mmbv.Name = "mmbv";
            this.mmbv.NumericSystem = MMBinaryViewer.NumSys.Binary;
            this.mmbv.PosViewVisible = MMBinaryViewer.YesNo.No;
            this.mmbv.Size = new System.Drawing.Size(358, 54);
            this.mmbv.TabIndex = 0;
            this.mmbv.TabStop = false;
            this.mmbv.ValViewVisible = MMBinaryViewer.YesNo.No;
            this.mmbv.Visible = false;
            this.mmbv.DataChanged += new System.EventHandler(this.mmbv_DataChanged);
            // 
            // BinaryViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(358, 54);
            this.Controls.Add(this.mmbv);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)(((((WeifenLuo.WinFormsUI.Docking.DockAreas.Float | WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft) 
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight) 
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop) 
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
            this.Name = "BinaryViewer";
            this.Text = "Binary viewer";
            this.ResumeLayout(false);

        }

        #endregion
        public event EventHandler DataChangedEvent;

        private MMBinaryViewer.HexEditor mmbv;

        public MMBinaryViewer.HexEditor Editor
        {
            get { return mmbv; }
            private set { }
        }

        public byte[] Data
        {
            get { return mmbv.Data; }
            set { mmbv.Data = value; }
        }
        public int Bitmask
        {
            get { return mmbv.BitMask; }
            set { mmbv.BitMask = value; }
        }

        private void mmbv_DataChanged(object sender, EventArgs e)
        {
            if (DataChangedEvent != null) DataChangedEvent(this, e);
        }
    }
}
