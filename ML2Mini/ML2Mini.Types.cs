/*
 * Holds helper types nested in the ML2Mini form. Three small classes each hold a few argument
 * values plus the owning form, and pass them to a single form method: progress percent, connection
 * state, or end of an exchange. The fields must be set before that method is called. One class
 * clears a combo box's text selection, a struct pairs a response parameter with untyped data, and
 * ComboBoxItem describes one combo list entry with license, availability and group flags.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CarAPILib;
using ECUConfiguratorLib;

namespace ML2Mini
{
    public partial class ML2Mini : Form
    {
        /// <summary>
        /// ReportStep passes the step index and sequence size to UpdateProgressPercent unchanged;
        /// for example, index 3 and size 10 are the only values the form gets to work out the
        /// percentage. The owner field must be set first, or the call throws
        /// NullReferenceException.
        /// </summary>
        private sealed class StepContext
        {
            public void ReportStep()
            {
                this.owner.UpdateProgressPercent(this.currentStepIndex, this.sequenceSize);
            }

            public uint currentStepIndex;

            public uint sequenceSize;

            public ML2Mini owner;
        }

        /// <summary>
        /// Forwards the captured connection state and progress value to OnConnectionStateChanged
        /// exactly as they were stored.
        /// </summary>
        private sealed class ConnectionProgressHandler
        {
            public void ReportProgress()
            {
                this.owner.OnConnectionStateChanged(this.connectionState, this.progress);
            }

            public CarAPILib.ConnectionState connectionState;

            public double progress;

            public ML2Mini owner;
        }

        /// <summary>
        /// Sends only the success flag to FinishExchange on the owning form.
        /// </summary>
        private sealed class ResultContext
        {
            public void ReportResult()
            {
                this.owner.FinishExchange(this.succeeded);
            }

            public bool succeeded;

            public ML2Mini owner;
        }

        /// <summary>
        /// The sender field must hold a ComboBox, or the cast throws InvalidCastException;
        /// Select(0, 0) leaves the caret at the start with no text selected.
        /// </summary>
        private sealed class ComboSelectionHandler
        {
            public void ApplySelection()
            {
                ((ComboBox)this.sender).Select(0, 0);
            }

            public object sender;
        }

        /// <summary>
        /// Since this is a struct, assigning an entry copies the response reference and the data
        /// reference together.
        /// </summary>
        private struct ResponseEntry
        {
            public CoResponseParameter response;

            public object data;
        }

        public partial class ComboBoxItem
        {
            /// <summary>
            /// Each item starts unavailable and not a group item, so IsEcu stays false until
            /// Available is set, unless permanentlyAvailable is true; permanentlyAvailable defaults
            /// to true and helpPath to null when omitted.
            /// </summary>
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
                get
                {
                    return this.value;
                }
                set
                {
                    this.value = value;
                }
            }

            public string HelpPath
            {
                get
                {
                    return this.helpPath;
                }
                set
                {
                    this.helpPath = value;
                }
            }

            public ushort LicenseIndex
            {
                get
                {
                    return this.licenseIndex;
                }
                set
                {
                    this.licenseIndex = value;
                }
            }

            public bool Available
            {
                get
                {
                    return this.available;
                }
                set
                {
                    this.available = value;
                }
            }

            public bool PermanentlyAvailable
            {
                get
                {
                    return this.permanentlyAvailable;
                }
                set
                {
                    this.permanentlyAvailable = value;
                }
            }

            public ML2Mini.ComboBoxItem Parent
            {
                get
                {
                    return this.parent;
                }
                set
                {
                    this.parent = value;
                }
            }

            public bool GroupItem
            {
                get
                {
                    return this.groupItem;
                }
                set
                {
                    this.groupItem = value;
                }
            }

            /// <summary>
            /// Returning Text makes the combo box show this label when no display member is set.
            /// </summary>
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

            /// <summary>
            /// Value must hold a boxed ECUHelper.ECUType; null or any other boxed type makes this
            /// unboxing cast throw.
            /// </summary>
            public ECUHelper.ECUType Id => (ECUHelper.ECUType)this.Value;

            /// <summary>
            /// IsGroup and IsSeparator both read GroupItem, so marking an item as a group also
            /// makes it a separator.
            /// </summary>
            public bool IsGroup { get => this.GroupItem; set => this.GroupItem = value; }

            public bool IsSeparator => this.GroupItem;

            /// <summary>
            /// For example, GroupItem false, Available false and PermanentlyAvailable true gives
            /// true, while any group item gives false whatever its availability.
            /// </summary>
            public bool IsEcu => !this.GroupItem && (this.Available || this.PermanentlyAvailable);
        }
    }
}
