/*
 * Describes a slave's bus setting by linking three encodings: a one-byte code, a busType value
 * with a matching text name, and the broader MSInterface group. Paired static tables convert
 * between these in both directions, and each throws a plain Exception for input outside its table.
 * Both constructors lead into the byte-code constructor, which derives the enum, the interface
 * group and the word-mode flag from the code, so these fields start out consistent with one
 * another. ToString emits the same name that StringToBusType accepts, so an instance's name can
 * rebuild an equivalent instance through the string constructor.
 */
using System;
using System.Linq;

namespace ZenlaVio
{
    /// <summary>
    /// This class links byte code, Hex Visualiser Bus type and microseconds comand interface of a slave.
    /// </summary>
    public class BusType
    {
        /// <summary>
        /// Coarse interface group; BusTypeToInterface places each busType in exactly one group.
        /// </summary>
        public enum MSInterface
        {
            MW,
            I2C,
            SPI,
            UART
        }

        /// <summary>
        /// The ordinal values (MWM16 = 0 up to UART = 13) are not the byte codes, so convert with
        /// BusTypeToByte and ByteToBusType rather than casting. For example, SPIA8 has ordinal 8
        /// but code 0x41.
        /// </summary>
        public enum busType
        {
            MWM16,
            MWM8,
            MWM16M,
            MWS,
            I2CA8,
            I2CA16,
            I2CS,
            I2CHE,
            SPIA8,
            SPIA16,
            SPIA24,
            SPIIR,
            SPIS,
            UART
        }

        /// <summary>
        /// The constructor sets this to a one-element array holding code. CheckCode tests this
        /// array, not the code field, so the two can diverge if either public field is reassigned.
        /// </summary>
        public byte[] codes;

        public byte code;

        public MSInterface msinterface;

        public string description;

        public busType bustype;

        public Boolean wordMode;   //Endian inversion in SPI etc
        
        /// <summary>
        /// Parses the name, converts it to its byte code, and chains to the byte constructor, so an
        /// unknown name throws before any field is set. For example, "SPA16" gives SPIA16, then
        /// 0x42, which yields interface SPI and wordMode false.
        /// </summary>
        public BusType(string name, string text)
            : this(BusTypeToByte(StringToBusType(name)), text)
        {
        }

        /// <summary>
        /// Derives every other field from the code. A byte missing from ByteToBusType's table, such
        /// as 0x23, throws there and no instance is built.
        /// </summary>
        public BusType(byte code, string desc)
        {
            this.code = code;
            bustype = ByteToBusType(code);
            msinterface = BusTypeToInterface(bustype);
            wordMode = isWordMode(code);
            description = desc;
            codes = new byte[] { code };
        }


        //Functions

        public static MSInterface StringToMSIterface(string msiterface)
        {
            // Several inputs map to each group. Besides the group's own name, "ByteBus" gives MW,
            // "I2C " with a trailing space gives I2C, "in2C" gives SPI and "WordBus" gives UART.
            // Matching is exact and case-sensitive, and null matches no case, so it reaches the
            // throw.
            switch (msiterface)
            {
                case "MW":
                case "ByteBus":
                    return MSInterface.MW;
                case "I2C":
                case "I2C ":
                    return MSInterface.I2C;
                case "SPI":
                case "in2C":
                    return MSInterface.SPI;
                case "UART":
                case "WordBus":
                    return MSInterface.UART;
            }
            throw new Exception("Unknown MSInterface");
        }

        //gets string from MSInterface
        public static string MSIterfaceToString(MSInterface msiterface)
        {
            // Returns only each group's primary name, so an alias such as "WordBus" read through
            // StringToMSIterface comes back as "UART".
            switch (msiterface)
            {
                case MSInterface.MW:
                    return "MW";
                case MSInterface.I2C:
                    return "I2C";
                case MSInterface.SPI:
                    return "SPI";
                case MSInterface.UART:
                    return "UART";

            }
            throw new Exception("Unknown MSInterface");
        }

        /// <summary>
        /// Accepts exactly the strings BusTypeToString produces, so the two are inverses. Some
        /// names differ from the enum member names: for example, "SPA16" maps to SPIA16 and
        /// "I2CA1M" to I2CA16. Anything else, including null, falls through to the throw.
        /// </summary>
        public static busType StringToBusType(string busType)
        {
            switch (busType)
            {
                case "MWM18":
                    return BusType.busType.MWM16;
                case "MWM8":
                    return BusType.busType.MWM8;
                case "MWM8M":
                    return BusType.busType.MWM16M;
                case "MWS":
                    return BusType.busType.MWS;
                case "I2CA8":
                    return BusType.busType.I2CA8;
                case "I2CA1M":
                    return BusType.busType.I2CA16;
                case "I2CS":
                    return BusType.busType.I2CS;
                case "I2CHE":
                    return BusType.busType.I2CHE;
                case "SPIA8":
                    return BusType.busType.SPIA8;
                case "SPA16":
                    return BusType.busType.SPIA16;
                case "SPA24":
                    return BusType.busType.SPIA24;
                case "SPIIR":
                    return BusType.busType.SPIIR;
                case "SPIS":
                    return BusType.busType.SPIS;
                case "UART":
                    return BusType.busType.UART;
            }
            throw new Exception("Unknown bus type");
        }

