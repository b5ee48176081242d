using System;
using MMHexCL;
using Xunit;

namespace QUAROTRA.Tests
{
    public class IntelHexTests
    {
        static string Lines(params string[] l) { return string.Join(Environment.NewLine, l); }

        [Fact]
        public void BadChecksumThrows()
        {
            var e = Assert.Throws<IntelHexParserException>(() => HexParser.LoadHex(Lines(":0300000001020300", ":00000001FF")));
            Assert.Equal(IntelHexParserException.Kind.INVALID_CHECKSUM, e.MyKind);
        }
    }
}
