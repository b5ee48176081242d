/*
 * Shows the calculation structures from the database as a tree, filtered by the search box, and
 * passes a chosen calculation to subscribers of CalcMnuGet. ParseStructs loads all structures or
 * the matching ones, asks CheckLicense to set availability, and then builds the tree by linking
 * each id to its parent. Unlicensed entries are greyed out. A double-click on an available leaf
 * decrypts the stored calculation and raises the event with the node text.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUAROTRA {
	public partial class CalcWindow : ToolWindow {
		public event EventHandler<CalcWindow.CalcventArgs> CalcMnuGet;

		public CalcWindow(ZenlaVio.DBCon dbCon) {
			this.InitializeComponent();
			this.dbCon = dbCon;
		}

		// Расчёт с номером ключа kn доступен, если Senselock держит лицензию на этот номер.
		private void CheckLicense(ref List<ZenlaVio.CalcStruct> structs) {
			// Structures with kn 0 are skipped here. ParseStructs then marks them available.
			ServiceAPILib.CoSenselockUtilityClass senselock = new ServiceAPILib.CoSenselockUtilityClass();
			foreach (ZenlaVio.CalcStruct _struct in structs) {
				if (_struct.kn != 0) {
					_struct.available = senselock.CheckLicense((ushort)_struct.kn);
				}
			}
		}

		public void ParseStructs(string find) {
			this.treeViewCalc.Nodes.Clear();
			List<ZenlaVio.CalcStruct> _structs;
			// A null or empty search string loads every structure. Any other text goes to
			// FindStructs.
			if (find == null || string.Empty == find) {
				_structs = this.dbCon.GetStucts();
			} else {
				_structs = this.dbCon.FindStructs(find);
			}
			this.CheckLicense(ref _structs);
			List<TreeNode> list = new List<TreeNode>();
			foreach (ZenlaVio.CalcStruct _struct in _structs) {
				if (_struct.kn == 0) {
					_struct.available = true;
				}
				string text = _struct.name;
				// Resource string 3236 is removed only from the label. The structure's own name
				// keeps it.
				if (text.Contains(ResourceStrings.StringTable.GetString(3236))) {
					text = text.Replace(ResourceStrings.StringTable.GetString(3236), "");
				}
				TreeNode node = new TreeNode(text);
				node.Tag = _struct;
				if (!_struct.available) {
					node.ForeColor = System.Drawing.SystemColors.GrayText;
				}
				list.Add(node);
			}
			foreach (TreeNode n in list) {
				// Each node takes as children every node whose parent equals its id. For example,
				// id 5 with parent 0 and id 7 with parent 5 puts node 7 under node 5, and node 5
				// goes at the root.
				n.Nodes.AddRange(list.FindAll((TreeNode x) => ((ZenlaVio.CalcStruct)x.Tag).parent == ((ZenlaVio.CalcStruct)n.Tag).id).ToArray());
			}
			this.treeViewCalc.Nodes.AddRange(list.FindAll((TreeNode x) => ((ZenlaVio.CalcStruct)x.Tag).parent == 0).ToArray());
			// When no structure has parent 0, for example when a search matched only inner
			// entries, the whole list is added at the top level instead.
			if (this.treeViewCalc.Nodes.Count == 0) {
				this.treeViewCalc.Nodes.AddRange(list.ToArray());
			}
		}

		private void textBoxSearch_TextChanged(object sender, EventArgs e) {
			this.ParseStructs(this.textBoxSearch.Text);
		}

		private void treeViewCalc_AfterSelect(object sender, TreeViewEventArgs e) {
		}

		private void getCalcToolStripMenuItem_Click(object sender, EventArgs e) {
			TreeNode selectedNode = this.treeViewCalc.SelectedNode;
			if (selectedNode.Text.Contains(ResourceStrings.StringTable.GetString(3236))) {
				EventHandler<CalcventArgs> calcMnuGet = this.CalcMnuGet;
				if (calcMnuGet != null) {
					// This path passes the GetCalc result through ToString, without decrypting it.
					calcMnuGet(this, new CalcventArgs(selectedNode.Text, (this.dbCon.GetCalc(((ZenlaVio.CalcStruct)selectedNode.Tag).id)).ToString()));
				}
			}
		}

		private void treeViewCalc_MouseDoubleClick(object sender, MouseEventArgs e) {
			TreeNode selectedNode = this.treeViewCalc.SelectedNode;
			try {
				// Only leaf nodes whose structure is available are sent. The stored bytes are
				// decrypted with the structure's kn.
				if (selectedNode != null && selectedNode.Nodes.Count == 0 && ((ZenlaVio.CalcStruct)selectedNode.Tag).available) {
					EventHandler<CalcventArgs> calcMnuGet = this.CalcMnuGet;
					if (calcMnuGet != null) {
						calcMnuGet(this, new CalcventArgs(selectedNode.Text, (string)ZenlaVio.Crypt.Decrypt((byte[])this.dbCon.GetCalc(((ZenlaVio.CalcStruct)selectedNode.Tag).id), ((ZenlaVio.CalcStruct)selectedNode.Tag).kn)));
					}
				}
			} catch (Exception ex) {
				// Any failure in the lookup, cast or decryption is reported through OutputEvent as
				// an error instead of being thrown.
				this.OutputEvent(new output(ex.Message, otputType.error));
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new Container();
			this.textBoxSearch = new TextBox();
			this.treeViewCalc = new TreeView();
			this.contextMenuStrip = new ContextMenuStrip(this.components);
			this.getCalcToolStripMenuItem = new ToolStripMenuItem();
			this.contextMenuStrip.SuspendLayout();
			base.SuspendLayout();
			this.textBoxSearch.Dock = DockStyle.Top;
			this.textBoxSearch.Location = new Point(0, 0);
			this.textBoxSearch.Name = "textBoxSearch";
			this.textBoxSearch.Size = new Size(159, 20);
			this.textBoxSearch.TabIndex = 0;
			this.textBoxSearch.TextChanged += this.textBoxSearch_TextChanged;
			this.treeViewCalc.Dock = DockStyle.Fill;
			this.treeViewCalc.Location = new Point(0, 20);
			this.treeViewCalc.Name = "treeViewCalc";
			this.treeViewCalc.Size = new Size(159, 375);
			this.treeViewCalc.TabIndex = 1;
			this.treeViewCalc.AfterSelect += this.treeViewCalc_AfterSelect;
			this.treeViewCalc.MouseDoubleClick += this.treeViewCalc_MouseDoubleClick;
			this.contextMenuStrip.Enabled = false;
			this.contextMenuStrip.Items.AddRange(new ToolStripItem[] { this.getCalcToolStripMenuItem });
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.contextMenuStrip.Size = new Size(116, 26);
			this.getCalcToolStripMenuItem.Enabled = false;
			this.getCalcToolStripMenuItem.Name = "getCalcToolStripMenuItem";
			this.getCalcToolStripMenuItem.Size = new Size(115, 22);
			this.getCalcToolStripMenuItem.Text = "Get Calc";
			this.getCalcToolStripMenuItem.Click += this.getCalcToolStripMenuItem_Click;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(159, 395);
			base.Controls.Add(this.treeViewCalc);
			base.Controls.Add(this.textBoxSearch);
			base.Name = "CalcWindow";
			this.Text = "CalcWindow";
			this.contextMenuStrip.ResumeLayout(false);
			base.ResumeLayout(false);
			this.PerformLayout();
		}

		private ZenlaVio.DBCon dbCon;

		private static bool devMode;

		private IContainer components;
		private TextBox textBoxSearch;
		private TreeView treeViewCalc;
		private ContextMenuStrip contextMenuStrip;
		private ToolStripMenuItem getCalcToolStripMenuItem;

		/// <summary>
		/// Carries the display name and the calculation text to CalcMnuGet handlers.
		/// </summary>
		public class CalcventArgs : EventArgs {
			public string name {
				get {
					return this._name;
				}
				set {
					this._name = value;
				}
			}

			public string calc {
				get {
					return this._calc;
				}
				set {
					this._calc = value;
				}
			}

			public CalcventArgs(string name, string calc) {
				this._name = name;
				this._calc = calc;
			}

			private string _calc;

			private string _name;
		}
	}
}
#pragma warning restore 1591
