using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using CarExchangeStorageLib;
using ML2Mini;
using Xunit;
using T = ML2Mini.ECUHelper.ECUType;

namespace ML2Mini.Tests
{
    /// <summary>The helpers behind the licence check, fed with made images; their storages read back through the XML export.</summary>
    public class EcuHelperTests
    {
        class Item
        {
            public string Sid, Data, Reply;
            public Dictionary<string, string> Events;

            public Item(XElement e)
            {
                XElement exchange = e.Name == "Script" ? e.Element("Exchange") : e;
                Events = e.Elements("Event").ToDictionary(x => (string)x.Attribute("name"), x => x.Value);
                Sid = (string)exchange?.Element("Request")?.Attribute("SID");
                Data = (string)exchange?.Element("Request")?.Attribute("data");
                Reply = (string)exchange?.Element("Response")?.Attribute("data");
            }

            public override string ToString() => Sid + " [" + Data + "]";
        }

        static List<Item> Items(IExchangeStorage storage) =>
            XElement.Parse(storage.GetXMLNode().xml).Elements().Where(e => e.Name != "Event").Select(e => new Item(e)).ToList();

        static List<string> Lines(IExchangeStorage storage) => Items(storage).Select(i => i.Events["OnBeforeSend"]).ToList();

        static string Hex(params int[] bytes) => string.Join(" ", bytes.Select(b => b.ToString("X2")));

        static byte[] Image(int size) => Enumerable.Range(0, size).Select(i => (byte)(i * 7 + (i >> 8))).ToArray();

