/*
 * Builds command frames for an EEPROM adapter, checks that they are ready to send, and decodes the
 * adapter's replies into flags, values and text reports. Each command class derived from
 * ExchangeCommand has a PrepareCommand that fills a 5-byte Command, sets the expected reply length
 * and sets a ready flag. Some commands also take an extra payload through SetAdditionalCommand,
 * and commandPrepared reports whether every required step succeeded. A reply is wrapped in a
 * Response, or a subclass, together with the command that produced it. The Response constructor
 * checks the reply length against responseLength, reads the 7-byte header and copies any payload
 * into additionalBytes, which the accessors and ParseResponse then read.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TaltaLia
{

    /// <summary>
    /// A 5-byte frame: the command byte, then two 16-bit fields. The byte[] constructor reads each
    /// field low byte first, and ToBytes writes them in that order.
    /// </summary>
    [Serializable]
    public struct Command
    {
        public byte cmd;
        public UInt16 wValue, wIndex;

        public Command(byte cmd, UInt16 wValue, UInt16 wIndex)
        {
            this.cmd = cmd;
            this.wValue = wValue;
            this.wIndex = wIndex;
        }
        /// <summary>
        /// Assembles both 16-bit fields from byte pairs in the order that te selects. BigEndian
        /// treats the first byte of each pair as the high byte, and LowEndian treats the second as
        /// high. For example, val1 0x12 and val2 0x34 give wValue 0x1234 with BigEndian and 0x3412
        /// with LowEndian.
        /// </summary>
        public Command(byte cmd, byte val1, byte val2, byte index1, byte index2, TokenEndian te)
        {
            this.cmd = cmd;
            // A struct constructor must assign every field, so zeros are set here. Any te value
            // other than the two cases leaves both fields at zero.
            wValue = 0;
            wIndex = 0;
            switch (te)
            {
                case TokenEndian.BigEndian:
                    wValue = (UInt16)((val1 << 8) | val2);
                    wIndex = (UInt16)((index1 << 8) | index2);
                    break;
                case TokenEndian.LowEndian:
                    wValue = (UInt16)((val2 << 8) | val1);
                    wIndex = (UInt16)((index2 << 8) | index1);
                    break;
            }
        }
        /// <summary>
        /// Always pairs bytes high-first, giving the same result as the previous constructor with
        /// TokenEndian.BigEndian.
        /// </summary>
        public Command(byte cmd, byte val1, byte val2, byte index1, byte index2) {
            this.cmd = cmd;
            wValue = (UInt16)((val1 << 8) | val2);
            wIndex = (UInt16)((index1 << 8) | index2);
        }
        /// <summary>
        /// Parses a stored or received frame with little-endian fields: {c, 0x34, 0x12, 0x78, 0x56}
        /// gives wValue 0x1234 and wIndex 0x5678. Bytes beyond the fifth are ignored.
        /// </summary>
        public Command(byte[] cmd) {
            // A frame shorter than five bytes yields an all-zero command instead of an exception.
            if (cmd.Length < 5) {
                this.cmd = 0;
                wValue = 0;
                wIndex = 0;
                return;
            }
            this.cmd = cmd[0];
            wValue = (UInt16)((cmd[2] << 8) | cmd[1]);
            wIndex = (UInt16)((cmd[4] << 8) | cmd[3]);
        }

        /// <summary>
        /// Renders the same five bytes as ToBytes, each as two lowercase hex digits followed by a
        /// space, so the string ends with a space. For example, wValue 0x1234 appears as "34 12 ".
        /// </summary>
        public override string ToString()
        {
            byte[] temp = new byte[5];
            // BitConverter.GetBytes returns host byte order. On a little-endian host element 0 is
            // the low byte, which matches the order the byte[] constructor reads.
            byte[] valu = BitConverter.GetBytes(wValue);
            byte[] ind = BitConverter.GetBytes(wIndex);
            temp[0] = cmd;
            temp[1] = valu[0];
            temp[2] = valu[1];
            temp[3] = ind[0];
            temp[4] = ind[1];
            StringBuilder stringBuilder = new StringBuilder(temp.Length * 2);

            foreach (byte b in temp)
            {
                stringBuilder.AppendFormat("{0:x2} ", b);
            }
            
            return stringBuilder.ToString();          
        }

        /// <summary>
        /// Produces the frame sent to the device: cmd, then wValue and wIndex. On a little-endian
        /// host each field goes low byte first, so new Command(c.ToBytes()) reproduces c there.
        /// </summary>
        public byte[] ToBytes()
        {
            byte[] temp = new byte[5];
            byte[] valu = BitConverter.GetBytes(wValue);
            byte[] ind = BitConverter.GetBytes(wIndex);
            temp[0] = cmd;
            temp[1] = valu[0];
            temp[2] = valu[1];
            temp[3] = ind[0];
            temp[4] = ind[1];
            return temp;
        }
    }

    /// <summary>
    /// Wraps one raw reply together with the command that produced it. The reply starts with a
    /// 7-byte header read at fixed offsets: cmd at 0, then wValue, wIndex and wLength as
    /// little-endian 16-bit values at offsets 1, 3 and 5. Bytes after the header are the payload.
    /// </summary>
    [Serializable]
    public class Response : IResponse
    {

        protected IExchangeCommand _command;
        public IExchangeCommand command { get { return _command; } }

        /// <summary>
        /// The header accessors read responseBytes directly. The constructor ensures it holds at
        /// least seven bytes, padding with zeros when the reply was shorter.
        /// </summary>
        public byte cmd { get { return responseBytes[0]; } }

        /// <summary>
        /// In a reply, wValue carries the device's status code. The constructor flags any nonzero
        /// value as an error, and ParseResponse matches it against the DeviceConst error codes.
        /// </summary>
        public UInt16 wValue { get { return (UInt16)((responseBytes[2] << 8) | responseBytes[1]); } }

        public UInt16 wIndex { get { return (UInt16)((responseBytes[4] << 8) | responseBytes[3]); } }

        public UInt16 wLength { get { return (UInt16)((responseBytes[6] << 8) | responseBytes[5]); } }

        /// <summary>
        /// Set by the constructor when the command or reply is missing, when the reply length
        /// differs from command.responseLength, when the reply is shorter than the header or when
        /// the status code is nonzero. ResponseCtrl can also set it.
        /// </summary>
        public bool hasError;

        /// <summary>
        /// The payload after the header, sized by wLength. It stays null when the reply is seven
        /// bytes or shorter, or when an early return is taken.
        /// </summary>
        protected byte[] additionalBytes;

        protected byte[] responseBytes;

        public Response(IExchangeCommand command, byte[] response)
        {
            _command = command;
            // Without a command there is no expected length to compare with. responseBytes becomes
            // seven zero bytes so the header accessors still return values.
            if (command == null) {
                hasError = true;
                responseBytes = new byte[7];
                return;
            }
            if (response == null) {
                hasError = true;
                responseBytes = new byte[7];
                return;
            }
            // A length mismatch is only recorded, and parsing continues. For example, an
            // AdapterCtrl expects 9 bytes; a 7-byte reply sets hasError but its header is still
            // readable.
            if (command.responseLength != response.Length) {
                hasError = true;
            }
            // A short reply is copied into a zeroed 7-byte buffer. A 3-byte reply keeps cmd and
            // wValue, while wIndex and wLength read as zero.
            if (response.Length < 7) {
                hasError = true;
                responseBytes = new byte[7];
                Array.Copy(response, responseBytes, response.Length);
                return;
            }
            // From here the caller's array is held by reference, so later changes to it show
            // through the accessors.
            responseBytes = response;

            if (wValue != 0) {
                hasError = true;
            }

            // The payload length comes from the header's wLength, not from the array size. A
            // 9-byte reply with wLength 2 gives a 2-byte additionalBytes holding reply bytes 7 and
            // 8.
            if (response.Length > 7) {
                additionalBytes = new byte[wLength];
                Array.Copy(response, 7, additionalBytes, 0, wLength);
            }
        }

        /// <summary>
        /// Hex dump of the whole reply in the same format as Command.ToString, including any zero
        /// padding added by the constructor.
        /// </summary>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(responseBytes.Length * 2);
            foreach (byte b in responseBytes)
            {
                stringBuilder.AppendFormat("{0:x2} ", b);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Builds a multi-line report in this order: the command's hex, any extra payload sent with
        /// it and the raw reply. After a blank line come the session id (wIndex), a line naming the
        /// command, a line naming the status code and the byte counts. It returns a single fixed
        /// message instead when the command is missing, when the reply's cmd byte differs from the
        /// command's, or when the cmd byte or status code is not recognised.
        /// </summary>
        public virtual string ParseResponse()
        {
            if (command == null) {
                return "Отсутсвует запрос";
            }
            if (command.cmd != cmd) {
                return "Ответ не соответсвует команде";
            }

            string mainString = string.Empty;
            string cmdString = string.Empty;
            string retVString = string.Empty;
            string idString = string.Empty;
            string lenString = string.Empty;
            mainString = "команда: " + command.ToString() + Environment.NewLine;
            if (command.additionalCommand != null) {
                StringBuilder stringBuilder = new StringBuilder(command.additionalCommand.Length * 2);
                foreach (byte b in command.additionalCommand)
                {
                    stringBuilder.AppendFormat("{0:x2} ", b);
                }
                mainString += "дополнительные данные: " + stringBuilder + Environment.NewLine;
            }
            mainString += "ответ:" + ToString() + Environment.NewLine;

            switch (this.cmd)
            {
                // The adapter-control text ends with the literal marker "cmdinfo".
                // ResponseCtrl.ParseResponse replaces the marker with decoded sub-command and
                // status lines, or removes it when there is too little payload.
                case DeviceConst.CMD_ADAPTER_CTRL:
                    cmdString = "Управление контроллером адаптера EEPROM" + Environment.NewLine;
                    cmdString += "cmdinfo";
                    break;
                case DeviceConst.CMD_EEPROM_CONFIG:
                    cmdString = "Конфигурация интерфейса EEPROM" + Environment.NewLine;
                    break;
                case DeviceConst.CMD_EEPROM_DEINIT:
                    cmdString = "Деинициализация интерфейса EEPROM" + Environment.NewLine;
                    break;
                case DeviceConst.CMD_EEPROM_ERASE:
                    cmdString = "Стирание данных в EEPROM" + Environment.NewLine;
                    break;
                case DeviceConst.CMD_EEPROM_INIT:
                    cmdString = "Инициализация интерфейса с EEPROM" + Environment.NewLine;
                    break;
                case DeviceConst.CMD_EEPROM_READ:
                    cmdString = "Чтение данных с EEPROM" + Environment.NewLine;
                    break;
                case DeviceConst.CMD_EEPROM_WRITE:
                    cmdString = "Запись данных в EEPROM" + Environment.NewLine;
                    break;
                case DeviceConst.CMD_EEPROM_WRITEVER:
                    cmdString = "Запись данных в EEPROM с проверкой" + Environment.NewLine;
                    // For verified writes, reply bytes 7 and 8 form a little-endian count of bytes
                    // that were not written; bytes 0x03 and 0x00 report 3. A zero count adds no
                    // line, and a reply of eight bytes or fewer skips the check.
                    if (responseBytes.Length > 8 && (responseBytes[7] != 0 || responseBytes[8] != 0)) {
                        cmdString = cmdString + "ошибка записи! " + ((responseBytes[8] << 8) | responseBytes[7]) + "байт не записано" + Environment.NewLine;
                    }
                    break;
                case DeviceConst.CMD_CHECKSE:
                    cmdString = "Проверка состояния защиты EEPROM" + Environment.NewLine;
                    break;
                case DeviceConst.CMD_SWITCH_CTRL:
                    cmdString = "Управляет выходными ключами ScanMaster" + Environment.NewLine;
                    break;
                default:
                    return "неизвестная комманда управления";
            }

            // The status code is the reply's wValue, and E_NONE produces the no-errors line. A
            // value missing from this list discards everything built so far.
            switch (wValue)
            {
                case DeviceConst.E_NONE:
                    retVString = "Нет ошибок обмена" + Environment.NewLine;
                    break;
                case DeviceConst.E_CMD_UNKNOWN:
                    retVString = "Unknown command byte" + Environment.NewLine;
                    break;
                case DeviceConst.E_EEPROM_UNKNOWN:
                    retVString = "Unknown EEPROM type" + Environment.NewLine;
                    break;
                case DeviceConst.E_BUS_UNKNOWN:
                    retVString = "Unknown bus type" + Environment.NewLine;
                    break;
                case DeviceConst.E_MW_INIT_LINELEVEL:
                    retVString = "Microware line level error" + Environment.NewLine;
                    break;
                case DeviceConst.E_MWWRITE_TIMEOUT:
                    retVString = "Microware write timeout" + Environment.NewLine;
                    break;
                case DeviceConst.E_MWPRE_WRNOTPOSSIBLE:
                    retVString = "OTP microware EEPROM" + Environment.NewLine;
                    break;
                case DeviceConst.E_MWPRE_PRCLEAR_TIMEOUT:
                    retVString = "Microware PRCLEAR timeout" + Environment.NewLine;
                    break;
                case DeviceConst.E_MWPRE_PRWRITE_TIMEOUT:
                    retVString = "Microware PRWRITE timeout" + Environment.NewLine;
                    break;
                case DeviceConst.E_MWERASE_TIMEOUT:
                    retVString = "Microware erase timeout" + Environment.NewLine;
                    break;
                case DeviceConst.E_MWS_CMD_ERROR:
                    retVString = "Microware series S not support erase" + Environment.NewLine;
                    break;
                case DeviceConst.E_MW_DATA16ONLY:
                    retVString = "MW IC dont't support 8 bit data mode" + Environment.NewLine;
                    break;
                case DeviceConst.E_MW_DATA8ONLY:
                    retVString = "MW IC dont't support 16 bit data mode" + Environment.NewLine;
                    break;
                case DeviceConst.E_MW_WRONGLEN16:
                    retVString = "Microware 16-bit mode length wrong" + Environment.NewLine;
                    break;
                case DeviceConst.E_MW_SPEC_WRONGLEN:
                    retVString = "MW series S special register error len" + Environment.NewLine;
                    break;
                case DeviceConst.E_I2C_INIT_LINELEVEL:
                    retVString = "I2C initialization line level error" + Environment.NewLine;
                    break;
                case DeviceConst.E_I2C_CMD_NOACK:
                    retVString = "I2C no ACK after send command" + Environment.NewLine;
                    break;
                case DeviceConst.E_I2C_ADDR_NOACK:
                    retVString = "I2C no ACK after send address" + Environment.NewLine;
                    break;
                case DeviceConst.E_I2C_DATA_NOACK:
                    retVString = "I2C no ACK after send data" + Environment.NewLine;
                    break;
                case DeviceConst.E_I2C_CMD_ACKTIMEOUT:
                    retVString = "I2C timeout ack wait" + Environment.NewLine;
                    break;
                case DeviceConst.E_I2C_CMD_WRTIMEOUT:
                    retVString = "I2C timeout write wait" + Environment.NewLine;
                    break;
                case DeviceConst.E_I2C_CMD_ERASE:
                    retVString = "I2C don't support hardware erase" + Environment.NewLine;
                    break;
                case DeviceConst.E_I2C_SLAVE_NOTRELEASE:
                    retVString = "Slave not release bus" + Environment.NewLine;
                    break;
                case DeviceConst.E_I2C_SPECIAL_WRONGLEN:
                    retVString = "Special register data len wrong" + Environment.NewLine;
                    break;
                case DeviceConst.E_SPI_INIT_LINELEVEL:
                    retVString = "SPI initialization line level error" + Environment.NewLine;
                    break;
                case DeviceConst.E_SPI_WRITE_TIMEOUT:
                    retVString = "SPI timeout write ready" + Environment.NewLine;
                    break;
                case DeviceConst.E_SPI_STATUS_BUSY:
                    retVString = "SPI timeout wait ready" + Environment.NewLine;
                    break;
                case DeviceConst.E_SPI_MODE3_WRONGADDR:
                    retVString = "SPI mode 3 address wrong" + Environment.NewLine;
                    break;
                case DeviceConst.E_SPI_MODE3_WRONGLEN:
                    retVString = "SPI mode 3 length wrong" + Environment.NewLine;
                    break;
                case DeviceConst.E_SPI_WRSR_TIMEOUT:
                    retVString = "SPI timeout write ready" + Environment.NewLine;
                    break;
                case DeviceConst.E_SPI_WRITE_HWPROTECT:
                    retVString = "SPI timeout write ready" + Environment.NewLine;
                    break;
                case DeviceConst.E_SPI_CMD_ERASE:
                    retVString = "SPI don't support hardware erase" + Environment.NewLine;
                    break;
                case DeviceConst.E_SPI_MODE5_WRONGLEN:
                    retVString = "SPI status register length wrong" + Environment.NewLine;
                    break;
                case DeviceConst.E_UART_RECEIVE:
                    retVString = "Soft UART receive error" + Environment.NewLine;
                    break;
                case DeviceConst.E_UART_RXTIMEOUT:
                    retVString = "Soft UART RX timeout error" + Environment.NewLine;
                    break;
                case DeviceConst.E_PWR_MANAGER:
                    retVString = "Major POWERMANAGER error" + Environment.NewLine;
                    break;
                case DeviceConst.E_PWR_NIL:
                    retVString = "Power lost" + Environment.NewLine;
                    break;
                case DeviceConst.E_PWR_GENERROR:
                    retVString = "General POWERMANAGER logic error" + Environment.NewLine;
                    break;
                case DeviceConst.E_PWR_EQUVOLTAGE:
                    retVString = "Set voltage don't equ config voltage" + Environment.NewLine;
                    break;
                case DeviceConst.E_PWR_WRONGLEVEL:
                    retVString = "Wrong level" + Environment.NewLine;
                    break;
                case DeviceConst.E_PWR_RXTIMEOUT:
                    retVString = "RXTIMEOUT" + Environment.NewLine;
                    break;
                case DeviceConst.E_PWR_ERRALIGN:
                    retVString = "Command or data wrong align" + Environment.NewLine;
                    break;
                case DeviceConst.E_PWR_EQUON:
                    retVString = "Target already power on" + Environment.NewLine;
                    break;
                case DeviceConst.E_PWR_LOWSETVOLT:
                    retVString = "Set voltage is too low" + Environment.NewLine;
                    break;
                case DeviceConst.E_PWR_WRONGCMD:
                    retVString = "Wrong command" + Environment.NewLine;
                    break;
                case DeviceConst.E_PWR_SETORG:
                    retVString = "Error set ORG pin" + Environment.NewLine;
                    break;
                case DeviceConst.E_SEL_WRONGCRC:
                    retVString = "USB data wrong CRC" + Environment.NewLine;
                    break;
                case DeviceConst.E_SEL_SESSION:
                    retVString = "USB wrong session" + Environment.NewLine;
                    break;
                case DeviceConst.E_SEL_CONFIGNOTSET:
                    retVString = "EEPROM don't configured" + Environment.NewLine;
                    break;
                case DeviceConst.E_SEL_ZEROHIGHADDR:
                    retVString = "Error hihg address" + Environment.NewLine;
                    break;
                case DeviceConst.E_SEL_ZEROPAGESIZE:
                    retVString = "Error page size" + Environment.NewLine;
                    break;
                case DeviceConst.E_SEL_ZEROWRDELAY:
                    retVString = "Error write delay" + Environment.NewLine;
                    break;
                case DeviceConst.E_SEL_WRONGCLOCK:
                    retVString = "Error clock value" + Environment.NewLine;
                    break;
                case DeviceConst.E_SEL_WRONGWRDELAY:
                    retVString = "Error max write delay" + Environment.NewLine;
                    break;
                default:
                    return "неизвестная ошибка";
            }
            idString = "идентификатор сессии: " + wIndex + Environment.NewLine;
            // Only read and protection-check replies print the header's wLength beside the
            // received byte count. Every other reply prints just the received count.
            if (cmd == DeviceConst.CMD_EEPROM_READ || cmd == DeviceConst.CMD_CHECKSE) {
                lenString = "получено от устройства: " +  responseBytes.Length + "b длина ответа: " + wLength + "b";
            }
            else {
                lenString = "получено от устройства: " + responseBytes.Length + "b";
            }

            mainString += Environment.NewLine + idString + cmdString + retVString + lenString;

            return mainString;
        }
    }

    /// <summary>
    /// Decodes replies to adapter-control commands. The sub-command sits in the low byte of the
    /// sent wValue and its parameter in the high byte. Payload byte 0 is a status bit field, and
    /// payload byte 1 holds a value that depends on the sub-command. The accessors throw when
    /// called for a sub-command whose payload they do not decode.
    /// </summary>
    [Serializable]
    public class ResponseCtrl : Response
    {
        /// <summary>
        /// Byte 0 from BitConverter, which is the low byte of the sent wValue on a little-endian
        /// host. This is where every AdapterCtrl PrepareCommand places the sub-command code.
        /// </summary>
        private byte ctrlcmd { get { return BitConverter.GetBytes(command.wValue)[0]; } }
       
        /// <summary>
        /// The base constructor runs first, so additionalBytes is already filled when these checks
        /// read it. A power-on or status reply becomes an error when pwrErr sees a fault bit. A
        /// version reply becomes an error when pwrVer finds the reported version different from
        /// DeviceConst.version.
        /// </summary>
        public ResponseCtrl(AdapterCtrl command, byte[] response) : base(command, response) {
            byte wV = BitConverter.GetBytes(this.command.wValue)[0];
            if (wV == DeviceConst.PWRON || wV == DeviceConst.STATUS) {
                if (pwrErr()) {
                    hasError = true;
                }
            }
            if (wV == DeviceConst.VERSION) {
                if (!pwrVer()) {
                    hasError = true;
                }
            }
        }

        /// <summary>
        /// Decodes the sub-command and status byte into text and puts it where the base report has
        /// its marker. With fewer than two payload bytes the marker is simply removed. An unknown
        /// sub-command returns one fixed message and skips the base report.
        /// </summary>
        public override string ParseResponse()
        {
            string mainString = string.Empty;
            string errVal = string.Empty;
            byte[] cmdBytes = BitConverter.GetBytes(command.wValue);

            // val1 is the high byte of the sent wValue (the parameter) and val2 the low byte (the
            // sub-command). aval1 and aval2 are payload bytes 1 and 0.
            byte val1 = cmdBytes[1];
            byte val2 = cmdBytes[0];
            if (additionalBytes == null || additionalBytes.Length < 2) {
                return base.ParseResponse().Replace("cmdinfo", string.Empty);
            }
            byte aval1 = additionalBytes[1];
            byte aval2 = additionalBytes[0];
            BitArray bits = new BitArray(new byte[] { aval2 });
            switch (val2)
            {
                case DeviceConst.PWRON:
                    mainString += "включение питания:" + Environment.NewLine;
                    // The two voltages use different scales. A parameter byte of 0xFF prints 255 ×
                    // 0.0195 = 4.9725 V, and a reply byte of 200 prints 200 × 0.02353 = 4.706 V.
                    mainString += "заданное напряжение на м/с eeprom " + val1*0.0195 + "В" + Environment.NewLine; 
                    mainString += "текущее напряжение на м/с eeprom " + aval1*0.02353 + "В" + Environment.NewLine;
                    break;
                case DeviceConst.PWROFF:
                    mainString += "выключение питания." + Environment.NewLine;
                    break;
                case DeviceConst.STATUS:
                    mainString += "запрос статуса." + Environment.NewLine;
                    break;
                case DeviceConst.VERSION:
                    mainString += "запрос версии." + Environment.NewLine;
                    break;
                case DeviceConst.PREON:
                    mainString += "включение линии PRE." + Environment.NewLine;
                    break;
                case DeviceConst.PREOFF:
                    mainString += "выключение линии PRE." + Environment.NewLine;
                    break;
                case DeviceConst.UARTEX:
                    mainString += "обмен байтами по UART через линию PRE." + Environment.NewLine;
                    break;
                case DeviceConst.UARTRECV:
                    mainString += "получить байт по UART через линию PRE." + Environment.NewLine;
                    break;
                case DeviceConst.UARTSEND:
                    mainString += "отправить байт по UART через линию PRE." + Environment.NewLine;
                    break;
                case DeviceConst.PRODDATE:
                    mainString += "получить дату изготовления" + Environment.NewLine;
                    break;
                case DeviceConst.INVNUM:
                    mainString += "получить порядковый номер" + Environment.NewLine;
                    break;
                default:
                    return "неизвестная комманда управления" + Environment.NewLine;
            }

            // Decodes bits 0 to 5 of the status byte, where BitArray index 0 is the least
            // significant bit. Bits 0 and 5 always produce a line; bits 1 to 4 produce one only
            // when set. For example, status 0x21 reports power-on mode and an active PRE line with
            // no faults.
            for (int i = 0; i < 6; i++) {
                bool status = bits[i];
                switch (i) {
                    case 0:
                        if (status) {
                            errVal += "адаптер в режиме включения питания" + Environment.NewLine;
                        }
                        else {
                            errVal += "адаптер в режиме питание выключено" + Environment.NewLine;
                        }
                        break;
                    case 1:
                        if (status) {
                            errVal += "ошибка при тесте включения питания " + Environment.NewLine;
                        }
                        break;
                    case 2:
                        if (status) {
                            errVal += "превышение заданного тока питания" + Environment.NewLine;
                        }
                        break;
                    case 3:
                        if (status) {
                            errVal += "превышение (на 5 %) заданного напряжения питания" + Environment.NewLine;
                        }
                        break;
                    case 4:
                        if (status) {
                            errVal += "понижение (на 5 %) заданного напряжения питания" + Environment.NewLine;
                        }
                        break;
                    case 5:
                        if (status) {
                            errVal += "вывод PRE - активен" + Environment.NewLine;
                        }
                        else {
                            errVal += "вывод PRE - неактивен" + Environment.NewLine;
                        }
                        break;
                }
            }

            return base.ParseResponse().Replace("cmdinfo", mainString + errVal);
        }

        /// <summary>
        /// Packs four bytes into one int: the reply's cmd byte, the low byte of its wIndex, the low
        /// byte of its status code and payload byte 0 (0 when there is no payload). On a
        /// little-endian host {c, i, v, s} becomes c | i&lt;&lt;8 | v&lt;&lt;16 | s&lt;&lt;24. It
        /// throws for the PRODDATE and INVNUM sub-commands.
        /// </summary>
        public int status {
            get {
                if (ctrlcmd == DeviceConst.PRODDATE || ctrlcmd == DeviceConst.INVNUM) {
                    throw new Exception("Команда не поддерживается");
                }
                byte val = 0;
                if (additionalBytes == null || additionalBytes.Length == 0) {
                    val = 0;
                }
                else {
                    val = additionalBytes[0];
                }
                return BitConverter.ToInt32(new byte[] { cmd, (byte)wIndex, (byte)wValue, val }, 0);
            }
        }

        /// <summary>
        /// Returns bit 0 of the status byte. It returns false when the reply is not an
        /// adapter-control reply or has no payload.
        /// </summary>
        public bool pwr() {
            if (ctrlcmd == DeviceConst.PRODDATE || ctrlcmd == DeviceConst.INVNUM) {
                throw new Exception("Команда не поддерживается");
            }
            if (cmd != DeviceConst.CMD_ADAPTER_CTRL) { return false; }
            if (additionalBytes == null || additionalBytes.Length == 0) { return false; }
            BitArray bits = new BitArray(new byte[] { additionalBytes[0] });
            return bits[0];
        }

        /// <summary>
        /// Reports a fault only while bit 0 is set and at least one of bits 1 to 4 is also set.
        /// Status 0x05 gives true, while 0x04 gives false because bit 0 is clear.
        /// </summary>
        public bool pwrErr() {
            if (ctrlcmd == DeviceConst.PRODDATE || ctrlcmd == DeviceConst.INVNUM) {
                throw new Exception("Команда не поддерживается");
            }
            if (cmd != DeviceConst.CMD_ADAPTER_CTRL) { return false; }
            if (additionalBytes == null || additionalBytes.Length == 0) { return false; }
            BitArray bits = new BitArray(new byte[] { additionalBytes[0] });
            if (bits[0] == true) {
                if (bits[1] == true || bits[2] == true || bits[3] == true || bits[4] == true) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares payload byte 1 with DeviceConst.version. It is valid only for the VERSION
        /// sub-command and throws for any other.
        /// </summary>
        public bool pwrVer() {
            if (ctrlcmd != DeviceConst.VERSION)
                throw new Exception("Команда не поддерживается");
            if (cmd != DeviceConst.CMD_ADAPTER_CTRL) { return false; }
            if (additionalBytes == null || additionalBytes.Length == 0) { return false; }
            if (additionalBytes[1] != DeviceConst.version) { return false; }
            return true;
        }

        /// <summary>
        /// Returns the same byte that pwrVer compares, unchanged. It returns 0 for a non-adapter
        /// reply or one with no payload.
        /// </summary>
        public byte pwrVerVal() {
            if (ctrlcmd != DeviceConst.VERSION)
                throw new Exception("Команда не поддерживается");
            if (cmd != DeviceConst.CMD_ADAPTER_CTRL) { return 0; }
            if (additionalBytes == null || additionalBytes.Length == 0) { return 0; }
            return additionalBytes[1];
        }

        /// <summary>
        /// Returns bit 6 of the status byte, a bit that ParseResponse does not print. It returns
        /// false for a non-adapter reply or one with no payload.
        /// </summary>
        public bool exuart() {
            if (ctrlcmd == DeviceConst.PRODDATE || ctrlcmd == DeviceConst.INVNUM) {
                throw new Exception("Команда не поддерживается");
            }
            if (cmd != DeviceConst.CMD_ADAPTER_CTRL) { return false; }
            if (additionalBytes == null || additionalBytes.Length == 0) { return false; }
            BitArray bits = new BitArray(new byte[] { additionalBytes[0] });
            return bits[6];
        }

        /// <summary>
        /// Returns payload byte 1 for the UARTEX and UARTRECV sub-commands. 0xFF is also returned
        /// for a non-adapter reply or an empty payload.
        /// </summary>
        public byte SerialRecv() {
            if (ctrlcmd != DeviceConst.UARTEX && ctrlcmd != DeviceConst.UARTRECV)
                throw new Exception("Команда не поддерживается");
            if (cmd != DeviceConst.CMD_ADAPTER_CTRL) { return 0xFF; }
            if (additionalBytes == null || additionalBytes.Length == 0) { return 0xFF; }
            return additionalBytes[1];

        }

        /// <summary>
        /// Reads the first two payload bytes as a little-endian 16-bit value and splits it into
        /// three fields: bits 11–15 first, bits 7–10 second and bits 0–6 third. The fields are
        /// printed as two-digit numbers joined by '/'. For example, bytes 0x0F and 0x5A give
        /// 0x5A0F, whose fields are 11, 4 and 15, so the result is "11/04/15".
        /// </summary>
        public string date() {
            if (ctrlcmd != DeviceConst.PRODDATE)
                throw new Exception("Команда не поддерживается");
            if (cmd != DeviceConst.CMD_ADAPTER_CTRL) { return string.Empty; }
            if (additionalBytes == null || additionalBytes.Length == 0) { return string.Empty; }

            // A BitArray built from two bytes puts byte 0 in indexes 0–7 and byte 1 in indexes
            // 8–15, each least significant bit first.
            BitArray bits = new BitArray(new byte[] {additionalBytes[0],additionalBytes[1]});
            BitArray val1 = new BitArray(8);
            BitArray val2 = new BitArray(8);
            BitArray val3 = new BitArray(8);
            val2[0] = bits[11];
            val2[1] = bits[12];
            val2[2] = bits[13];
            val2[3] = bits[14];
            val2[4] = bits[15];
            val3[0] = bits[7];
            val3[1] = bits[8];
            val3[2] = bits[9];
            val3[3] = bits[10];
            val1[0] = bits[0];
            val1[1] = bits[1];
            val1[2] = bits[2];
            val1[3] = bits[3];
            val1[4] = bits[4];
            val1[5] = bits[5];
            val1[6] = bits[6];
            // Each 8-bit BitArray.CopyTo writes exactly one byte at the given index, and high bits
            // that were never set stay zero.
            byte[] temp = new byte[3];
            val2.CopyTo(temp, 0);
            val3.CopyTo(temp, 1);
            val1.CopyTo(temp, 2);

            StringBuilder stringBuilder = new StringBuilder(temp.Length * 2);


            foreach (byte b in temp)
            {
                stringBuilder.AppendFormat("{0,2:D2}/", b);
            }

            // Drops the trailing '/' left by the loop.
            return stringBuilder.ToString().Substring(0, stringBuilder.Length - 1);

        }

        /// <summary>
        /// Reads the first two payload bytes as a little-endian number: 0x34 and 0x12 give 0x1234,
        /// which is 4660.
        /// </summary>
        public UInt16 invnum() {
            if (ctrlcmd != DeviceConst.INVNUM)
                throw new Exception("Команда не поддерживается");
            if (cmd != DeviceConst.CMD_ADAPTER_CTRL) { return 0; }
            if (additionalBytes == null || additionalBytes.Length == 0) { return 0; }

            return (UInt16)((additionalBytes[1] << 8) | additionalBytes[0]);
        }
    }

    /// <summary>
    /// Base for replies whose payload ends with two bytes that are not part of the returned data.
    /// </summary>
    [Serializable]
    public abstract class ResponseWithData : Response
    {
        /// <summary>
        /// Returns a copy of the payload without its last two bytes; a 10-byte payload yields 8
        /// data bytes. It needs a payload of at least two bytes, and a payload exists only when the
        /// reply was longer than seven bytes.
        /// </summary>
        public byte[] data {
            get { 
                byte[] ar = new byte[additionalBytes.Length - 2];
                Array.Copy(additionalBytes, 0, ar, 0, additionalBytes.Length - 2);
                return ar;
            }
        }

        public ResponseWithData(IExchangeCommand command, byte[] response) : base(command, response) { }
    }
    /// <summary>
    /// Accepts only an EEPROMRead command. Data extraction comes from ResponseWithData, and
    /// ResponseSE below does the same for protection checks.
    /// </summary>
    [Serializable]
    public class ResponseRead : ResponseWithData
    {

        public ResponseRead(EEPROMRead command, byte[] response) : base(command, response) { }
    }
    
    [Serializable]
    public class ResponseSE : ResponseWithData
    {
        public ResponseSE(EEPROMCheckSE command, byte[] response) : base(command, response) { }
    }

    /// <summary>
    /// Handles replies to both plain and verified write commands.
    /// </summary>
    [Serializable]
    public class ResponseWrite : Response
    {
        public ResponseWrite(EEPROMWrite command, byte[] response) : base(command, response) { }
        public ResponseWrite(EEPROMWriteWer command, byte[] response) : base(command, response) { }

        /// <summary>
        /// Checks the unwritten-byte count in payload bytes 0 and 1, which are reply bytes 7 and 8,
        /// the same ones ParseResponse reports. A plain write always gives false. A verified write
        /// with no payload counts as failed.
        /// </summary>
        public bool VerificationWriteError() {
            if (cmd != DeviceConst.CMD_EEPROM_WRITEVER) { return false; }
            if (additionalBytes == null || additionalBytes.Length == 0) { return true; }
            if (additionalBytes[0] != 0 || additionalBytes[1] != 0) { return true; }
            return false;
        }
    }

    /// <summary>
    /// Common state of every outgoing command: the frame, an optional extra payload sent after it,
    /// a ready flag and the reply length that the Response constructor checks against. Subclasses
    /// fill these in their PrepareCommand methods, and commandPrepared reports whether the command
    /// is ready.
    /// </summary>
    [Serializable]
    public abstract class ExchangeCommand : IExchangeCommand
    {
        protected Command command;

        public byte cmd { get { return command.cmd; } }

        public UInt16 wValue { get { return command.wValue; } }

        public UInt16 wIndex { get { return command.wIndex; } }

        protected byte[] aCommand;
        /// <summary>
        /// The public setter stores the payload directly, bypassing the length checks that
        /// subclasses apply in SetAdditionalCommand.
        /// </summary>
        public byte[] additionalCommand { get { return aCommand; } set { aCommand = value; } }

        /// <summary>
        /// Set by a successful PrepareCommand or payload check, and cleared in the subclasses that
        /// validate their input when that validation fails.
        /// </summary>
        protected bool checkCmd;

        /// <summary>
        /// Expected total reply length in bytes, header included. It is zero until a subclass sets
        /// it.
        /// </summary>
        protected int respLength;

        public int responseLength { get { return respLength; } }

        public virtual bool commandPrepared() { return checkCmd; }

        public override string ToString()
        {
            return command.ToString();
        }
    }

    /// <summary>
    /// Commands that also need an extra payload. They count as prepared only once a payload has
    /// been stored.
    /// </summary>
    [Serializable]
    public abstract class ExchangeCommandWAC : ExchangeCommand
    {
        public virtual void SetAdditionalCommand(byte[] aCmd) {
            aCommand = aCmd;
        }

        public override bool commandPrepared() {
            return (checkCmd && (aCommand != null));
        }
    }

    /// <summary>
    /// cmdSeq is not created here, so it is null until a caller assigns a list.
    /// </summary>
    public class ExchangeCommandSequence
    {
        public List<IExchangeCommand> cmdSeq;

    }

    /// <summary>
    /// A command with any code and fields. respLength starts at zero, so the command is not
    /// prepared until SetResponseLength supplies a positive length. Its readiness ignores the extra
    /// payload.
    /// </summary>
    [Serializable]
    public class UniversalCommand : ExchangeCommandWAC {
        public UniversalCommand(byte cmd)
        {
            PrepareCommand(cmd, 0, 0);
        }

        public void PrepareCommand(byte cmd, UInt16 wValue, UInt16 wIndex)
        {
            command = new Command(cmd, wValue, wIndex);
            checkCmd = true;
        }

        /// <summary>
        /// Pairs bytes high-first: val1 0x12 and val2 0x34 give wValue 0x1234.
        /// </summary>
        public void PrepareCommand(byte cmd , byte val1, byte val2, byte index1, byte index2)
        {
            command = new Command(cmd, val1, val2, index1, index2);
            checkCmd = true;
        }

        public void PrepareCommand(Command cmd)
        {
            command = cmd;
            checkCmd = true;
        }

        public void SetResponseLength(int responseLength) {
            respLength = responseLength;
        }

        public override bool commandPrepared()
        {
            return (checkCmd && (respLength > 0));
        }
    }

    /// <summary>
    /// Accepts only 0 or 1 for each field. (1, 0) prepares the command, while (2, 0) clears the
    /// ready flag and keeps whatever frame was stored before. The 7-byte reply length is set either
    /// way.
    /// </summary>
    [Serializable]
    public class SwitchCTRL : ExchangeCommand {

        protected int _responseLength = 7;

        public void PrepareCommand(UInt16 wValue, UInt16 wIndex){
            respLength = _responseLength;
            if (wValue == 0 || wValue == 1)
            {
                if (wIndex == 0 || wIndex == 1) {
                    command = new Command(DeviceConst.CMD_SWITCH_CTRL, wValue, wIndex);
                    checkCmd = true;
                    return;
                }
            }
            checkCmd = false;
        }
    }

    /// <summary>
    /// Every adapter-control command expects a 9-byte reply: the 7-byte header plus the two payload
    /// bytes that ResponseCtrl decodes, the status byte and the value byte.
    /// </summary>
    [Serializable]
    public abstract class AdapterCtrl : ExchangeCommand {
        public AdapterCtrl() {
            respLength = 9;
        }
    }

    [Serializable]
    public class AdapterCtrlPWRON : AdapterCtrl { 
        /// <summary>
        /// The sub-command goes in the low byte and the voltage parameter in the high byte, so
        /// voltage 0xFF gives wValue 0xFF00 | PWRON. ResponseCtrl prints that byte times 0.0195 V.
        /// </summary>
        public void PrepareCommand(byte voltage, UInt16 wIndex) {
            UInt16 val = (UInt16)((voltage << 8) | DeviceConst.PWRON);
            command = new Command(DeviceConst.CMD_ADAPTER_CTRL, val, wIndex);
            checkCmd = true;
        }
    }

    [Serializable]
    public class AdapterCtrlPWROFF : AdapterCtrl
    {
        public void PrepareCommand(UInt16 wIndex){
            // The sub-command constant becomes the whole wValue, so its high byte is zero. The
            // same holds for the other sub-commands below that take no parameter.
            command = new Command(DeviceConst.CMD_ADAPTER_CTRL, DeviceConst.PWROFF, wIndex);
            checkCmd = true;
        }
    }

    [Serializable]
    public class AdapterCtrlSTATUS : AdapterCtrl {
        public void PrepareCommand(UInt16 wIndex) {
            command = new Command(DeviceConst.CMD_ADAPTER_CTRL, DeviceConst.STATUS, wIndex);
            checkCmd = true;
        }
    }

    [Serializable]
    public class AdapterCtrlPRODDATE : AdapterCtrl
    {
        public void PrepareCommand(UInt16 wIndex)
        {
            command = new Command(DeviceConst.CMD_ADAPTER_CTRL, DeviceConst.PRODDATE, wIndex); 
            checkCmd = true;
        }
    }

    [Serializable]
    public class AdapterCtrlINVNUM : AdapterCtrl
    {
        public void PrepareCommand(UInt16 wIndex)
        {
            command = new Command(DeviceConst.CMD_ADAPTER_CTRL, DeviceConst.INVNUM, wIndex); 
            checkCmd = true;
        }
    }

    [Serializable]
    public class AdapterCtrlVERSION : AdapterCtrl 
    {
        public void PrepareCommand(UInt16 wIndex)
        {
            command = new Command(DeviceConst.CMD_ADAPTER_CTRL, DeviceConst.VERSION, wIndex); 
            checkCmd = true;
        }
    }

    [Serializable]
    public class AdapterCtrlPREON : AdapterCtrl {
        public void PrepareCommand(UInt16 wIndex) {
            command = new Command(DeviceConst.CMD_ADAPTER_CTRL, DeviceConst.PREON, wIndex);
            checkCmd = true;
        }
    }

    [Serializable]
    public class AdapterCtrlPREOFF : AdapterCtrl {
        public void PrepareCommand(UInt16 wIndex) {
            command = new Command(DeviceConst.CMD_ADAPTER_CTRL, DeviceConst.PREOFF, wIndex);
            checkCmd = true;
        }
    }

    [Serializable]
    public class AdapterCtrlUARTEX : AdapterCtrl {        
        public void PrepareCommand(byte rByte, UInt16 wIndex) {
            // As with power-on, the byte to send sits in the high byte of wValue and the
            // sub-command in the low byte. UARTSEND below packs its byte the same way.
            UInt16 val = (UInt16)((rByte << 8) | DeviceConst.UARTEX);
            command = new Command(DeviceConst.CMD_ADAPTER_CTRL, val, wIndex);
            checkCmd = true;
        }
    }

    [Serializable]
    public class AdapterCtrlUARTSEND : AdapterCtrl {
        public void PrepareCommand(byte rByte, UInt16 wIndex) {
            UInt16 val = (UInt16)((rByte << 8) | DeviceConst.UARTSEND);
            command = new Command(DeviceConst.CMD_ADAPTER_CTRL, val, wIndex);
            checkCmd = true;
        }
    }

    [Serializable]
    public class AdapterCtrlUARTRECV : AdapterCtrl { 
        public void PrepareCommand(UInt16 wIndex) {
            command = new Command(DeviceConst.CMD_ADAPTER_CTRL, DeviceConst.UARTRECV, wIndex);
            checkCmd = true;
        }
    }

    /// <summary>
    /// Needs both calls. PrepareCommand builds the frame but leaves the ready flag untouched, and
    /// only SetAdditionalCommand with exactly 12 bytes sets the flag. A payload of any other length
    /// clears the flag and is not stored.
    /// </summary>
    [Serializable]
    public class EEPROMConfig : ExchangeCommandWAC
    {
        public void PrepareCommand(UInt16 wIndex)
        {
            respLength = 7;
            command = new Command(DeviceConst.CMD_EEPROM_CONFIG, 0, wIndex);
        }

        public override void SetAdditionalCommand(byte[] aCmd)
        {
            if (12 != aCmd.Length) {
                checkCmd = false;
                return;
            }
            checkCmd = true;
            base.SetAdditionalCommand(aCmd);
        }
    }

    [Serializable]
    public class EEPROMInit : ExchangeCommand
    {
        public void PrepareCommand(UInt16 wIndex)
        {
            respLength = 7;
            command = new Command(DeviceConst.CMD_EEPROM_INIT, 0, wIndex);
            checkCmd = true;
        }
    }

    /// <summary>
    /// The reply length depends on how many bytes the payload requests, so the command is ready
    /// only after a valid payload is set.
    /// </summary>
    [Serializable]
    public class EEPROMRead : ExchangeCommandWAC
    {
        /// <summary>
        /// The base reply length of 9 is the 7-byte header plus two trailing bytes.
        /// SetAdditionalCommand adds the requested byte count on top.
        /// </summary>
        const int _responseDefLength = 9;
        const int maxRespLen = 0x200;
        private bool wordMode;
        public EEPROMRead(bool wordMode)
        {
            respLength = _responseDefLength;
            this.wordMode = wordMode;
        }
        public void PrepareCommand(UInt16 wValue, UInt16 wIndex)
        {
            // In word mode the address is halved and must be even: 0x100 becomes 0x80, while 0x101
            // clears the ready flag and leaves the stored frame unchanged.
            if (wordMode == true) {
                if (wValue % 2 != 0) {
                    checkCmd = false;
                    return;
                }
                wValue = (UInt16)(wValue/2);
            }
            command = new Command(DeviceConst.CMD_EEPROM_READ, wValue, wIndex);
            checkCmd = true;
        }

        /// <summary>
        /// Only a 4-byte payload is accepted. Its first two bytes are a little-endian byte count
        /// added to the reply length, so {0x00, 0x01, ...} requests 256 bytes and expects 265. A
        /// payload of any other length is ignored, and the ready flag is left as it was.
        /// </summary>
        public override void SetAdditionalCommand(byte[] aCmd)
        {
            if (4 != aCmd.Length) {
                return;
            }
            respLength = _responseDefLength + ((aCmd[1] << 8) | aCmd[0]);
            base.SetAdditionalCommand(aCmd);
        }

        /// <summary>
        /// Ready only when the address passed its check, a payload with a nonzero count has raised
        /// respLength above 9, and the stored payload is still four bytes long. A zero count leaves
        /// the command unprepared.
        /// </summary>
        public override bool commandPrepared()
        {
            return (checkCmd && (respLength > _responseDefLength) && aCommand.Length == 4);
        }

    }

    /// <summary>
    /// The payload is the data to write, at most 64 bytes. A longer payload is ignored, and any
    /// earlier payload stays in place. The reply is just the 7-byte header.
    /// </summary>
    [Serializable]
    public class EEPROMWrite : ExchangeCommandWAC
    {
        private bool wordMode;
        public EEPROMWrite(bool wordMode) {
            this.wordMode = wordMode;
            respLength = 7;
        }

        /// <summary>
        /// Halves the address in word mode. An odd address throws, and PrepareCommand turns that
        /// into a cleared ready flag.
        /// </summary>
        protected UInt16 PrepareValue(UInt16 wValue) {
            if (wordMode == true) {
                if (wValue % 2 != 0) {
                    throw new Exception("только четное значение байт");
                }
                return (UInt16)(wValue / 2);
            }
            return wValue;   
        }

        public void PrepareCommand(UInt16 wValue, UInt16 wIndex)
        {
            try
            {
                command = new Command(DeviceConst.CMD_EEPROM_WRITE, PrepareValue(wValue), wIndex);
                checkCmd = true;
            }
            catch
            {
                checkCmd = false;
            }
        }

        public override void SetAdditionalCommand(byte[] aCmd)
        {
            if (aCmd.Length > 64) {
                return;
            }
            base.SetAdditionalCommand(aCmd);
        }
    }

    /// <summary>
    /// A write whose reply adds a 2-byte unwritten-byte count after the header, which gives the
    /// 9-byte reply length.
    /// </summary>
    [Serializable]
    public class EEPROMWriteWer : EEPROMWrite
    {
        /// <summary>
        /// This method hides the base PrepareCommand rather than overriding it, so a call through
        /// an EEPROMWrite-typed reference builds a plain write frame.
        /// </summary>
        public void PrepareCommand(UInt16 wValue, UInt16 wIndex)
        {
            try
            {
                command = new Command(DeviceConst.CMD_EEPROM_WRITEVER, PrepareValue(wValue), wIndex);
                checkCmd = true;
            }
            catch
            {
                checkCmd = false;
            }
        }

        /// <summary>
        /// The base constructor sets a 7-byte length first, and this constructor replaces it with
        /// 9.
        /// </summary>
        public EEPROMWriteWer(bool wordMode) : base(wordMode) {
            respLength = 9;
        }
    }

    /// <summary>
    /// Passes both fields through unchanged and always marks the command ready with a 7-byte reply,
    /// as EEPROMInit above and EEPROMDeinit below also do.
    /// </summary>
    [Serializable]
    public class EEPROMErase : ExchangeCommand
    {
        public void PrepareCommand(UInt16 wValue, UInt16 wIndex)
        {
            command = new Command(DeviceConst.CMD_EEPROM_ERASE, wValue, wIndex);
            respLength = 7;
            checkCmd = true;
        }
    }

    [Serializable]
    public class EEPROMDeinit : ExchangeCommand
    {
        public void PrepareCommand(UInt16 wIndex)
        {
            command = new Command(DeviceConst.CMD_EEPROM_DEINIT, 0, wIndex);
            respLength = 7;
            checkCmd = true;
        }
    }

    /// <summary>
    /// As with EEPROMConfig, readiness comes only from SetAdditionalCommand, which here requires
    /// exactly 34 bytes. The frame uses the command byte 0x8A written directly and expects a
    /// 41-byte reply.
    /// </summary>
    [Serializable]
    public class EEPROMCheckSE : ExchangeCommandWAC
    {
        public void PrepareCommand(UInt16 wIndex) {
            command = new Command(0x8A, 0, wIndex);
            respLength = 41;
        }

        public override void SetAdditionalCommand(byte[] aCmd)
        {
            if (34 != aCmd.Length) {
                checkCmd = false;
                return;
            }
            base.SetAdditionalCommand(aCmd);
            checkCmd = true;
        }
    }
}
