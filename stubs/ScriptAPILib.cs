// Stands in for ScriptAPILib, the car adapter maker's COM scripting library: the script host, whose Evaluate hands
// the expression on to Jint (JavaScript), and the script utilities' check-list dialog. The interop's names are kept
// (IScriptHost with its class CoScriptHostClass; IScriptUtilities, CoScriptUtilities, CoScriptUtilitiesClass).
// For QUAROTRA's calc dialogs: the coclass CoScriptHost, whose variables the handler bodies read and set, and the global
// object CoGlobal (IGlobal, CoGlobalClass) that hands the scripts the chip data.
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jint;

namespace ScriptAPILib
{
    public interface IScriptHost
    {
        object Evaluate(string expression, double timeout);
    }

    /// <summary>One JavaScript engine; globals that one Evaluate defines stay for the next.</summary>
    public class CoScriptHostClass : CoScriptHost
    {
        private readonly Deadline deadline = new Deadline();
        private readonly Engine engine;

        public CoScriptHostClass()
        {
            engine = new Engine(options => options.Constraint(deadline));
        }

        /// <summary>Runs the expression (a script or an expression) and returns its value; timeout in ms, 0 for none.</summary>
        public virtual object Evaluate(string expression, double timeout)
        {
            deadline.Milliseconds = timeout;
            return engine.Evaluate(expression).ToObject();
        }

        /// <summary>Makes a host object visible to the scripts under the name (as the script control's AddObject).</summary>
        public void AddObject(string name, object value)
        {
            engine.SetValue(name, value);
        }

        private sealed class Deadline : Constraint
        {
            internal double Milliseconds;
            private DateTime until;

            public override void Reset()
            {
                until = Milliseconds > 0 ? DateTime.UtcNow.AddMilliseconds(Milliseconds) : DateTime.MaxValue;
            }

            public override void Check()
            {
                if (DateTime.UtcNow > until)
                {
                    throw new TimeoutException();
                }
            }
        }

        /// <summary>The script's variable of that name: a whole number comes as an int (as the engine's VARIANT VT_I4), undefined as null.</summary>
        public object GetValue(string name)
        {
            object value = engine.GetValue(name).ToObject();
            if (value is double d && d == Math.Floor(d) && d >= int.MinValue && d <= int.MaxValue)
            {
                return (int)d;
            }
            return value;
        }
    }

    [ComImport, Guid("6F1C2A02-3D5E-4B7A-9C11-000000000002"), CoClass(typeof(CoScriptHostClass))]
    public interface CoScriptHost : IScriptHost
    {
        void AddObject(string name, object value);
        object GetValue(string name);
    }

    /// <summary>The calc scripts' global object.</summary>
    public interface IGlobal
    {
        /// <summary>The chip data the calc works on (a byte array; the scripts read and set its items).</summary>
        object Data { get; set; }
    }

    [ComImport, Guid("6F1C2A02-3D5E-4B7A-9C11-000000000003"), CoClass(typeof(CoGlobalClass))]
    public interface CoGlobal : IGlobal { }

    public class CoGlobalClass : CoGlobal
    {
        public virtual object Data { get; set; }
    }

    public interface IScriptUtilities
    {
        string ShowCheckList(string title, string caption, object columnWidths, object items, object checkedStates, bool multiSelect, string separator);
    }

    [ComImport, Guid("6F1C2A02-3D5E-4B7A-9C11-000000000001"), CoClass(typeof(CoScriptUtilitiesClass))]
    public interface CoScriptUtilities : IScriptUtilities { }

    public class CoScriptUtilitiesClass : CoScriptUtilities
    {
        /// <summary>
        /// A dialog listing the items (columns split by tabs, widths in percent) with check boxes set from checkedStates;
        /// returns the first column of the checked items joined by the separator, or an empty string on cancel.
        /// </summary>
        public string ShowCheckList(string title, string caption, object columnWidths, object items, object checkedStates, bool multiSelect, string separator)
        {
            uint[] widths = (uint[])columnWidths ?? new uint[] { 100 };
            string[] texts = (string[])items ?? new string[0];
            uint[] states = (uint[])checkedStates;

            using (Form form = new Form { Text = title, ClientSize = new Size(420, 320), StartPosition = FormStartPosition.CenterScreen, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
            {
                Label label = new Label { Text = caption, Dock = DockStyle.Top, Height = 36 };
                ListView list = new ListView { View = View.Details, CheckBoxes = true, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.None, Dock = DockStyle.Fill };
                foreach (uint width in widths)
                {
                    list.Columns.Add("", (int)(width * 380 / 100));
                }
                for (int i = 0; i < texts.Length; i++)
                {
                    ListViewItem item = new ListViewItem(texts[i].Split('\t'));
                    item.Checked = states != null && i < states.Length && states[i] != 0;
                    list.Items.Add(item);
                }
                if (!multiSelect)
                {
                    list.ItemChecked += (s, e) => { if (e.Item.Checked) foreach (ListViewItem other in list.Items) if (other != e.Item) other.Checked = false; };
                }
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                form.Controls.Add(list);
                form.Controls.Add(label);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;

                if (form.ShowDialog() != DialogResult.OK)
                {
                    return "";
                }
                return string.Join(separator, list.Items.Cast<ListViewItem>().Where(item => item.Checked).Select(item => item.Text));
            }
        }
    }
}
