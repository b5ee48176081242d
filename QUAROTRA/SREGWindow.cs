/*
 * A tool window shows and edits a short register byte array for one of three bus interfaces (MW,
 * I2C or SPI). SetInterface picks which group box is shown, stores the caller's array in the data
 * field and parses it into the controls. Control change handlers write edits back into that field
 * and raise SREGWEvent with the interface name and the array. The Write button rebuilds the array
 * from the active controls and raises the same event. Handlers index data, so they rely on
 * SetInterface having stored an array first.
 */
using System;
using System.Collections.Generic;
using WeifenLuo.WinFormsUI.Docking;
using System.Collections;

using ZenlaVio;
using static ZenlaVio.BusType;

namespace QUAROTRA
{
    public partial class SREGWindow : ToolWindow
    {
        /// <summary>
        /// Carries the interface name and the register bytes to SREGWEvent subscribers.
        /// </summary>
        public class SREGWEventArgs : EventArgs
        {
            private string msInterface;
            /// <summary>
            /// Gets or sets the name of the interface the SREG data belongs to.
            /// </summary>
            public string MSInterface
            {
                get { return msInterface; }
                set { msInterface = value; }
            }
            private byte[] data;
            /// <summary>
            /// Gets or sets the raw data for the new SREG data.
            /// </summary>
            public byte[] Data
            {
                get { return data; }
                set { data = value; }
            }

            /// <summary>
            /// Constructor.
            /// </summary>
            public SREGWEventArgs(string msInterface, byte[] data)
            {
                MSInterface = msInterface;
                Data = data;
            }
        }

        /// <summary>
        /// Re-entry guard for the four SPI radio handlers: a CheckedChanged that arrives while
        /// another of them is still running returns at once, so SetSPIS and the event run once per
        /// outer change.
        /// </summary>
        private bool locker;
        /// <summary>
        /// Set when SetInterface gets an unknown name; ParseData, doEvent and buttonWrite_Click
        /// then return without doing anything.
        /// </summary>
        private bool noInterface;
        /// <summary>
        /// Selects the expected byte count, the parser and the event name; the unknown-name case
        /// leaves it at its previous value.
        /// </summary>
        private MSInterface msInterface;
        /// <summary>
        /// The bytes being edited: 2 for MW (an address byte, then a flag byte using bit 7), 3 for
        /// I2C, 1 for SPI; the same array reference is passed to event subscribers.
        /// </summary>
        private byte[] data;
        /// <summary>
        /// Written into data[0] when MW write protection is switched off.
        /// </summary>
        public byte mwMaxSize;

        public event EventHandler<SREGWEventArgs> SREGWEvent;

        public SREGWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks the length for the current interface and dispatches to its parser; a wrong length
        /// or interface throws, which SetInterface catches and reports.
        /// </summary>
        private void ParseData(byte[] data)
        {
            if (noInterface)
                return;

            switch (msInterface)
            {
                case MSInterface.MW:
                    if (data.Length != 2) throw new Exception(InterfaceNames.WrongSregData);
                    ParseMWS(data);
                    break;

                case MSInterface.I2C:
                    if (data.Length != 3) throw new Exception(InterfaceNames.WrongSregData);
                    ParseI2C(data);
                    break;

                case MSInterface.SPI:
                    if (data.Length != 1) throw new Exception(InterfaceNames.WrongSregData);
                    ParseSPIS(data);
                    break;

                default:
                    throw new Exception(InterfaceNames.WrongSregData);
            }
        }

        /// <summary>
        /// Each interface accepts two names that lead to the same state; a null data argument only
        /// switches the visible group and keeps the previous array.
        /// </summary>
        public void SetInterface(string msinterface, byte[] data)
        {
            switch (msinterface)
            {
                case InterfaceNames.MWAlias:
                case InterfaceNames.MW:
                    groupBoxMW.Enabled = true;
                    groupBoxMW.Visible = true;
                    groupBoxI2C.Enabled = false;
                    groupBoxI2C.Visible = false;
                    groupBoxSPI.Enabled = false;
                    groupBoxSPI.Visible = false;
                    msInterface = MSInterface.MW;
                    noInterface = false;
                    labelNoSREG.Visible = false;
                    break;

                case InterfaceNames.I2C:
                case InterfaceNames.I2CAlias:
                    groupBoxMW.Enabled = false;
                    groupBoxMW.Visible = false;
                    groupBoxI2C.Enabled = true;
                    groupBoxI2C.Visible = true;
                    textBoxI2CSBB.Enabled = true;
                    textBoxI2CSEB.Enabled = true;
                    textBoxI2CHEBN.Enabled = true;
                    groupBoxSPI.Enabled = false;
                    groupBoxSPI.Visible = false;
                    msInterface = MSInterface.I2C;
                    noInterface = false;
                    labelNoSREG.Visible = false;
                    break;

                case InterfaceNames.SPI:
                case InterfaceNames.SPIAlias:
                    groupBoxMW.Enabled = false;
                    groupBoxMW.Visible = false;
                    groupBoxI2C.Enabled = false;
                    groupBoxI2C.Visible = false;
                    groupBoxSPI.Enabled = true;
                    groupBoxSPI.Visible = true;
                    msInterface = MSInterface.SPI;
                    noInterface = false;
                    labelNoSREG.Visible = false;
                    break;

                default:
                    groupBoxMW.Enabled = false;
                    groupBoxMW.Visible = false;
                    groupBoxI2C.Enabled = false;
                    groupBoxI2C.Visible = false;
                    groupBoxSPI.Enabled = false;
                    groupBoxSPI.Visible = false;
                    noInterface = true;
                    labelNoSREG.Text = "SREG data not available for this interface";
                    labelNoSREG.Visible = true;
                    break;
            }

            // The array is stored before parsing because the parsers set control values whose
            // change handlers read and write this.data.
            if (data != null)
            {
                this.data = data;
                try
                {
                    ParseData(data);
                }
                catch (Exception ex)
                {
                    OutputEvent(new output(ex.ToString(), otputType.error));
                }
            }
            Invalidate();
        }

