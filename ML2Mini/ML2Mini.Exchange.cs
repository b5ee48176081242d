/*
 * Runs a sequence of ECU exchange steps, one per entry of exchangeStorages, and reflects its state
 * in the form's status label, progress bar and step label. Once a connection reports the connected
 * state at 100 percent, RunExchangeSequence starts the exchange for StepIndex using the protocol
 * of that entry's first item, or the connection's own protocol. The step-progress and completion
 * handlers act only on the "identifier.ecu" state tag and pass their values to the UI thread
 * through BeginInvoke. FinishExchange either advances StepIndex or ends the sequence by nulling
 * exchangeStorages. IsBusy keeps a second step from starting while one is in flight.
 */
using CarAPILib;
using CarAPIUtilities;
using CarExchangeStorageLib;
using System;
using System.Windows.Forms;

namespace ML2Mini
{
    public partial class ML2Mini : System.Windows.Forms.Form
    {
        private void OnConnectionStateChanged(ConnectionState state, double progress)
        {
            string errorText;
            switch (state)
            {
                case ConnectionState.cnsConnected:
                    this.statusLabel.Text = "Connected to a VEC";
                    this.ConnectButton.Text = ResourceStrings.StringTable.GetString(17332);
                    this.ecuComboBox.Enabled = false;
                    // If ecuHelper rejects the connection, the method disconnects and returns
                    // before the progress bar update at the end, so the bar keeps its previous
                    // value.
                    if (this.ecuHelper != null && !this.ecuHelper.OnECUConnected(out errorText))
                    {
                        this.Disconnect();
                        if (!String.IsNullOrEmpty(errorText))
                        {
                            Console.WriteLine(errorText);
                        }

                        return;
                    }

                    // The exact comparison means only the connected notification with progress
                    // 100.0 starts the sequence; one at 99.5 moves the bar to 99 and starts
                    // nothing.
                    if (100.0 == progress)
                    {
                        this.RunExchangeSequence();
                    }
                    break;
                case ConnectionState.cnsConnecting:
                    this.statusLabel.Text = "Connecting ...";
                    break;
                case ConnectionState.cnsDisaster:
                    this.statusLabel.Text = "Disaster occurred";
                    this.ResetEntries();
                    break;
                case ConnectionState.cnsDisconnected:
                    this.statusLabel.Text = "Disconnected";
                    this.ConnectButton.Text = ResourceStrings.StringTable.GetString(18402);
                    this.ecuComboBox.Enabled = true;
                    break;
                case ConnectionState.cnsFailed:
                    this.statusLabel.Text = "Fail to connect";
                    this.ConnectButton.Text = "Retry";
                    this.ecuComboBox.Enabled = true;
                    break;
                case ConnectionState.cnsNotAvailable:
                    this.statusLabel.Text = "No VEC is available";
                    break;
                case ConnectionState.cnsWaitConnection:
                    this.statusLabel.Text = "Waiting for connection";
                    break;
            }

            // Every state that does not return early copies the progress here; the cast truncates,
            // so 42.9 shows as 42.
            this.progressBar.Value = (int)progress;
        }

