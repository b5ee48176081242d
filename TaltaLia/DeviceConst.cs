using System;

namespace TaltaLia
{
    /// <summary>
    /// Encapsulate the constants that defines the communication.
    /// </summary>
    public static class DeviceConst
    {
        /// <summary>
        /// Maximum of data to be read.
        /// </summary>
        public const int maxReadData = 502;
        
        /// <summary>
        /// Maximum of data to be written.
        /// </summary>
        public const int maxWriteData = 62;
        
        /// <summary>
        /// The version of the device to be recognized..
        /// </summary>
        public const byte version = 0x34;
        
        /// <summary>
        /// Value of the byte prepared to send no error occurred. 
        /// </summary>
		public const byte E_NONE = 0x00;
        /*
         * General Error
         */
        /// <summary>
        /// Value of the byte prepared to send unknown command received.
        /// </summary>
        public const byte E_CMD_UNKNOWN = 0x10;
        /// <summary>
        /// Value of the byte prepared to send EEPROM type unknown...
        /// </summary>
        public const byte E_EEPROM_UNKNOWN = 0x11;
        /// <summary>
        /// Value of the byte prepared to send unknown bus system used.
        /// </summary>
        public const byte E_BUS_UNKNOWN = 0x12;

        /*
         * Data Errors
         */
        /// <summary>
        /// Value of the byte prepared to send transferred data exceeded the receive buffer.
        /// </summary>
        public const byte E_DATA_OVERBUFFER = 0x21;
        /// <summary>
        /// Value of the byte prepared to send start address is outside the available memory.
        /// </summary>
        public const byte E_DATA_WRONGADDRESS = 0x22;
        /// <summary>
        /// Value of the byte prepared to send given data are not a multiple...
        /// </summary>
        public const byte E_DATA_WRONGLEN = 0x23;

        /*
         * MW-Errors
         */
        /// <summary>
        /// Value of the byte prepared to send line level of the MW-bus is not right.
        /// </summary>
        public const byte E_MW_INIT_LINELEVEL = 0x30;
        /// <summary>
        /// Value of the byte prepared to send a timeout occurred during write in the...
        /// </summary>
        public const byte E_MWWRITE_TIMEOUT = 0x31;
        /// <summary>
        /// Value of the byte prepared to send preprogramming not possible in this mode.
        /// </summary>
        public const byte E_MWPRE_WRNOTPOSSIBLE = 0x32;
        /// <summary>
        /// Value of the byte prepared to send a clear of the page buffer not...
        /// </summary>
        public const byte E_MWPRE_PRCLEAR_TIMEOUT = 0x33;
        /// <summary>
        /// Value of the byte prepared to send a write of the page buffer not...
        /// </summary>
        public const byte E_MWPRE_PRWRITE_TIMEOUT = 0x34;
        /// <summary>
        /// Value of the byte prepared to send an untimely end of the erase cycle.
        /// </summary>
        public const byte E_MWERASE_TIMEOUT = 0x35;
        /// <summary>
        /// Value of the byte prepared to send a Microwire EEPROM (M16-Type)...
        /// </summary>
        public const byte E_MWS_CMD_ERROR = 0x36;
        /// <summary>
        /// Value of the byte prepared to send only 16bit modus supported not 8bit.
        /// </summary>
        public const byte E_MW_DATA16ONLY = 0x37;
        /// <summary>
        /// Value of the byte prepared to send only 8bit modus supported not 16bit.
        /// </summary>
        public const byte E_MW_DATA8ONLY = 0x38;
        /// <summary>
        /// Value of the byte prepared to send only M16M Type supports 16bit modus.
        /// </summary>
        public const byte E_MW_WRONGLEN16 = 0x39;
        /// <summary>
        /// Value of the byte prepared to send write command...(sec,wds,wren,eral).
        /// </summary>
        public const byte E_MW_SPEC_WRONGLEN = 0x3A;

