/*
 * Builds read and write script sequences for one ECU memory layout. On connect, a layout document
 * supplies hex start and size values for a full region and for two part regions, and these are
 * registered in a page cache as two pages. The read and write generators let the user pick entries
 * in a checklist, prune the cache to the chosen keys, and pass it to the matching builder. Each
 * builder appends script events to a new exchange storage that it adds to the caller's list.
 * OnECUConnected must succeed before any generator runs, because the cache is created only there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ML2Mini;
using System.IO;
using CarExchangeStorageLib;
using PackageArchive;
using ML2Mini.Properties;
using App.Caching;
using AddressRanges;
using ScriptEvents;
using ResourceStrings;
using System.Xml.Linq;

namespace EcuFlashing2
{
    class EcuFlashHandler : ECUHelper
    {
        /// <summary>
        /// Every step of a sequence goes through AddScriptEvent; a false return ends the builder at
        /// once and is passed up to the caller as false.
        /// </summary>
        StorageChecker _storageChecker;
        /// <summary>
        /// Null until OnECUConnected succeeds; the generators dereference it without checking.
        /// </summary>
        PageCache _pageCache;
        /// <summary>
        /// The six layout values are parsed as hex. The write path compares the file length against
        /// _fullLength and against the sum of the two part lengths.
        /// </summary>
        uint _fullStart;
        uint _fullLength;
        uint _firstPartStart;
        uint _firstPartLength;
        uint _secondPartStart;
        uint _secondPartLength;

        public EcuFlashHandler(ECUType ecuType) : base(ecuType)
        {
            _storageChecker = new StorageChecker();
        }

        public override ECUFunctions[] ecuFunctions
        {
            get { return new ECUFunctions[] { ECUFunctions.Read, ECUFunctions.Write }; }
        }

        public override string GetProtocolData()
        {
            return (string)Resources.GetME17_9_71Protocol();
        }

        public override bool OnECUConnected(out string errorMsg)
        {
            errorMsg = null;
            // Without an api the connect fails and errorMsg stays null.
            if (api == null)
                return false;

            // The layout is parsed only once per instance; later connects reuse the same cache and
            // sizes.
            if (_pageCache == null)
            {
                XElement layout = GetLayout();
                // Base 16 parsing turns text such as "180000" into 0x180000 (1572864). A missing
                // attribute gives null, which this overload turns into 0; non-hex text throws.
                _fullStart = Convert.ToUInt32((string)layout.Attribute("fullStart"), 16);
                _fullLength = Convert.ToUInt32((string)layout.Attribute("fullSize"), 16);
                _firstPartStart = Convert.ToUInt32((string)layout.Attribute("part1Start"), 16);
                _firstPartLength = Convert.ToUInt32((string)layout.Attribute("part1Size"), 16);
                _secondPartStart = Convert.ToUInt32((string)layout.Attribute("part2Start"), 16);
                _secondPartLength = Convert.ToUInt32((string)layout.Attribute("part2Size"), 16);
                _pageCache = new PageCache();
                _pageCache.AddPage(StringTable.GetString(64));
                _pageCache.Configure(StringTable.GetString(64), StringTable.GetString(64), StringTable.GetString(78), true, true, StringTable.GetString(92));
                // The full region is reserved on the first page. Both part regions go on the
                // second page: part one passes 0 as the last argument and part two passes 0x8000.
                _pageCache.ReserveAppend(StringTable.GetString(64), StringTable.GetString(64), StringTable.GetString(104), _fullStart, _fullLength, 0);
                _pageCache.Configure(StringTable.GetString(64), StringTable.GetString(116), StringTable.GetString(144), true, true, StringTable.GetString(170));
                _pageCache.ReserveAppend(StringTable.GetString(64), StringTable.GetString(116), StringTable.GetString(194), _firstPartStart, _firstPartLength, 0);
                _pageCache.ReserveAppend(StringTable.GetString(64), StringTable.GetString(116), StringTable.GetString(208), _secondPartStart, _secondPartLength, 0x8000);
            }

            return true;
        }

        public override bool GenerateReadSequence(ref List<IExchangeStorage> container, object param)
        {
            if (container == null)
                return false;

            // Read enables both flags on every page. Write instead clears them all and then
            // enables only the page that matches the file size.
            _pageCache.SetFlagsForAll(true, true);

            bool hasDetails = false;
            uint[] selection = null;
            string[] names = _pageCache.ListNames(ref hasDetails, ref selection);
            uint[] twoColumnWidths = new uint[] { 0x46, 0x1E };
            uint[] oneColumnWidth = new uint[] { 0x64 };
            // Two columns of 0x46 and 0x1E (70 + 30 = 100) when the listed names carry details,
            // otherwise a single column of 0x64 (100).
            uint[] columnWidths = hasDetails ? twoColumnWidths : oneColumnWidth;

            ScriptAPILib.CoScriptUtilities utilities = new ScriptAPILib.CoScriptUtilitiesClass();
            string result = (string)utilities.ShowCheckList(StringTable.GetString(222), StringTable.GetString(268),
                            columnWidths, names, selection, true, StringTable.GetString(348));
            // An empty result returns success with the container unchanged, so the caller gets no
            // steps and no error.
            if (string.IsNullOrEmpty(result))
                return true;

            // The checklist returns the chosen keys joined by '|'; only those keys are kept in the
            // cache before the sequence is built.
            _pageCache.RetainKeys(result.Split('|'));
            // param is cast to string and used as the file name. Reads are chunked into blocks of
            // at most 4096 bytes.
            return BuildReadSequence(ref container, _pageCache, (string)param, StringTable.GetString(64), 4096);
        }

        bool BuildReadSequence(ref List<IExchangeStorage> exchangeData, PageCache cache, string filename,
                                    string device, uint maxBlockLen)
        {
            RangeMerger ranges = null;
            List<ArchiveIndex.PackageEntry> packages = null;
            IExchangeStorage storage;

            // If the chosen pages yield neither ranges nor packages, nothing is added and the
            // result is still true.
            cache.GetPageDetails(device, filename, out ranges, out packages);
            if (ranges.Ranges.Count <= 0 && packages.Count <= 0)
                return true;

            // The storage joins the list before any event is added, so a later failure leaves a
            // partly filled storage in the container.
            storage = new CoExchangeStorageClass();
            exchangeData.Add(storage);
            if (!_storageChecker.AddScriptEvent(storage, StringTable.GetString(354)))
                return false;

            if (ranges.Ranges.Count > 0)
            {
                if (!_storageChecker.AddScriptEvent(storage, StringTable.GetString(414) + device + StringTable.GetString(450)))
                    return false;

                foreach (RangeMerger.RangeSegment range in ranges.Ranges)
                {
                    uint offset = 0;
                    // For a range of length 10000 and a limit of 4096, this emits blocks at
                    // offsets 0 (4096), 4096 (4096) and 8192 (1808). A zero-length range emits
                    // nothing.
                    while (offset < range.Length)
                    {
                        uint address = range.Start + offset;
                        uint blockLen = range.Length - offset >= maxBlockLen ? maxBlockLen : range.Length - offset;
                        if (!_storageChecker.AddScriptEvent(storage, string.Format(StringTable.GetString(476) + device + StringTable.GetString(508), address, blockLen)))
                            return false;
                        offset += blockLen;
                    }
                }
            }

            if (packages.Count > 0)
            {
                foreach (ArchiveIndex.PackageEntry package in packages)
                {
                    // Each package gets one event: a list of its segments, numbered from 0 in
                    // Segments.Values order, followed by the device command and the output path
                    // after a string substitution.
                    string segmentList = StringTable.GetString(598);
                    int index = 0;
                    foreach (ArchiveIndex.Segment segment in package.Segments.Values)
                    {
                        segmentList = segmentList + string.Format(StringTable.GetString(976), index, segment.Offset, segment.Length, segment.FileOffset);
                        index++;
                    }

                    if (!_storageChecker.AddScriptEvent(storage, segmentList
                            + string.Format(StringTable.GetString(414) + device + StringTable.GetString(1182), new object[0])
                            + package.OutputPath.Replace(StringTable.GetString(1512), StringTable.GetString(1518))
                            + StringTable.GetString(1526)))
                        return false;
                }
            }

            // A closing event ends the sequence only after all range and package events have been
            // added.
            return _storageChecker.AddScriptEvent(storage, StringTable.GetString(1580));
        }

        public override bool GenerateWriteSequence(ref List<IExchangeStorage> container, byte[] data, object param)
        {
            if (container == null)
                return false;

            // The chosen file's size on disk, not the data array, decides which page is written.
            long fileLength = new FileInfo((string)param).Length;
            _pageCache.SetFlagsForAll(false, false);
            // A file exactly _fullLength long selects the first page. A file as long as part one
            // plus part two selects the second page. Any other size shows both expected sizes and
            // fails.
            if (fileLength == _fullLength)
            {
                _pageCache.SetFlags(StringTable.GetString(64), true, true);
            }
            else if (fileLength == _firstPartLength + _secondPartLength)
            {
                _pageCache.SetFlags(StringTable.GetString(116), true, true);
            }
            else
            {
                MessageBox.Show(string.Format(StringTable.GetString(1664), _fullLength, _firstPartLength + _secondPartLength));
                return false;
            }

            bool hasDetails = false;
            uint[] selection = null;
            string[] names = _pageCache.ListNames(ref hasDetails, ref selection);
            uint[] twoColumnWidths = new uint[] { 0x46, 0x1E };
            uint[] oneColumnWidth = new uint[] { 0x64 };
            uint[] columnWidths = hasDetails ? twoColumnWidths : oneColumnWidth;

            ScriptAPILib.CoScriptUtilities utilities = new ScriptAPILib.CoScriptUtilitiesClass();
            string result = (string)utilities.ShowCheckList(StringTable.GetString(1832), StringTable.GetString(1878),
                            columnWidths, names, selection, true, StringTable.GetString(348));
            if (string.IsNullOrEmpty(result))
                return true;

            _pageCache.RetainKeys(result.Split('|'));
            // Writes use a primary block limit of 0x8000 (32768) and a secondary limit of 4096.
            return BuildWriteSequence(ref container, _pageCache, (string)param, StringTable.GetString(64), 0x8000, 4096);
        }

        bool BuildWriteSequence(ref List<IExchangeStorage> exchangeData, PageCache cache, string filename,
                                    string device, uint primaryBlockLen, uint secondaryBlockLen)
        {
            RangeMerger ranges = null;
            List<ArchiveIndex.PackageEntry> packages = null;
            IExchangeStorage storage;

            cache.GetPageDetails(device, filename, out ranges, out packages);
            if (ranges.Ranges.Count <= 0 && packages.Count <= 0)
                return true;

            storage = new CoExchangeStorageClass();
            exchangeData.Add(storage);
            if (!_storageChecker.AddScriptEvent(storage, StringTable.GetString(354)))
                return false;

            // The write order is package events, then a fixed separator event, then the range
            // passes.
            if (packages.Count > 0)
            {
                if (!_storageChecker.AddScriptEvent(storage, StringTable.GetString(414) + device + StringTable.GetString(450)))
                    return false;

                foreach (ArchiveIndex.PackageEntry package in packages)
                {
                    foreach (ArchiveIndex.Segment segment in package.Segments.Values)
                    {
                        if (!_storageChecker.AddScriptEvent(storage, string.Format(StringTable.GetString(414) + device + StringTable.GetString(1960),
                                package.SourcePath.Replace(StringTable.GetString(1512), StringTable.GetString(1518)),
                                segment.FileOffset, segment.Length, segment.Offset)))
                            return false;
                    }
                }
            }

            if (!_storageChecker.AddScriptEvent(storage, StringTable.GetString(2136)))
                return false;

            if (ranges.Ranges.Count > 0)
            {
                foreach (RangeMerger.RangeSegment range in ranges.Ranges)
                {
                    // Only a range that starts exactly at 0xA0000000 with length 0x180000 gets the
                    // fixed eight-step sequence in place of primary chunking. The secondary pass
                    // below still runs for it.
                    if (range.Start == 0xA0000000 && range.Length == 0x180000)
                    {
                        if (!AppendProtectedRegionSteps(storage))
                            return false;
                    }
                    else if (primaryBlockLen > 0)
                    {
                        // The primaryBlockLen > 0 guard keeps this loop from running with a zero
                        // step, which would never advance.
                        uint offset = 0;
                        while (offset < range.Length)
                        {
                            uint address = range.Start + offset;
                            uint blockLen = range.Length - offset >= primaryBlockLen ? primaryBlockLen : range.Length - offset;
                            if (!_storageChecker.AddScriptEvent(storage, string.Format(StringTable.GetString(2300) + device + StringTable.GetString(508), address, blockLen)))
                                return false;
                            offset += blockLen;
                        }
                    }

                    // Every range gets a second pass over the same bytes at the smaller limit. For
                    // example, 0x10000 bytes give two 0x8000 primary blocks and sixteen 0x1000
                    // secondary blocks.
                    uint secondaryOffset = 0;
                    while (secondaryOffset < range.Length)
                    {
                        uint address = range.Start + secondaryOffset;
                        uint blockLen = range.Length - secondaryOffset >= secondaryBlockLen ? secondaryBlockLen : range.Length - secondaryOffset;
                        if (!_storageChecker.AddScriptEvent(storage, string.Format(StringTable.GetString(2334) + device + StringTable.GetString(508), address, blockLen)))
                            return false;
                        secondaryOffset += blockLen;
                    }
                }
            }

            return _storageChecker.AddScriptEvent(storage, StringTable.GetString(1580));
        }

        /// <summary>
        /// The &amp;&amp; chain stops at the first failing AddScriptEvent, so no later steps are
        /// added after a failure.
        /// </summary>
        private bool AppendProtectedRegionSteps(IExchangeStorage storage)
        {
            return _storageChecker.AddScriptEvent(storage, StringTable.GetString(2368))
                && _storageChecker.AddScriptEvent(storage, StringTable.GetString(2506))
                && _storageChecker.AddScriptEvent(storage, StringTable.GetString(2644))
                && _storageChecker.AddScriptEvent(storage, StringTable.GetString(2782))
                && _storageChecker.AddScriptEvent(storage, StringTable.GetString(2920))
                && _storageChecker.AddScriptEvent(storage, StringTable.GetString(3058))
                && _storageChecker.AddScriptEvent(storage, StringTable.GetString(3196))
                && _storageChecker.AddScriptEvent(storage, StringTable.GetString(3334));
        }

        /// <summary>
        /// Shows a one-item checklist and leaves the container untouched; it returns true whenever
        /// the container is non-null.
        /// </summary>
        public override bool GenerateUtilitiesSequence(ref List<IExchangeStorage> container, object param)
        {
            if (container == null)
                return false;

            uint[] selection = null;
            string[] checkItems = new string[] { StringTable.GetString(3472) };
            uint[] oneColumnWidth = new uint[] { 0x64 };

            ScriptAPILib.CoScriptUtilities utilities = new ScriptAPILib.CoScriptUtilitiesClass();
            // The checklist's return value is discarded, so the user's choice has no effect on the
            // result.
            utilities.ShowCheckList(StringTable.GetString(3546), StringTable.GetString(3576),
                            oneColumnWidth, checkItems, selection, true, StringTable.GetString(348));
            return true;
        }
    }
}