        private void RunExchangeSequence()
        {
            CarExchangeStorageLib.IExchangeData exchangeData;
            bool started;
            string errorMessage;
            CarExchangeStorageLib.Packet_PacketType packetType;
            object[] debugMessage;

            // Each of these guards returns silently, leaving the stopwatch and elapsedTimer
            // untouched: no sequence, a step already running, or a current storage with no items.
            if (this.exchangeStorages == null || this.exchangeStorages.Count == 0)
            {
                return;
            }

            if (this.IsBusy)
            {
                return;
            }

            // count is unsigned, so this test is true only when count is zero; StepIndex must also
            // be a valid index into the list, or the indexer throws.
            if (0u >= this.exchangeStorages[this.StepIndex].count)
            {
                return;
            }

            // The stopwatch restarts only on the first step, so its elapsed time spans all steps
            // of the sequence.
            if (this.StepIndex == 0)
            {
                this.loadStopwatch.Reset();
                this.loadStopwatch.Start();
            }

            this.elapsedTimer.Enabled = true;

            // Only the first item decides the protocol; a script packet is replaced by the
            // exchange data it wraps, and if that is null the connection's protocol decides
            // instead.
            exchangeData = this.exchangeStorages[this.StepIndex].get_Items(0u);
            if (exchangeData.PacketType == CarExchangeStorageLib.Packet_PacketType.ptScript)
            {
                exchangeData = (CarExchangeStorageLib.IExchangeData)(exchangeData as CarExchangeStorageLib.IScriptableExchangeData).GetExchangeData();
            }

            started = false;
            if (exchangeData == null)
            {
                switch (connectionControl.Protocol)
                {
                    case ProtocolType.ptISO15765:
                        started = this.TryStartIso15765();
                        break;
                    case ProtocolType.ptKWP2000:
                        started = this.TryStartKwp2000();
                        break;
                    case ProtocolType.ptScript:
                        started = this.TryStartScriptExchange();
                        break;
                }
            }
            else
            {
                // Packet types other than KWP2000 and ISO15765 leave started false and fall
                // through to the failure path below.
                packetType = exchangeData.PacketType;
                if (packetType == CarExchangeStorageLib.Packet_PacketType.ptKWP2000)
                {
                    started = this.TryStartKwp2000();
                }
                else if (packetType == CarExchangeStorageLib.Packet_PacketType.ptISO15765)
                {
                    started = this.TryStartIso15765();
                }
            }

            if (started)
            {
                // The label is 1-based: StepIndex 0 with three storages shows "1/3". The step's
                // result arrives later through the callbacks, not from this method.
                this.stepProgressLabel.Text = String.Concat(this.StepIndex + 1, "/", this.exchangeStorages.Count);
                this.IsBusy = true;
                return;
            }

            // On failure the message names the step and appends " : " plus the error description
            // only when that description is not empty; the whole sequence is then dropped.
            errorMessage = (string)oCarAPIUtilities.GetErrorDescription();

            debugMessage = new object[5];
            debugMessage[0] = ResourceStrings.StringTable.GetString(17506);
            debugMessage[1] = this.StepIndex + 1;
            debugMessage[2] = "/";
            debugMessage[3] = this.exchangeStorages.Count;
            debugMessage[4] = "" == errorMessage ? "" : " : " + errorMessage;
            Console.WriteLine(String.Concat(debugMessage));

            this.StopPolling();
            this.exchangeStorages = null;
            this.IsBusy = false;
        }

        private bool TryStartKwp2000()
        {
            IKWP2000 kwp;
            IKWP2000Exchange kwp2000Exchange;

            // The cast supplies the functional and physical exchange IDs and throws
            // InvalidCastException if the connection is not a KWP2000 one. The "identifier.ecu"
            // tag passed here is what the progress and completion handlers test for.
            kwp = (IKWP2000)connectionControl;
            kwp2000Exchange = (IKWP2000Exchange)connectionControl.CreateDefaultExchange();
            if (kwp2000Exchange.SendKWP2000ECUIdentificationRequest(this.exchangeStorages[this.StepIndex], "identifier.ecu", false, kwp.FunctionalExchangeID, kwp.PhysicalExchangeID))
            {
                return true;
            }

            return false;
        }

        private bool TryStartIso15765()
        {
            IISO15765 iso15765;
            IISOTP isoTpExchange;

            iso15765 = (IISO15765)connectionControl;
            isoTpExchange = (IISOTP)connectionControl.CreateDefaultExchange();
            if (isoTpExchange.SendISO15765DataByIncidentIdentifierRequest(this.exchangeStorages[this.StepIndex], "identifier.ecu", false, iso15765.FunctionalExchangeID, iso15765.PhysicalExchangeID))
            {
                return true;
            }

            return false;
        }

