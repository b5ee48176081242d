/*
 * Drives an adapter over a CoSiDevice connection to read and write memory regions described by an
 * EEPROM object. Each operation builds a command object and sends it through ExchExec.Exchange in
 * m_getExchangeCommand. The raw reply is wrapped in Response or ResponseCtrl, and ExchangeEvent is
 * raised for every exchange. Read and Write run inside a session: InitDevice opens the connection,
 * checks the version reply, sends a config command numbered by the incremented m_nResource,
 * initialises the bus and powers on, and the returned session number is later handed to
 * DeinitDevice to power off, deinitialise and close. Between those calls readArea and WriteArea
 * move the region in packet-sized chunks, and ReadAsync and WriteAsync run the same paths on a new
 * thread under one static lock.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using ZenlaVio.Properties;
using TaltaLia;
using System.Threading;
using PortAPILib;

namespace ZenlaVio
{
    public class CmdExec
    {
        /// <summary>
        /// Connection shared by every command on this instance; InitCoSiDevice opens it and
        /// DeinitCoSiDevice closes it, so each session reopens the same object. The Device setter
        /// replaces it and resets the resource counter.
        /// </summary>
        CoSiDevice m_confDevice;

        /// <summary>
        /// Raised after every command exchange with the command, the raw reply (which may be null)
        /// and the status from ExchExec.Exchange; for ReadAsync and WriteAsync the handlers run on
        /// the worker thread.
        /// </summary>
        public event EventHandler<EcxangeEventArgs> ExchangeEvent;
        /// <summary>
        /// Raised by readArea with the assembled region when hide is false, and by m_ReadAsync for
        /// a non-verifying asynchronous read.
        /// </summary>
        public event EventHandler<EcxangeReadEventArgs> EcxangeReadEvent;
        /// <summary>
        /// Raised only by m_ReadAsync when verification was requested, carrying the data of the
        /// first read and the result of VerifyReadArea.
        /// </summary>
        public event EventHandler<EcxangeReadFinishedEventArgs> EcxangeReadFinishedEvent;

        public class EcxangeEventArgs : EventArgs
        {
            public EcxangeEventArgs(IExchangeCommand cmd, byte[] response, int status)
            {
                Response = response;
                Status = status;
                CMD = cmd;
            }

            /// <summary>
            /// Holds the int returned by ExchExec.Exchange; m_getExchangeCommand does not act on
            /// it, so this event is the only place that status surfaces.
            /// </summary>
            public int Status { get; set; }
            public byte[] Response { get; set; }
            public IExchangeCommand CMD { get; set; }
        }

        public class EcxangeReadEventArgs : EventArgs
        {
            public EcxangeReadEventArgs(byte[] data)
            {
                Data = data;
            }

            public byte[] Data { get; set; }
        }

        public class EcxangeReadFinishedEventArgs : EventArgs
        {
            public EcxangeReadFinishedEventArgs(byte[] data, bool status)
            {
                Data = data;
                Verifyed = status;
            }

            /// <summary>
            /// True only when two further reads of the region both matched Data.
            /// </summary>
            public bool Verifyed { get; set; }
            public byte[] Data { get; set; }
        }

        Thread m_workThread;

        /// <summary>
        /// Starts a new thread on each call and returns at once; m_workThread keeps only the latest
        /// thread, and concurrent calls wait on the static asyncLock instead of overlapping. The
        /// result arrives through EcxangeReadFinishedEvent when verify is true, otherwise through
        /// EcxangeReadEvent.
        /// </summary>
        public void ReadAsync(string msinterface, bool verify = true)
        {
            m_workThread = new Thread(new ParameterizedThreadStart(m_ReadAsync));
            m_workThread.Start(new ReadEventData(msinterface, verify));

        }

        /// <summary>
        /// Same threading as ReadAsync. Write runs without verification and its boolean result is
        /// not reported, so progress can only be followed through ExchangeEvent.
        /// </summary>
        public void WriteAsync(byte[] data, string msinterface)
        {
            m_workThread = new Thread(new ParameterizedThreadStart(m_WriteAsync));
            m_workThread.Start(new WriteEventData(msinterface, data));
        }

        /// <summary>
        /// Packs the arguments into the single object that ParameterizedThreadStart accepts;
        /// Interface is stored as object and cast back to string by m_ReadAsync.
        /// </summary>
        class ReadEventData
        {
            public ReadEventData(string msinterface, bool verify = true)
            {
                Interface = msinterface;
                Verify = verify;
            }

            public object Interface;
            public bool Verify;
        }

        /// <summary>
        /// Holds asyncLock for the whole read, so a queued WriteAsync cannot reach the device
        /// mid-read. In the verifying branch Read runs with hide false, so readArea raises
        /// EcxangeReadEvent before VerifyReadArea performs two more complete sessions.
        /// </summary>
        void m_ReadAsync(object o)
        {
            ReadEventData r = o as ReadEventData;

            lock (CmdExec.asyncLock)
            {
                if (r.Verify)
                {
                    byte[] arr = Read(r.Interface as string, false);

                    if (this.EcxangeReadFinishedEvent != null)
                        this.EcxangeReadFinishedEvent(this, new EcxangeReadFinishedEventArgs(arr, VerifyReadArea(arr, r.Interface as string)));
                }
                else
                {
                    if (this.EcxangeReadEvent != null)
                        this.EcxangeReadEvent(this, new EcxangeReadEventArgs(Read(r.Interface as string, false)));
                }
            }
        }

        /// <summary>
        /// Takes the same static lock as m_ReadAsync, so asynchronous reads and writes from any
        /// CmdExec instance run one after another.
        /// </summary>
        void m_WriteAsync(object o)
        {
            WriteEventData r = o as WriteEventData;

            lock (CmdExec.asyncLock)
            {
                Write(r.Data as byte[], r.Interface as string, false);
            }
        }

        /// <summary>
        /// Both fields are object so they fit the single thread-start argument; m_WriteAsync casts
        /// them back to byte[] and string.
        /// </summary>
        class WriteEventData
        {
            public WriteEventData(string msinterface, byte[] data)
            {
                Interface = msinterface;

                Data = data;
            }

            public object Interface, Data;
        }

        /// <summary>
        /// Assigning a new connection resets m_nResource to 1, so the next config command sends 2
        /// after UpdateResource.
        /// </summary>
        public CoSiDevice Device { get { return m_confDevice; } set { m_confDevice = value; m_nResource = 1; } }

        /// <summary>
        /// Supplies the region table used for sizes, word mode and config bytes; setting it also
        /// restarts the resource counter at 1.
        /// </summary>
        public EEPROM Eeprom { get { return _eeprom; } set { _eeprom = value; m_nResource = 1; } }

        /// <summary>
        /// Opens the connection with Resources.Guid_MM as both identifiers and reports whether it
        /// ended up connected; an exception from Open or Connected closes the device and yields
        /// false, so callers only ever see a boolean.
        /// </summary>
        bool InitCoSiDevice()
        {
            try
            {
                m_confDevice.Open(Resources.Guid_MM, Resources.Guid_MM, false);

                return m_confDevice.Connected;
            }
            catch
            {
                m_confDevice.Close();
            }
            return false;
        }

        /// <summary>
        /// Closes the connection; DeinitDevice and each Device API method finish here.
        /// </summary>
        void DeinitCoSiDevice()
        {
            m_confDevice.Close();
        }

        EEPROM _eeprom;
        /// <summary>
        /// Resource counter sent with config, read and write commands. It starts at 1 and config
        /// bumps it before each session, and InitDevice requires the adapter to echo it back as the
        /// session number. As a ushort it wraps from 65535 to 0 in the default unchecked context,
        /// and 0 is what callers read as a failed session.
        /// </summary>
        ushort m_nResource = 0;

        /// <summary>
        /// Creates its own connection object; Device can replace it later.
        /// </summary>
        public CmdExec(EEPROM eeprom)
        {
            m_confDevice = new CoSiDevice();

            m_nResource = 1;

            _eeprom = eeprom;
        }

        void UpdateResource()
        {
            m_nResource++;
        }

        /// <summary>
        /// Sends one command with the given timeout and returns the raw reply, which may be null.
        /// The status goes only to ExchangeEvent, so callers judge success from the reply through
        /// Response.
        /// </summary>
        byte[] m_getExchangeCommand(IExchangeCommand cmd, int timeout)
        {
            byte[] resp = null;

            var res = ExchExec.Exchange(m_confDevice, cmd, timeout, out resp);

            if (ExchangeEvent != null)
                ExchangeEvent(this, new EcxangeEventArgs(cmd, resp, res));

            return resp;
        }

        /// <summary>
        /// Builds multi-line text in a fixed order: a header with the command, any extra bytes and
        /// the reply, then the command description, the session index, the flag lines, the status
        /// text and a length line. An unrecognised command code, sub-command or status code returns
        /// one error string instead of the partial text.
        /// </summary>
        public static string ParseResponse(IExchangeCommand cmd, byte[] response)
        {
            if (cmd == null)
                return Resources.ermsg28;

            if (response == null)
                return Resources.ermsg29 + cmd.ToString() + Resources.ermsg30;

            // The reply's first byte must echo the command code; only null is checked above, so an
            // empty array throws IndexOutOfRangeException here.
            if (cmd.cmd != response[0])
                return Resources.ermsg31;

            string str = string.Empty, str2 = string.Empty, str3 = string.Empty, str4 = string.Empty, str5 = string.Empty, str6 = string.Empty;

            Response cmdD = new Response(cmd, response);

            str = Resources.ermsg32 + cmd.ToString() + Environment.NewLine;

            // The extra bytes are rendered through ExchExec.BTS only when the command carries any.
            if (cmd.additionalCommand != null)
                str = str + Resources.ermsg33 + ExchExec.BTS(cmd.additionalCommand) + Environment.NewLine;

            str = str + Resources.ermsg34 + cmdD.ToString() + Environment.NewLine;

            switch (cmdD.cmd)
            {
                case DeviceConst.CMD_SWITCH_CTRL: str2 = Resources.ermsg69 + Environment.NewLine; break;
                case DeviceConst.CMD_EEPROM_CONFIG: str2 = Resources.ermsg60 + Environment.NewLine; break;
                case DeviceConst.CMD_EEPROM_INIT: str2 = Resources.ermsg63 + Environment.NewLine; break;
                case DeviceConst.CMD_EEPROM_READ: str2 = Resources.ermsg64 + Environment.NewLine; break;
                case DeviceConst.CMD_EEPROM_WRITE: str2 = Resources.ermsg65 + Environment.NewLine; break;
                case DeviceConst.CMD_EEPROM_ERASE: str2 = Resources.ermsg62 + Environment.NewLine; break;
                case DeviceConst.CMD_EEPROM_DEINIT: str2 = Resources.ermsg61 + Environment.NewLine; break;

                // For adapter control the sub-command is the low byte of the sent command's wValue
                // and a parameter is its high byte; BitConverter puts the least significant byte
                // first on little-endian hosts. The reply must have at least 9 bytes so that byte
                // 7, the flags, and byte 8 can be read.
                case DeviceConst.CMD_ADAPTER_CTRL:
                    {
                        str2 = Resources.ermsg35 + Environment.NewLine;

                        byte[] value = BitConverter.GetBytes(cmd.wValue);
                        byte high = value[1];
                        byte low = value[0];

                        if (response.Length < 9)
                            return Resources.ermsg36;

                        byte extra = response[8];
                        BitArray flags = new BitArray(new byte[] { response[7] });

                        switch (low)
                        {
                            case DeviceConst.VERSION: str2 = str2 + Resources.ermsg43 + Environment.NewLine; break;
                            case DeviceConst.STATUS: str2 = str2 + Resources.ermsg42 + Environment.NewLine; break;
                            // The high byte and reply byte 8 are multiplied by fixed factors and
                            // printed between resource strings; for example high 200 gives 200 ×
                            // 0.0195 = 3.9 and extra 100 gives 100 × 0.02353 = 2.353.
                            case DeviceConst.PWRON:
                                str2 = string.Concat(new object[] { str2, Resources.ermsg37, Environment.NewLine,
                                    Resources.ermsg38, high * 0.0195, Resources.ermsg39, Environment.NewLine,
                                    Resources.ermsg40, extra * 0.02353, Resources.ermsg39, Environment.NewLine });
                                break;
                            case DeviceConst.PWROFF: str2 = str2 + Resources.ermsg41 + Environment.NewLine; break;
                            case DeviceConst.PREON: str2 = str2 + Resources.ermsg44 + Environment.NewLine; break;
                            case DeviceConst.PREOFF: str2 = str2 + Resources.ermsg45 + Environment.NewLine; break;
                            case DeviceConst.UARTEX: str2 = str2 + Resources.ermsg46 + Environment.NewLine; break;
                            case DeviceConst.UARTSEND: str2 = str2 + Resources.ermsg48 + Environment.NewLine; break;
                            case DeviceConst.UARTRECV: str2 = str2 + Resources.ermsg47 + Environment.NewLine; break;
                            case DeviceConst.PRODDATE: str2 = str2 + Resources.ermsg49 + Environment.NewLine; break;
                            case DeviceConst.INVNUM: str2 = str2 + Resources.ermsg50 + Environment.NewLine; break;
                            // An unknown sub-command discards the text built so far.
                            default:
                                return Resources.ermsg51 + Environment.NewLine;
                        }

                        // BitArray indexes a byte from its least significant bit, so flags[0] is
                        // bit 0. Bits 0 and 5 always add one of two lines, bits 1 to 4 add a line
                        // only when set, and bits 6 and 7 are not reported; a flag byte of 0x21
                        // yields ermsg52 and ermsg58.
                        for (int i = 0; i < 6; i++)
                        {
                            bool bit = flags[i];

                            switch (i)
                            {
                                case 0:
                                    if (bit)
                                        str4 = str4 + Resources.ermsg52 + Environment.NewLine;
                                    else
                                        str4 = str4 + Resources.ermsg53 + Environment.NewLine;
                                    break;
                                case 1:
                                    if (bit)
                                        str4 = str4 + Resources.ermsg54 + Environment.NewLine;
                                    break;
                                case 2:
                                    if (bit)
                                        str4 = str4 + Resources.ermsg55 + Environment.NewLine;
                                    break;
                                case 3:
                                    if (bit)
                                        str4 = str4 + Resources.ermsg56 + Environment.NewLine;
                                    break;
                                case 4:
                                    if (bit)
                                        str4 = str4 + Resources.ermsg57 + Environment.NewLine;
                                    break;
                                case 5:
                                    if (bit)
                                        str4 = str4 + Resources.ermsg58 + Environment.NewLine;
                                    else
                                        str4 = str4 + Resources.ermsg59 + Environment.NewLine;
                                    break;
                            }
                        }
                        break;
                    }

                case DeviceConst.CMD_EEPROM_WRITEVER:
                    str2 = Resources.ermsg66 + Environment.NewLine;

                    // Bytes 7 and 8 form a little-endian 16-bit number that is reported only when
                    // non-zero; 0x01 at byte 7 and 0x02 at byte 8 give 0x0201, which is 513.
                    if (response.Length > 8 && (response[7] != 0 || response[8] != 0))
                        str4 = string.Concat(new object[] { str4, Resources.ermsg67, response[8] << 8 | response[7], Resources.ermsg68, Environment.NewLine });
                    break;

                // Any command code not listed above gets only ermsg51.
                default:
                    return Resources.ermsg51;
            }

            // The reply's wValue carries the status code; three SPI codes share ermsg95, and an
            // unlisted code returns ermsg122 alone.
            switch (cmdD.wValue)
            {
                case DeviceConst.E_NONE: str5 = Resources.ermsg70 + Environment.NewLine; break;
                case DeviceConst.E_CMD_UNKNOWN: str5 = Resources.ermsg71 + Environment.NewLine; break;
                case DeviceConst.E_EEPROM_UNKNOWN: str5 = Resources.ermsg72 + Environment.NewLine; break;
                case DeviceConst.E_BUS_UNKNOWN: str5 = Resources.ermsg73 + Environment.NewLine; break;
                case DeviceConst.E_MW_INIT_LINELEVEL: str5 = Resources.ermsg74 + Environment.NewLine; break;
                case DeviceConst.E_MWWRITE_TIMEOUT: str5 = Resources.ermsg75 + Environment.NewLine; break;
                case DeviceConst.E_MWPRE_WRNOTPOSSIBLE: str5 = Resources.ermsg76 + Environment.NewLine; break;
                case DeviceConst.E_MWPRE_PRCLEAR_TIMEOUT: str5 = Resources.ermsg77 + Environment.NewLine; break;
                case DeviceConst.E_MWPRE_PRWRITE_TIMEOUT: str5 = Resources.ermsg78 + Environment.NewLine; break;
                case DeviceConst.E_MWERASE_TIMEOUT: str5 = Resources.ermsg79 + Environment.NewLine; break;
                case DeviceConst.E_MWS_CMD_ERROR: str5 = Resources.ermsg80 + Environment.NewLine; break;
                case DeviceConst.E_MW_DATA16ONLY: str5 = Resources.ermsg81 + Environment.NewLine; break;
                case DeviceConst.E_MW_DATA8ONLY: str5 = Resources.ermsg82 + Environment.NewLine; break;
                case DeviceConst.E_MW_WRONGLEN16: str5 = Resources.ermsg83 + Environment.NewLine; break;
                case DeviceConst.E_MW_SPEC_WRONGLEN: str5 = Resources.ermsg84 + Environment.NewLine; break;
                case DeviceConst.E_I2C_INIT_LINELEVEL: str5 = Resources.ermsg85 + Environment.NewLine; break;
                case DeviceConst.E_I2C_CMD_NOACK: str5 = Resources.ermsg86 + Environment.NewLine; break;
                case DeviceConst.E_I2C_ADDR_NOACK: str5 = Resources.ermsg87 + Environment.NewLine; break;
                case DeviceConst.E_I2C_DATA_NOACK: str5 = Resources.ermsg88 + Environment.NewLine; break;
                case DeviceConst.E_I2C_CMD_ACKTIMEOUT: str5 = Resources.ermsg89 + Environment.NewLine; break;
                case DeviceConst.E_I2C_CMD_WRTIMEOUT: str5 = Resources.ermsg90 + Environment.NewLine; break;
                case DeviceConst.E_I2C_CMD_ERASE: str5 = Resources.ermsg91 + Environment.NewLine; break;
                case DeviceConst.E_I2C_SLAVE_NOTRELEASE: str5 = Resources.ermsg92 + Environment.NewLine; break;
                case DeviceConst.E_I2C_SPECIAL_WRONGLEN: str5 = Resources.ermsg93 + Environment.NewLine; break;
                case DeviceConst.E_SPI_INIT_LINELEVEL: str5 = Resources.ermsg94 + Environment.NewLine; break;
                case DeviceConst.E_SPI_WRITE_TIMEOUT: str5 = Resources.ermsg95 + Environment.NewLine; break;
                case DeviceConst.E_SPI_STATUS_BUSY: str5 = Resources.ermsg96 + Environment.NewLine; break;
                case DeviceConst.E_SPI_MODE3_WRONGADDR: str5 = Resources.ermsg97 + Environment.NewLine; break;
                case DeviceConst.E_SPI_MODE3_WRONGLEN: str5 = Resources.ermsg98 + Environment.NewLine; break;
                case DeviceConst.E_SPI_WRSR_TIMEOUT: str5 = Resources.ermsg95 + Environment.NewLine; break;
                case DeviceConst.E_SPI_WRITE_HWPROTECT: str5 = Resources.ermsg95 + Environment.NewLine; break;
                case DeviceConst.E_SPI_CMD_ERASE: str5 = Resources.ermsg99 + Environment.NewLine; break;
                case DeviceConst.E_SPI_MODE5_WRONGLEN: str5 = Resources.ermsg100 + Environment.NewLine; break;
                case DeviceConst.E_UART_RECEIVE: str5 = Resources.ermsg101 + Environment.NewLine; break;
                case DeviceConst.E_UART_RXTIMEOUT: str5 = Resources.ermsg102 + Environment.NewLine; break;
                case DeviceConst.E_PWR_MANAGER: str5 = Resources.ermsg103 + Environment.NewLine; break;
                case DeviceConst.E_PWR_NIL: str5 = Resources.ermsg104 + Environment.NewLine; break;
                case DeviceConst.E_PWR_GENERROR: str5 = Resources.ermsg105 + Environment.NewLine; break;
                case DeviceConst.E_PWR_EQUVOLTAGE: str5 = Resources.ermsg106 + Environment.NewLine; break;
                case DeviceConst.E_PWR_WRONGLEVEL: str5 = Resources.ermsg107 + Environment.NewLine; break;
                case DeviceConst.E_PWR_RXTIMEOUT: str5 = Resources.ermsg108 + Environment.NewLine; break;
                case DeviceConst.E_PWR_ERRALIGN: str5 = Resources.ermsg109 + Environment.NewLine; break;
                case DeviceConst.E_PWR_EQUON: str5 = Resources.ermsg110 + Environment.NewLine; break;
                case DeviceConst.E_PWR_LOWSETVOLT: str5 = Resources.ermsg111 + Environment.NewLine; break;
                case DeviceConst.E_PWR_WRONGCMD: str5 = Resources.ermsg112 + Environment.NewLine; break;
                case DeviceConst.E_PWR_SETORG: str5 = Resources.ermsg113 + Environment.NewLine; break;
                case DeviceConst.E_SEL_WRONGCRC: str5 = Resources.ermsg114 + Environment.NewLine; break;
                case DeviceConst.E_SEL_SESSION: str5 = Resources.ermsg115 + Environment.NewLine; break;
                case DeviceConst.E_SEL_CONFIGNOTSET: str5 = Resources.ermsg116 + Environment.NewLine; break;
                case DeviceConst.E_SEL_ZEROHIGHADDR: str5 = Resources.ermsg117 + Environment.NewLine; break;
                case DeviceConst.E_SEL_ZEROPAGESIZE: str5 = Resources.ermsg118 + Environment.NewLine; break;
                case DeviceConst.E_SEL_ZEROWRDELAY: str5 = Resources.ermsg119 + Environment.NewLine; break;
                case DeviceConst.E_SEL_WRONGCLOCK: str5 = Resources.ermsg120 + Environment.NewLine; break;
                case DeviceConst.E_SEL_WRONGWRDELAY: str5 = Resources.ermsg121 + Environment.NewLine; break;
                default:
                    return Resources.ermsg122;
            }

            // The reply's wIndex is printed as is; for a config reply this is the session number
            // InitDevice checks.
            str3 = Resources.ermsg123 + cmdD.wIndex + Environment.NewLine;

            // Only read and write commands print the requested length next to the actual reply
            // length, so a short reply is visible.
            if (cmdD.cmd == DeviceConst.CMD_EEPROM_READ || cmdD.cmd == DeviceConst.CMD_EEPROM_WRITE || cmdD.cmd == DeviceConst.CMD_EEPROM_WRITEVER)
                str6 = Resources.ermsg124 + response.Length + Resources.ermsg125 + cmdD.wLength + Resources.ermsg126;
            else
                str6 = Resources.ermsg124 + response.Length + Resources.ermsg126;

            return str + Environment.NewLine + str2 + str3 + str4 + str5 + str6;
        }

        /// <summary>
        /// Static, so it serialises asynchronous work across every CmdExec instance in the process;
        /// synchronous Read and Write do not take it.
        /// </summary>
        static readonly object asyncLock = new object();

        #region other

        /// <summary>
        /// Initialises the bus for session sid, called by InitDevice after config. Like the other
        /// control commands it uses timeout 100, against 500 for read chunks and 3000 for write
        /// chunks.
        /// </summary>
        public Response businit(ushort sid)
        {
            EEPROMInit cmd = new EEPROMInit();
            cmd.PrepareCommand(sid);
            return new Response(cmd, m_getExchangeCommand(cmd, 100));
        }

        /// <summary>
        /// Ends session sid on the adapter; DeinitDevice calls it with the index taken from the
        /// power-off reply.
        /// </summary>
        public Response deinit(ushort sid)
        {
            EEPROMDeinit cmd = new EEPROMDeinit();
            cmd.PrepareCommand(sid);
            return new Response(cmd, m_getExchangeCommand(cmd, 100));
        }

        /// <summary>
        /// Bumps the counter first so each session gets a fresh number, sends it with the
        /// serialised region of msinterface, and returns the reply's wIndex. InitDevice accepts the
        /// session only if this equals m_nResource.
        /// </summary>
        public ushort config(string msinterface)
        {
            // Update resource
            UpdateResource();

            EEPROMConfig cmd = new EEPROMConfig();

            cmd.PrepareCommand(m_nResource);

            cmd.SetAdditionalCommand(_eeprom.GetRegion(msinterface).ToBytes());
            return new Response(cmd, m_getExchangeCommand(cmd, 100)).wIndex;
        }

        /// <summary>
        /// The parameter byte comes from index 1 of the main interface's region bytes, whichever
        /// interface the session was configured for.
        /// </summary>
        public ResponseCtrl pwron(ushort sid)
        {
            AdapterCtrlPWRON cmd = new AdapterCtrlPWRON();
            cmd.PrepareCommand(_eeprom.GetRegion(_eeprom.MainInterface).ToBytes()[1], sid);

            return new ResponseCtrl(cmd, m_getExchangeCommand(cmd, 100));
        }

        public ResponseCtrl pwroff(ushort sid)
        {
            AdapterCtrlPWROFF cmd = new AdapterCtrlPWROFF();

            cmd.PrepareCommand(sid);

            return new ResponseCtrl(cmd, m_getExchangeCommand(cmd, 100));
        }

        public ResponseCtrl pwrstatus(ushort sid)
        {
            AdapterCtrlSTATUS cmd = new AdapterCtrlSTATUS();
            cmd.PrepareCommand(sid);

            return new ResponseCtrl(cmd, m_getExchangeCommand(cmd, 100));
        }

        public ResponseCtrl uartex(ushort sid, byte rByte)
        {
            AdapterCtrlUARTEX cmd = new AdapterCtrlUARTEX();
            cmd.PrepareCommand(rByte, sid);

            return new ResponseCtrl(cmd, m_getExchangeCommand(cmd, 100));
        }

        public ResponseCtrl uartsend(ushort sid, byte rByte)
        {
            AdapterCtrlUARTSEND cmd = new AdapterCtrlUARTSEND();
            cmd.PrepareCommand(rByte, sid);

            return new ResponseCtrl(cmd, m_getExchangeCommand(cmd, 100));
        }

        public ResponseCtrl uartrecv(ushort sid)
        {
            AdapterCtrlUARTRECV cmd = new AdapterCtrlUARTRECV();
            cmd.PrepareCommand(sid);

            return new ResponseCtrl(cmd, m_getExchangeCommand(cmd, 100));
        }

        /// <summary>
        /// Version, production date and inventory requests use session 0, so they work before any
        /// session exists; InitDevice relies on this to inspect the adapter first.
        /// </summary>
        public ResponseCtrl pwrver()
        {
            AdapterCtrlVERSION cmd = new AdapterCtrlVERSION();
            cmd.PrepareCommand(0);

            return new ResponseCtrl(cmd, m_getExchangeCommand(cmd, 100));
        }

        public ResponseCtrl prodate()
        {
            AdapterCtrlPRODDATE cmd = new AdapterCtrlPRODDATE();
            cmd.PrepareCommand(0);

            return new ResponseCtrl(cmd, m_getExchangeCommand(cmd, 100));
        }

        public ResponseCtrl invnum()
        {
            AdapterCtrlINVNUM cmd = new AdapterCtrlINVNUM();
            cmd.PrepareCommand(0);

            return new ResponseCtrl(cmd, m_getExchangeCommand(cmd, 100));
        }

        /// <summary>
        /// Appends the CRC of data low byte first, so a CRC of 0x1234 ends the array with 0x34,
        /// 0x12. The command itself goes out with session 0.
        /// </summary>
        public Response checkse(byte[] data)
        {
            EEPROMCheckSE cmd = new EEPROMCheckSE();

            byte[] l_add = new byte[data.Length + 2];
            Array.Copy(data, l_add, data.Length);

            ushort crc = ExchExec.CalcCRC(data);
            l_add[l_add.Length - 2] = (byte)(crc);
            l_add[l_add.Length - 1] = (byte)(crc >> 8);

            cmd.PrepareCommand(0);

            cmd.SetAdditionalCommand(l_add);

            return new Response(cmd, m_getExchangeCommand(cmd, 100));
        }

        #endregion

        #region write

        /// <summary>
        /// Verifying counterpart of m_writebyte with the same layout and timeout, built as
        /// EEPROMWriteWer. A packet over 64 bytes, CRC included, returns a Response with no command
        /// and a single zero byte without contacting the device, and hasError on that object
        /// decides what WriteArea does.
        /// </summary>
        Response m_writebytewer(byte[] data, int address, bool wordMode)
        {
            if (data.Length > 64)
                return new Response(null, new byte[] { 0 });

            EEPROMWriteWer cmdWriteW = new EEPROMWriteWer(wordMode);

            // Ресурс
            cmdWriteW.PrepareCommand((ushort)address, m_nResource);

            cmdWriteW.SetAdditionalCommand(data);
            
            return new Response(cmdWriteW, m_getExchangeCommand(cmdWriteW, 3000));
        }

        /// <summary>
        /// The address is cast to ushort, so offsets above 65535 wrap; the session comes from
        /// m_nResource, which InitDevice has just matched to the adapter's reply.
        /// </summary>
        Response m_writebyte(byte[] data, int address, bool wordMode)
        {
            if (data.Length > 64)
                return new Response(null, new byte[] { 0 });

            EEPROMWrite cmdWrite = new EEPROMWrite(wordMode);

            // Ресурс
            cmdWrite.PrepareCommand((ushort)address, m_nResource);

            cmdWrite.SetAdditionalCommand(data);

            return new Response(cmdWrite, m_getExchangeCommand(cmdWrite, 3000));
        }

        /// <summary>
        /// Splits the region into full packets of DeviceConst.maxWriteData bytes plus one shorter
        /// tail, appends a CRC to each and writes them in order at their byte offsets. With 200
        /// bytes and a packet size of 32 it sends 6 packets at offsets 0 to 160 and an 8-byte tail
        /// at 192. data must hold at least byteSize bytes or Array.Copy throws, and the first
        /// failed packet returns false with earlier packets already written.
        /// </summary>
        public bool WriteArea(byte[] data, string msinterface, bool verifyWrite = false)
        {
            // Get options for device
            int l_iTotalBytes = _eeprom.GetRegion(msinterface).byteSize;
            bool l_bWordMode = _eeprom.GetRegion(msinterface).wordMode;

            int l_iMaxBytesPerPacket = DeviceConst.maxWriteData;
            
            // Вычисляем сколько необходимо итераций
            int l_iIterations = l_iTotalBytes / l_iMaxBytesPerPacket;
            //Вычисляем остаток
            int l_iRemainingBytes = l_iTotalBytes % l_iMaxBytesPerPacket;
            
            for (int y = 0; y < l_iIterations; y++)
            {
                byte[] l_bArrayChunk = new byte[l_iMaxBytesPerPacket];
                Array.Copy(data, l_iMaxBytesPerPacket * y, l_bArrayChunk, 0, l_iMaxBytesPerPacket);

                ushort l_iCrc = ExchExec.CalcCRC(l_bArrayChunk);

                // Each packet is the chunk plus two CRC bytes, so the 64-byte limit in the write
                // helpers leaves room for at most 62 data bytes.
                byte[] bpData = new byte[l_iMaxBytesPerPacket + 2];

                Array.Copy(l_bArrayChunk, 0, bpData, 0, l_bArrayChunk.Length);

                bpData[bpData.Length - 2] = (byte)l_iCrc;
                bpData[bpData.Length - 1] = (byte)(l_iCrc >> 8);

                if (verifyWrite)
                {
                    if (m_writebytewer(bpData, l_iMaxBytesPerPacket * y, l_bWordMode).hasError)
                        return false;
                }
                else
                {
                    if (m_writebyte(bpData, l_iMaxBytesPerPacket * y, l_bWordMode).hasError)
                        return false;
                }
            }
            //Если остаток есть мы записываем его
            if (l_iRemainingBytes != 0)
            {
                byte[] l_bArrayChunk = new byte[l_iRemainingBytes];

                Array.Copy(data, l_iMaxBytesPerPacket * l_iIterations, l_bArrayChunk, 0, l_iRemainingBytes);

                ushort l_iCrc = ExchExec.CalcCRC(l_bArrayChunk);

                byte[] l_bdata = new byte[l_iRemainingBytes + 2];

                Array.Copy(l_bArrayChunk, 0, l_bdata, 0, l_bArrayChunk.Length);

                l_bdata[l_bdata.Length - 2] = (byte)l_iCrc;
                l_bdata[l_bdata.Length - 1] = (byte)(l_iCrc >> 8);

                if (verifyWrite)
                {
                    if (m_writebytewer(l_bdata, l_iMaxBytesPerPacket * l_iIterations, l_bWordMode).hasError)
                        return false;
                }
                else
                {
                    if (m_writebyte(l_bdata, l_iMaxBytesPerPacket * l_iIterations, l_bWordMode).hasError)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false for an interface without a region before touching the device. DeinitDevice
        /// runs on every path, even when InitDevice returned 0, so a failed start still powers off
        /// and closes; true means a session opened and every packet succeeded.
        /// </summary>
        public bool Write(byte[] data, string msinterface, bool verifyWrite = false)
        {
            if (_eeprom.GetRegion(msinterface) == null)
                return false;

            ushort l_SID = InitDevice(msinterface);

            if (l_SID != 0)
            {
                if (!WriteArea(data, msinterface, verifyWrite))
                {
                    DeinitDevice(l_SID);
                    return false;
                }
            }
            DeinitDevice(l_SID);
            return l_SID != 0;
        }
        #endregion

        /// <summary>
        /// Requests length bytes from the byte offset passed as page, with length capped at
        /// maxReadData. The length goes out little-endian followed by its CRC, so 300 becomes 0x2C,
        /// 0x01 before the CRC bytes. A null or shorter-than-expected reply gives null.
        /// </summary>
        private byte[] m_read(int page, int length, bool wordMode)
        {
            if (length > DeviceConst.maxReadData)
                length = DeviceConst.maxReadData;

            EEPROMRead cmdRead = new EEPROMRead(wordMode);

            cmdRead.PrepareCommand((ushort)page, m_nResource);

            byte[] bpData = new byte[] { (byte)length, (byte)(length >> 8) };
            ushort crc = ExchExec.CalcCRC(bpData);

            cmdRead.SetAdditionalCommand(new byte[] { bpData[0], bpData[1], (byte)crc, (byte)(crc >> 8) });

            byte[] b = m_getExchangeCommand(cmdRead, 500);
            if (b == null || b.Length < cmdRead.responseLength)
                return null;

            return b;
        }

        /// <summary>
        /// Uses the same chunking as WriteArea with maxReadData-sized requests and copies each
        /// reply's payload, which starts at byte 7, into place. Any failed chunk discards
        /// everything and returns null. It only sends read commands, so a session from InitDevice
        /// must already be open.
        /// </summary>
        public byte[] readArea(string msinterface, bool hide = false)
        {
            // Get options for device
            int l_iTotalBytes = _eeprom.GetRegion(msinterface).byteSize;

            bool mode = _eeprom.GetRegion(msinterface).wordMode;

            byte[] result = new byte[l_iTotalBytes];

            int l_iMaxBytesPerPacket = DeviceConst.maxReadData;

            // Вычисляем сколько необходимо итераций
            int l_iIterations = l_iTotalBytes / l_iMaxBytesPerPacket;
            //Вычисляем остаток
            int l_iRemainingBytes = l_iTotalBytes % l_iMaxBytesPerPacket;

            for (int y = 0; y < l_iIterations; y++)
            {

                var resp = m_read(l_iMaxBytesPerPacket * y, l_iMaxBytesPerPacket, mode);
                if (resp == null)
                {
                    return null;
                }

                Array.Copy(resp, 7, result, l_iMaxBytesPerPacket * y, l_iMaxBytesPerPacket);
            }
            //Если остаток есть мы записываем его
            if (l_iRemainingBytes != 0)
            {
                var resp = m_read(l_iMaxBytesPerPacket * l_iIterations, l_iRemainingBytes, mode);
                if (resp == null)
                {
                    return null;
                }

                Array.Copy(resp, 7, result, l_iMaxBytesPerPacket * l_iIterations, l_iRemainingBytes);
            }
            // hide suppresses EcxangeReadEvent; VerifyReadArea uses it so its comparison reads
            // raise no read event.
            if (hide)
                return result;

            if (EcxangeReadEvent != null)
                EcxangeReadEvent(this, new EcxangeReadEventArgs(result));

            return result;
        }

        /// <summary>
        /// Wraps readArea in a session that is always ended; returns null for an unknown interface
        /// or when InitDevice fails.
        /// </summary>
        public byte[] Read(string msinterface, bool hide = false)
        {
            byte[] data = null;

            if (_eeprom.GetRegion(msinterface) == null)
                return data;

            ushort l_SID = InitDevice(msinterface);

            if (l_SID != 0)
            {
                data = readArea(msinterface, hide);

                DeinitDevice(l_SID);

                return data;
            }
            else
            {
                DeinitDevice(l_SID);
                return data;
            }
        }

        /// <summary>
        /// Reads the region twice more, each time in its own session and without raising the read
        /// event, and passes only if both copies match data according to ExchExec.ByteArrayCompare.
        /// </summary>
        public bool VerifyReadArea(byte[] data, string msinterface)
        {
            if (!ExchExec.ByteArrayCompare(data, Read(msinterface, true)))
                return false;
            if (!ExchExec.ByteArrayCompare(data, Read(msinterface, true)))
                return false;
            return true;
        }

        #region Uart API

        /// <summary>
        /// Opens a session on the Resources.BMULAdapter interface just to send one byte; true
        /// requires both a session and an error-free reply.
        /// </summary>
        public bool SendUart(byte sByte)
        {
            ushort l_SID = InitDevice(Resources.BMULAdapter);
            if (l_SID != 0 && uartsend(l_SID, sByte).hasError)
            {
                DeinitDevice(l_SID);
                return false;
            }

            DeinitDevice(l_SID);

            return l_SID != 0;
        }

        /// <summary>
        /// resp stays null when no session opens, so 0xFF is returned; an error reply also gives
        /// 0xFF, otherwise the byte comes from SerialRecv.
        /// </summary>
        public byte ReciveUart()
        {
            ushort l_SID = InitDevice(Resources.BMULAdapter);
            ResponseCtrl resp = default(ResponseCtrl);

            if (l_SID != 0)
            {
                resp = uartrecv(l_SID);

                if (resp.hasError)
                {
                    DeinitDevice(l_SID);
                    return 0xFF;
                }
            }

            DeinitDevice(l_SID);

            return resp == null ? (byte)0xFF : resp.SerialRecv();
        }

        /// <summary>
        /// Sends sByte and returns SerialRecv of the reply, with the same 0xFF results as
        /// ReciveUart when no session opens or the reply has an error.
        /// </summary>
        public byte ExchangeUart(byte sByte)
        {
            ushort l_SID = InitDevice(Resources.BMULAdapter);
            ResponseCtrl resp = default(ResponseCtrl);
            if (l_SID != 0)
            {
                resp = uartex(l_SID, sByte);
                if (resp.hasError)
                {
                    DeinitDevice(l_SID);
                    return 0xFF;
                }
            }
            DeinitDevice(l_SID);
            return resp == null ? (byte)0xFF : resp.SerialRecv();
        }

        #endregion

        #region Device API

        /// <summary>
        /// If the connection is open the request goes out directly, otherwise it is opened first
        /// and the open result is ignored. Both branches close the connection afterwards, including
        /// one that was already open.
        /// </summary>
        public string ProdDate()
        {
            ResponseCtrl resp;

            if (m_confDevice.Opened)
                resp = prodate();
            else
            {
                InitCoSiDevice();
                resp = prodate();
            }
            DeinitCoSiDevice();
            return resp.date();
        }

        /// <summary>
        /// Same open, request and close pattern as ProdDate.
        /// </summary>
        public UInt16 InvNum()
        {
            ResponseCtrl resp;
            if (m_confDevice.Opened)
                resp = invnum();
            else
            {
                InitCoSiDevice();
                resp = invnum();
            }
            DeinitCoSiDevice();
            return resp.invnum();
        }

        /// <summary>
        /// Same open, request and close pattern as ProdDate.
        /// </summary>
        public byte Ver()
        {
            ResponseCtrl resp;
            if (m_confDevice.Opened)
            {
                resp = pwrver();
            }
            else
            {
                InitCoSiDevice();
                resp = pwrver();
            }
            DeinitCoSiDevice();
            return resp.pwrVerVal();
        }

        #endregion

        #region Init/Deinit

        /// <summary>
        /// Returns a session number, or 0 on any failure. After opening, the version reply must be
        /// error-free and pass pwrVer. Then config must echo m_nResource, bus init must succeed and
        /// power-on must report no error. Failures from config onward return 0 without closing;
        /// Read, Write and the UART methods still call DeinitDevice with 0.
        /// </summary>
        public ushort InitDevice(string msinterface)
        {
            ResponseCtrl resp;

            if (InitCoSiDevice() != true)
            {
                return 0;
            }

            resp = pwrver();

            if (resp.hasError)
                return 0;

            if (resp.pwrVer() == false)
                return 0;

            // A non-zero wIndex or pwr() true in the version reply is treated as a leftover
            // session: DeinitDevice tears it down and this attempt fails, so the caller has to try
            // again.
            if (resp.wIndex != 0 || resp.pwr() == true)
            {
                DeinitDevice(resp.wIndex);
                return 0;
            }

            var wIndex = config(msinterface);

            if (m_nResource != wIndex)
                return 0;

            if (businit(wIndex).hasError)
                return 0;

            ResponseCtrl prs = pwron(wIndex);

            if (prs.hasError)
                return 0;

            if (prs.pwrErr())
                return 0;

            return wIndex;
        }

        /// <summary>
        /// Powers off session sid, retrying once with the wIndex from the failed reply, then
        /// deinitialises with the first power-off reply's wIndex rather than sid, and finally
        /// closes the connection whatever the replies said.
        /// </summary>
        public void DeinitDevice(ushort sid)
        {
            Response pwrs = pwroff(sid);

            if (pwrs.hasError)
            {
                pwroff(pwrs.wIndex);
            }

            deinit(pwrs.wIndex);

            DeinitCoSiDevice();
        }

        #endregion
    }
}
