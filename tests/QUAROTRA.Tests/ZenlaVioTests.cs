using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PortAPILib;
using TaltaLia;
using Xunit;
using ZenlaVio;
using ZenlaVio.Properties;

namespace QUAROTRA.Tests
{
    // ZenlaVio over the shipped chip database and the USB adapter stand-in.
    public class ZenlaVioTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "quarotra-" + Guid.NewGuid().ToString("N"));

        public void Dispose() { if (Directory.Exists(dir)) Directory.Delete(dir, true); }

        DBCon Db()
        {
            Directory.CreateDirectory(dir);
            var db = new DBCon();
            Assert.True(db.ConnectDb(DBScript.MakeDb(Path.Combine(dir, Guid.NewGuid().ToString("N") + ".db"),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QUAROTRA.sql"))));
            return db;
        }

        CmdExec Exec(string chip, List<string> log)
        {
            var exec = new CmdExec(Db().GetEEPROM(chip));
            exec.ExchangeEvent += (s, e) => log.Add(e.CMD.cmd == 0x82 ? "82/" + (e.CMD.wValue & 0xFF).ToString("X2") : e.CMD.cmd.ToString("X2"));
            return exec;
        }

        static byte[] Random(int n, int seed)
        {
            var b = new byte[n];
            new Random(seed).NextBytes(b);
            return b;
        }

        [Fact]
        public void WriteMainAndSreg_WithAndWithoutVerify_ReadsBack()
        {
            var log = new List<string>();
            var exec = Exec("93CS56", log);
            string main = exec.Eeprom.MainInterface, sreg = exec.Eeprom.GetSpecialRegions()[0].busTypeName;

            byte[] a = Random(256, 1), b = Random(256, 2), s = { 0x7F, 0x00 };
            Assert.True(exec.Write(a, main));
            Assert.Equal(a, exec.Read(main));
            Assert.True(exec.Write(b, main, true));
            Assert.Equal(b, exec.Read(main));
            Assert.True(exec.Write(s, sreg, true));
            Assert.Equal(s, exec.Read(sreg));
            Assert.Equal(5, log.Count(c => c == "86"));   // 256 bytes: 4 x 62 + 8
            Assert.Equal(6, log.Count(c => c == "87"));
        }

        [Fact]
        public void AdapterProductionDate()
        {
            Assert.Equal("15/03/21", Exec("BMUL", new List<string>()).ProdDate());
        }

        [Fact]
        public void AdapterErrorReply_GivesParseResponseText_AndReadFails()
        {
            var exec = Exec("24C08", new List<string>());
            CmdExec.EcxangeEventArgs config = null;
            exec.ExchangeEvent += (s, e) => { if (e.CMD.cmd == 0x83) config = e; };
            exec.Eeprom.SetOverrideClock(0);

            Assert.Null(exec.Read(exec.Eeprom.MainInterface));
            string text = CmdExec.ParseResponse(config.CMD, config.Response);
            Assert.Contains(Resources.ermsg60, text);
            Assert.Contains("Error clock value", text);
            Assert.False(exec.Write(new byte[1024], exec.Eeprom.MainInterface));

            var uart = Exec("BMUL", new List<string>());
            uart.Eeprom.SetOverrideClock(0);
            Assert.False(uart.SendUart(0x5A));
            Assert.Equal(0xFF, uart.ReciveUart());
            Assert.Equal(0xFF, uart.ExchangeUart(0x5A));
        }

        [Fact]
        public void ReadGettingAShortErrorReplyFails()
        {
            var exec = Exec("24C08", new List<string>());
            // the adapter resets once the chip is powered (power off, session closed): the read gets a 7-byte error reply
            exec.ExchangeEvent += (s, e) => { if (e.CMD.cmd == 0x82 && (e.CMD.wValue & 0xFF) == 0x51) { exec.pwroff(e.CMD.wIndex); exec.deinit(e.CMD.wIndex); } };
            Assert.Null(exec.Read(exec.Eeprom.MainInterface));
        }

        [Fact]
        public void ChipDatabase_ListsFindsAndGetsChipsWithRegions()
        {
            var db = Db();
            Assert.Equal(new[] { "93CS56", "24C08", "25LC080", "BMUL" }, db.GetEEPROMS().Keys);
            Assert.Equal(new[] { "25LC080" }, db.FindEEPROMByName("25L").Keys);
            Assert.Equal(4, db.GetEEPROMSByParent(0).Count);
            Assert.Equal(2, db.GetEEPROMbyName("24C08"));

            EEPROM mw = db.GetEEPROM("93CS56"), i2c = db.GetEEPROM(2);
            Assert.Equal("4", mw.manufacturer);
            Assert.Equal("MWM18", mw.MainInterface);
            Assert.Equal(256, mw.GetRegion(mw.MainInterface).byteSize);
            Assert.Equal("MWS", mw.GetSpecialRegions().Single().busTypeName);
            Assert.Equal(2, mw.GetRegions().Count);
            Assert.Equal("MW", mw.msinterface);
            Assert.Equal(3, mw.maxclock);
            Assert.Equal("24C08", i2c.name);
            Assert.Equal("I2C", i2c.msinterface);
            Assert.Equal(new[] { "I2CA8", "I2CHE", "I2CS" }, i2c.GetRegions().Select(r => r.busTypeName).OrderBy(n => n));
        }

        [Fact]
        public void ChipDatabase_Lookups()
        {
            var db = Db();
            Assert.Equal("Fairchild", db.GetManufacturers()["4"]);
            Assert.Equal("Atmel", db.GetManufacturerById(2));
            Assert.Equal(6, db.GetClock().Count);
            Assert.Equal("400 kHz", db.GetClockText(2));
            Assert.Equal(0x45, db.GetBusTypes()["SPIS"].code);
            Assert.Equal(BusType.busType.SPIA16, db.GetBusType(66).bustype);
            Assert.Equal(BusType.MSInterface.UART, db.GetBusType("UART").msinterface);
            Assert.Equal("", db.GetDefaultView());
            Assert.False(db.GetAutoSave());
            db.SetAutoSave(true);
            Assert.True(db.GetAutoSave());
        }

        [Fact]
        public void ChipDatabase_AddChipWithConfig()
        {
            var db = Db();
            Assert.True(db.AddEEPROM("24C16"));
            int id = db.GetEEPROMbyName("24C16");
            Assert.Equal(5, id);
            Assert.True(db.AddEEPROMConfig(id, 0x21, new byte[] { 0x21, 0xFF, 0xFF, 0x07, 0x07, 0, 0x10, 5, 0, 2, 0, 0 }));
            Assert.Equal(2048, db.GetEEPROM(id).GetRegion("I2CA8").byteSize);
        }

        [Fact]
        public void CalcTree_ItemsGetTheirRowIds_AndCalcsAreStored()
        {
            var db = Db();
            int car = db.AddStructItem(0, "Car", false, 0);
            int dash = db.AddStructItem(new CalcStruct(car, 0, "Dash", 1), true);
            Assert.True(car > 0 && dash > car);
            Assert.Equal(dash, db.GetCildsStructs(car).Single().id);
            Assert.Equal(car, db.GetStruct(dash).parent);
            Assert.True(db.AddCalc(dash, new byte[] { 1, 2, 3 }));
            Assert.Equal(new byte[] { 1, 2, 3 }, db.GetCalc(dash));
        }

        [Fact]
        public void ExchExec_CrcHexHelpers_AndExchangeResults()
        {
            Assert.Equal(0x31C3, ExchExec.CalcCRC(System.Text.Encoding.ASCII.GetBytes("123456789")));
            Assert.Equal("C331", ExchExec.CRC(System.Text.Encoding.ASCII.GetBytes("123456789")));
            Assert.Equal("0AFF", ExchExec.BTS(new byte[] { 0x0A, 0xFF }));
            Assert.Equal(new byte[] { 0x0A, 0xFF }, ExchExec.HexStringToByteArray("0aFF"));

            byte[] res;
            CoSiDevice device = new CoSiDevice();
            var version = new AdapterCtrlVERSION();
            version.PrepareCommand(0);
            Assert.Equal(-3, ExchExec.Exchange(device, new EEPROMConfig(), 100, out res));
            Assert.Equal(-1, ExchExec.Exchange(device, version, 100, out res));
            device.Open(Resources.Guid_MM, Resources.Guid_MM, false);
            Assert.Equal(0, ExchExec.Exchange(device, version, 100, out res));
            var read = new UniversalCommand(0x85);
            read.SetResponseLength(9);
            Assert.Equal(-2, ExchExec.Exchange(device, read, 100, out res));
            device.Close();
        }
    }
}
