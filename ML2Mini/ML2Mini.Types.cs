using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CarAPILib;
using ECUConfiguratorLib;

namespace ML2Mini
{
    public partial class ML2Mini : Form
    {
        private sealed class StepContext
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ReportStep()
            {
                this.owner.UpdateProgressPercent(this.currentStepIndex, this.sequenceSize);
            }

            public uint currentStepIndex;

            public uint sequenceSize;

            public ML2Mini owner;
        }

        private sealed class ConnectionProgressHandler
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ReportProgress()
            {
                this.owner.OnConnectionStateChanged(this.connectionState, this.progress);
            }

            public CarAPILib.ConnectionState connectionState;

            public double progress;

            public ML2Mini owner;
        }

        private sealed class ResultContext
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ReportResult()
            {
                this.owner.FinishExchange(this.succeeded);
            }

            public bool succeeded;

            public ML2Mini owner;
        }

        private sealed class ComboSelectionHandler
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ApplySelection()
            {
                ((ComboBox)this.sender).Select(0, 0);
            }

            public object sender;
        }

        private struct ResponseEntry
        {
            public CoResponseParameter response;

            public object data;
        }

        public partial class ComboBoxItem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public ComboBoxItem(string text, object value, ushort licenseIndex, [Optional] [DefaultParameterValue(true)] bool permanentlyAvailable, [Optional] [DefaultParameterValue(null)] string helpPath, ML2Mini.ComboBoxItem parent)
            {
                this.Text = text;
                this.Value = value;
                this.HelpPath = helpPath;
                this.LicenseIndex = licenseIndex;
                this.Available = false;
                this.PermanentlyAvailable = permanentlyAvailable;
                this.Parent = parent;
                this.GroupItem = false;
            }

            public object Value
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.value;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.value = value;
                }
            }

            public string HelpPath
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.helpPath;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.helpPath = value;
                }
            }

            public ushort LicenseIndex
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.licenseIndex;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.licenseIndex = value;
                }
            }

            public bool Available
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.available;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.available = value;
                }
            }

            public bool PermanentlyAvailable
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.permanentlyAvailable;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.permanentlyAvailable = value;
                }
            }

            public ML2Mini.ComboBoxItem Parent
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.parent;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.parent = value;
                }
            }

            public bool GroupItem
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.groupItem;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.groupItem = value;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string ToString()
            {
                return this.Text;
            }

            private object value;
            private string helpPath;
            private ushort licenseIndex;
            private bool available;
            private bool permanentlyAvailable;
            private ML2Mini.ComboBoxItem parent;
            private bool groupItem;

            public string Text { get; set; }

            public ECUHelper.ECUType Id => (ECUHelper.ECUType)this.Value;

            public bool IsGroup { get => this.GroupItem; set => this.GroupItem = value; }

            public bool IsSeparator => this.GroupItem;

            public bool IsEcu => !this.GroupItem && (this.Available || this.PermanentlyAvailable);
        }
    }
}
