/*
 * Reads and writes Intel HEX text and turns it into contiguous byte blocks and back. LoadHex and
 * ParseHexSource split the text into lines, and each line yields a Record (LineToRecord holds
 * ParseHexSource's parsing). Data records are then appended to a DataBlock while their absolute
 * addresses run on without a gap. ParseHexSource also reads the custom MW and REG records into a
 * DataBlocks set keyed by region id. DataBlockToRecords, PrintHex and DataBlocksToString go the
 * other way: they cut each block into records of strLen bytes and end the text with the shared EOF
 * record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace MMHexCL
{
    /// <summary>
    /// Raised for malformed input; the message is the name of the Kind, and the constructor is
    /// internal, so only this assembly creates it.
    /// </summary>
    public class IntelHexParserException : Exception
    {
        public enum Kind
        {
            INVALID_LINE,
            MISSING_START_CODE,
            UNSUPPORTED_RECORD_TYPE,
            INVALID_ADDRESS,
            INVALID_CHECKSUM
        }

        public Kind MyKind { get; internal set; }
        internal IntelHexParserException(Kind kind) : base(kind.ToString())
        {
            this.MyKind = kind;
        }
    }

    public static class HexParser
    {
        /// <summary>
        /// Record type codes: 0 to 5 follow the Intel HEX standard (data, end of file, extended
        /// segment address, start segment address, extended linear address, start linear address),
        /// while 6 and 7 are this library's own header and region records.
        /// </summary>
        public enum types
        {
            LINE = 0,
            EOF = 1,
            SOFFSET = 2,
            NA = 3,
            LOFFSET = 4,
            SLA = 5,
            MW = 6, //manufacturer wide record
            REG = 7 //Region start record
        }

        /// <summary>
        /// One shared record with no data, written as the closing line by PrintHex and
        /// DataBlocksToString.
        /// </summary>
        private static Record EOF = new Record((byte)types.EOF, 0, null);

        /// <summary>
        /// Character offsets within a line, laid out as ':' then two hex digits of count, four of
        /// address and two of type, then the data digits and two checksum digits.
        /// </summary>
        private const int START_CODE_OFFSET = 0; // ':'
        private const int START_CODE_LENGTH = 1; // ':'
        private const int BYTE_COUNT_OFFSET = START_CODE_OFFSET + START_CODE_LENGTH;
        private const int BYTE_COUNT_LENGTH = 2;
        private const int ADDRESS_OFFSET = BYTE_COUNT_OFFSET + BYTE_COUNT_LENGTH;
        private const int ADDRESS_LENGTH = 4;
        private const int RECORD_TYPE_OFFSET = ADDRESS_OFFSET + ADDRESS_LENGTH;
        private const int RECORD_TYPE_LENGTH = 2;
        private const int DATA_OFFSET = RECORD_TYPE_OFFSET + RECORD_TYPE_LENGTH;
        private const int CHECKSUM_LENGTH = 2;
        /// <summary>
        /// Longest legal line: 9 header characters plus 2 hex digits for each of up to 255 data
        /// bytes plus 2 checksum digits, so 9 + 510 + 2 = 521.
        /// </summary>
        private const int MAX_LINE_LENGTH = DATA_OFFSET + 2 * byte.MaxValue + CHECKSUM_LENGTH;

        /// <summary>
        /// Any exception while reading, such as a missing file, is swallowed and reported as a null
        /// return.
        /// </summary>
        public static byte[] FileToBytes(string fileName)
        {
            try
            {
                return File.ReadAllBytes(fileName);
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null when the text has no EOF record, so callers must check for null before
        /// using the list.
        /// </summary>
        public static List<DataBlock> LoadHex(string hexSource)
        {
            // Remove partial line support for now
            Regex.Replace(hexSource, @"^/[0-9a-f]+/i", string.Empty);

            // Splitting on each newline character separately and dropping empty pieces lets both
            // LF and CRLF line endings work.
            string[] lines = hexSource.Split(Environment.NewLine.ToCharArray()).Where(line => line.Length > 0).ToArray();
            List<DataBlock> dataBlockList = new List<DataBlock>();
            DataBlock currentBlock = new DataBlock();
            currentBlock.startAddress = 0; // Assumes start is 0. In some cases it is not.
            int upperAddress = 0x0000;
            foreach (string line in lines)
            {
                // A line too short for a field makes Substring throw ArgumentOutOfRangeException
                // instead of an IntelHexParserException.
                if(Convert.ToChar(line.Substring(START_CODE_OFFSET, START_CODE_LENGTH)) != ':' || line.Length > MAX_LINE_LENGTH)
                {
                    throw new IntelHexParserException(IntelHexParserException.Kind.MISSING_START_CODE);
                }
                byte byteCount = Convert.ToByte(line.Substring(BYTE_COUNT_OFFSET, BYTE_COUNT_LENGTH), 16);
                byte recordType = Convert.ToByte(line.Substring(RECORD_TYPE_OFFSET, RECORD_TYPE_LENGTH), 16);
                switch((types)recordType)
                {
                    // Start linear address, MW and REG records are skipped before their checksum
                    // or data is read; type 3 falls through to the default case and is rejected.
                    case types.SLA:
                        continue; //Not supported. Reserved for use with INHX32 only.
                    case types.MW:
                        // Not supported
                        continue;
                    case types.REG:
                        // Not supported
                        continue;
                    case types.SOFFSET:
                    case types.LINE:
                    case types.LOFFSET:
                        break;
                    // The block in progress is added even when it holds no data, so a file with no
                    // data records still yields one block.
                    case types.EOF:
                        dataBlockList.Add(currentBlock);
                        return dataBlockList;
                    default:
                        throw new IntelHexParserException(IntelHexParserException.Kind.UNSUPPORTED_RECORD_TYPE);
                }
                byte aH = Convert.ToByte(line.Substring(ADDRESS_OFFSET, 2), 16);
                byte aL = Convert.ToByte(line.Substring(ADDRESS_OFFSET + 2, 2), 16);
                // Combines the two address bytes big-endian, for example 0x12 and 0x34 into
                // 0x1234.
                UInt16 currentAddress = (UInt16)((((aH << 8) & 0xFF00)) | aL);
                byte cSum = Convert.ToByte(line.Substring(line.Length - CHECKSUM_LENGTH, CHECKSUM_LENGTH), 16);
                byte[] data = new byte[byteCount];
                for (int i = 0; i < byteCount; i++)
                {
                    data[i] = Convert.ToByte(line.Substring(DATA_OFFSET + 2 * i, 2), 16);
                }
                Record r = new Record(recordType, currentAddress, data); //Regions disregarded for now...

                // Check CheckSum
                if(r.Checksum != cSum)
                {
                    throw new IntelHexParserException(IntelHexParserException.Kind.INVALID_CHECKSUM);
                }

                if((types)recordType == types.SOFFSET)
                {
                    // Segment base is the 16-bit value times 16, so data 0x12 0x34 gives 0x12340.
                    upperAddress = ((data[0] << 8) | data[1]) << 4;
                }

                if ((types)recordType == types.LOFFSET)
                {
                    // Linear base fills the upper 16 bits, so data 0x00 0x01 gives 0x10000; later
                    // data records add their 16-bit address to it.
                    upperAddress = ((data[0] << 8) | data[1]) << 16;
                }

                int address = upperAddress + currentAddress;
                r.SetAddress(address);

                if ((types)recordType == types.LINE) // Only add data to data blocks
                {
                    currentBlock.endAdress();

                    // A record that does not start where the current block ends opens a new block.
                    // For example, 16 bytes from 0 end at 16, so a record at 0x20 starts a block
                    // there; the old block is kept only if it already holds data.
                    if (address != currentBlock.endAdress())
                    {
                        if (currentBlock.data != null)
                            dataBlockList.Add(currentBlock);

                        currentBlock = new DataBlock();
                        currentBlock.startAddress = address;
                    }

                    currentBlock.AppendData(r.Data);
                }
            }
            return null; // No EOF record
        }

        /// <summary>
        /// Concatenates each block's records in list order without adding an EOF record.
        /// </summary>
        public static List<Record> DataBlockListToRecords(List<DataBlock> byteSource, byte strLen)
        {
            List<Record> ihex = new List<Record>();

            foreach(var dataBlock in byteSource)
            {
                ihex.AddRange(DataBlockToRecords(dataBlock, strLen));
            }
            
            return ihex;
        }

        /// <summary>
        /// Cuts the block into records of strLen bytes plus one shorter record for the remainder.
        /// For example, 40 bytes with strLen 16 give two full records and one of 8. A strLen of 0
        /// makes the division throw DivideByZeroException.
        /// </summary>
        public static List<Record> DataBlockToRecords(DataBlock db, byte strLen)
        {
            List<Record> ihex = new List<Record>();

            UInt16 upperAddress = 0x0000 ;
            int address = db.startAddress;
            
            int wholeStrings = db.data.Length / strLen;
            int rest = db.data.Length % strLen;

            Record r;

            byte[] data;
            for (int i = 0; i <= wholeStrings - 1; i++)
            {
                address = i * strLen + db.startAddress;
                // upperAddress starts at 0, so no extended linear record is written for blocks
                // below 0x10000; one is written each time a chunk crosses into a higher 64 KiB
                // page, for example 0x0001 for a chunk at 0x10000.
                if (upperAddress < ((address & 0xFFFF0000) >> 16))
                {
                    upperAddress = (UInt16)((address & 0xFFFF0000) >> 16);
                    data = new byte[2];
                    data[0] = (byte)(upperAddress >> 8);
                    data[1] = (byte)(upperAddress);
                    r = new Record((byte)types.LOFFSET, 0, data);
                    ihex.Add(r);
                }
                data = new byte[strLen];
                Array.Copy(db.data, i * strLen,data, 0, strLen);
                upperAddress = (UInt16)((address & 0xFFFF0000) >> 16);
                // Only the low 16 bits go into the data record; the high half was carried by the
                // preceding extended linear record.
                UInt16 lowAddress = (UInt16)(address);
                r = new Record((byte)types.LINE, lowAddress, data);
                ihex.Add(r);
            }
            

            if (rest > 0)
            {
                // The remainder starts rest bytes before the block's end, which equals
                // startAddress + wholeStrings * strLen.
                address = db.endAdress() - rest;
                if (upperAddress < ((address & 0xFFFF0000) >> 16))
                    ihex.Add(new Record((byte)types.LOFFSET, 0, new byte[] { (byte)(address >> 24), (byte)(address >> 16) }));
                data = new byte[rest];
                Array.Copy(db.data, db.data.Length - rest, data, 0, rest);
                r = new Record((byte)types.LINE, address, data);
                ihex.Add(r);
            }
            return ihex;
        }

        /// <summary>
        /// Starts from null, which string concatenation treats as empty, so an empty list prints
        /// only the EOF line.
        /// </summary>
        public static string PrintHex(List<DataBlock> byteSource, byte strLen)
        {
            string printout = null;
            foreach (var line in DataBlockListToRecords(byteSource, strLen))
            {
                printout = printout + line + Environment.NewLine;
            }
            printout = printout + EOF.ToString(); //EOF
            return printout;
        }

        /// <summary>
        /// Orders blocks by start address, in the shape that List.Sort takes as a Comparison.
        /// </summary>
        public static int DataBlockComparer(DataBlock x, DataBlock y)
        {
            return x.startAddress.CompareTo(y.startAddress);
        }

        /// <summary>
        /// Unlike LoadHex, this validates the checksum of every line, including skipped types, and
        /// rejects gaps: each data record must start exactly where the current block ends. If no
        /// EOF record appears, the last block is never added.
        /// </summary>
        public static DataBlocks ParseHexSource(string hexSource)
        {
            // Remove partial line support for now
            Regex.Replace(hexSource, @"^/[0-9a-f]+/i", string.Empty);
            string[] lines = hexSource.Split(Environment.NewLine.ToCharArray()).Where(line => line.Length > 0).ToArray();
            DataBlocks allBlocks = new DataBlocks();
            DataBlock currentBlock = new DataBlock();

            currentBlock.startAddress = 0; // Assumes start is 0. In some cases it is not.
            currentBlock.id = 0;
            
            // Base address set by the offset records; it is not reset when a new region starts.
            int currentAddress = 0x0000;
            foreach (string line in lines)
            {
                Record r = LineToRecord(line);

                switch ((types)r.Type)
                {
                    case types.SLA:
                        break; //Not supported. Reserved for use with INHX32 only.
                    case types.EOF:
                        allBlocks.AddBlock(currentBlock.id, currentBlock);
                        return allBlocks;
                    case types.LINE:
                        // The first data record must match the block start, which is 0 or the
                        // start taken from the latest REG record; a gap throws INVALID_ADDRESS.
                        if(currentAddress + r.Address() != currentBlock.endAdress())
                        {
                            throw new IntelHexParserException(IntelHexParserException.Kind.INVALID_ADDRESS);
                        }
                        r.SetAddress(currentAddress + r.Address());
                        currentBlock.AppendData(r.Data);
                        break;
                    case types.LOFFSET:
                        // Unlike LoadHex, the record's own address field is ORed into the low half
                        // of the base.
                        currentAddress = ((r.Data[0] << 8) | r.Data[1]) << 16 | r.Address() ;
                        break;
                    case types.SOFFSET:
                        currentAddress = (((r.Data[0] << 8) | r.Data[1]) << 4) + r.Address();
                        break;
                    case types.MW:
                        // The MW record carries the set's id in its address field and has no data.
                        allBlocks.id = r.Address();
                        break; 
                    case types.REG:
                        // REG closes the current block (kept only if it has data) and opens a new
                        // one. Its address field is the region id and its first four data bytes,
                        // in BitConverter's machine byte order, give the start address; fewer than
                        // four bytes make ToInt32 throw.
                        if(currentBlock.data != null)
                            allBlocks.AddBlock(currentBlock.id, currentBlock);
                        currentBlock = new DataBlock();

                        currentBlock.id = r.Address();
                        currentBlock.startAddress = BitConverter.ToInt32(r.Data, 0);
                        break;
                    default:
                        throw new IntelHexParserException(IntelHexParserException.Kind.UNSUPPORTED_RECORD_TYPE);
                }
            }
            return allBlocks;
        }
        /// <summary>
        /// Parses one line into a Record and checks the stored checksum against the one Record
        /// computes; the address stays the 16-bit field from the line.
        /// </summary>
        public static Record LineToRecord(string line)
        {
            // Check StartCode
            if (Convert.ToChar(line.Substring(START_CODE_OFFSET, START_CODE_LENGTH)) != ':' || line.Length > MAX_LINE_LENGTH)
            {
                throw new IntelHexParserException(IntelHexParserException.Kind.MISSING_START_CODE);
            }
            byte byteCount = Convert.ToByte(line.Substring(BYTE_COUNT_OFFSET, BYTE_COUNT_LENGTH), 16);
            byte recordType = Convert.ToByte(line.Substring(RECORD_TYPE_OFFSET, RECORD_TYPE_LENGTH), 16);
            UInt16 address = Convert.ToUInt16(line.Substring(ADDRESS_OFFSET, ADDRESS_LENGTH), 16);
            byte cSum = Convert.ToByte(line.Substring(line.Length - CHECKSUM_LENGTH, CHECKSUM_LENGTH), 16);
            byte[] data = new byte[byteCount];
            for (int i = 0; i < byteCount; i++)
            {
                data[i] = Convert.ToByte(line.Substring(DATA_OFFSET + 2 * i, 2), 16);
            }
            Record r = new Record(recordType, address, data); //Regions disregarded for now...

            // Check CheckSum
            if (r.Checksum != cSum)
            {
                throw new IntelHexParserException(IntelHexParserException.Kind.INVALID_CHECKSUM);
            }

            return r;
        }

        /// <summary>
        /// Writes the layout ParseHexSource reads: one MW record with the set id, then for each
        /// region a REG record with its id and four start-address bytes followed by its data
        /// records, then EOF. A set with no added blocks has null regions and throws.
        /// </summary>
        public static string DataBlocksToString(DataBlocks dbs, byte strLen)
        {
            string Ihex = new Record((byte)types.MW, dbs.id, null).ToString() + Environment.NewLine ; //MW record.
            
            foreach (DataBlock db in dbs.regions.Values)
            {
                Ihex = Ihex + new Record((byte)types.REG, db.id, BitConverter.GetBytes(db.startAddress)).ToString() + Environment.NewLine; //REG record.

                foreach (Record line in DataBlockToRecords(db, strLen))
                {
                    Ihex = Ihex + line.ToString() + Environment.NewLine;
                }
            }
            Ihex = Ihex + EOF.ToString(); //EOF
            return Ihex;
        }
    }

    /// <summary>
    /// A run of bytes at consecutive addresses starting at startAddress.
    /// </summary>
    public class DataBlock
    {
        public ushort id;
        public int startAddress; 
        public byte[] data { get; private set; }

        /// <summary>
        /// Returns the exclusive end, so 16 bytes starting at 0x100 end at 0x110; a block with no
        /// data ends at its start.
        /// </summary>
        public int endAdress()
        {
            return startAddress + (data == null ? 0 : data.Length);
        }
        /// <summary>
        /// The first call keeps the caller's array itself; later calls allocate a new array holding
        /// old and new bytes.
        /// </summary>
        public void AppendData(byte[] data)
        {
            if (this.data == null)
            {
                this.data = data;
                return;
            }
            byte[] newData = new byte[this.data.Length + data.Length];
            Array.Copy(this.data, newData, this.data.Length);
            Array.Copy(data, 0, newData, this.data.Length, data.Length);
            this.data = newData;
        }

        /// <summary>
        /// Overwrites bytes in place without growing the block. With no data yet, it stores the
        /// array and still returns false. For example, with 16 bytes at 0x100, writing 4 bytes at
        /// 0x10C fits (12 + 4 = 16), while 0x10D fails.
        /// </summary>
        public bool UpdateData(byte[] data, int address)
        {
            if(this.data == null)
            {
                this.data = data;
                return false;
            }
            if (address < startAddress || address > endAdress())
            {
                return false;
            }
            int dataStart = address - startAddress;

            if (dataStart + data.Length > this.data.Length)
            {
                return false;
            }

            Array.Copy(data, 0, this.data, dataStart, data.Length); 
            return true;
        }

        /// <summary>
        /// Grows the block by shifting later bytes up; an address equal to the end appends, and a
        /// block with no data refuses.
        /// </summary>
        public bool InsertData(byte[] data, int address)
        {
            if (this.data == null)
            {
                return false;
            }
            if (address < startAddress || address > endAdress())
            {
                return false;
            }
            int dataStart = address - startAddress;

            List<byte> dataList = this.data.ToList();
            dataList.InsertRange(dataStart, data);

            
            this.data = dataList.ToArray();    
            return true;
        }

        /// <summary>
        /// The address may equal the end, but length is not checked here; reading past the data
        /// makes Array.Copy throw ArgumentException.
        /// </summary>
        public byte[] GetData(int address, int length)
        {
            if (address < startAddress || address > endAdress())
            {
                return null;
            }
            int dataStart = address - startAddress;

            byte[] newData = new byte[length];
            Array.Copy(data, dataStart, newData, 0, length);
            return newData;

        }

    }

    /// <summary>
    /// Region blocks keyed by id, plus the id written to and read from the MW record.
    /// </summary>
    public class DataBlocks
    {
        public UInt16 id;
        public Dictionary<ushort, DataBlock> regions;
        
        /// <summary>
        /// The dictionary is created on first use; adding an id that is already present throws
        /// ArgumentException.
        /// </summary>
        public void AddBlock(ushort blockId, DataBlock db)
        {
            if(regions == null)
            {
                regions = new Dictionary<ushort, DataBlock>();
            }
            regions.Add(blockId, db);
        }
        /// <summary>
        /// Returns null for an unknown id, but throws if no block was ever added because regions is
        /// still null.
        /// </summary>
        public DataBlock GetBlock(ushort id)
        {
            DataBlock db = null;
            regions.TryGetValue(id, out db);

            return db;
        }
    }
}
