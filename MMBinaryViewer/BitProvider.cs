/*
 * Holds a value as a list of 8-bit BitArrays and renders it as bits, integers or text under a
 * chosen byte order. The byteCount setter keeps Data's length equal to _ibyteCount by adding or
 * removing byte arrays at the end chosen by byteOrder. Constructors set byteCount first and then,
 * except the int and string ones, replace Data. The read methods (GetBits, GetInt32, GetUint32,
 * GetStringValue) walk Data forward or through ReverseData depending on byteOrder, and GetBit and
 * ReverseBit index single bits.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;

namespace MMBinaryViewer
{
    internal class BitProvider
    {
        public List<BitArray> Data;
        private ByteCount _byteCount;
        /// <summary>
        /// The byte count as a plain number, used by the setter and the bit count, kept in step
        /// with Data's length.
        /// </summary>
        private int _ibyteCount;
        private Endian _byteOrder;
        public ByteCount byteCount
        {
            get { return _byteCount; }
            set
            {
                int newByteCount = MMBV.ByteCountToByte(value);

                // The list is created on first assignment, because constructors call this setter
                // before Data exists.
                if(Data == null)
                {
                    Data = new List<BitArray>();
                }
                if (newByteCount < _ibyteCount)
                {
                    // When not big-endian, shrinking drops arrays from the front of Data; when
                    // big-endian, it drops them from the end.
                    if(MMBV.IsBigEndian(byteOrder) == false)
                    {
                        Data?.RemoveRange(0, (_ibyteCount - newByteCount));
                    }
                    else
                    {
                        Data?.RemoveRange(newByteCount, (_ibyteCount - newByteCount));
                    }
                }
                if (newByteCount > _ibyteCount)
                {
                    // When not big-endian, growing appends zero bytes at the end; when big-endian,
                    // it inserts them at the front.
                    if (MMBV.IsBigEndian(byteOrder) == false)
                    {
                        for (int i = _ibyteCount; i < newByteCount; i++)
                        {
                            Data.Add(new BitArray(8));
                        }
                    }
                    else
                    {
                        for (int i = 0; i < (newByteCount - _ibyteCount); i++)
                        {
                            Data.Insert(i, new BitArray(8));
                        }
                    }
                }
                this._ibyteCount = newByteCount;
                this._byteCount = value;
            }
        }
        /// <summary>
        /// Like BitCount(), this comes from _ibyteCount, not from Data.Count, and its private
        /// setter discards the value.
        /// </summary>
        public int bitCount
        {
            get
            {
                return (_ibyteCount * 8);
            }
            private set
            {

            }
        }
        public Endian byteOrder
        {
            get { return _byteOrder; }
            set
            {
                _byteOrder = value;
            }
        }
        private List<BitArray> ReverseData()
        {
            // Shallow copy: the reversed list holds the same BitArray objects, and Data's order is
            // not changed.
            List<BitArray> _data = new List<BitArray>();
            foreach (var x in Data)
            {
                _data.Add(x);
            }
            _data.Reverse();
            return _data;
        }
        public int BitCount()
        {
            return (_ibyteCount * 8);
        }
        public BitProvider(ByteCount byteCount)
        {
            this.byteCount = byteCount;
        }
        public BitProvider(byte[] bytes)
        {
            // The setter first pads an empty Data, which is then replaced by the converted bytes,
            // and byteOrder is still its default here.
            byteCount = MMBV.ByteToByteCount((byte)bytes.Length);
            Data = BitFunc.BytesToBits(bytes);
        }
        public BitProvider(byte[] bytes, Endian order)
        {
            byteCount = MMBV.ByteToByteCount((byte)bytes.Length);
            Data = BitFunc.BytesToBits(bytes);
            byteOrder = order;
        }
        public BitProvider(int val)//int
        {
            this.byteCount = ByteCount.four;
            this._ibyteCount = MMBV.ByteCountToByte(this.byteCount);
            // BitConverter gives host-order bytes. When byteOrder (still default) is not
            // big-endian, the list is reversed in place.
            var bytes = BitConverter.GetBytes(val);
            Data = BitFunc.BytesToBits(bytes);
            if(MMBV.IsBigEndian(this.byteOrder) == false)
            {
                Data.Reverse();
            }
        }
        public BitProvider(string val)
        {
            if (!BitFunc.OnlyBinaryInString(val))
            {
                BitFunc.OnlyHexInString(val);
            }
        }
        public BitArray GetBits(Endian bitOrder = Endian.Big)
        {

            List<bool> arr = new List<bool>();
            // Byte order: Data as stored when big-endian, otherwise reversed. With bitOrder Big,
            // each byte keeps BitArray order (index 0 first); otherwise each byte's eight bits are
            // flipped.
            foreach (var i in MMBV.IsBigEndian(byteOrder) ? Data : ReverseData())
            {
                if (MMBV.IsBigEndian(bitOrder))
                {
                    arr.AddRange(i.Cast<bool>().ToList());
                }
                else
                {
                    arr.AddRange((BitFunc.ReverseBits(i)).Cast<bool>().ToList());
                }
            }
            return new BitArray(arr.ToArray());
        }
        public int GetInt32()
        {
            byte[] bytes = new byte[] {0x0,0x0,0x0,0x0};
            int index = 0;
            // The byte walk runs opposite to GetBits: as stored when not big-endian. The result is
            // read in host order, and Data must hold at most four arrays to fit the 4-byte buffer.
            foreach (var i in !MMBV.IsBigEndian(byteOrder) ? Data : ReverseData())
            {
                bytes[index] = BitFunc.ToByte(i);
                ++index;
            }
            return BitConverter.ToInt32(bytes, 0);
        }
        public uint GetUint32()
        {
            byte[] bytes = new byte[] { 0x0, 0x0, 0x0, 0x0 };
            int index = 0;
            foreach (var i in !MMBV.IsBigEndian(byteOrder) ? Data : ReverseData())
            {
                bytes[index] = BitFunc.ToByte(i);
                ++index;
            }
            return BitConverter.ToUInt32(bytes, 0);
        }
        public string GetStringValue(bool hex,Sign sign = Sign.Signed)
        {
            // The buffer is sized from _byteCount, so it matches Data only while the two stay in
            // step.
            byte[] bytes = new byte[MMBV.ByteCountToByte(_byteCount)];
            int index = 0;
            foreach (var i in !MMBV.IsBigEndian(byteOrder) ? Data : ReverseData())
            {
                bytes[index] = BitFunc.ToByte(i);
                ++index;
            }
            switch (byteCount)
            {
                case ByteCount.one:
                    if (MMBV.SignToBool(sign))
                    {
                        if (hex == false)
                            return ((sbyte)bytes[0]).ToString();
                        else
                            return ((sbyte)bytes[0]).ToString("X2");
                    }
                    else
                    {
                        if (hex == false)
                            return bytes[0].ToString();
                        else
                            return bytes[0].ToString("X2");
                    }

                case ByteCount.two:
                    if (MMBV.SignToBool(sign))
                    {
                        if (hex == false)
                            return (BitConverter.ToInt16(bytes, 0)).ToString();
                        else
                            return (BitConverter.ToInt16(bytes, 0)).ToString("X4");
                    }
                    else
                    {
                        if (hex == false)
                            return BitConverter.ToUInt16(bytes, 0).ToString();
                        else
                            return BitConverter.ToUInt16(bytes, 0).ToString("X4");
                    }
                case ByteCount.four:
                    if (MMBV.SignToBool(sign))
                    {
                        if (hex == false)
                            return (BitConverter.ToInt32(bytes, 0)).ToString();
                        else
                            return (BitConverter.ToInt32(bytes, 0)).ToString("X8");
                    }
                    else
                    {
                        if (hex == false)
                            return BitConverter.ToUInt32(bytes, 0).ToString();
                        else
                            return BitConverter.ToUInt32(bytes, 0).ToString("X8");
                    }
                default:
                    // Byte counts other than one, two or four fall through to a fixed message
                    // string.
                    return "что то пошло не так :(";
            }
        }
        public byte GetByte(int byteIndex)
        {
            return BitFunc.ToByte(Data[byteIndex]);
        }

        public int GetBit(int bitIndex)
        {
            // The full bit array is rebuilt on each call, and then bitIndex selects from the
            // flattened order.
            if(GetBits(Endian.Big)[bitIndex] == false)
            {
                return 0;
            }
            return 1;
        }
        public int GetBit(int bitIndex, Endian bitOrder)
        {
            if (GetBits(bitOrder)[bitIndex] == false)
            {
                return 0;
            }
            return 1;
        }
        public int GetBit(int byteIndex, int bitIndex)
        {
            // Reads Data directly in stored order, ignoring byteOrder.
            if(Data[byteIndex][bitIndex] == false)
            {
                return 0;
            }
            return 1;
        }
        public void ReverseBit(int byteIndex, int bitIndex)
        {
            // Toggles one bit in place; every later read sees the change.
            Data[byteIndex][bitIndex] = !Data[byteIndex][bitIndex];
        }
    }
}