        /*
         * I2C Errors
         */
        /// <summary>
        /// Value of the byte prepared to send line level of the I2C-bus is not right.
        /// </summary>
		public const byte E_I2C_INIT_LINELEVEL = 0x40;
        /// <summary>
        /// Value of the byte prepared to send the addressed I2C-device not confirmed...
        /// </summary>
        public const byte E_I2C_CMD_NOACK = 0x41;
        /// <summary>
        /// Value of the byte prepared to send start signal followed by a wrong device...
        /// </summary>
        public const byte E_I2C_ADDR_NOACK = 0x42;
        /// <summary>
        /// Value of the byte prepared to send the addressed data of the I2C-EEPROM...
        /// </summary>
        public const byte E_I2C_DATA_NOACK = 0x43;
        /// <summary>
        /// Value of the byte prepared to send the addressed I2C-device not confirmed...
        /// </summary>
        public const byte E_I2C_CMD_ACKTIMEOUT = 0x44;
        /// <summary>
        /// Value of the byte prepared to send I2C-device not released within...
        /// </summary>
        public const byte E_I2C_CMD_WRTIMEOUT = 0x45;
        /// <summary>
        /// Value of the byte prepared to send no erase command supported in I2C-EEPROMs.
        /// </summary>
        public const byte E_I2C_CMD_ERASE = 0x46;
        /// <summary>
        /// Value of the byte prepared to send I2C-device didn't release SCL.
        /// </summary>
        public const byte E_I2C_SLAVE_NOTRELEASE = 0x47;
        /// <summary>
        /// Value of the byte prepared to send random byte must be 1 or 2 byte long...(A8, A16).
        /// </summary>
        public const byte E_I2C_SPECIAL_WRONGLEN = 0x48;

        /* 
         * SPI Errors
         */
        /// <summary>
        /// Value of the byte prepared to send line level of the SPI-bus is not right.
        /// </summary>
		public const byte E_SPI_INIT_LINELEVEL = 0x50;
        /// <summary>
        /// Value of the byte prepared to send a timeout occurred during write in the...
        /// </summary>
        public const byte E_SPI_WRITE_TIMEOUT = 0x51;
        /// <summary>
        /// Value of the byte prepared to send SPI-Device report: not ready.
        /// </summary>
        public const byte E_SPI_STATUS_BUSY = 0x52;
        /// <summary>
        /// Value of the byte prepared to send M3 Type: address must be 2byte long.
        /// </summary>
        public const byte E_SPI_MODE3_WRONGADDR = 0x53;
        /// <summary>
        /// Value of the byte prepared to send M3 Type: write command ws not followed by...
        /// </summary>
        public const byte E_SPI_MODE3_WRONGLEN = 0x54;
        /// <summary>
        /// Value of the byte prepared to send a timeout occurred during write in the Status Register.
        /// </summary>
        public const byte E_SPI_WRSR_TIMEOUT = 0x55;
        /// <summary>
        /// Value of the byte prepared to send change of status register not possible because...
        /// </summary>
        public const byte E_SPI_WRITE_HWPROTECT = 0x56;
        /// <summary>
        /// Value of the byte prepared to send a timeout occurred during erase of...
        /// </summary>
        public const byte E_SPI_CMD_ERASE = 0x57;
        /// <summary>
        /// Value of the byte prepared to send M5 Type can handle 256bytes(read) or...
        /// </summary>
        public const byte E_SPI_MODE5_WRONGLEN = 0x58;

        /*
         * UART Errors
         */
        /// <summary>
        /// Value of the byte prepared to send UART not accepted to receive data from Host.
        /// </summary>
		public const byte E_UART_RECEIVE = 0x60;
        /// <summary>
        /// Value of the byte prepared to send error during receive data blocks from Host, Timeout.
        /// </summary>
        public const byte E_UART_RXTIMEOUT = 0x61;

