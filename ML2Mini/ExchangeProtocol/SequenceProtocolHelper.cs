/*
 * Builds scripted exchange sequences that read or write an ECU memory image. OnECUConnected parses
 * hexadecimal layout attributes into the address fields and registers three reserved regions (full
 * image, partial image and boot area) on one page of a PageCache. It must run before either
 * Generate method, because pageCache stays null until then. GenerateReadSequence and
 * GenerateWriteSequence set page flags and offsets, let the user tick entries in a check list and
 * keep only the ticked keys. ReadPages or WritePages then turn the remaining page details into
 * script events, which storageChecker appends to one new IExchangeStorage added to the caller's
 * list.
 */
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
        /// <summary>
        /// Validates and appends each script event; every helper stops and returns false as soon as
        /// it rejects one.
        /// </summary>
        private StorageChecker storageChecker;
        /// <summary>
        /// Null until the first successful OnECUConnected; later calls see it set and return early,
        /// so the layout is parsed once per helper.
        /// </summary>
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

        /// <summary>
        /// Returns false without touching the cache when the base class's api is null; errorMsg is
        /// always null here.
        /// </summary>
        public override bool OnECUConnected(out string errorMsg)
        {
            errorMsg = null;
            if (api == null)
                return false;

            if (pageCache != null)
                return true;

            XElement layout = GetLayout();
            // Attributes are parsed as base 16, so "80000" gives 0x80000; a missing attribute
            // casts to a null string, and Convert.ToUInt32 turns null into 0.
            baseAddress = Convert.ToUInt32((string)layout.Attribute("fullStart"), 16);
            imageSize = Convert.ToUInt32((string)layout.Attribute("fullSize"), 16);
            partialImageStart = Convert.ToUInt32((string)layout.Attribute("partStart"), 16);
            partialImageSize = Convert.ToUInt32((string)layout.Attribute("partSize"), 16);
            bootStart = Convert.ToUInt32((string)layout.Attribute("bootStart"), 16);
            bootSize = Convert.ToUInt32((string)layout.Attribute("bootSize"), 16);

            // Each region is first declared with Configure and then given its address range and
            // size by ReserveAppend, all under the same page key.
            pageCache = new PageCache();
            pageCache.AddPage(StringTable.GetString(64));
            pageCache.Configure(StringTable.GetString(64), StringTable.GetString(64), StringTable.GetString(78), true, true, StringTable.GetString(92));
            pageCache.ReserveAppend(StringTable.GetString(64), StringTable.GetString(64), StringTable.GetString(104), baseAddress, imageSize, 0);
            pageCache.Configure(StringTable.GetString(64), StringTable.GetString(116), StringTable.GetString(144), true, true, StringTable.GetString(170));
            pageCache.ReserveAppend(StringTable.GetString(64), StringTable.GetString(116), StringTable.GetString(104), partialImageStart, partialImageSize, 0);
            pageCache.Configure(StringTable.GetString(64), StringTable.GetString(7504), "Загрузчик", true, true, ".boot.bin");
            pageCache.ReserveAppend(StringTable.GetString(64), StringTable.GetString(7504), StringTable.GetString(8276), bootStart, bootSize, 0);
            return true;
        }

        /// <summary>
        /// Reads use 0x1000-byte blocks; the user's check-list selection decides which reserved
        /// regions take part.
        /// </summary>
        public override bool GenerateReadSequence(ref List<IExchangeStorage> list, object filePath)
        {
            const uint blockSize = 0x1000;

            if (list == null)
                return false;

            // The partial region's offset is reset to 0, which undoes any offset that a previous
            // write sequence set.
            pageCache.SetOffset(StringTable.GetString(116), StringTable.GetString(104), 0u);
            pageCache.SetFlagsForAll(true, true);
            // The boot region alone gets its second flag cleared after every region was enabled on
            // the line above.
            pageCache.SetFlags(StringTable.GetString(7504), true, false);

            bool hasDetails = false;
            uint[] selection = null;
            string[] names = pageCache.ListNames(ref hasDetails, ref selection);

            uint[] columnWidths = new uint[1];
            columnWidths[0] = 0x64;

            // With detail text the list shows two columns split 70/30; otherwise one column of
            // width 100.
            if (hasDetails)
            {
                columnWidths = new uint[2];
                columnWidths[0] = 70;
                columnWidths[1] = 30;
            }

            CoScriptUtilities utilities = new CoScriptUtilitiesClass();

            string selected = (string)utilities.ShowCheckList(StringTable.GetString(222), StringTable.GetString(268), columnWidths, names, selection, true, StringTable.GetString(348));

            // A cancelled or empty selection counts as success with nothing queued, so the list is
            // left unchanged.
            if (string.IsNullOrEmpty(selected))
                return true;

            // Selected keys come back joined by '|'; RetainKeys drops every entry not named there.
            pageCache.RetainKeys(selected.Split(new char[] { '|' }));

            return ReadPages(ref list, pageCache, (string)filePath, StringTable.GetString(64), blockSize);
        }

        /// <summary>
        /// Erases use 0x8000-byte blocks and writes 0x1000-byte blocks; the image file's length
        /// chooses which regions may be written.
        /// </summary>
        public override bool GenerateWriteSequence(ref List<IExchangeStorage> list, byte[] image, object filePath)
        {
            const uint eraseBlockSize = 0x8000;
            const uint blockSize = 0x1000;

            if (list == null)
                return false;

            long fileSize = new FileInfo((string)filePath).Length;

            // All flags are cleared first, so only the branch matched below re-enables regions.
            pageCache.SetFlagsForAll(false, false);

            // A full-size file enables the full region and places the partial region at its
            // position inside the file, e.g. base 0x80000 and partial start 0xA0000 give offset
            // 0x20000.
            if (fileSize == imageSize)
            {
                pageCache.SetFlags(StringTable.GetString(64), true, true);
                pageCache.SetFlags(StringTable.GetString(116), true, false);
                pageCache.SetOffset(StringTable.GetString(116), StringTable.GetString(104), partialImageStart - baseAddress);
            }
            else if (fileSize == partialImageSize)
            {
                // A file the size of the partial region maps to it directly, at offset 0.
                pageCache.SetFlags(StringTable.GetString(116), true, true);
                pageCache.SetOffset(StringTable.GetString(116), StringTable.GetString(104), 0u);
            }
            else
            {
                // Any other length shows a message built from the expected sizes and aborts before
                // anything is added to the list.
                MessageBox.Show(string.Format(StringTable.GetString(21952), imageSize, partialImageSize, imageSize));
                return false;
            }

            bool hasDetails = false;
            uint[] selection = null;
            string[] names = pageCache.ListNames(ref hasDetails, ref selection);

            uint[] columnWidths = new uint[1];
            columnWidths[0] = 100;

            if (hasDetails)
            {
                columnWidths = new uint[2];
                columnWidths[0] = 70;
                columnWidths[1] = 30;
            }

            CoScriptUtilities utilities = new CoScriptUtilitiesClass();

            string selected = (string)utilities.ShowCheckList(StringTable.GetString(1832), StringTable.GetString(1878), columnWidths, names, selection, true, StringTable.GetString(348));

            if (string.IsNullOrEmpty(selected))
                return true;

            pageCache.RetainKeys(selected.Split(new char[] { '|' }));

            return WritePages(ref list, pageCache, (string)filePath, StringTable.GetString(64), eraseBlockSize, blockSize);
        }

        public override string GetProtocolData()
        {
            return ML2Mini.Properties.Resources.MF_4CT_T2_D102;
        }

        /// <summary>
        /// The array has two slots; only the first is set, so the second holds the enum's default
        /// value.
        /// </summary>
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

        /// <summary>
        /// Emits an opening event, block reads for the merged address ranges and one event per
        /// package, then a closing event.
        /// </summary>
        private bool ReadPages(ref List<IExchangeStorage> list, PageCache cache, string path, string pageName, uint blockSize)
        {
            RangeMerger blocks = null;
            List<ArchiveIndex.PackageEntry> packages = null;

            cache.GetPageDetails(pageName, path, out blocks, out packages);

            // When the selection leaves no ranges and no packages, it returns true without
            // creating a storage.
            if (blocks.Ranges.Count <= 0 && packages.Count <= 0)
                return true;

            // The storage joins the list before any event is added, so after a failure the list
            // still holds the partly filled storage.
            IExchangeStorage storage = new CoExchangeStorageClass();
            list.Add(storage);

            if (!storageChecker.AddScriptEvent(storage, StringTable.GetString(354)))
                return false;

            if (blocks.Ranges.Count > 0)
            {
                if (!storageChecker.AddScriptEvent(storage, StringTable.GetString(414) + pageName + StringTable.GetString(450)))
                    return false;

                foreach (RangeMerger.RangeSegment range in blocks.Ranges)
                {
                    uint offset = 0;

                    // Splits each range into blockSize chunks with a shorter last chunk: a range
                    // of 0x2800 bytes gives reads of 0x1000 at Start, 0x1000 at Start+0x1000 and
                    // 0x800 at Start+0x2000.
                    while (offset < range.Length)
                    {
                        uint address = range.Start + offset;
                        uint length = range.Length - offset >= blockSize ? blockSize : range.Length - offset;

                        if (!storageChecker.AddScriptEvent(storage, string.Format(StringTable.GetString(476) + pageName + StringTable.GetString(508), address, length)))
                            return false;

                        offset += length;
                    }
                }
            }

            if (packages.Count > 0)
            {
                foreach (ArchiveIndex.PackageEntry file in packages)
                {
                    string segments = StringTable.GetString(598);
                    int index = 0;

                    // Every segment of the package is formatted with a running index from 0 plus
                    // its address offset, length and file offset, and the text builds up ahead of
                    // the page command.
                    foreach (ArchiveIndex.Segment segment in file.Segments.Values)
                    {
                        segments += string.Format(StringTable.GetString(7648), index, segment.Offset, segment.Length, segment.FileOffset);
                        index++;
                    }

                    string command = segments
                        + string.Format(StringTable.GetString(414) + pageName + StringTable.GetString(1182), new object[0])
                        + file.OutputPath.Replace(StringTable.GetString(1512), StringTable.GetString(1518))
                        + StringTable.GetString(1526);

                    if (!storageChecker.AddScriptEvent(storage, command))
                        return false;
                }
            }

            return storageChecker.AddScriptEvent(storage, StringTable.GetString(1580));
        }

        /// <summary>
        /// Emits package writes first, then a separator event, then an erase pass and a write pass
        /// for each merged range, then the closing event.
        /// </summary>
        private bool WritePages(ref List<IExchangeStorage> list, PageCache cache, string path, string pageName, uint eraseBlockSize, uint blockSize)
        {
            RangeMerger blocks = null;
            List<ArchiveIndex.PackageEntry> packages = null;

            cache.GetPageDetails(pageName, path, out blocks, out packages);

            if (blocks.Ranges.Count <= 0 && packages.Count <= 0)
                return true;

            IExchangeStorage storage = new CoExchangeStorageClass();
            list.Add(storage);

            if (!storageChecker.AddScriptEvent(storage, StringTable.GetString(354)))
                return false;

            // Here the page header event is emitted only when packages exist, unlike in ReadPages,
            // where the ranges trigger it.
            if (packages.Count > 0)
            {
                if (!storageChecker.AddScriptEvent(storage, StringTable.GetString(414) + pageName + StringTable.GetString(450)))
                    return false;

                foreach (ArchiveIndex.PackageEntry file in packages)
                {
                    foreach (ArchiveIndex.Segment segment in file.Segments.Values)
                    {
                        // One event per segment, with format arguments in order: source path,
                        // offset in the file, length and target offset.
                        string command = string.Format(StringTable.GetString(414) + pageName + StringTable.GetString(1960), new object[]
                        {
                            file.SourcePath.Replace(StringTable.GetString(1512), StringTable.GetString(1518)),
                            segment.FileOffset,
                            segment.Length,
                            segment.Offset
                        });

                        if (!storageChecker.AddScriptEvent(storage, command))
                            return false;
                    }
                }
            }

            if (!storageChecker.AddScriptEvent(storage, StringTable.GetString(22176)))
                return false;

            // Each range is fully erased before it is written, and the next range starts only
            // after both passes.
            if (blocks.Ranges.Count > 0)
            {
                foreach (RangeMerger.RangeSegment range in blocks.Ranges)
                {
                    // erase pass
                    if (eraseBlockSize > 0)
                    {
                        uint eraseOffset = 0;

                        while (eraseOffset < range.Length)
                        {
                            uint address = range.Start + eraseOffset;
                            uint length = range.Length - eraseOffset >= eraseBlockSize ? eraseBlockSize : range.Length - eraseOffset;

                            if (!storageChecker.AddScriptEvent(storage, string.Format(StringTable.GetString(2300) + pageName + StringTable.GetString(508), address, length)))
                                return false;

                            eraseOffset += length;
                        }
                    }

                    // write pass
                    uint offset = 0;

                    // The write pass chunks the same range again, using blockSize instead of
                    // eraseBlockSize.
                    while (offset < range.Length)
                    {
                        uint address = range.Start + offset;
                        uint length = range.Length - offset >= blockSize ? blockSize : range.Length - offset;

                        if (!storageChecker.AddScriptEvent(storage, string.Format(StringTable.GetString(2334) + pageName + StringTable.GetString(508), address, length)))
                            return false;

                        offset += length;
                    }
                }
            }

            return storageChecker.AddScriptEvent(storage, StringTable.GetString(1580));
        }
    }
}