        /// <summary>
        /// Unchecking resets the address byte to mwMaxSize; bit 7 of data[1] holds the inverse of
        /// the box, e.g. data[1]=0x80 becomes 0x00 when checked and 0x80 again when unchecked.
        /// </summary>
        private void checkBoxMWSWP_CheckedChanged(object sender, EventArgs e)
        {
            textBoxMWSWPA.Enabled = checkBoxMWSWP.Checked;
            if (!checkBoxMWSWP.Checked)
            {
                data[0] = mwMaxSize;
            }
            // BitArray numbers bits from the least significant, so index 7 is 0x80; CopyTo writes
            // the whole byte back, keeping the other seven bits.
            var rs = new BitArray(new byte[] { data[1] });
            rs[7] = !checkBoxMWSWP.Checked;
            rs.CopyTo(data, 1);
            doEvent();
        }

        /// <summary>
        /// A clear bit 7 in the flag byte means protection is on; setting Checked runs the checkbox
        /// handler only when the value actually changes.
        /// </summary>
        private void ParseMWS(byte[] data)
        {
            var MWSWPA = data[0];
            var MWSWP = data[1];
            var rs = new BitArray(new byte[] { MWSWP });
            checkBoxMWSWP.Checked = !rs[7];
            textBoxMWSWPA.Text = ExchExec.BTS(new byte[] { MWSWPA });

        }

        /// <summary>
        /// Unlike the text handler this does not pad, so text shorter than two characters makes
        /// Substring throw and is reported instead of written; the address is only taken while
        /// protection is on.
        /// </summary>
        private void SetMWS()
        {
            try
            {
                if (checkBoxMWSWP.Checked)
                    data[0] = ExchExec.HexStringToByteArray(textBoxMWSWPA.Text.Substring(0, 2))[0];
                var rs = new BitArray(new byte[] { data[1] });
                rs[7] = !checkBoxMWSWP.Checked;
                rs.CopyTo(data, 1);
            }
            catch
            {
                OutputEvent(new output(InterfaceNames.WrongSregData, otputType.error));
            }
        }

