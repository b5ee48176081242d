/*
 * Shows a filterable log pane inside a docking tool window. Each line passed to AddOtputLine is
 * kept in an in-memory history list, posted to a CoLogHelper log, shown in the grid if it passes
 * the combo box filter, and raised to LogEvent subscribers and, for errors, to ErrorEvent
 * subscribers. Changing the filter rebuilds the grid from the history list, so that list, not the
 * grid, holds every line. The Clear menu item empties both.
 */
namespace QUAROTRA
{
    using ServiceAPILib;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using WeifenLuo.WinFormsUI.Docking;

    public class OutputWindow : ToolWindow
    {
        /// <summary>
        /// Receives every added line through PostString, whatever the grid filter, and is not reset
        /// by Clear.
        /// </summary>
        private CoLogHelper logHelper;
        private IContainer components;
        private ComboBox comboBox;
        private DataGridView DGV;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem clearToolStripMenuItem;
        private DataGridViewTextBoxColumn DT;
        private DataGridViewTextBoxColumn Type;
        private DataGridViewTextBoxColumn Log;
        /// <summary>
        /// Holds every added line in arrival order, whatever filter is selected, so ShowOutput can
        /// rebuild the grid.
        /// </summary>
        private List<output> outputList;

        public event EventHandler<OtputEventArgs> LogEvent;
        /// <summary>
        /// Raised after LogEvent, and only for lines of type error.
        /// </summary>
        public event EventHandler<OtputEventArgs> ErrorEvent;

        public OutputWindow()
        {
            InitializeComponent();
            this.outputList = new List<output>();
            this.logHelper = new CoLogHelperClass();
        }

        /// <summary>
        /// Any value without a case, such as sucess or Unknown, falls to "All Types". message gives
        /// "Message", while the combo box lists "Regular".
        /// </summary>
        public string TypeToString(otputType type)
        {
            switch (type)
            {
                case otputType.error:
                    return "Error";
                case otputType.debug:
                    return "Debug";
                case otputType.warning:
                    return "Warning";
                case otputType.message:
                    return "Message";
                default:
                    return "All Types";
            }
        }

        /// <summary>
        /// Accepts both "Message" and "Regular" for message, and both spellings of success. Any
        /// other text, including "All Types", gives Unknown.
        /// </summary>
        public ToolWindow.otputType StringToType(string type)
        {
            if (type == "Error")
            {
                return ToolWindow.otputType.error;
            }
            if (type == "Debug")
            {
                return ToolWindow.otputType.debug;
            }
            if (type == "Warning")
            {
                return ToolWindow.otputType.warning;
            }
            if (type == "Message")
            {
                return ToolWindow.otputType.message;
            }
            if (type == "Regular")
            {
                return ToolWindow.otputType.message;
            }
            if (type == "Sucess")
            {
                return ToolWindow.otputType.sucess;
            }
            if (type == "Success")
            {
                return ToolWindow.otputType.sucess;
            }
            return ToolWindow.otputType.Unknown;
        }

        public void AddOtputLine(otputType type, string msg)
        {
            this.AddOtputLine(new output(msg, type));
        }

        public void AddOtputLine(output o)
        {
            this.outputList.Add(o);
            this.logHelper.PostString(otputTypeToLogStringType(o.type), o.msg);
            // A null selection or "All Types" shows everything. Otherwise, picking "Regular" maps
            // to message, so only message lines get a row.
            if (this.comboBox.SelectedItem == null || this.comboBox.SelectedItem.ToString() == "All Types" || StringToType(this.comboBox.SelectedItem.ToString()) == o.type)
                this.DGV.Rows.Add(new object[] { o.oTime, o.type, o.msg });
            // Fires for every line, including those the filter hides from the grid.
            if (LogEvent != null)
            {
                LogEvent(this, new OtputEventArgs(o));
            }
            if (ErrorEvent != null)
            {
                if (o.type == otputType.error)
                {
                    ErrorEvent(this, new OtputEventArgs(o));
                }
            }
        }

