using TaltaLia;
using Xunit;

namespace QUAROTRA.Tests
{
    public class AdapterCommandTests
    {
        [Fact]
        public void ReadCommandHalvesAddressInWordModeAndExpectsLengthPlusHeader()
        {
            var cmd = new EEPROMRead(true);
            cmd.PrepareCommand(0x10, 5);
            cmd.SetAdditionalCommand(new byte[] { 0x20, 0x00, 0x12, 0x34 });
            Assert.Equal("85 08 00 05 00 ", cmd.ToString());
            Assert.Equal(9 + 0x20, cmd.responseLength);
            Assert.True(cmd.commandPrepared());

            cmd.PrepareCommand(0x11, 5); // нечётный адрес в словном режиме
            Assert.False(cmd.commandPrepared());
        }

        [Fact]
        public void WriteCommandsTakeAtMost64Bytes()
        {
            var cmd = new EEPROMWrite(false);
            cmd.PrepareCommand(0x40, 5);
            Assert.Equal("86 40 00 05 00 ", cmd.ToString());
            cmd.SetAdditionalCommand(new byte[65]);
            Assert.False(cmd.commandPrepared());
            cmd.SetAdditionalCommand(new byte[64]);
            Assert.True(cmd.commandPrepared());

            var wer = new EEPROMWriteWer(false);
            wer.PrepareCommand(0x40, 5);
            Assert.Equal("87 40 00 05 00 ", wer.ToString());
            Assert.Equal(9, wer.responseLength);
        }

        [Fact]
        public void ReplyWithErrorCodeGivesItsText()
        {
            var cmd = new EEPROMInit();
            cmd.PrepareCommand(5);
            var r = new Response(cmd, new byte[] { 0x84, 0x41, 0x00, 0x05, 0x00, 0x00, 0x00 });
            Assert.True(r.hasError);
            Assert.Equal(5, r.wIndex);
            Assert.Contains("I2C no ACK after send command", r.ParseResponse());

            // a reply shorter than its 7-byte header, and header-only error replies to a verified write and to adapter control
            Assert.True(new Response(cmd, new byte[] { 0x84, 0x41 }).hasError);
            var wer = new EEPROMWriteWer(false);
            wer.PrepareCommand(0x40, 5);
            Assert.Contains("USB data wrong CRC", new Response(wer, new byte[] { 0x87, 0x80, 0, 5, 0, 0, 0 }).ParseResponse());
            var pwr = new AdapterCtrlPWRON();
            pwr.PrepareCommand(0x80, 5);
            Assert.Contains("USB wrong session", new ResponseCtrl(pwr, new byte[] { 0x82, 0x81, 0, 5, 0, 0, 0 }).ParseResponse());
        }

        [Fact]
        public void SwitchReplyOfSevenBytesIsNoError()
        {
            var cmd = new SwitchCTRL();
            cmd.PrepareCommand(1, 0);
            Assert.False(new Response(cmd, new byte[] { 0x81, 0, 0, 0, 0, 0, 0 }).hasError);
        }

        [Fact]
        public void PowerOnReplyWithOvercurrentIsAnError()
        {
            var cmd = new AdapterCtrlPWRON();
            cmd.PrepareCommand(0x80, 5);
            var r = new ResponseCtrl(cmd, new byte[] { 0x82, 0, 0, 5, 0, 2, 0, 0x05, 0x55 });
            Assert.True(r.hasError);
            Assert.True(r.pwr());
            Assert.Contains("превышение заданного тока питания", r.ParseResponse());
        }

        [Fact]
        public void VersionReply()
        {
            var cmd = new AdapterCtrlVERSION();
            cmd.PrepareCommand(5);
            var r = new ResponseCtrl(cmd, new byte[] { 0x82, 0, 0, 5, 0, 2, 0, 0x00, 0x34 });
            Assert.False(r.hasError);
            Assert.True(r.pwrVer());
            Assert.Equal(0x34, r.pwrVerVal());

            r = new ResponseCtrl(cmd, new byte[] { 0x82, 0, 0, 5, 0, 2, 0, 0x00, 0x33 });
            Assert.True(r.hasError);
        }
    }
}
