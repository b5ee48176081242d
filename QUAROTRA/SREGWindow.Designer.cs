namespace QUAROTRA
{
    partial class SREGWindow
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.labelNoSREG = new System.Windows.Forms.Label();
            this.groupBoxMW = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxMWSWPA = new System.Windows.Forms.TextBox();
            this.checkBoxMWSWP = new System.Windows.Forms.CheckBox();
            this.groupBoxI2C = new System.Windows.Forms.GroupBox();
            this.groupBoxI2CHE = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxI2CHEBN = new System.Windows.Forms.TextBox();
            this.groupBoxI2CS = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxI2CSEB = new System.Windows.Forms.TextBox();
            this.textBoxI2CSBB = new System.Windows.Forms.TextBox();
            this.groupBoxSPI = new System.Windows.Forms.GroupBox();
            this.radioButtonSPISAll = new System.Windows.Forms.RadioButton();
            this.radioButtonSPIS05up = new System.Windows.Forms.RadioButton();
            this.radioButtonSPIS025up = new System.Windows.Forms.RadioButton();
            this.radioButtonSPISnone = new System.Windows.Forms.RadioButton();
            this.flowLayoutPanel1.SuspendLayout();
            this.groupBoxMW.SuspendLayout();
            this.groupBoxI2C.SuspendLayout();
            this.groupBoxI2CHE.SuspendLayout();
            this.groupBoxI2CS.SuspendLayout();
            this.groupBoxSPI.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.labelNoSREG);
            this.flowLayoutPanel1.Controls.Add(this.groupBoxMW);
            this.flowLayoutPanel1.Controls.Add(this.groupBoxI2C);
            this.flowLayoutPanel1.Controls.Add(this.groupBoxSPI);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(239, 449);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // labelNoSREG
            // 
            this.labelNoSREG.AutoSize = true;
            this.labelNoSREG.Location = new System.Drawing.Point(3, 0);
            this.labelNoSREG.Name = "labelNoSREG";
            this.labelNoSREG.Size = new System.Drawing.Size(187, 13);
            this.labelNoSREG.TabIndex = 5;
            this.labelNoSREG.Text = "SREG data not available for this interface";
            this.labelNoSREG.Visible = false;
            // 
            // groupBoxMW
            // 
            this.groupBoxMW.Controls.Add(this.label1);
            this.groupBoxMW.Controls.Add(this.textBoxMWSWPA);
            this.groupBoxMW.Controls.Add(this.checkBoxMWSWP);
            this.groupBoxMW.Location = new System.Drawing.Point(3, 16);
            this.groupBoxMW.Name = "groupBoxMW";
            this.groupBoxMW.Size = new System.Drawing.Size(225, 100);
            this.groupBoxMW.TabIndex = 1;
            this.groupBoxMW.TabStop = false;
            this.groupBoxMW.Text = "Microwire";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(70, 61);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(107, 26);
            this.label1.TabIndex = 2;
            this.label1.Text = "Maximum size \r\n(write protected area)";
            // 
            // textBoxMWSWPA
            // 
            this.textBoxMWSWPA.Enabled = false;
            this.textBoxMWSWPA.Location = new System.Drawing.Point(15, 61);
            this.textBoxMWSWPA.Name = "textBoxMWSWPA";
            this.textBoxMWSWPA.Size = new System.Drawing.Size(49, 20);
            this.textBoxMWSWPA.TabIndex = 1;
            this.textBoxMWSWPA.Text = "00";
            this.textBoxMWSWPA.TextChanged += new System.EventHandler(this.textBoxMWSWPA_TextChanged);
            // 
            // checkBoxMWSWP
            // 
            this.checkBoxMWSWP.AutoSize = true;
            this.checkBoxMWSWP.Location = new System.Drawing.Point(15, 29);
            this.checkBoxMWSWP.Name = "checkBoxMWSWP";
            this.checkBoxMWSWP.Size = new System.Drawing.Size(118, 17);
            this.checkBoxMWSWP.TabIndex = 0;
            this.checkBoxMWSWP.Text = "Software write protected";
            this.checkBoxMWSWP.UseVisualStyleBackColor = true;
            this.checkBoxMWSWP.CheckedChanged += new System.EventHandler(this.checkBoxMWSWP_CheckedChanged);
            // 
            // groupBoxI2C
            // 
            this.groupBoxI2C.Controls.Add(this.groupBoxI2CHE);
            this.groupBoxI2C.Controls.Add(this.groupBoxI2CS);
            this.groupBoxI2C.Location = new System.Drawing.Point(3, 122);
            this.groupBoxI2C.Name = "groupBoxI2C";
            this.groupBoxI2C.Size = new System.Drawing.Size(225, 166);
            this.groupBoxI2C.TabIndex = 0;
            this.groupBoxI2C.TabStop = false;
            this.groupBoxI2C.Text = "I2C";
            // 
            // groupBoxI2CHE
            // 
            this.groupBoxI2CHE.Controls.Add(this.label4);
            this.groupBoxI2CHE.Controls.Add(this.textBoxI2CHEBN);
            this.groupBoxI2CHE.Location = new System.Drawing.Point(9, 96);
            this.groupBoxI2CHE.Name = "groupBoxI2CHE";
            this.groupBoxI2CHE.Size = new System.Drawing.Size(210, 49);
            this.groupBoxI2CHE.TabIndex = 1;
            this.groupBoxI2CHE.TabStop = false;
            this.groupBoxI2CHE.Text = "High Endurance";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(61, 26);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(74, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Block number";
            // 
            // textBoxI2CHEBN
            // 
            this.textBoxI2CHEBN.Location = new System.Drawing.Point(6, 19);
            this.textBoxI2CHEBN.Name = "textBoxI2CHEBN";
            this.textBoxI2CHEBN.Size = new System.Drawing.Size(49, 20);
            this.textBoxI2CHEBN.TabIndex = 2;
            this.textBoxI2CHEBN.Text = "FF";
            this.textBoxI2CHEBN.TextChanged += new System.EventHandler(this.textBoxI2CHEBN_TextChanged);
            // 
            // groupBoxI2CS
            // 
            this.groupBoxI2CS.Controls.Add(this.label3);
            this.groupBoxI2CS.Controls.Add(this.label2);
            this.groupBoxI2CS.Controls.Add(this.textBoxI2CSEB);
            this.groupBoxI2CS.Controls.Add(this.textBoxI2CSBB);
            this.groupBoxI2CS.Location = new System.Drawing.Point(9, 19);
            this.groupBoxI2CS.Name = "groupBoxI2CS";
            this.groupBoxI2CS.Size = new System.Drawing.Size(210, 71);
            this.groupBoxI2CS.TabIndex = 0;
            this.groupBoxI2CS.TabStop = false;
            this.groupBoxI2CS.Text = "Standard";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(61, 52);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(78, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Extended block";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(61, 26);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(91, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Standard block #";
            // 
            // textBoxI2CSEB
            // 
            this.textBoxI2CSEB.Location = new System.Drawing.Point(6, 45);
            this.textBoxI2CSEB.Name = "textBoxI2CSEB";
            this.textBoxI2CSEB.Size = new System.Drawing.Size(49, 20);
            this.textBoxI2CSEB.TabIndex = 3;
            this.textBoxI2CSEB.Text = "80";
            this.textBoxI2CSEB.TextChanged += new System.EventHandler(this.textBoxI2CSEB_TextChanged);
            // 
            // textBoxI2CSBB
            // 
            this.textBoxI2CSBB.Location = new System.Drawing.Point(6, 19);
            this.textBoxI2CSBB.Name = "textBoxI2CSBB";
            this.textBoxI2CSBB.Size = new System.Drawing.Size(49, 20);
            this.textBoxI2CSBB.TabIndex = 2;
            this.textBoxI2CSBB.Text = "F0";
            this.textBoxI2CSBB.TextChanged += new System.EventHandler(this.textBoxI2CSBB_TextChanged);
            // 
            // groupBoxSPI
            // 
            this.groupBoxSPI.Controls.Add(this.radioButtonSPISAll);
            this.groupBoxSPI.Controls.Add(this.radioButtonSPIS05up);
            this.groupBoxSPI.Controls.Add(this.radioButtonSPIS025up);
            this.groupBoxSPI.Controls.Add(this.radioButtonSPISnone);
            this.groupBoxSPI.Location = new System.Drawing.Point(3, 294);
            this.groupBoxSPI.Name = "groupBoxSPI";
            this.groupBoxSPI.Size = new System.Drawing.Size(225, 143);
            this.groupBoxSPI.TabIndex = 0;
            this.groupBoxSPI.TabStop = false;
            this.groupBoxSPI.Text = "SPI";
            // 
            // radioButtonSPISAll
            // 
            this.radioButtonSPISAll.AutoSize = true;
            this.radioButtonSPISAll.Location = new System.Drawing.Point(15, 120);
            this.radioButtonSPISAll.Name = "radioButtonSPISAll";
            this.radioButtonSPISAll.Size = new System.Drawing.Size(170, 17);
            this.radioButtonSPISAll.TabIndex = 3;
            this.radioButtonSPISAll.Text = "Software write protect whole array";
            this.radioButtonSPISAll.UseVisualStyleBackColor = true;
            this.radioButtonSPISAll.CheckedChanged += new System.EventHandler(this.radioButtonSPISAll_CheckedChanged);
            // 
            // radioButtonSPIS05up
            // 
            this.radioButtonSPIS05up.AutoSize = true;
            this.radioButtonSPIS05up.Location = new System.Drawing.Point(15, 86);
            this.radioButtonSPIS05up.Name = "radioButtonSPIS05up";
            this.radioButtonSPIS05up.Size = new System.Drawing.Size(129, 30);
            this.radioButtonSPIS05up.TabIndex = 2;
            this.radioButtonSPIS05up.Text = "Software write protect \r\n05-nn";
            this.radioButtonSPIS05up.UseVisualStyleBackColor = true;
            this.radioButtonSPIS05up.CheckedChanged += new System.EventHandler(this.radioButtonSPIS05up_CheckedChanged);
            // 
            // radioButtonSPIS025up
            // 
            this.radioButtonSPIS025up.AutoSize = true;
            this.radioButtonSPIS025up.Location = new System.Drawing.Point(15, 50);
            this.radioButtonSPIS025up.Name = "radioButtonSPIS025up";
            this.radioButtonSPIS025up.Size = new System.Drawing.Size(126, 30);
            this.radioButtonSPIS025up.TabIndex = 1;
            this.radioButtonSPIS025up.Text = "Software write protect \r\n025-nn";
            this.radioButtonSPIS025up.UseVisualStyleBackColor = true;
            this.radioButtonSPIS025up.CheckedChanged += new System.EventHandler(this.radioButtonSPIS025up_CheckedChanged);
            // 
            // radioButtonSPISnone
            // 
            this.radioButtonSPISnone.AutoSize = true;
            this.radioButtonSPISnone.Checked = true;
            this.radioButtonSPISnone.Location = new System.Drawing.Point(15, 27);
            this.radioButtonSPISnone.Name = "radioButtonSPISnone";
            this.radioButtonSPISnone.Size = new System.Drawing.Size(42, 17);
            this.radioButtonSPISnone.TabIndex = 0;
            this.radioButtonSPISnone.TabStop = true;
            this.radioButtonSPISnone.Text = "None";
            this.radioButtonSPISnone.UseVisualStyleBackColor = true;
            this.radioButtonSPISnone.CheckedChanged += new System.EventHandler(this.radioButtonSPISnone_CheckedChanged);
            // 
            // SREGWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(239, 449);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "SREGWindow";
            this.Text = "SREG";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.groupBoxMW.ResumeLayout(false);
            this.groupBoxMW.PerformLayout();
            this.groupBoxI2C.ResumeLayout(false);
            this.groupBoxI2CHE.ResumeLayout(false);
            this.groupBoxI2CHE.PerformLayout();
            this.groupBoxI2CS.ResumeLayout(false);
            this.groupBoxI2CS.PerformLayout();
            this.groupBoxSPI.ResumeLayout(false);
            this.groupBoxSPI.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.GroupBox groupBoxMW;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxMWSWPA;
        private System.Windows.Forms.CheckBox checkBoxMWSWP;
        private System.Windows.Forms.GroupBox groupBoxI2C;
        private System.Windows.Forms.GroupBox groupBoxI2CHE;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxI2CHEBN;
        private System.Windows.Forms.GroupBox groupBoxI2CS;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxI2CSEB;
        private System.Windows.Forms.TextBox textBoxI2CSBB;
        private System.Windows.Forms.GroupBox groupBoxSPI;
        private System.Windows.Forms.RadioButton radioButtonSPISAll;
        private System.Windows.Forms.RadioButton radioButtonSPIS05up;
        private System.Windows.Forms.RadioButton radioButtonSPIS025up;
        private System.Windows.Forms.RadioButton radioButtonSPISnone;
        private System.Windows.Forms.Label labelNoSREG;
    }
}