        private bool TryStartScriptExchange()
        {
            IScriptExchange scriptExc;

            // The cast result is discarded; the line only throws InvalidCastException when the
            // connection does not implement IScript.
            _ = (IScript)connectionControl;
            scriptExc = (IScriptExchange)connectionControl.CreateDefaultExchange();
            if (scriptExc.SendScriptDataByIdentifier(this.exchangeStorages[this.StepIndex], "identifier.ecu", false))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the StepContext before checking the tag, then queues ReportStep on the form's
        /// thread only for "identifier.ecu" exchanges; other tags are ignored.
        /// </summary>
        private void UpdateStepProgress(CarExchangeStorageLib.IExchangeStorage exchange, object state, uint step, uint sequenceSize)
        {
            StepContext context;

            context = new StepContext();
            context.currentStepIndex = step;
            context.sequenceSize = sequenceSize;
            context.owner = this;

            if ("identifier.ecu" == (string)state)
            {
                this.BeginInvoke(new MethodInvoker(context.ReportStep));
            }
        }

        private void ReportCompletion(CarExchangeStorageLib.IExchangeStorage exchange, object state, bool succeeded)
        {
            ResultContext context;

            context = new ResultContext();
            context.succeeded = succeeded;
            context.owner = this;

            // Completion for any other tag returns here without queuing ReportResult.
            if ("identifier.ecu" != (string)state)
            {
                return;
            }

            this.BeginInvoke(new System.Windows.Forms.MethodInvoker(context.ReportResult));
        }

        private void UpdateProgressPercent(uint step, uint sequenceSize)
        {
            // Integer arithmetic: step 3 of 8 gives 300 / 8 = 37. A sequenceSize of zero throws
            // DivideByZeroException.
            int val = (int)(step * 100u / sequenceSize);

            this.progressBar.Value = val;
            this.statusLabel.Text = val + "% (Test " + step + "/" + sequenceSize + " executed)";
        }

        private void FinishExchange(bool completed)
        {
            string errorMessage;
            Service service;

            // With Count 3, StepIndex 1 advances to 2 because 2 > 1; at StepIndex 2 the test 2 > 2
            // fails and the sequence ends. Advancing keeps the stopwatch and timer running and
            // only clears IsBusy.
            if (completed)
            {
                if (this.exchangeStorages == null)
                {
                    this.IsBusy = false;
                    this.stepProgressLabel.Text = "";
                    this.StopPolling();
                    Console.WriteLine(ResourceStrings.StringTable.GetString(17732));
                    return;
                }

                if (this.exchangeStorages.Count - 1 > this.StepIndex)
                {
                    this.StepIndex++;
                    this.IsBusy = false;
                    return;
                }

                this.exchangeStorages = null;
                this.IsBusy = false;
                this.stepProgressLabel.Text = "";
                this.loadStopwatch.Stop();
                this.elapsedTimer.Enabled = false;
                this.StopPolling();
                Console.WriteLine(ResourceStrings.StringTable.GetString(17732));
                return;
            }

            // On failure the timer stops first. Without a sequence only a log line is written;
            // otherwise a Yes/No box names the failed step, and Yes opens the Service dialog
            // modally on the same connection and disposes it after it closes. StepIndex is not
            // reset on any path in this method.
            this.StopPolling();
            errorMessage = (string)oCarAPIUtilities.GetErrorDescription();

            if (this.exchangeStorages == null)
            {
                Console.WriteLine(ResourceStrings.StringTable.GetString(17676) + ("" == errorMessage ? "" : " : " + errorMessage));
            }
            else if (DialogResult.Yes == MessageBox.Show(
                String.Concat(new object[]
                {
                    ResourceStrings.StringTable.GetString(17506),
                    this.StepIndex + 1,
                    "/",
                    this.exchangeStorages.Count,
                    "" == errorMessage ? "" : " : " + errorMessage,
                    ResourceStrings.StringTable.GetString(17616)
                }),
                ResourceStrings.StringTable.GetString(6652),
                MessageBoxButtons.YesNo))
            {
                service = new Service(true, connectionControl);
                service.ShowDialog();
                service.Dispose();
            }

            this.exchangeStorages = null;
            this.IsBusy = false;
            this.stepProgressLabel.Text = "";
        }

        /// <summary>
        /// Stops only the timing; clearing IsBusy, exchangeStorages and the step label is left to
        /// the callers.
        /// </summary>
        private void StopPolling()
        {
            this.loadStopwatch.Stop();
            this.elapsedTimer.Enabled = false;
        }
    }
}