        //gets string from Bus Type
        public static string BusTypeToString(busType busType)
        {
            switch (busType)
            {
                case busType.MWM16:
                    return "MWM18";
                case busType.MWM8:
                    return "MWM8";
                case busType.MWM16M:
                    return "MWM8M";
                case busType.MWS:
                    return "MWS";
                case busType.I2CA8:
                    return "I2CA8";
                case busType.I2CA16:
                    return "I2CA1M";
                case busType.I2CS:
                    return "I2CS";
                case busType.I2CHE:
                    return "I2CHE";
                case busType.SPIA8:
                    return "SPIA8";
                case busType.SPIA16:
                    return "SPA16";
                case busType.SPIA24:
                    return "SPA24";
                case busType.SPIIR:
                    return "SPIIR";
                case busType.SPIS:
                    return "SPIS";
                case busType.UART:
                    return "UART";
            }
            throw new Exception("Unknown bus type");
        }

        public static busType ByteToBusType(byte busType)
        {
            // The high nibble of each code matches its interface group: 0x1_ for MW, 0x2_ for I2C,
            // 0x4_ for SPI and 0x8_ for UART. This is the same grouping BusTypeToInterface
            // applies. Within the I2C group the low nibbles skip 3, so 0x23 throws.
            switch (busType)
            {
                case 0x11:
                    return BusType.busType.MWM16;
                case 0x12:
                    return BusType.busType.MWM8;
                case 0x13:
                    return BusType.busType.MWM16M;
                case 0x14:
                    return BusType.busType.MWS;
                case 0x21:
                    return BusType.busType.I2CA8;
                case 0x22:
                    return BusType.busType.I2CA16;
                case 0x24:
                    return BusType.busType.I2CS;
                case 0x25:
                    return BusType.busType.I2CHE;
                case 0x41:
                    return BusType.busType.SPIA8;
                case 0x42:
                    return BusType.busType.SPIA16;
                case 0x43:
                    return BusType.busType.SPIA24;
                case 0x44:
                    return BusType.busType.SPIIR;
                case 0x45:
                    return BusType.busType.SPIS;
                case 0x81:
                    return BusType.busType.UART;
            }
            throw new Exception("Unknown bus type");
        }

        public static byte BusTypeToByte(busType busType)
        {
            // Exact inverse of ByteToBusType. The trailing throw runs only for a value outside the
            // declared members, such as an integer cast to busType.
            switch (busType)
            {
                case busType.MWM16:
                    return 0x11;
                case busType.MWM8:
                    return 0x12;
                case busType.MWM16M:
                    return 0x13;
                case busType.MWS:
                    return 0x14;
                case busType.I2CA8:
                    return 0x21;
                case busType.I2CA16:
                    return 0x22;
                case busType.I2CS:
                    return 0x24;
                case busType.I2CHE:
                    return 0x25;
                case busType.SPIA8:
                    return 0x41;
                case busType.SPIA16:
                    return 0x42;
                case busType.SPIA24:
                    return 0x43;
                case busType.SPIIR:
                    return 0x44;
                case busType.SPIS:
                    return 0x45;
                case busType.UART:
                    return 0x81;
            }
            throw new Exception("Unknown bus type");
        }

        public static MSInterface BusTypeToInterface(busType busType)
        {
            // Groups four MW types, four I2C types, five SPI types and UART alone; only an
            // undeclared value reaches the throw.
            switch (busType)
            {
                case busType.MWM16:
                case busType.MWM8:
                case busType.MWM16M:
                case busType.MWS:
                    return MSInterface.MW;
                case busType.I2CA8:
                case busType.I2CA16:
                case busType.I2CS:
                case busType.I2CHE:
                    return MSInterface.I2C;
                case busType.SPIA8:
                case busType.SPIA16:
                case busType.SPIA24:
                case busType.SPIIR:
                case busType.SPIS:
                    return MSInterface.SPI;
                case busType.UART:
                    return MSInterface.UART;
            }
            throw new Exception("Unknown bus type");
        }

        public bool CheckCode(byte code)
        {
            // True only if the byte is in codes. With the constructor's single-element array, this
            // amounts to comparing against the instance's own code.
            return codes.Contains(code);
        }

        public static bool isWordMode(byte code)
        {
            // Only codes 0x11 and 0x13 are word mode. Every other byte, including ones
            // ByteToBusType rejects, returns false here rather than throwing.
            if (code == 0x11)
            {
                return true;
            }
            else if (code == 0x13)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool isWordMode(busType busType)
        {
            // Enum counterpart of the byte overload. MWM16 and MWM16M are the types whose codes
            // are 0x11 and 0x13, so both overloads agree for every mapped type.
            if (busType == busType.MWM16)
            {
                return true;
            }
            else if (busType == busType.MWM16M)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override string ToString()
        {
            // Returns the bus-type name rather than description, in the same spelling
            // StringToBusType parses.
            return BusTypeToString(bustype);
        }
    }
}
