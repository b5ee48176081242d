using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using System.Runtime.CompilerServices;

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
            [MethodImpl(MethodImplOptions.NoInlining)]
            public output(string oTime, string msg, otputType type)
            {
                this.oTime = oTime; 
                this.msg = msg;
                this.type = type;

            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public output(string msg, otputType type)
            {
                this.oTime = DateTime.Now.ToString("dd-MM-yyyy hh:mm:ss");
                

                this.msg = msg;
                this.type = type;
            }
        }

        public enum otputType
        {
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
            public ToolWindow.output OutputType
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return ot;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    ot = value;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public OtputEventArgs(output ot)
            {
                this.ot = ot;

            }
        }

        public DockState SavedDockState;

        public event EventHandler<OtputEventArgs> OtputEvent;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OutputEvent(output ot)
        {
            OtputEvent?.Invoke(this, new OtputEventArgs(ot));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ToolWindow()
        {
            InitializeComponent();
            AutoScaleMode = AutoScaleMode.Dpi;
        }
    }
}