        /*
         * PWR Errors
         */
        /// <summary>
        /// Value of the byte prepared to send power supply not connected.
        /// </summary>
		public const byte E_PWR_MANAGER = 0x70;
        /// <summary>
        /// Value of the byte prepared to send master doesn't answer.
        /// </summary>
        public const byte E_PWR_NIL = 0x71;
        /// <summary>
        /// Value of the byte prepared to send unspecified power supply error.
        /// </summary>
        public const byte E_PWR_GENERROR = 0x72;
        /// <summary>
        /// Value of the byte prepared to send voltages for EEPROM and adapter are the...
        /// </summary>
        public const byte E_PWR_EQUVOLTAGE = 0x73;
        /// <summary>
        /// Value of the byte prepared to send error if the voltages are out of...
        /// </summary>
        public const byte E_PWR_WRONGLEVEL = 0x74;
        /// <summary>
        /// Value of the byte prepared to send the response from the power supply...
        /// </summary>
        public const byte E_PWR_RXTIMEOUT = 0x75;
        /// <summary>
        /// Value of the byte prepared to send sending greater EEPROM voltage before adapter...
        /// </summary>
        public const byte E_PWR_ERRALIGN = 0x76;
        /// <summary>
        /// Value of the byte prepared to send sending equal VCC and VPP==off to power supply...
        /// </summary>
        public const byte E_PWR_EQUON = 0x77;
        /// <summary>
        /// Value of the byte prepared to send VCC is too low to start IC.
        /// </summary>
        public const byte E_PWR_LOWSETVOLT = 0x78;
        /// <summary>
        /// Value of the byte prepared to send wrong command send ot power manager.
        /// </summary>
        public const byte E_PWR_WRONGCMD = 0x79;
        /// <summary>
        /// Value of the byte prepared to send VCC should be switched off but doesn't...
        /// </summary>
        public const byte E_PWR_SETORG = 0x7A;

        /*
         * SEL Errors
         */
        /// <summary>
        /// Value of the byte prepared to send wrong CRC during DeInit SEL...
        /// </summary>
		public const byte E_SEL_WRONGCRC = 0x80;
        /// <summary>
        /// Value of the byte prepared to send wrong session during ReInit SEL...
        /// </summary>
        public const byte E_SEL_SESSION = 0x81;
        /// <summary>
        /// Value of the byte prepared to send SelInit without SelConfig.
        /// </summary>
        public const byte E_SEL_CONFIGNOTSET = 0x82;
        /// <summary>
        /// Value of the byte prepared to send High Address got 0.
        /// </summary>
        public const byte E_SEL_ZEROHIGHADDR = 0x83;
        /// <summary>
        /// Value of the byte prepared to send Page Size got 0.
        /// </summary>
        public const byte E_SEL_ZEROPAGESIZE = 0x84;
        /// <summary>
        /// Value of the byte prepared to send Write delay got 0.
        /// </summary>
        public const byte E_SEL_ZEROWRDELAY = 0x85;
        /// <summary>
        /// Value of the byte prepared to send Specified clock is wrong.
        /// </summary>
        public const byte E_SEL_WRONGCLOCK = 0x86;
        /// <summary>
        /// Value of the byte prepared to send Wrong write delay.
        /// </summary>
        public const byte E_SEL_WRONGWRDELAY = 0x87;

        /*
         * MF Errors
         */
        /// <summary>
        /// Value of the byte prepared to send received wrong amount of bytes.
        /// </summary>
		public const byte E_MF_WRONGLEN = 0x90;
        /// <summary>
        /// Value of the byte prepared to send an error during UART receive.
        /// </summary>
        public const byte E_MF_UARTRECV = 0x91;

        /*
         * Device related options
         */
        /// <summary>
        /// MW Device M16.
        /// </summary>
        public const byte MW_M16 = 0x11;
        /// <summary>
        /// MW Device M16M.
        /// </summary>
        public const byte MW_M16M = 0x13;
        /// <summary>
        /// MW Device M8.
        /// </summary>
        public const byte MW_M8 = 0x12;
        /// <summary>
        /// MW Device Security.
        /// </summary>
        public const byte MW_S = 0x14;