        /// <summary>Runs a job, answering each modal dialog it opens (check list, message box) in turn.</summary>
        static R Answering<R>(Func<R> job, params DialogResult[] answers)
        {
            Queue<DialogResult> queue = new Queue<DialogResult>(answers);
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                        if (form.Modal && form.Visible && queue.Count > 0)
                            form.DialogResult = queue.Dequeue();
                };
                timer.Start();
                R result = job();
                Assert.Empty(queue);
                return result;
            }
        }

        static T2 Connected<T2>(T2 helper, CarAPIUtilities.CarAPIUtilities api = null) where T2 : ECUHelper
        {
            Assert.True(helper.Initialize(api ?? new CarAPIUtilities.CarAPIUtilities()));
            Assert.True(helper.OnECUConnected(out string error));
            return helper;
        }

        static CarAPILib.Memory Flash(CarAPIUtilities.CarAPIUtilities api) => ((CarAPILib.CoProtocolManagerClass)api.protocolManager).ecuFlash;

        /// <summary>Runs the storages in turn, each to its end, through the adapter connected to the stand-in ECU.</summary>
        static void RunOnEcu(CarAPIUtilities.CarAPIUtilities api, IEnumerable<IExchangeStorage> list)
        {
            Assert.True(api.OpenDevice(CarAPILib.DeviceType.dvScanMasterCAN, ResourceStrings.StringTable.GetString(16318), ResourceStrings.StringTable.GetString(16332)));
            CarAPILib.IConnectionControl connection = api.protocolManager.PrioritySender.ConnectionControl;
            Assert.True(connection.Connect());
            while (connection.state != CarAPILib.ConnectionState.cnsConnected)
                System.Threading.Thread.Sleep(10);
            foreach (IExchangeStorage storage in list)
            {
                Assert.True(((CarAPILib.IISOTP)connection.Exchange).SendISO15765DataByIncidentIdentifierRequest(storage, null, true, 0, 0));
                Assert.Equal("", api.protocolManager.ErrorDescription);
            }
            connection.Disconnect();
        }

        [Fact]
        public void ME17_9_7_WritesEachBlockErasedTransferredAndVerified()
        {
            byte[] image = Image(0x100000);
            var list = new List<IExchangeStorage>();
            Assert.True(new EcuWriteSequences.EcuWriteSequenceHelper(T.ME17_9_7_VAZ).GenerateWriteSequence(ref list, image, null));
            List<Item> items = Items(Assert.Single(list));
            var api = new CarAPIUtilities.CarAPIUtilities();
            RunOnEcu(api, list);

            int at = 0;
            foreach (var (start, end, chunks) in new[] { (0x000000, 0x007FFF, 137), (0x040000, 0x0FFFFF, 3277), (0x020000, 0x03FFFF, 547) })
            {
                int length = end - start + 1;
                Assert.Equal(image.Skip(start).Take(length), Flash(api).Read((uint)start, (uint)length));   // the ECU's flash holds the block
                Assert.Equal(("31", Hex(2, start >> 16, (start >> 8) & 0xFF, 0, end >> 16, (end >> 8) & 0xFF, 0xFF)), (items[at].Sid, items[at].Data));
                Assert.Equal("ecu.timeout(15000)", items[at].Events["OnBeforeSend"]);
                Assert.Equal(("33", "02"), (items[at + 1].Sid, items[at + 1].Data));
                Assert.Equal(("34", Hex(start >> 16, (start >> 8) & 0xFF, 0, 0, length >> 16, (length >> 8) & 0xFF, 0), "FE"), (items[at + 2].Sid, items[at + 2].Data, items[at + 2].Reply));
                List<Item> transfer = items.Skip(at + 3).Take(chunks).ToList();
                Assert.All(transfer, i => Assert.Equal("36", i.Sid));
                Assert.All(transfer, i => Assert.True(i.Data.Split(' ').Length <= 240));
                Assert.Equal(Hex(image.Skip(start).Take(length).Select(b => (int)b).ToArray()), string.Join(" ", transfer.Select(i => i.Data)));
                Assert.Equal("37", items[at + 3 + chunks].Sid);
                uint crc = EcuFlashing.FlashWriter.ComputeCrc32(image, (uint)start, (uint)length);
                Assert.EndsWith(Hex((int)(crc >> 24), (int)(crc >> 16) & 0xFF, (int)(crc >> 8) & 0xFF, (int)crc & 0xFF), items[at + 4 + chunks].Data);
                Assert.Equal(("31", "33"), (items[at + 4 + chunks].Sid, items[at + 5 + chunks].Sid));
                at += 6 + chunks;
            }
            Assert.Equal(items.Count, at);

            // UAZ ME E3: the first block is erased and written to 13FFF
            list = new List<IExchangeStorage>();
            Assert.True(new EcuWriteSequences.EcuWriteSequenceHelper(T.ME17_9_7_UAZ_ME_E3).GenerateWriteSequence(ref list, image, null));
            items = Items(list[0]);
            Assert.Equal(Hex(2, 0, 0x80, 0, 1, 0x3F, 0xFF), items[0].Data);
            Assert.Equal(Hex(0, 0x80, 0, 0, 0, 0xC0, 0), items[2].Data);
            Assert.Equal(205, items.Skip(3).TakeWhile(i => i.Sid == "36").Count());
        }

        [Fact]
        public void M7_9_7_ErasesWritesTwoRangesAndVerifiesTheirCrc32()
        {
            Assert.Equal(0xCBF43926u, EcuFlashing.FlashWriter.ComputeCrc32("123456789".Select(c => (byte)c).ToArray(), 0, 9));
            byte[] image = Image(0xD0000);
            var list = new List<IExchangeStorage>();
            Assert.True(new EcuFlashing.FlashWriter(T.M7_9_7).GenerateWriteSequence(ref list, image, null));
            List<Item> items = Items(Assert.Single(list));
            var api = new CarAPIUtilities.CarAPIUtilities();
            Flash(api).Write(0, Enumerable.Repeat((byte)0x5A, 0xD0000).ToArray());   // an older image: erased whole, 8000-17FFF stays erased
            RunOnEcu(api, list);
            Assert.Equal(Enumerable.Repeat((byte)0xFF, 0x10000), Flash(api).Read(0x8000, 0x10000));

            Assert.Equal(("31", Hex(2, 0, 0, 0, 0x0C, 0xFF, 0xFF)), (items[0].Sid, items[0].Data));
            Assert.Equal("33", items[1].Sid);
            int at = 2;
            foreach (var (start, end, chunks) in new[] { (0, 0x7FFF, 137), (0x18000, 0xCFFFF, 3141) })
            {
                int length = end - start + 1;
                Assert.Equal(image.Skip(start).Take(length), Flash(api).Read((uint)start, (uint)length));
                Assert.Equal(("34", Hex(start >> 16, (start >> 8) & 0xFF, 0, 0, length >> 16, (length >> 8) & 0xFF, 0)), (items[at].Sid, items[at].Data));
                Assert.Equal(Enumerable.Repeat("36", chunks).Concat(new[] { "37", "31", "33" }), items.Skip(at + 1).Take(chunks + 3).Select(i => i.Sid));
                Assert.Equal(Hex(image.Skip(start).Take(length).Select(b => (int)b).ToArray()), string.Join(" ", items.Skip(at + 1).Take(chunks).Select(i => i.Data)));
                uint crc = EcuFlashing.FlashWriter.ComputeCrc32(image, (uint)start, (uint)length);
                Assert.Equal(Hex(1, start >> 16, (start >> 8) & 0xFF, 0, end >> 16, (end >> 8) & 0xFF, 0xFF, (int)(crc >> 24), (int)(crc >> 16) & 0xFF, (int)(crc >> 8) & 0xFF, (int)crc & 0xFF), items[at + chunks + 2].Data);
                at += chunks + 4;
            }
            Assert.Equal(items.Count, at);
        }

        [Fact]
        public void M7_9_8_WritesRegionsByIdAndRefusesWrongSize()
        {
            var helper = new EcuProtocol.EcuWriteProtocol(T.M7_9_8);
            var list = new List<IExchangeStorage>();
            Assert.False(Answering(() => helper.GenerateWriteSequence(ref list, new byte[0xD0001], null), DialogResult.OK));
            Assert.Empty(list);

            byte[] image = Image(0xD0000);
            for (int i = 0; i < 0x8000; i++) image[i] = 0xFF;
            Assert.True(helper.GenerateWriteSequence(ref list, image, null));
            List<Item> items = Items(Assert.Single(list));
            Assert.Equal(("31", "01 00", "01"), (items[0].Sid, items[0].Data, items[0].Reply));
            Assert.Equal(("34", Hex(0x0A, 0, 0, 0, 2, 0, 0)), (items[1].Sid, items[1].Data));
            Assert.Equal(517, items.Count(i => i.Sid == "36"));
            Assert.Equal(("11", "01"), (items.Last().Sid, items.Last().Data));

            image[0] = 0;   // boot used; "only calibrations?" No: all regions
            list = new List<IExchangeStorage>();
            Assert.True(Answering(() => helper.GenerateWriteSequence(ref list, image, null), DialogResult.No));
            items = Items(list[0]);
            Assert.Equal(new[] { "00 00", "00 01", "01 00", "00 02" }, items.Where(i => i.Sid == "31").Select(i => i.Data));
            Assert.Equal(new[] { Hex(0, 0, 0, 0, 0, 0x80, 0), Hex(1, 0x80, 0, 0, 0x08, 0x80, 0), Hex(0x0A, 0, 0, 0, 2, 0, 0), Hex(0x0C, 0, 0, 0, 1, 0, 0) },
                items.Where(i => i.Sid == "34").Select(i => i.Data));
            var api = new CarAPIUtilities.CarAPIUtilities();
            RunOnEcu(api, list);
            foreach (var (start, length) in new[] { (0, 0x8000), (0x18000, 0x88000), (0xA0000, 0x20000), (0xC0000, 0x10000) })
                Assert.Equal(image.Skip(start).Take(length), Flash(api).Read((uint)start, (uint)length));
        }

        [Fact]
        public void EMS3125_ReadsBlockListAndWritesFramesWithCrc16()
        {
            string dump = Path.GetTempFileName();
            var api = new CarAPIUtilities.CarAPIUtilities();
            var helper = Connected(new EcuProgramming.EcuFlashHelper(T.EMS3125), api);
            var list = new List<IExchangeStorage>();
            Assert.True(helper.GenerateReadSequence(ref list, dump));
            List<Item> items = Items(list[0]);
            Assert.Equal(new[] { "F0", "F1", "FE", "FF" }, items.Where(i => i.Sid == "21").Select(i => i.Data));
            List<string> blocks = items.Where(i => i.Events.TryGetValue("OnBeforeSend", out string s) && s.StartsWith("ecu.progress(")).Select(i => i.Events["OnBeforeSend"]).ToList();
            Assert.Equal(576, blocks.Count);
            Assert.Equal(576, items.Count(i => i.Sid == "35" && i.Data == "80"));
            Assert.Equal("ecu.progress(0x40000, 0x40FFF)", blocks[0]);
            Assert.Equal("ecu.progress(0x27F000, 0x27FDFF)", blocks.Last());   // calibrations through the end of the program area
            Assert.Equal("ecu.save(0x0, 0x280000, '" + dump.Replace(@"\", @"\\") + "')", items.Last().Events["OnBeforeSend"]);
            Flash(api).Write(0x40000, Image(0x23FE00));   // the area read
            RunOnEcu(api, list);
            Assert.Equal(Flash(api).Read(0, 0x280000), File.ReadAllBytes(dump));
            File.Delete(dump);

            byte[] image = new byte[0x280000];
            for (int i = 0; i < 0x80; i++) (image[0x80000 + i], image[0x40000 + i]) = ((byte)(i + 1), (byte)(0x80 - i));
            list = new List<IExchangeStorage>();
            Assert.True(helper.GenerateWriteSequence(ref list, image, null));
            items = list.SelectMany(Items).ToList();
            Assert.Equal(new[] { "27 80", "34 " + Hex(0x80, 8, 0, 0, 0x80) + " " + Hex(Enumerable.Range(1, 0x80).ToArray()) + " 52 CF",
                "27 82", "34 " + Hex(0x82, 4, 0, 0, 0x80) + " " + Hex(Enumerable.Range(1, 0x80).Reverse().ToArray()) + " 1E 2B", "31 82 00", "31 82 01", "34 " + Hex(0x81, 0, 0, 0, 0x30) + " " + Hex(new int[48]) + " 47 07" },
                items.Select(i => i.Sid + " " + i.Data));
            RunOnEcu(api, list);
            foreach (int at in new[] { 0x40000, 0x80000 })
                Assert.Equal(image.Skip(at).Take(0x80), Flash(api).Read((uint)at, 0x80));
        }

        public static IEnumerable<object[]> ScriptHelpers() => new[]
        {
            new object[] { new EcuDataExchange.EcuProtocolHandler(T.ME17_9_7_Repair), "ecu.begin();", 0xA0000000u, 0x178000u, 4096u, 2 },
            new object[] { new EcuFlashing2.EcuFlashHandler(T.ME17_9_71), "ecu.begin();", 0xA0000000u, 0x180000u, 4096u, 2 },
            new object[] { new ProtocolSequences.ProtocolSequenceHelper(T.M75), "ecu.begin();", 0xC00000u, 0x80000u, 4096u, 2 },
            new object[] { new ExchangeProtocol.SequenceProtocolHelper(T.M86_NoProtect), "ecu.begin();", 0xC00000u, 0x100000u, 4096u, 2 },
            new object[] { new EcuScriptBridge.EcuReadSequenceHelper(T.Delphi_MT05_opdot2), "ecu.begin('read');", 0u, 0x80000u, 512u, 3 },
        };

        [Theory, MemberData(nameof(ScriptHelpers))]
        public void ScriptHelpers_ReadLinesCoverTheCheckedPages(ECUHelper helper, string first, uint start, uint size, uint chunk, int saves)
        {
            var list = new List<IExchangeStorage>();
            Assert.True(Answering(() => Connected(helper).GenerateReadSequence(ref list, @"C:\dumps\ecu.bin"), DialogResult.OK));
            List<string> lines = Lines(Assert.Single(list));
            Assert.Equal(first, lines[0]);
            List<string> reads = lines.Where(l => l.StartsWith("ecu.read('FLASH', ")).ToList();
            Assert.Equal((int)(size / chunk), reads.Count);
            Assert.Equal(string.Format("ecu.read('FLASH', 0x{0:X8}, 0x{1:X});", start, chunk), reads[0]);
            Assert.Equal(string.Format("ecu.read('FLASH', 0x{0:X8}, 0x{1:X});", start + size - chunk, chunk), reads.Last());
            string save = lines.Single(l => l.Contains("').save(segments, ") && l.EndsWith(@"'C:\\dumps\\ecu.bin');"));
            Assert.StartsWith(string.Format("var segments = [];segments[0] = [0x{0:X8}, ", start), save);
            Assert.Contains(lines, l => l.EndsWith(@"'C:\\dumps\\ecu.cal.bin');"));
            Assert.Equal(saves, lines.Count(l => l.Contains("').save(segments, ")));   // the entries checked by default
        }

        [Fact]
        public void ScriptHelpers_WriteLinesLoadEraseAndWriteThePickedFile()
        {
            string part = Path.GetTempFileName(), full = Path.GetTempFileName();
            File.WriteAllBytes(full, new byte[0x180000]);
            try
            {
                // ME17.9.71, the whole flash: its fixed erase lines replace the erase per 0x8000
                var helper = Connected(new EcuFlashing2.EcuFlashHandler(T.ME17_9_71));
                var list = new List<IExchangeStorage>();
                Assert.True(Answering(() => helper.GenerateWriteSequence(ref list, null, full), DialogResult.OK));
                List<string> lines = Lines(list[0]);
                Assert.Equal(8, lines.Count(l => l.StartsWith("ecu.erase(")));
                Assert.Equal("ecu.erase('FLASH', 0xA0000000, 0x10000);", lines.First(l => l.StartsWith("ecu.erase(")));
                Assert.Equal(0x180, lines.Count(l => l.StartsWith("ecu.write(")));

                // M7.4.5 repair writes the boot area too; a plain M7.4.5 leaves it
                File.WriteAllBytes(full, new byte[0x80000]);
                foreach (var (type, boot) in new[] { (T.M74_5_Repair, true), (T.M74_5, false) })
                {
                    list = new List<IExchangeStorage>();
                    Assert.True(Answering(() => Connected(new ProtocolSequences.ProtocolSequenceHelper(type)).GenerateWriteSequence(ref list, null, full), DialogResult.OK));
                    lines = Lines(list[0]);
                    Assert.Equal(boot, lines.Contains("ecu.write('FLASH', 0x00C00000, 0x1000);"));
                    Assert.Equal(boot ? 0x80 : 0x78, lines.Count(l => l.StartsWith("ecu.write(")));
                }

                // Delphi HV240 calibrations: one erase per range, then 512-byte writes
                File.WriteAllBytes(part, new byte[0x20000]);
                list = new List<IExchangeStorage>();
                Assert.True(Answering(() => Connected(new EcuDataWriting.EcuDataWriter(T.Delphi_HV240)).GenerateWriteSequence(ref list, null, part), DialogResult.OK));
                lines = Lines(list[0]);
                Assert.Equal(new[] { "ecu.begin('write');", "ecu.page('FLASH').clear();", "ecu.page('FLASH').load('" + part + "', 0x0, 0x20000, 0x000E0000);",
                    "ecu.erase('FLASH', 0x000E0000, 0x20000);", "ecu.write('FLASH', 0x000E0000, 0x200);" }, lines.Take(5));
                Assert.Equal(0x100, lines.Count(l => l.StartsWith("ecu.write(")));
                Assert.Equal("ecu.end('write');", lines.Last());
            }
            finally
            {
                File.Delete(part);
                File.Delete(full);
            }
        }
    }
}