        private void textBoxMWSWPA_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Short input is padded with '0' and longer input cut to two characters, e.g. "A"
                // gives "A0" and "ABC" gives "AB".
                data[0] = ExchExec.HexStringToByteArray(textBoxMWSWPA.Text.PadRight(2, '0').Substring(0, 2))[0];
                doEvent();
            }
            catch
            {
                OutputEvent(new output(InterfaceNames.WrongSregData, otputType.error));
            }
        }

        /// <summary>
        /// Each of the three I2C boxes rebuilds the whole array and raises the event.
        /// </summary>
        private void textBoxI2CSBB_TextChanged(object sender, EventArgs e)
        {
            SetI2C();
            doEvent();
        }

        private void textBoxI2CSEB_TextChanged(object sender, EventArgs e)
        {
            SetI2C();
            doEvent();
        }

        private void textBoxI2CHEBN_TextChanged(object sender, EventArgs e)
        {
            SetI2C();
            doEvent();
        }

        private void ParseI2C(byte[] data)
        {
            var I2CSBB = data[0];
            var I2CSEB = data[1];
            var I2CHEBN = data[2];
            textBoxI2CSBB.Text = ExchExec.BTS(new byte[] { I2CSBB });
            textBoxI2CSEB.Text = ExchExec.BTS(new byte[] { I2CSEB });
            textBoxI2CHEBN.Text = ExchExec.BTS(new byte[] { I2CHEBN });
            // Editing stays enabled only when the first two bytes are both 255 (e.g. FF FF 05);
            // any other value disables all three boxes and shows the label.
            if (I2CSBB != 255 || I2CSEB != 255)
            {
                textBoxI2CSBB.Enabled = false;
                textBoxI2CSEB.Enabled = false;
                textBoxI2CHEBN.Enabled = false;
                labelNoSREG.Text = "Unsupported extended block number";
                labelNoSREG.Visible = true;
            }
        }

        private void SetI2C()
        {
            try
            {
                // Builds a new 3-byte array from the three padded two-character pieces instead of
                // editing in place, so arrays already passed to subscribers are not changed; on
                // failure data keeps its old array.
                data = ExchExec.HexStringToByteArray(textBoxI2CSBB.Text.PadRight(2, '0').Substring(0, 2) + textBoxI2CSEB.Text.PadRight(2, '0').Substring(0, 2) + textBoxI2CHEBN.Text.PadRight(2, '0').Substring(0, 2));
            }
            catch
            {
                OutputEvent(new output(InterfaceNames.WrongSregData, otputType.error));
            }
        }

        /// <summary>
        /// Bits 2 and 3 of the single byte pick the radio button: neither gives none, bit 2 alone
        /// 025up, bit 3 alone 05up, both All; e.g. 0x0C selects All and 0x04 selects 025up.
        /// Checking a button fires its handler, which writes data back and raises the event.
        /// </summary>
        private void ParseSPIS(byte[] data)
        {
            BitArray SPIS = new BitArray(data);
            if (!SPIS[3])
            {
                if (!SPIS[2])
                    radioButtonSPISnone.Checked = true;
                else
                    radioButtonSPIS025up.Checked = true;
            }
            else
            {
                if (!SPIS[2])
                    radioButtonSPIS05up.Checked = true;
                else
                    radioButtonSPISAll.Checked = true;
            }


        }

        private void radioButtonSPISnone_CheckedChanged(object sender, EventArgs e)
        {
            if (locker)
                return;
            locker = true;
            try
            {
                SetSPIS();
                doEvent();
            }
            finally
            {
                locker = false;
            }
        }

        private void radioButtonSPIS025up_CheckedChanged(object sender, EventArgs e)
        {
            if (locker)
                return;
            locker = true;
            try
            {
                SetSPIS();
                doEvent();
            }
            finally
            {
                locker = false;
            }

        }

        private void radioButtonSPIS05up_CheckedChanged(object sender, EventArgs e)
        {
            if (locker)
                return;
            locker = true;
            try
            {
                SetSPIS();
                doEvent();
            }
            finally
            {
                locker = false;
            }
        }

        private void radioButtonSPISAll_CheckedChanged(object sender, EventArgs e)
        {
            if (locker)
                return;
            locker = true;
            try
            {
                SetSPIS();
                doEvent();
            }
            finally
            {
                locker = false;
            }
        }

        /// <summary>
        /// Inverse of ParseSPIS: writes bits 2 and 3 from the checked button in place and keeps the
        /// other six bits; if none is checked both bits are cleared.
        /// </summary>
        private void SetSPIS()
        {
            var rs = new BitArray(data);
            if (radioButtonSPISnone.Checked)
            {
                rs[2] = false; rs[3] = false;
            }
            else if (radioButtonSPIS025up.Checked)
            {
                rs[2] = true; rs[3] = false;
            }
            else if (radioButtonSPIS05up.Checked)
            {
                rs[2] = false; rs[3] = true;
            }
            else if (radioButtonSPISAll.Checked)
            {
                rs[2] = true; rs[3] = true;
            }
            else
            {
                rs[2] = false; rs[3] = false;
            }
            rs.CopyTo(data, 0);
        }
        /// <summary>
        /// Sends the primary interface name, never the alias, with the current array.
        /// </summary>
        private void doEvent()
        {
            if (noInterface)
                return;
            String message;
            switch (msInterface)
            {
                case MSInterface.I2C:
                    message = InterfaceNames.I2C;
                    break;
                case MSInterface.MW:
                    message = InterfaceNames.MW;
                    break;
                case MSInterface.SPI:
                    message = InterfaceNames.SPI;
                    break;
                default:
                    message = String.Empty;
                    break;
            }
            if (SREGWEvent != null) SREGWEvent(this, new SREGWEventArgs(message, data));
        }

        /// <summary>
        /// Re-reads the active group's controls into data first, so the event carries what is on
        /// screen even if a change handler failed to write it.
        /// </summary>
        private void buttonWrite_Click(object sender, EventArgs e)
        {
            if (noInterface)
                return;
            String message;
            switch (msInterface)
            {
                case MSInterface.I2C:
                    SetI2C();
                    message = InterfaceNames.I2C;
                    break;
                case MSInterface.MW:
                    SetMWS();
                    message = InterfaceNames.MW;
                    break;
                case MSInterface.SPI:
                    SetSPIS();
                    message = InterfaceNames.SPI;
                    break;
                default:
                    message = String.Empty;
                    break;
            }
            if (SREGWEvent != null) SREGWEvent(this, new SREGWEventArgs(message, data));
        }
    }
}