        /// <summary>
        /// I2C Device A8.
        /// </summary>
        public const byte I2C_A8 = 0x21;
        /// <summary>
        /// I2C Device A16.
        /// </summary>
        public const byte I2C_A16 = 0x22;
        /// <summary>
        /// I2C Device Security.
        /// </summary>
        public const byte I2C_S = 0x24;
        /// <summary>
        /// I2C Device HE.
        /// </summary>
        public const byte I2C_HE = 0x25;

        /// <summary>
        /// SPI Device A8.
        /// </summary>
        public const byte SPI_A8 = 0x41;
        /// <summary>
        /// SPI Device A16.
        /// </summary>
        public const byte SPI_A16 = 0x42;
        /// <summary>
        /// SPI Device M3.
        /// </summary>
        public const byte SPI_M3 = 0x43;
        /// <summary>
        /// SPI Device I-R.
        /// </summary>
        public const byte SPI_IR = 0x44;
        /// <summary>
        /// SPI Device Security.
        /// </summary>
        public const byte SPI_S = 0x45;
        /// <summary>
        /// SPI Device A10.
        /// </summary>
        public const byte SPI_A10 = 0x46;

        /// <summary>
        /// MF Device UART.
        /// </summary>
        public const byte MF_UART = 0x81;

        /*
         * Commandbytes used for communication
         */
        /// <summary>
        /// Command Switch Adapter.
        /// </summary>
        public const byte CMD_SWITCH_CTRL = 0x81;
        /// <summary>
        /// Command Query Adapter.
        /// </summary>
        public const byte CMD_ADAPTER_CTRL = 0x82;
        /// <summary>
        /// Power-On the adapter.
        /// </summary>
        public const byte PWRON = 0x51;
        /// <summary>
        /// Power-Off the adapter.
        /// </summary>
        public const byte PWROFF = 0x52;
        /// <summary>
        /// Read the status of the adapter.
        /// </summary>
        public const byte STATUS = 0x3D;
        /// <summary>
        /// Read the version of the adapter.
        /// </summary>
        public const byte VERSION = 0x24;
        /// <summary>
        /// Prepare the EEPROM.
        /// </summary>
        public const byte PREON = 0x54;
        /// <summary>
        /// Cancel the prepared EEPROM.
        /// </summary>
        public const byte PREOFF = 0x58;
        /// <summary>
        /// UART exchange command.
        /// </summary>
        public const byte UARTEX = 0x61;
        /// <summary>
        /// UART send command.
        /// </summary>
        public const byte UARTSEND = 0x62;
        /// <summary>
        /// UART receive command.
        /// </summary>
        public const byte UARTRECV = 0x64;
        /// <summary>
        /// Get the production date..
        /// </summary>
        public const byte PRODDATE = 0x85;
        /// <summary>
        /// Get the inventory number.
        /// </summary>
        public const byte INVNUM = 0x8A;

        /// <summary>
        /// Configure command SecureEEPROM.
        /// </summary>
        public const byte CMD_EEPROM_CONFIG = 0x83;
        /// <summary>
        /// Init command SecureEEPROM.
        /// </summary>
        public const byte CMD_EEPROM_INIT = 0x84;
        /// <summary>
        /// Read command SecureEEPROM.
        /// </summary>
        public const byte CMD_EEPROM_READ = 0x85;
        /// <summary>
        /// Write command SecureEEPROM.
        /// </summary>
        public const byte CMD_EEPROM_WRITE = 0x86;
        /// <summary>
        /// Write with verification command SecureEEPROM.
        /// </summary>
        public const byte CMD_EEPROM_WRITEVER = 0x87;
        /// <summary>
        /// Erase command SecureEEPROM.
        /// </summary>
        public const byte CMD_EEPROM_ERASE = 0x88;
        /// <summary>
        /// Deinit command SecureEEPROM.
        /// </summary>
        public const byte CMD_EEPROM_DEINIT = 0x89;
        /// <summary>
        /// Check EEPROM security state.
        /// </summary>
        public const byte CMD_CHECKSE = 0x8A;

