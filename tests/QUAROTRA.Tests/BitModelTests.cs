using System.Collections;
using MMBinaryViewer;
using Xunit;

namespace QUAROTRA.Tests
{
    public class BitModelTests
    {
        static string Value(BitProvider bp)
        {
            return bp.GetStringValue(false) + " " + bp.GetStringValue(false, Sign.Unsigned) + " "
                + bp.GetStringValue(true) + " " + bp.GetStringValue(true, Sign.Unsigned);
        }

        [Fact]
        public void ValueOfOneTwoAndFourBytesSignedAndUnsigned()
        {
            Assert.Equal("-2 254 FE FE", Value(new BitProvider(new byte[] { 0xFE })));
            Assert.Equal("-200 65336 FF38 FF38", Value(new BitProvider(new byte[] { 0xFF, 0x38 })));
            Assert.Equal("-100 4294967196 FFFFFF9C FFFFFF9C", Value(new BitProvider(new byte[] { 0xFF, 0xFF, 0xFF, 0x9C })));
            Assert.Equal(5, new BitProvider(new byte[] { 0x05 }).GetInt32());
        }

        [Fact]
        public void ByteOrderDecidesWhichByteIsMostSignificant()
        {
            var bytes = new byte[] { 0x11, 0x22, 0x33, 0x44 };
            Assert.Equal("11223344", new BitProvider(bytes, Endian.Big).GetStringValue(true));
            Assert.Equal("44332211", new BitProvider(bytes, Endian.Little).GetStringValue(true));
        }

        [Fact]
        public void GetBitAndReverseBit()
        {
            var bp = new BitProvider(new byte[] { 0x01, 0x02 });
            Assert.Equal(1, bp.GetBit(0, 0));
            Assert.Equal(0, bp.GetBit(1, 0));
            Assert.Equal(1, bp.GetBit(9));                      // младший бит первым в каждом байте
            Assert.Equal(1, bp.GetBit(14, Endian.Little)); // старший бит первым
            bp.ReverseBit(1, 7);
            Assert.Equal("0182", bp.GetStringValue(true, Sign.Unsigned));
            bp.ReverseBit(0, 0);
            Assert.Equal(0, bp.GetBit(0, 0));
        }

        [Fact]
        public void BitFuncConversions()
        {
            Assert.True(BitFunc.OnlyHexInString("1A2f"));
            Assert.False(BitFunc.OnlyHexInString("1G"));
            Assert.True(BitFunc.OnlyBinaryInString("0110"));
            Assert.False(BitFunc.OnlyBinaryInString("012"));

            var bits = BitFunc.BytesToBits(new byte[] { 0x81, 0x02, 0x03 });
            Assert.Equal(4, bits.Count); // дополняется до четырёх байт
            Assert.Equal(0x81, BitFunc.ToByte(bits[0]));
            Assert.Equal(0x00, BitFunc.ToByte(bits[3]));
            Assert.Equal(0x81, BitFunc.ToByte(BitFunc.ReverseBits(bits[0])));
            Assert.Equal(0x40, BitFunc.ToByte(BitFunc.ReverseBits(bits[1])));

            BitArray all = new BitProvider(new byte[] { 0x11, 0x22, 0x33, 0x44 }).GetBits();
            Assert.Equal(new byte[] { 0x11, 0x22, 0x33, 0x44 }, BitFunc.ToBytes(all));
            Assert.Equal(0x11223344u, BitFunc.ToUInt32(all));
            Assert.Equal(-100, BitFunc.ToInt32(new BitArray(new byte[] { 0xFF, 0xFF, 0xFF, 0x9C })));
        }
    }
}
