using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

using CarExchangeStorageLib;
using ScriptAPILib;

using ML2Mini;
using App.Caching;
using AddressRanges;
using PackageArchive;
using ResourceStrings;
using ScriptEvents;

namespace ExchangeProtocol
{
    class SequenceProtocolHelper : ECUHelper
    {
        private StorageChecker storageChecker;
        private PageCache pageCache;
        private uint imageSize;
        private uint baseAddress;
        private uint bootStart;
        private uint bootEnd;
        private uint bootSize;
        private uint partialImageStart;
        private uint partialImageSize;

        public SequenceProtocolHelper(ECUType ecuType) : base(ecuType)
        {
            storageChecker = new StorageChecker();
        }

        #region ECU Helper interface implementation

        public override bool OnECUConnected(out string errorMsg)
        {
            errorMsg = null;
            if (api == null)
                return false;

            if (pageCache != null)
                return true;

            XElement layout = GetLayout();
            baseAddress = Convert.ToUInt32((string)layout.Attribute("fullStart"), 16);
            imageSize = Convert.ToUInt32((string)layout.Attribute("fullSize"), 16);
            partialImageStart = Convert.ToUInt32((string)layout.Attribute("partStart"), 16);
            partialImageSize = Convert.ToUInt32((string)layout.Attribute("partSize"), 16);
            bootStart = Convert.ToUInt32((string)layout.Attribute("bootStart"), 16);
            bootSize = Convert.ToUInt32((string)layout.Attribute("bootSize"), 16);

            pageCache = new PageCache();
            pageCache.AddPage(StringTable.Get(64));
            pageCache.Configure(StringTable.Get(64), StringTable.Get(64), StringTable.Get(78), true, true, StringTable.Get(92));
            pageCache.ReserveAppend(StringTable.Get(64), StringTable.Get(64), StringTable.Get(104), baseAddress, imageSize, 0);
            pageCache.Configure(StringTable.Get(64), StringTable.Get(116), StringTable.Get(144), true, true, StringTable.Get(170));
            pageCache.ReserveAppend(StringTable.Get(64), StringTable.Get(116), StringTable.Get(104), partialImageStart, partialImageSize, 0);
            pageCache.Configure(StringTable.Get(64), StringTable.Get(7504), "Загрузчик", true, true, ".boot.bin");
            pageCache.ReserveAppend(StringTable.Get(64), StringTable.Get(7504), StringTable.Get(8276), bootStart, bootSize, 0);
            return true;
        }

        public override bool GenerateReadSequence(ref List<IExchangeStorage> list, object iprot)
        {
            const uint blockSize = 0x1000;

            if (list == null)
                return false;

            pageCache.SetOffset(StringTable.Get(116), StringTable.Get(104), 0u);
            pageCache.SetFlagsForAll(true, true);
            pageCache.SetFlags(StringTable.Get(7504), true, false);

            bool flag = false;
            uint[] bytes = null;
            string[] responses = pageCache.ListNames(ref flag, ref bytes);

            uint[] data = new uint[1];
            data[0] = 0x64;

            if (flag)
            {
                data = new uint[2];
                data[0] = 70;
                data[1] = 30;
            }

            CoScriptUtilities sU = new CoScriptUtilitiesClass();

            string outputFile = (string)sU.ShowCheckList(StringTable.Get(222), StringTable.Get(268), data, responses, bytes, true, StringTable.Get(348));

            if (string.IsNullOrEmpty(outputFile))
                return true;

            pageCache.RetainKeys(outputFile.Split(new char[] { '|' }));

            return ReadPages(ref list, pageCache, (string)iprot, StringTable.Get(64), blockSize);
        }

        public override bool GenerateWriteSequence(ref List<IExchangeStorage> list, byte[] vData, object iprot)
        {
            const uint eraseBlockSize = 0x8000;
            const uint blockSize = 0x1000;

            if (list == null)
                return false;

            long fileSize = new FileInfo((string)iprot).Length;

            pageCache.SetFlagsForAll(false, false);

            if (fileSize == imageSize)
            {
                pageCache.SetFlags(StringTable.Get(64), true, true);
                pageCache.SetFlags(StringTable.Get(116), true, false);
                pageCache.SetOffset(StringTable.Get(116), StringTable.Get(104), partialImageStart - baseAddress);
            }
            else if (fileSize == partialImageSize)
            {
                pageCache.SetFlags(StringTable.Get(116), true, true);
                pageCache.SetOffset(StringTable.Get(116), StringTable.Get(104), 0u);
            }
            else
            {
                MessageBox.Show(string.Format(StringTable.Get(21952), imageSize, partialImageSize, imageSize));
                return false;
            }

            bool isD102 = false;
            uint[] bytes = null;
            string[] responses = pageCache.ListNames(ref isD102, ref bytes);

            uint[] data = new uint[1];
            data[0] = 100;

            if (isD102)
            {
                data = new uint[2];
                data[0] = 70;
                data[1] = 30;
            }

            CoScriptUtilities sU = new CoScriptUtilitiesClass();

            string outputFile = (string)sU.ShowCheckList(StringTable.Get(1832), StringTable.Get(1878), data, responses, bytes, true, StringTable.Get(348));

            if (string.IsNullOrEmpty(outputFile))
                return true;

            pageCache.RetainKeys(outputFile.Split(new char[] { '|' }));

            return WritePages(ref list, pageCache, (string)iprot, StringTable.Get(64), eraseBlockSize, blockSize);
        }