        /// <summary>
        /// SiLabs Chip constants.
        /// </summary>
        public static class SI
        {
            /// <summary>
            /// SI_SUCCESS.
            /// </summary>
            public const int SI_SUCCESS = 0x00;
            /// <summary>
            /// SI_DEVICE_NOT_FOUND.
            /// </summary>
            public const int SI_DEVICE_NOT_FOUND = 0xFF;
            /// <summary>
            /// SI_INVALID_HANDLE.
            /// </summary>
            public const int SI_INVALID_HANDLE = 0x01;
            /// <summary>
            /// SI_WRITE_ERROR.
            /// </summary>
            public const int SI_WRITE_ERROR = 0x04;
            /// <summary>
            /// SI_RESET_ERROR.
            /// </summary>
            public const int SI_RESET_ERROR = 0x05;
            /// <summary>
            /// SI_READ_ERROR.
            /// </summary>
            public const int SI_READ_ERROR = 0x02;
            /// <summary>
            /// SI_INVALID_PARAMETER.
            /// </summary>
            public const int SI_INVALID_PARAMETER = 0x06;
            /// <summary>
            /// SI_INVALID_REQUEST_LENGTH.
            /// </summary>
            public const int SI_INVALID_REQUEST_LENGTH = 0x07;
            /// <summary>
            /// SI_DEVICE_IO_FAILED.
            /// </summary>
            public const int SI_DEVICE_IO_FAILED = 0x08;
            /// <summary>
            /// SI_INVALID_BAUDRATE.
            /// </summary>
            public const int SI_INVALID_BAUDRATE = 0x09;
            /// <summary>
            /// SI_FUNCTION_NOT_SUPPORTED.
            /// </summary>
            public const int SI_FUNCTION_NOT_SUPPORTED = 0x0A;
            /// <summary>
            /// SI_GLOBAL_DATA_ERROR.
            /// </summary>
            public const int SI_GLOBAL_DATA_ERROR = 0x0B;
            /// <summary>
            /// SI_SYSTEM_ERROR_CODE.
            /// </summary>
            public const int SI_SYSTEM_ERROR_CODE = 0x0C;
            /// <summary>
            /// SI_READ_TIMED_OUT.
            /// </summary>
            public const int SI_READ_TIMED_OUT = 0x0D;
            /// <summary>
            /// SI_WRITE_TIMED_OUT.
            /// </summary>
            public const int SI_WRITE_TIMED_OUT = 0x0E;
            /// <summary>
            /// SI_IO_PENDING.
            /// </summary>
            public const int SI_IO_PENDING = 0x0F;

            /// <summary>
            /// SI_RETURN_SERIAL_NUMBER.
            /// </summary>
            public const int SI_RETURN_SERIAL_NUMBER = 0x00;
            /// <summary>
            /// SI_RETURN_DESCRIPTION.
            /// </summary>
            public const int SI_RETURN_DESCRIPTION = 0x01;
            /// <summary>
            /// SI_RETURN_LINK_NAME.
            /// </summary>
            public const int SI_RETURN_LINK_NAME = 0x02;
            /// <summary>
            /// SI_RETURN_VID.
            /// </summary>
            public const int SI_RETURN_VID = 0x03;
            /// <summary>
            /// SI_RETURN_PID.
            /// </summary>
            public const int SI_RETURN_PID = 0x04;

            /// <summary>
            /// SI_RX_NO_OVERRUN.
            /// </summary>
            public const int SI_RX_NO_OVERRUN = 0x00;
            /// <summary>
            /// SI_RX_EMPTY.
            /// </summary>
            public const int SI_RX_EMPTY = 0x00;
            /// <summary>
            /// SI_RX_OVERRUN.
            /// </summary>
            public const int SI_RX_OVERRUN = 0x01;
            /// <summary>
            /// SI_RX_READY.
            /// </summary>
            public const int SI_RX_READY = 0x02;

