using System;
using MMHexCL;
using Xunit;

namespace QUAROTRA.Tests
{
    public class IntelHexTests
    {
        static string Lines(params string[] l) { return string.Join(Environment.NewLine, l); }

        [Fact]
        public void LoadHexSplitsAtGapAndPrintHexWritesItBack()
        {
            string hex = Lines(
                ":10000000000102030405060708090A0B0C0D0E0F78",
                ":04010000DEADBEEFC3",
                ":00000001FF");
            var blocks = HexParser.LoadHex(hex);
            Assert.Equal(2, blocks.Count);
            Assert.Equal(0x100, blocks[1].startAddress);
            Assert.Equal(new byte[] { 0xDE, 0xAD, 0xBE, 0xEF }, blocks[1].data);
            Assert.Equal(hex, HexParser.PrintHex(blocks, 16));
        }

        [Fact]
        public void FirstRecordAboveZeroAndSegmentBase()
        {
            string hex = Lines(":04010000DEADBEEFC3", ":00000001FF");
            var blocks = HexParser.LoadHex(hex);
            Assert.Equal(0x100, Assert.Single(blocks).startAddress);
            Assert.Equal(hex, HexParser.PrintHex(blocks, 16));

            // 02: segment 0x1000, base 0x10000
            Assert.Equal(0x10010, Assert.Single(HexParser.LoadHex(Lines(":020000021000EC", ":04001000DEADBEEFB4", ":00000001FF"))).startAddress);
            DataBlocks dbs = HexParser.ParseHexSource(Lines(":00000506F5", ":0400010700000100F3", ":020000021000EC", ":04000000DEADBEEFC4", ":00000001FF"));
            Assert.Equal(new byte[] { 0xDE, 0xAD, 0xBE, 0xEF }, dbs.GetBlock(1).GetData(0x10000, 4));
        }

        [Fact]
        public void RegionsWithFileIdRoundTripAcross64K()
        {
            string hex = Lines(
                ":00000506F5",                                 // 06: file id 5
                ":0400010700010000F3",                         // 07: region 1 at 0x0100
                ":10010000000102030405060708090A0B0C0D0E0F77",
                ":04000207F0FF000004",                         // 07: region 2 at 0xFFF0
                ":10FFF000101112131415161718191A1B1C1D1E1F89",
                ":020000040001F9",                             // 04: upper 0x0001
                ":10000000202122232425262728292A2B2C2D2E2F78",
                ":00000001FF");
            DataBlocks dbs = HexParser.ParseHexSource(hex);
            Assert.Equal(5, dbs.id);
            Assert.Equal(0x100, dbs.GetBlock(1).startAddress);
            DataBlock r2 = dbs.GetBlock(2);
            Assert.Equal(0xFFF0, r2.startAddress);
            Assert.Equal(32, r2.data.Length);
            Assert.Equal(new byte[] { 0x2E, 0x2F }, r2.GetData(0x1000E, 2));
            Assert.Equal(hex, HexParser.DataBlocksToString(dbs, 16));
        }

        [Fact]
        public void BadChecksumThrows()
        {
            var e = Assert.Throws<IntelHexParserException>(() => HexParser.LoadHex(Lines(":0300000001020300", ":00000001FF")));
            Assert.Equal(IntelHexParserException.Kind.INVALID_CHECKSUM, e.MyKind);
        }
    }
}
