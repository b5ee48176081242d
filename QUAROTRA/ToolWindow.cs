/*
 * Defines a dockable tool window base that passes output records to whoever subscribes. A caller
 * builds an output value, either with its own time text or with the current time, and hands it to
 * OutputEvent. OutputEvent wraps the value in OtputEventArgs and raises OtputEvent, doing nothing
 * when no handler is attached. The constructor runs the designer setup before adjusting scaling.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace QUAROTRA
{
    /// <summary>
    /// The base class for a tool window Ex. Error List, Output, Message, Compare 
    /// </summary>
    public partial class ToolWindow : DockContent
    {
        
        public struct output
        {
            public string oTime;
            public string msg;

            public otputType type;
            public output(string oTime, string msg, otputType type)
            {
                this.oTime = oTime; 
                this.msg = msg;
                this.type = type;

            }
            public output(string msg, otputType type)
            {
                // The current local time is formatted day first with a 24-hour clock and seconds.
                this.oTime = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
                

                this.msg = msg;
                this.type = type;
            }
        }

        public enum otputType
        {
            /// <summary>
            /// Unknown sits at -1 so the named kinds start at zero.
            /// </summary>
            Unknown =-1,
            error = 0,
            debug = 1,
            warning = 2,
            sucess = 3,
            message = 4,
        }

        public class OtputEventArgs : EventArgs
        {
            private output ot;
            public ToolWindow.output Output
            {
                get
                {
                    return ot;
                }
                set
                {
                    ot = value;
                }
            }
            public OtputEventArgs(output ot)
            {
                this.ot = ot;

            }
        }

        public DockState SavedDockState;

        public event EventHandler<OtputEventArgs> OtputEvent;

        public void OutputEvent(output ot)
        {
            OtputEvent?.Invoke(this, new OtputEventArgs(ot));
        }
        public ToolWindow()
        {
            InitializeComponent();
            // This is set after InitializeComponent, so DPI scaling replaces the Font mode
            // assigned there.
            AutoScaleMode = AutoScaleMode.Dpi;
        }
    }
}