            /// <summary>
            /// SI_MAX_DEVICE_STRLEN.
            /// </summary>
            public const int SI_MAX_DEVICE_STRLEN = 0x100;
            /// <summary>
            /// SI_MAX_READ_SIZE.
            /// </summary>
            public const int SI_MAX_READ_SIZE = 0x10000;
            /// <summary>
            /// SI_MAX_WRITE_SIZE.
            /// </summary>
            public const int SI_MAX_WRITE_SIZE = 0x1000;
            
            /// <summary>
            /// SI_HELD_INACTIVE.
            /// </summary>
            public const int SI_HELD_INACTIVE = 0x00;
            /// <summary>
            /// SI_HELD_ACTIVE.
            /// </summary>
            public const int SI_HELD_ACTIVE = 0x01;
            /// <summary>
            /// SI_FIRMWARE_CONTROLLED.
            /// </summary>
            public const int SI_FIRMWARE_CONTROLLED = 0x02;
            /// <summary>
            /// SI_RECEIVE_FLOW_CONTROL.
            /// </summary>
            public const int SI_RECEIVE_FLOW_CONTROL = 0x02;
            /// <summary>
            /// SI_TRANSMIT_ACTIVE_SIGNAL.
            /// </summary>
            public const int SI_TRANSMIT_ACTIVE_SIGNAL = 0x03;

            /// <summary>
            /// SI_STATUS_INPUT.
            /// </summary>
            public const int SI_STATUS_INPUT = 0x00;
            /// <summary>
            /// SI_HANDSHAKE_LINE.
            /// </summary>
            public const int SI_HANDSHAKE_LINE = 0x01;

            /// <summary>
            /// SI_GPIO_0.
            /// </summary>
            public const int SI_GPIO_0 = 0x01;
            /// <summary>
            /// SI_GPIO_1.
            /// </summary>
            public const int SI_GPIO_1 = 0x02;
            /// <summary>
            /// SI_GPIO_2.
            /// </summary>
            public const int SI_GPIO_2 = 0x04;
            /// <summary>
            /// SI_GPIO_3.
            /// </summary>
            public const int SI_GPIO_3 = 0x08;

            /// <summary>
            /// SI_CP2101_VERSION.
            /// </summary>
            public const int SI_CP2101_VERSION = 0x01;
            /// <summary>
            /// SI_CP2102_VERSION.
            /// </summary>
            public const int SI_CP2102_VERSION = 0x02;
            /// <summary>
            /// SI_CP2103_VERSION.
            /// </summary>
            public const int SI_CP2103_VERSION = 0x03;
            /// <summary>
            /// SI_CP2104_VERSION.
            /// </summary>
            public const int SI_CP2104_VERSION = 0x04;
            /// <summary>
            /// SI_CP2105_VERSION.
            /// </summary>
            public const int SI_CP2105_VERSION = 0x05;

            /// <summary>
            /// The product string type for the SI Chip.
            /// </summary>
            public enum ProductString
            {
                /// <summary>
                /// SI_RETURN_SERIAL_NUMBER.
                /// </summary>
                SI_RETURN_SERIAL_NUMBER = 0x00,
                /// <summary>
                /// SI_RETURN_DESCRIPTION.
                /// </summary>
                SI_RETURN_DESCRIPTION = 0x01,
                /// <summary>
                /// SI_RETURN_LINK_NAME.
                /// </summary>
                SI_RETURN_LINK_NAME = 0x02,
                /// <summary>
                /// SI_RETURN_VID.
                /// </summary>
                SI_RETURN_VID = 0x03,
                /// <summary>
                /// SI_RETURN_PID.
                /// </summary>
                SI_RETURN_PID = 0x04
            }
        }
    }
}
