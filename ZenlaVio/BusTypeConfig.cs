/*
 * Interprets a packed configuration byte array for one memory region: byte 0 builds a BusType, and
 * the other bytes are read back as voltage, size, page sizes, delay, condition flags and clock.
 * The constructor allocates a Data buffer sized from those bytes. ToBytes repacks the array with
 * any clock override placed at index 9. The array is stored by reference, so later changes to it
 * show up in every derived property.
 */
namespace ZenlaVio
{
    public class BusTypeConfig
    {
        private int id;
        private byte[] config;
        string _ConfigName;
        public string ConfigName { get { return _ConfigName; } private set { _ConfigName = value; } }
        public byte[] Data;
        BusType bustype;
        byte _OverrideClock;
        public byte busTypeCode => bustype.code;
        public string busTypeName => bustype.ToString();
        public string busTypeDescription => bustype.description;
        public string busTypeInterface => BusType.MSIterfaceToString(BusType.BusTypeToInterface(bustype.bustype));
        public bool wordMode => bustype.wordMode;
        /// <summary>
        /// The raw byte is scaled by 0.0195, so a value of 100 gives 1.95.
        /// </summary>
        public double voltage => config[1] * 0.0195;
        /// <summary>
        /// Bytes 2 and 3 form a little-endian count stored minus one: 0xFF and 0x00 give 256.
        /// </summary>
        public int size => (config[3] << 8 | config[2]) + 1;

        /// <summary>
        /// In word mode each unit takes two bytes, so a size of 256 needs 512 bytes.
        /// </summary>
        public int byteSize => bustype.wordMode ? size * 2 : size;
        public byte addrmask => config[4];
        public byte readpage => config[5];
        public byte writepage => config[6];
        public byte writedelay => config[7];
        public byte condition => config[8];
        public byte maxclock => config[9];
        public byte overrideClock { get { return _OverrideClock; } set { _OverrideClock = value; } }

        bool GetCondition(int r)
        {
            // Tests bit r of the condition byte; only r from 0 to 7 can match a set bit.
            return (condition & (1 << r)) != 0;
        }

        public BusTypeConfig(int baseId, byte[] config, string name, string description)
        {
            id = baseId;
            this.config = config;
            ConfigName = name;
            bustype = new BusType(config[0], description);
            // The override starts at the stored maximum clock, so ToBytes returns the original
            // byte 9 until overrideClock is changed.
            _OverrideClock = config[9];
            Data = new byte[byteSize];
        }

        public byte[] ToBytes()
        {
            // Reads indexes 0 to 11, so config must hold at least twelve bytes.
            return new byte[] { config[0], config[1], config[2], config[3], config[4], config[5], config[6], config[7], config[8], _OverrideClock, config[10], config[11] };
        }
    }
    
}