        public override string GetProtocolData()
        {
            return ML2Mini.Properties.Resources.MF_4CT_T2_D102;
        }

        public override ECUFunctions[] ecuFunctions
        {
            get
            {
                ECUFunctions[] functions = new ECUFunctions[2];
                functions[0] = ECUFunctions.Write;
                return functions;
            }
        }

        #endregion

        private bool ReadPages(ref List<IExchangeStorage> list, PageCache cache, string path, string pageName, uint blockSize)
        {
            RangeMerger blocks = null;
            List<ArchiveIndex.PackageEntry> filecombis = null;

            cache.GetPageDetails(pageName, path, out blocks, out filecombis);

            if (blocks.Ranges.Count <= 0 && filecombis.Count <= 0)
                return true;

            IExchangeStorage storage = new CoExchangeStorageClass();
            list.Add(storage);

            if (!storageChecker.AddScriptEvent(storage, StringTable.Get(354)))
                return false;

            if (blocks.Ranges.Count > 0)
            {
                if (!storageChecker.AddScriptEvent(storage, StringTable.Get(414) + pageName + StringTable.Get(450)))
                    return false;

                foreach (RangeMerger.RangeSegment pair in blocks.Ranges)
                {
                    uint pLen = 0;

                    while (pLen < pair.Length)
                    {
                        uint addr = pair.Start + pLen;
                        uint z = pair.Length - pLen >= blockSize ? blockSize : pair.Length - pLen;

                        if (!storageChecker.AddScriptEvent(storage, string.Format(StringTable.Get(476) + pageName + StringTable.Get(508), addr, z)))
                            return false;

                        pLen += z;
                    }
                }
            }

            if (filecombis.Count > 0)
            {
                foreach (ArchiveIndex.PackageEntry file in filecombis)
                {
                    string segments = StringTable.Get(598);
                    int index = 0;

                    foreach (ArchiveIndex.Segment segment in file.Segments.Values)
                    {
                        segments += string.Format(StringTable.Get(7648), index, segment.Offset, segment.Length, segment.Checksum);
                        index++;
                    }

                    string command = segments
                        + string.Format(StringTable.Get(414) + pageName + StringTable.Get(1182), new object[0])
                        + file.OutputPath.Replace(StringTable.Get(1512), StringTable.Get(1518))
                        + StringTable.Get(1526);

                    if (!storageChecker.AddScriptEvent(storage, command))
                        return false;
                }
            }

            return storageChecker.AddScriptEvent(storage, StringTable.Get(1580));
        }

        private bool WritePages(ref List<IExchangeStorage> list, PageCache cache, string path, string pageName, uint eraseBlockSize, uint blockSize)
        {
            RangeMerger blocks = null;
            List<ArchiveIndex.PackageEntry> filecombis = null;

            cache.GetPageDetails(pageName, path, out blocks, out filecombis);

            if (blocks.Ranges.Count <= 0 && filecombis.Count <= 0)
                return true;

            IExchangeStorage storage = new CoExchangeStorageClass();
            list.Add(storage);

            if (!storageChecker.AddScriptEvent(storage, StringTable.Get(354)))
                return false;

            if (filecombis.Count > 0)
            {
                if (!storageChecker.AddScriptEvent(storage, StringTable.Get(414) + pageName + StringTable.Get(450)))
                    return false;

                foreach (ArchiveIndex.PackageEntry file in filecombis)
                {
                    foreach (ArchiveIndex.Segment segment in file.Segments.Values)
                    {
                        string command = string.Format(StringTable.Get(414) + pageName + StringTable.Get(1960), new object[]
                        {
                            file.SourcePath.Replace(StringTable.Get(1512), StringTable.Get(1518)),
                            segment.Checksum,
                            segment.Length,
                            segment.Offset
                        });

                        if (!storageChecker.AddScriptEvent(storage, command))
                            return false;
                    }
                }
            }

            if (!storageChecker.AddScriptEvent(storage, StringTable.Get(22176)))
                return false;

            if (blocks.Ranges.Count > 0)
            {
                foreach (RangeMerger.RangeSegment pair in blocks.Ranges)
                {
                    // erase pass
                    if (eraseBlockSize > 0)
                    {
                        uint eLen = 0;

                        while (eLen < pair.Length)
                        {
                            uint addr = pair.Start + eLen;
                            uint z = pair.Length - eLen >= eraseBlockSize ? eraseBlockSize : pair.Length - eLen;

                            if (!storageChecker.AddScriptEvent(storage, string.Format(StringTable.Get(2300) + pageName + StringTable.Get(508), addr, z)))
                                return false;

                            eLen += z;
                        }
                    }

                    // write pass
                    uint pLen = 0;

                    while (pLen < pair.Length)
                    {
                        uint addr = pair.Start + pLen;
                        uint z = pair.Length - pLen >= blockSize ? blockSize : pair.Length - pLen;

                        if (!storageChecker.AddScriptEvent(storage, string.Format(StringTable.Get(2334) + pageName + StringTable.Get(508), addr, z)))
                            return false;

                        pLen += z;
                    }
                }
            }

            return storageChecker.AddScriptEvent(storage, StringTable.Get(1580));
        }
    }
}