        /// <summary>
        /// Clears the grid first, so re-adding the full history never duplicates rows.
        /// </summary>
        private void ShowOutput()
        {
            this.DGV.Rows.Clear();
            foreach (output output in this.outputList)
            {
                this.DGV.Rows.Add(new object[] { output.oTime, output.type, output.msg });
            }
        }

        /// <summary>
        /// Rebuilds the grid with only the history lines whose type matches exactly.
        /// </summary>
        private void ShowOutput(otputType type)
        {
            this.DGV.Rows.Clear();
            foreach (output output in this.outputList)
            {
                if (output.type == type)
                {
                    this.DGV.Rows.Add(new object[] { output.oTime, output.type, output.msg });
                }
            }
        }

        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo box is a DropDownList holding only strings, so the selected item's text is
            // one of its listed entries.
            string str = this.comboBox.SelectedItem.ToString();
            if (str != "All Types")
            {
                ShowOutput(StringToType(str));
            }
            else
            {
                ShowOutput();
            }
        }

        /// <summary>
        /// debug, sucess and Unknown have no case here, so they are posted as Info.
        /// </summary>
        private LogStringType otputTypeToLogStringType(otputType ot)
        {
            switch (ot)
            {
                case otputType.message:
                    return LogStringType.Regular;

                case otputType.error:
                    return LogStringType.Error;

                case otputType.warning:
                    return LogStringType.Warning;
            }
            return LogStringType.Info;
        }

        private void clearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Clears the history too, or a later filter change would bring the cleared lines back.
            this.outputList.Clear();
            this.DGV.Rows.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing && (this.components != null)))
            {
                // Disposing components also disposes the context menu, which was created inside
                // that container.
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle();
            this.comboBox = new ComboBox();
            this.DGV = new DataGridView();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.clearToolStripMenuItem = new ToolStripMenuItem();
            this.Type = new DataGridViewTextBoxColumn();
            this.Log = new DataGridViewTextBoxColumn();
            this.DT = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)this.DGV).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            base.SuspendLayout();
            this.comboBox.Dock = DockStyle.Top;
            this.comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox.Items.AddRange(new object[] { "All Types", "Error", "Warning", "Debug", "Regular" });
            this.comboBox.Location = new Point(0, 0);
            this.comboBox.Name = "comboBox";
            this.comboBox.Size = new Size(370, 21);
            this.comboBox.TabIndex = 3;
            this.comboBox.SelectedIndexChanged += new EventHandler(this.comboBox_SelectedIndexChanged);
            this.DGV.AllowUserToAddRows = false;
            this.DGV.AllowUserToDeleteRows = false;
            this.DGV.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            dataGridViewCellStyle.WrapMode = DataGridViewTriState.True;
            this.DGV.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DGV.Columns.AddRange(new DataGridViewColumn[] { this.DT, this.Type, this.Log });
            this.DGV.ContextMenuStrip = this.contextMenuStrip1;
            this.DGV.Dock = DockStyle.Fill;
            this.DGV.Location = new Point(0, 21);
            this.DGV.Name = "DGV";
            this.DGV.ReadOnly = true;
            this.DGV.Size = new Size(370, 261);
            this.DGV.TabIndex = 4;
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] { this.clearToolStripMenuItem });
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(127, 26);
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            this.clearToolStripMenuItem.Size = new Size(126, 22);
            this.clearToolStripMenuItem.Text = "Clear";
            this.clearToolStripMenuItem.Click += new EventHandler(this.clearToolStripMenuItem_Click);
            this.Type.HeaderText = "Type";
            this.Type.Name = "Type";
            this.Type.ReadOnly = true;
            this.Type.Width = 49;
            this.Log.DefaultCellStyle = dataGridViewCellStyle;
            this.Log.HeaderText = "Log";
            this.Log.Name = "Log";
            this.Log.ReadOnly = true;
            this.Log.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.DT.HeaderText = "Date/Time";
            this.DT.Name = "DT";
            this.DT.ReadOnly = true;
            this.DT.Width = 64;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(370, 282);
            base.Controls.Add(this.DGV);
            base.Controls.Add(this.comboBox);
            base.Name = "OutputWindow";
            this.Text = "Output";
            ((ISupportInitialize)this.DGV).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
