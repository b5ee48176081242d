using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ScriptParser;
using Xunit;
using ZenlaVio;
using static QUAROTRA.ToolWindow;

namespace QUAROTRA.Tests
{
    // The calc jobs on the shipped database: the tree, the free calc's dialog, the licensed calc, script errors.
    public class CalcTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "quarotra-c-" + Guid.NewGuid().ToString("N"));
        readonly MainWindow w;
        readonly TreeView tree;

        public CalcTests()
        {
            Directory.CreateDirectory(dir);
            Properties.Settings.Default.ShowError = false;
            w = new MainWindow(DBScript.MakeDb(Path.Combine(dir, "q.db"), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QUAROTRA.sql")));
            w.Show();
            tree = (TreeView)typeof(CalcWindow).GetField("treeViewCalc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w.calcWindow);
        }

        public void Dispose()
        {
            w.Dispose();
            Directory.Delete(dir, true);
        }

        List<output> Log()
        {
            return ((List<output>)typeof(OutputWindow).GetField("outputList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w.outputWindow));
        }

        TreeNode Node(string text)
        {
            return tree.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).Single(n => n.Text == text);
        }

        // As the user's double-click on a calc in the tree; returns the dialog it opened, if any.
        ScriptForm DoubleClick(string calc)
        {
            tree.SelectedNode = Node(calc);
            typeof(CalcWindow).GetMethod("treeViewCalc_MouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(w.calcWindow, new object[] { tree, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0) });
            return w.OwnedForms.OfType<ScriptForm>().SingleOrDefault();
        }

        static T[] All<T>(Control c) where T : Control
        {
            return c.Controls.Cast<Control>().SelectMany(x => (x is T ? new[] { (T)x } : new T[0]).Concat(All<T>(x))).ToArray();
        }

        static void Click(Form f, string button)
        {
            All<Button>(f).Single(b => b.Text == button).PerformClick();
        }

        [Fact]
        public void CalcTree_FoldersSearchAndLicensedCalcGreyed()
        {
            Assert.Equal(new[] { "Service", "Immobilizer" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal(new[] { "Service counter" }, Node("Service").Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal(SystemColors.GrayText, Node("Immobilizer PIN").ForeColor);
            Assert.NotEqual(SystemColors.GrayText, Node("Service counter").ForeColor);

            ((TextBox)typeof(CalcWindow).GetField("textBoxSearch", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w.calcWindow)).Text = "PIN";

            Assert.Equal(new[] { "Immobilizer PIN" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal(SystemColors.GrayText, tree.Nodes[0].ForeColor);
        }

        [Fact]
        public void FreeCalc_OnShowFillsFromChipData_ApplyWritesItBack()
        {
            w.ChooseChip("93CS56");
            byte[] data = w.binaryViewer.Data;
            new byte[] { 0x2C, 0x01, 0x81, 0x2B, 0x1A }.CopyTo(data, 0);
            w.binaryViewer.Data = data;

            ScriptForm f = DoubleClick("Service counter");

            Assert.Equal("Service counter", f.Text);
            Assert.Equal(new Size(330, 250 + 34), f.ClientSize);
            GroupBox group = All<GroupBox>(f).Single();
            Assert.Equal(new Rectangle(10, 10, 310, 160), group.Bounds);
            TextBox[] boxes = All<TextBox>(group);
            CheckBox lockBox = All<CheckBox>(group).Single();
            ComboBox mode = All<ComboBox>(group).Single();
            Assert.Equal(new[] { new Point(110, 25), new Point(110, 55) }, boxes.Select(b => b.Location));
            Assert.Equal(new Point(110, 88), lockBox.Location);
            Assert.Equal(new[] { "Normal", "Service", "Test", "Off" }, mode.Items.Cast<string>());
            Assert.Equal(new Rectangle(14, 185, 48, 32), All<PictureBox>(f).Single().Bounds);
            // onshow: counter 0x012C, flags 0x81 (locked, mode 1), unit id 0x1A2B
            Assert.Equal(new object[] { "300", "1A2B", true, 1 }, new object[] { boxes[0].Text, boxes[1].Text, lockBox.Checked, mode.SelectedIndex });

            boxes[0].Text = "513";
            boxes[1].Text = "beef";
            lockBox.Checked = false;
            mode.SelectedIndex = 2;
            Click(f, "Apply");

            byte[] written = { 0x01, 0x02, 0x02, 0xEF, 0xBE };
            Assert.Equal(written, w.binaryViewer.Data.Take(5));
            Assert.Equal(written, w.eeprom.GetRegion(w.eeprom.MainInterface).Data.Take(5));
            Assert.Equal(data.Skip(5), w.binaryViewer.Data.Skip(5));
            Assert.Equal("Calc Service counter applied", Log().Last().msg);

            boxes[0].Text = "7";
            Click(f, "OK");
            Assert.Equal(7, w.binaryViewer.Data[0]);
            Assert.True(f.IsDisposed);
        }

        [Fact]
        public void LicensedCalc_DoesNotOpen()
        {
            int raised = 0;
            w.calcWindow.CalcMnuGet += (s, e) => raised++;
            int lines = Log().Count;

            Assert.Null(DoubleClick("Immobilizer PIN"));

            Assert.Equal(0, raised);
            Assert.Equal(lines, Log().Count);
        }

        [Fact]
        public void ScriptErrors_AreLoggedWithTheirPlace_AndTheProgramGoesOn()
        {
            w.OpenCalc("Broken", "form {\n  size(200, 100);\n  digit(x, \"X\", 50, 10 80);\n}");

            Assert.Empty(w.OwnedForms);
            Assert.Equal(otputType.error, Log().Last().type);
            Assert.StartsWith("Calc Broken: ", Log().Last().msg);
            Assert.Contains("строка 3, столбец 24", Log().Last().msg);

            w.ChooseChip("24C08");
            w.OpenCalc("Bad apply", "form { hexdigit(h, \"H\", 50, 10, 0, 4); onshow { h = global.Data[0]; } onapply { global.Data[0] = h; } }");
            ScriptForm f = w.OwnedForms.OfType<ScriptForm>().Single();
            All<TextBox>(f).Single().Text = "xyz";
            Click(f, "OK");

            Assert.False(f.IsDisposed);
            Assert.Equal(otputType.error, Log().Last().type);
            Assert.StartsWith("Calc Bad apply: ", Log().Last().msg);
            All<TextBox>(f).Single().Text = "5A";
            Click(f, "OK");
            Assert.Equal(0x5A, w.binaryViewer.Data[0]);
        }
    }
}
