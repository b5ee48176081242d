/*
 * Turns the memory layout of several ECU types into chunked read and write script events.
 * OnECUConnected must run first. It picks an embedded XML protocol by ECU type, parses the hex
 * layout attributes, and builds one PageCache page with three entries: the full image, split into
 * a boot and a remaining segment; a partial region; and a boot-only entry. GenerateReadSequence
 * and GenerateWriteSequence adjust that cache and let the user tick entries in a check list. The
 * Build methods then append one exchange storage to the caller's list and fill it through the
 * shared StorageChecker. The static helpers below cast object arguments to the concrete types and
 * forward the call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using PackageArchive;
using CarAPILib;
using ECUConfiguratorLib;
using ML2Mini.Properties;
using App.Caching;
using AddressRanges;
using ScriptAPILib;
using ScriptEvents;

namespace ProtocolSequences
{
    /// <summary>
    /// Keeps one PageCache per instance, so the layout parsed on the first connection is reused by
    /// every later read or write generation.
    /// </summary>
    internal class ProtocolSequenceHelper : ML2Mini.ECUHelper
    {
        /// <summary>
        /// Created once in the constructor and passed to every AddScriptEvent call, so all
        /// generated storages go through the same checker.
        /// </summary>
        private object storageChecker;
        /// <summary>
        /// Stays null until OnECUConnected succeeds; being non-null also means the layout has
        /// already been loaded.
        /// </summary>
        private object pageCache;
        private object extraState;
        /// <summary>
        /// Parsed as base-16 text from the matching layout element; together with fullImageStart it
        /// bounds the image that the full entry covers.
        /// </summary>
        private UInt32 fullImageSize;
        private UInt32 fullImageStart;
        /// <summary>
        /// Length of the leading boot segment inside the full image; it is also the file offset
        /// where the remaining segment starts.
        /// </summary>
        private UInt32 bootSize;
        private UInt32 currentOffset;
        private UInt32 parameterA;
        private UInt32 parameterB;
        /// <summary>
        /// Used only by the M74 family write check: a file of partialImageSize plus extensionSize
        /// bytes is treated as a partial image.
        /// </summary>
        private UInt32 extensionSize;
        /// <summary>
        /// Address of the partial region; in a full-size write file this region starts at
        /// partialImageStart minus fullImageStart.
        /// </summary>
        private UInt32 partialImageStart;
        private UInt32 partialImageSize;

        public ProtocolSequenceHelper(ML2Mini.ECUHelper.ECUType ecuType) : base(ecuType)
        {
            this.storageChecker = new StorageChecker();
        }

        /// <summary>
        /// Builds a new two-element array on each get, so callers may modify it freely.
        /// </summary>
        public override ML2Mini.ECUHelper.ECUFunctions[] ecuFunctions
        {
            get
            {
                return new ML2Mini.ECUHelper.ECUFunctions[]
		        {
			        ML2Mini.ECUHelper.ECUFunctions.Read,
			        ML2Mini.ECUHelper.ECUFunctions.Write
                };
            }
        }

        /// <summary>
        /// Selects the embedded protocol text by ECU type. Repair types get the repair protocol.
        /// M74_orCAN, M74_5_CAN and M86_Protect get the CAN protocol. M74_5, M75 and Mikas12 get
        /// the standard one. Any other type yields null.
        /// </summary>
        public override string GetProtocolData()
        {
            switch (base.ecuType)
            {
                case ML2Mini.ECUHelper.ECUType.M74_5:
                    return (string)GetStandardProtocolData();
                case ML2Mini.ECUHelper.ECUType.M74_orCAN:
                case ML2Mini.ECUHelper.ECUType.M74_5_CAN:
                    return (string)GetCanProtocolData();
                case ML2Mini.ECUHelper.ECUType.M74_5_Repair:
                    return (string)GetRepairProtocolData();
                case ML2Mini.ECUHelper.ECUType.M75:
                    return (string)GetStandardProtocolData();
                case ML2Mini.ECUHelper.ECUType.M75_Repair:
                    return (string)GetRepairProtocolData();
                case ML2Mini.ECUHelper.ECUType.Mikas12:
                    return (string)GetStandardProtocolData();
                case ML2Mini.ECUHelper.ECUType.Mikas12_Repair:
                    return (string)GetRepairProtocolData();
                case ML2Mini.ECUHelper.ECUType.M86_Protect:
                    return (string)GetCanProtocolData();
                case ML2Mini.ECUHelper.ECUType.M86_Protect_Repair:
                    return (string)GetRepairProtocolData();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns false with errorMsg left null when there is no API. It loads the layout only
        /// once, because the cache check below short-circuits later calls.
        /// </summary>
        public override bool OnECUConnected(out string errorMsg)
        {
            errorMsg = null;
            if (base.api == null)
            {
                return false;
            }
            if (this.pageCache != null)
            {
                return true;
            }
            object layout = null;
            // Scans every child of the root without stopping early, so if several elements carry
            // this ECU name, the last one wins. If none matches, layout stays null and the
            // attribute reads below throw.
            foreach (XElement element in ((XElement)GetXmlRoot(ParseXml(GetProtocolData()))).Elements())
            {
                if (AreStringsEqual(GetAttributeValue(GetXmlAttribute(element, ToXName("ecu"))), base.ecuType.ToString()))
                {
                    layout = element;
                }
            }
            // Each attribute must exist and hold hex text. For example "10000" parses to 65536. A
            // missing attribute or non-hex text throws before the cache is created, so a retry
            // parses again.
            this.fullImageStart = ParseUnsignedInt(GetAttributeValue(GetXmlAttribute(layout, ToXName("fullStart"))), 16);
            this.fullImageSize = ParseUnsignedInt(GetAttributeValue(GetXmlAttribute(layout, ToXName("fullSize"))), 16);
            this.bootSize = ParseUnsignedInt(GetAttributeValue(GetXmlAttribute(layout, ToXName("bootSize"))), 16);
            this.partialImageStart = ParseUnsignedInt(GetAttributeValue(GetXmlAttribute(layout, ToXName("partStart"))), 16);
            this.partialImageSize = ParseUnsignedInt(GetAttributeValue(GetXmlAttribute(layout, ToXName("partSize"))), 16);
            this.extensionSize = ParseUnsignedInt(GetAttributeValue(GetXmlAttribute(layout, ToXName("extSize"))), 16);
            // The cache is assigned before it is filled. An exception in the calls below would
            // leave a partly built cache that later connections accept as complete.
            this.pageCache = new PageCache();
            AddPage(this.pageCache, ResourceStrings.StringTable.GetString(64));
            Configure(this.pageCache, ResourceStrings.StringTable.GetString(64), ResourceStrings.StringTable.GetString(64), ResourceStrings.StringTable.GetString(78), true, true, ResourceStrings.StringTable.GetString(92));
            // The full entry gets two back-to-back segments that map to a contiguous file. Example
            // with fullStart 0x800000, fullSize 0x80000 and bootSize 0x10000: boot covers 0x800000
            // to 0x80FFFF at file offset 0, and the remainder starts at 0x810000 with length
            // 0x70000 at file offset 0x10000. bootSize must not exceed fullSize, or the length
            // subtraction wraps around as UInt32.
            ReserveAppend(this.pageCache, ResourceStrings.StringTable.GetString(64), ResourceStrings.StringTable.GetString(64), ResourceStrings.StringTable.GetString(8276), this.fullImageStart, this.bootSize, 0u);
            ReserveAppend(this.pageCache, ResourceStrings.StringTable.GetString(64), ResourceStrings.StringTable.GetString(64), ResourceStrings.StringTable.GetString(104), this.fullImageStart + this.bootSize, this.fullImageSize - this.bootSize, this.bootSize);
            Configure(this.pageCache, ResourceStrings.StringTable.GetString(64), ResourceStrings.StringTable.GetString(116), ResourceStrings.StringTable.GetString(144), true, true, ResourceStrings.StringTable.GetString(170));
            // The partial entry holds a single segment at file offset 0. The write path later
            // moves this offset when the partial region is taken from a full-size file.
            ReserveAppend(this.pageCache, ResourceStrings.StringTable.GetString(64), ResourceStrings.StringTable.GetString(116), ResourceStrings.StringTable.GetString(104), this.partialImageStart, this.partialImageSize, 0u);
            // The boot-only entry reuses the boot segment key of the full entry. That lets the
            // SetTransferred calls in both generators address the same-named segment in each
            // entry.
            Configure(this.pageCache, ResourceStrings.StringTable.GetString(64), ResourceStrings.StringTable.GetString(7504), "Загрузчик", true, true, ".boot.bin");
            ReserveAppend(this.pageCache, ResourceStrings.StringTable.GetString(64), ResourceStrings.StringTable.GetString(7504), ResourceStrings.StringTable.GetString(8276), this.fullImageStart, this.bootSize, 0u);
            return true;
        }

        /// <summary>
        /// Requires OnECUConnected to have built the cache. It returns false only for a null list
        /// or a failed script event; an empty user selection still returns true.
        /// </summary>
        public override bool GenerateReadSequence(ref List<CarExchangeStorageLib.IExchangeStorage> sequences, object filePath)
        {
            if (sequences == null)
            {
                return false;
            }
            // Both boot segments are marked for transfer before each read.
            SetTransferred(this.pageCache, ResourceStrings.StringTable.GetString(64), ResourceStrings.StringTable.GetString(8276), true);
            SetTransferred(this.pageCache, ResourceStrings.StringTable.GetString(7504), ResourceStrings.StringTable.GetString(8276), true);
            // Resets the partial entry to file offset 0, since a previous write may have shifted
            // it into a full-image file.
            SetOffset(this.pageCache, ResourceStrings.StringTable.GetString(116), ResourceStrings.StringTable.GetString(104), 0u);
            // Every entry starts available and preselected, then the boot-only entry is left
            // available but unticked.
            SetFlagsForAll(this.pageCache, true, true);
            SetFlags(this.pageCache, ResourceStrings.StringTable.GetString(7504), true, false);
            bool hasDetails = false;
            UInt32[] pageIds = null;
            // ListNames fills pageIds and reports through hasDetails whether a second column is
            // needed. That switches the column widths from one 100 to a 70/30 split.
            String[] pageNames = ((PageCache)this.pageCache).ListNames(ref hasDetails, ref pageIds);
            UInt32[] columnWidths = new UInt32[1];
            columnWidths[0] = 100u;
            if (hasDetails)
            {
                columnWidths = new UInt32[2];
                columnWidths[0] = 70u;
                columnWidths[1] = 30u;
            }
            ScriptAPILib.CoScriptUtilities utilities = new ScriptAPILib.CoScriptUtilitiesClass();
            // The dialog returns the ticked keys joined by '|'. RetainKeys then drops every entry
            // not named, so the build below sees only the user's choice.
            String selection = (String)ShowCheckList(utilities, ResourceStrings.StringTable.GetString(222), ResourceStrings.StringTable.GetString(268), columnWidths, pageNames, pageIds, true, ResourceStrings.StringTable.GetString(348));
            RetainKeys(this.pageCache, SplitString(selection, new char[]
                {
                    '|'
                }));
            // Reads are emitted in chunks of 4096 bytes at most.
            if (!this.BuildReadSequence(ref sequences, (PageCache)this.pageCache, (string)filePath, ResourceStrings.StringTable.GetString(64), 4096u))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends at most one storage. If the selected page has neither address ranges nor package
        /// entries, it returns true and adds nothing. The storage joins the list before its first
        /// event, so a later failure leaves a partly filled storage in sequences. Events run in a
        /// fixed order: opening, range header and chunks, one event per package, closing.
        /// </summary>
        private bool BuildReadSequence(ref List<CarExchangeStorageLib.IExchangeStorage> sequences, PageCache cache, String filePath, String pageKey, UInt32 chunkSize)
        {
            RangeMerger ranges = null;
            List<ArchiveIndex.PackageEntry> packages = null;
            cache.GetPageDetails(pageKey, filePath, out ranges, out packages);
            if (0 >= GetRangeCount(ranges.Ranges) && 0 >= GetEntryCount(packages))
            {
                return true;
            }
            CarExchangeStorageLib.IExchangeStorage storage = new CarExchangeStorageLib.CoExchangeStorageClass();
            sequences.Add(storage);
            if (!AddScriptEvent(this.storageChecker, storage, ResourceStrings.StringTable.GetString(354)))
            {
                return false;
            }
            if (0 < GetRangeCount(ranges.Ranges))
            {
                if (!AddScriptEvent(this.storageChecker, storage, ConcatStrings(ResourceStrings.StringTable.GetString(414), pageKey, ResourceStrings.StringTable.GetString(450))))
                {
                    return false;
                }
                // Splits each merged range into chunks. Example: a range of 10000 bytes with
                // chunkSize 4096 gives reads of 4096, 4096 and 1808 bytes at start, start+4096 and
                // start+8192. chunkSize must be non-zero, or offset never advances.
                foreach (RangeMerger.RangeSegment segment in ranges.Ranges)
                {
                    UInt32 offset = 0;
                    while (offset < segment.Length)
                    {
                        UInt32 address = segment.Start + offset;
                        UInt32 size = ((segment.Length - offset >= chunkSize) ? (chunkSize) : (segment.Length - offset));
                        if (!AddScriptEvent(this.storageChecker, storage, FormatString(ConcatStrings(ResourceStrings.StringTable.GetString(476), pageKey, ResourceStrings.StringTable.GetString(508)), address, size)))
                        {
                            return false;
                        }
                        offset += size;
                    }
                }
            }
            if (0 < GetEntryCount(packages))
            {
                foreach (ArchiveIndex.PackageEntry package in packages)
                {
                    // Builds one text block per package: a fixed prefix, then one formatted line
                    // per segment with its running index, target offset, length and file offset.
                    String segmentList = ResourceStrings.StringTable.GetString(598);
                    int index = 0;
                    foreach (ArchiveIndex.Segment segment in package.Segments.Values)
                    {
                        segmentList = (String)ConcatPair(segmentList, FormatWithArray(ResourceStrings.StringTable.GetString(7648), new object[] { index, segment.Offset, segment.Length, segment.FileOffset }));
                        index++;
                    }
                    // Joins the segment block, the formatted page header, the output path with one
                    // text replaced, and a fixed suffix into a single event.
                    if (!AddScriptEvent(this.storageChecker, storage, ConcatFour(segmentList, FormatWithArray(ConcatStrings(ResourceStrings.StringTable.GetString(414), pageKey, ResourceStrings.StringTable.GetString(1182)), new object[0]), ReplaceText(package.OutputPath, ResourceStrings.StringTable.GetString(1512), ResourceStrings.StringTable.GetString(1518)), ResourceStrings.StringTable.GetString(1526))))
                    {
                        return false;
                    }
                }
            }
            // The closing event is added only if every earlier event succeeded.
            if (!AddScriptEvent(this.storageChecker, storage, ResourceStrings.StringTable.GetString(1580)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Prepares the cache for writing the given file, asks the user which entries to write, and
        /// builds the write storage. Only the path is used from the inputs, not data. Requires
        /// OnECUConnected first.
        /// </summary>
        public override bool GenerateWriteSequence(ref List<CarExchangeStorageLib.IExchangeStorage> sequences, byte[] data, object filePath)
        {
            if (sequences == null)
            {
                return false;
            }
            // Normal types clear the transferred flag on both boot segments; repair types set it.
            // Any other ECU type returns false before the file is examined.
            switch (this.ecuType)
            {
                case ML2Mini.ECUHelper.ECUType.M74_5:
                case ML2Mini.ECUHelper.ECUType.M74_orCAN:
                case ML2Mini.ECUHelper.ECUType.M74_5_CAN:
                case ML2Mini.ECUHelper.ECUType.M75:
                case ML2Mini.ECUHelper.ECUType.Mikas12:
                case ML2Mini.ECUHelper.ECUType.M86_Protect:
                    SetTransferred(this.pageCache, ResourceStrings.StringTable.GetString(64), ResourceStrings.StringTable.GetString(8276), false);
                    SetTransferred(this.pageCache, ResourceStrings.StringTable.GetString(7504), ResourceStrings.StringTable.GetString(8276), false);
                    break;
                case ML2Mini.ECUHelper.ECUType.M74_5_Repair:
                case ML2Mini.ECUHelper.ECUType.M75_Repair:
                case ML2Mini.ECUHelper.ECUType.Mikas12_Repair:
                case ML2Mini.ECUHelper.ECUType.M86_Protect_Repair:
                    SetTransferred(this.pageCache, ResourceStrings.StringTable.GetString(64), ResourceStrings.StringTable.GetString(8276), true);
                    SetTransferred(this.pageCache, ResourceStrings.StringTable.GetString(7504), ResourceStrings.StringTable.GetString(8276), true);
                    break;
                default:
                    return false;
            }
            // Reads the length from disk. A missing file makes FileInfo.Length throw rather than
            // return false.
            long fileLength = GetFileLength(new System.IO.FileInfo((String)filePath));
            switch (this.ecuType)
            {
                case ML2Mini.ECUHelper.ECUType.M74_5:
                case ML2Mini.ECUHelper.ECUType.M74_orCAN:
                case ML2Mini.ECUHelper.ECUType.M74_5_CAN:
                case ML2Mini.ECUHelper.ECUType.M74_5_Repair:
                    // Only the M74 family adjusts the length. A larger file is clamped to
                    // fullImageSize after a message. A file of exactly partialImageSize plus
                    // extensionSize bytes is treated as a partial image. Example: partSize 0x40000
                    // and extSize 0x100 turn a 0x40100-byte file into 0x40000. The clamp runs
                    // first, so an oversized file never reaches the second test.
                    if (fileLength > this.fullImageSize)
                    {
                        ShowMessage(FormatString(ResourceStrings.StringTable.GetString(13060), fileLength, this.fullImageSize));
                        fileLength = this.fullImageSize;
                    }
                    if (fileLength == this.partialImageSize + this.extensionSize)
                    {
                        ShowMessage(FormatString(ResourceStrings.StringTable.GetString(13060), fileLength, this.partialImageSize));
                        fileLength = this.partialImageSize;
                    }
                    break;
            }
            // Clears every entry, so only the branch below decides what is offered. The boot-only
            // entry is never re-enabled on this path.
            SetFlagsForAll(this.pageCache, false, false);
            UInt32 cacheLength = GetEntryLength(this.pageCache, ResourceStrings.StringTable.GetString(64));
            // The size tests run in order: full image, then the full entry's cached length, then
            // partial image. For a full-size file the partial entry is offered unticked, with its
            // offset moved inside the file. Example: fullStart 0x800000 and partStart 0x840000
            // give offset 0x40000.
            if (fileLength == this.fullImageSize)
            {
                SetFlags(this.pageCache, ResourceStrings.StringTable.GetString(64), true, true);
                SetFlags(this.pageCache, ResourceStrings.StringTable.GetString(116), true, false);
                SetOffset(this.pageCache, ResourceStrings.StringTable.GetString(116), ResourceStrings.StringTable.GetString(104), this.partialImageStart - this.fullImageStart);
            }
            else if (fileLength == cacheLength)
            {
                SetFlags(this.pageCache, ResourceStrings.StringTable.GetString(64), true, true);
            }
            else if (fileLength == this.partialImageSize)
            {
                SetFlags(this.pageCache, ResourceStrings.StringTable.GetString(116), true, true);
                SetOffset(this.pageCache, ResourceStrings.StringTable.GetString(116), ResourceStrings.StringTable.GetString(104), 0u);
            }
            else
            {
                // Any other length lists the three accepted sizes and aborts without adding a
                // storage.
                ShowMessage(FormatMessage(ResourceStrings.StringTable.GetString(13154), this.fullImageSize, cacheLength, this.partialImageSize));
                return false;
            }
            bool hasDetails = false;
            UInt32[] pageIds = null;
            String[] pageNames = ((PageCache)this.pageCache).ListNames(ref hasDetails, ref pageIds);
            UInt32[] columnWidths = new UInt32[1];
            columnWidths[0] = 100u;
            if (hasDetails)
            {
                columnWidths = new UInt32[2];
                columnWidths[0] = 70u;
                columnWidths[1] = 30u;
            }
            ScriptAPILib.CoScriptUtilities utilities = new ScriptAPILib.CoScriptUtilitiesClass();
            String selection = (String)ShowCheckList(utilities, ResourceStrings.StringTable.GetString(1832), ResourceStrings.StringTable.GetString(1878), columnWidths, pageNames, pageIds, true, ResourceStrings.StringTable.GetString(348));
            RetainKeys(this.pageCache, SplitString(selection, new char[]
				{
					'|'
				}));
			// Writes use two chunk sizes: 32768 for the first pass and 4096 for the second.
			if (!this.BuildWriteSequence(ref sequences, (PageCache)this.pageCache, (string)filePath, ResourceStrings.StringTable.GetString(64), 32768u, 4096u))
			{
				return false;
			}
			return true;
        }

        /// <summary>
        /// Uses the same early exit and storage handling as BuildReadSequence, but emits package
        /// segments before address ranges.
        /// </summary>
        private bool BuildWriteSequence(ref List<CarExchangeStorageLib.IExchangeStorage> sequences, PageCache cache, String filePath, String pageKey, UInt32 firstPassChunkSize, UInt32 secondPassChunkSize)
        {
            RangeMerger ranges = null;
            List<ArchiveIndex.PackageEntry> packages = null;
            cache.GetPageDetails(pageKey, filePath, out ranges, out packages);
            if (0 >= GetRangeCount(ranges.Ranges) && 0 >= GetEntryCount(packages))
            {
                return true;
            }
            CarExchangeStorageLib.IExchangeStorage storage = new CarExchangeStorageLib.CoExchangeStorageClass();
            sequences.Add(storage);
            if (!AddScriptEvent(this.storageChecker, storage, ResourceStrings.StringTable.GetString(354)))
            {
                return false;
            }
			if (0 < GetEntryCount(packages))
			{
				// The package header is emitted once. Then each segment of each package gets one
				// event with the source path (one text replaced), file offset, length and target
				// offset.
				if (!AddScriptEvent(this.storageChecker, storage, ConcatStrings(ResourceStrings.StringTable.GetString(414), pageKey, ResourceStrings.StringTable.GetString(450))))
				{
					return false;
				}
				foreach (ArchiveIndex.PackageEntry package in packages)
				{
					foreach (ArchiveIndex.Segment segment in package.Segments.Values)
					{
						if (!AddScriptEvent(this.storageChecker, storage, FormatWithArray(ConcatStrings(ResourceStrings.StringTable.GetString(414), pageKey, ResourceStrings.StringTable.GetString(1960)), new object[] { ReplaceText(package.SourcePath, ResourceStrings.StringTable.GetString(1512), ResourceStrings.StringTable.GetString(1518)), segment.FileOffset, segment.Length, segment.Offset })))
						{
							return false;
						}
					}
				}
			}
			if (0 < GetRangeCount(ranges.Ranges))
			{
				// Before any range chunk, one event is emitted with the fixed address 0xC00F00 and
				// size 128, using the first-pass template.
				if (!AddScriptEvent(this.storageChecker, storage, FormatString(ConcatStrings(ResourceStrings.StringTable.GetString(2300), pageKey, ResourceStrings.StringTable.GetString(508)), 0xC00F00, 128)))
				{
					return false;
				}
				foreach (RangeMerger.RangeSegment segment in ranges.Ranges)
				{
					// The first pass is skipped when its chunk size is zero, which keeps its loop
					// from spinning with zero-sized steps.
					if (0u < firstPassChunkSize)
					{
						UInt32 offset = 0;
						while (offset < segment.Length)
						{
							UInt32 address = segment.Start + offset;
							UInt32 size = ((segment.Length - offset >= firstPassChunkSize) ? (firstPassChunkSize) : (segment.Length - offset));
							if (!AddScriptEvent(this.storageChecker, storage, FormatString(ConcatStrings(ResourceStrings.StringTable.GetString(2300), pageKey, ResourceStrings.StringTable.GetString(508)), address, size)))
							{
								return false;
							}
							offset += size;
						}
					}
					// The second pass always runs and has no such guard, so secondPassChunkSize
					// must be non-zero. Example: a 0x10000-byte range gives 2 first-pass events of
					// 32768 and 16 second-pass events of 4096.
					UInt32 position = 0;
					while (position < segment.Length)
					{
						UInt32 address = segment.Start + position;
						UInt32 size = ((segment.Length - position >= secondPassChunkSize) ? (secondPassChunkSize) : (segment.Length - position));
						if (!AddScriptEvent(this.storageChecker, storage, FormatString(ConcatStrings(ResourceStrings.StringTable.GetString(2334), pageKey, ResourceStrings.StringTable.GetString(508)), address, size)))
						{
							return false;
						}
						position += size;
					}
				}
			}
			// The closing event is added only after all package and range events succeed.
			if (!AddScriptEvent(this.storageChecker, storage, ResourceStrings.StringTable.GetString(1580)))
			{
				return false;
			}
			return true;
        }

        /// <summary>
        /// Casts both arguments and forwards them to the base class's FireOnError.
        /// </summary>
        internal static void RaiseError(object helper, object args)
        {
            ((ML2Mini.ECUHelper)helper).FireOnError((ML2Mini.ErrorEventArgs)args);
        }

        /// <summary>
        /// Returns the standard embedded protocol text parsed by OnECUConnected.
        /// </summary>
        internal static object GetStandardProtocolData()
        {
            return ML2Mini.Properties.Resources.GetM7xProtocol();
        }

        internal static object GetCanProtocolData()
        {
            return ML2Mini.Properties.Resources.GetM7xCanProtocol();
        }

        internal static object GetRepairProtocolData()
        {
            return ML2Mini.Properties.Resources.GetM7xRepairProtocol();
        }

        /// <summary>
        /// Walks one step of the manager, protocol, script and script host chain; each step casts
        /// its argument to the expected interface.
        /// </summary>
        internal static object GetManagerProtocol(object manager)
        {
            return ((CarAPILib.IProtocolManager)manager).Protocol;
        }

        internal static object GetProtocolScript(object protocol)
        {
            return ((ECUConfiguratorLib.IProtocol)protocol).Script;
        }

        internal static object GetScriptHost(object script)
        {
            return ((ECUConfiguratorLib.IScript)script).ScriptHost;
        }

        /// <summary>
        /// Uses string concatenation, so a null part contributes nothing instead of throwing.
        /// </summary>
        internal static object ConcatStrings(object first, object second, object third)
        {
            return (string)first + (string)second + (string)third;
        }

        internal static object EvaluateScript(object scriptHost, object expression, double value)
        {
            return ((ScriptAPILib.IScriptHost)scriptHost).Evaluate((string)expression, value);
        }

        /// <summary>
        /// Malformed protocol text makes XDocument.Parse throw an XmlException.
        /// </summary>
        internal static object ParseXml(object text)
        {
            return System.Xml.Linq.XDocument.Parse((string)text);
        }

        internal static object GetXmlRoot(object document)
        {
            return ((System.Xml.Linq.XDocument)document).Root;
        }

        internal static object ToXName(object name)
        {
            return (System.Xml.Linq.XName)((string)name);
        }

        internal static object GetXmlAttribute(object element, object name)
        {
            // Returns null when the attribute is absent, which makes GetAttributeValue throw.
            return ((System.Xml.Linq.XElement)element).Attribute((System.Xml.Linq.XName)name);
        }

        internal static object GetAttributeValue(object attribute)
        {
            return ((System.Xml.Linq.XAttribute)attribute).Value;
        }

        /// <summary>
        /// Non-hex text raises FormatException, and values above 32 bits raise OverflowException.
        /// </summary>
        internal static uint ParseUnsignedInt(object text, int fromBase)
        {
            return System.Convert.ToUInt32((string)text, fromBase);
        }

        /// <summary>
        /// Uses ordinal, case-sensitive string equality, so ECU names in the XML must match
        /// ToString() exactly.
        /// </summary>
        internal static bool AreStringsEqual(object first, object second)
        {
            return (string)first == (string)second;
        }

        /// <summary>
        /// This and the next wrappers only cast and forward to PageCache; page, entry and segment
        /// keys must match those used in OnECUConnected.
        /// </summary>
        internal static void AddPage(object cache, object page)
        {
            ((PageCache)cache).AddPage((string)page);
        }

        internal static void Configure(object cache, object page, object entry, object label, bool available, bool selected, object extension)
        {
            ((PageCache)cache).Configure((string)page, (string)entry, (string)label, available, selected, (string)extension);
        }

        internal static void ReserveAppend(object cache, object page, object entry, object segment, uint address, uint length, uint fileOffset)
        {
            ((PageCache)cache).ReserveAppend((string)page, (string)entry, (string)segment, address, length, fileOffset);
        }

        internal static void SetTransferred(object cache, object entry, object segment, bool transfer)
        {
            ((PageCache)cache).SetTransferred((string)entry, (string)segment, transfer);
        }

        internal static void SetOffset(object cache, object entry, object segment, uint fileOffset)
        {
            ((PageCache)cache).SetOffset((string)entry, (string)segment, fileOffset);
        }

        internal static void SetFlagsForAll(object cache, bool available, bool selected)
        {
            ((PageCache)cache).SetFlagsForAll(available, selected);
        }

        internal static void SetFlags(object cache, object entry, bool available, bool selected)
        {
            ((PageCache)cache).SetFlags((string)entry, available, selected);
        }

        /// <summary>
        /// Forwards title, caption, column widths, items, ids, the multi-select flag and a
        /// separator to the script utilities dialog, and returns its raw result.
        /// </summary>
        internal static object ShowCheckList(object utilities, object title, object caption, object columnWidths, object items, object checkedStates, bool multiSelect, object separator)
        {
            return ((ScriptAPILib.IScriptUtilities)utilities).ShowCheckList((string)title, (string)caption, columnWidths, items, checkedStates, multiSelect, (string)separator);
        }

        /// <summary>
        /// An empty selection splits into one empty key, so RetainKeys receives an array of length
        /// one, not zero. A null selection throws.
        /// </summary>
        internal static object SplitString(object text, object separators)
        {
            return ((string)text).Split((char[])separators);
        }

        internal static void RetainKeys(object cache, object keys)
        {
            ((PageCache)cache).RetainKeys((string[])keys);
        }

        /// <summary>
        /// Each cast must match the concrete list type returned by GetPageDetails, or an
        /// InvalidCastException is thrown.
        /// </summary>
        internal static int GetRangeCount(object ranges)
        {
            return ((System.Collections.Generic.List<RangeMerger.RangeSegment>)ranges).Count;
        }

        internal static int GetEntryCount(object entries)
        {
            return ((System.Collections.Generic.List<ArchiveIndex.PackageEntry>)entries).Count;
        }

        /// <summary>
        /// The generators stop at the first false returned here.
        /// </summary>
        internal static bool AddScriptEvent(object checker, object storage, object scriptEvent)
        {
            return ((StorageChecker)checker).AddScriptEvent((CarExchangeStorageLib.IExchangeStorage)storage, (string)scriptEvent);
        }

        internal static object FormatString(object format, object first, object second)
        {
            return string.Format((string)format, first, second);
        }

        internal static object FormatWithArray(object format, object args)
        {
            // args must be an object array; a placeholder index beyond its length makes
            // string.Format throw a FormatException.
            return string.Format((string)format, (object[])args);
        }

        internal static object ConcatPair(object first, object second)
        {
            return (string)first + (string)second;
        }

        internal static object ReplaceText(object text, object oldValue, object newValue)
        {
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }

        internal static object ConcatFour(object first, object second, object third, object fourth)
        {
            return (string)first + (string)second + (string)third + (string)fourth;
        }

        internal static long GetFileLength(object file)
        {
            return ((System.IO.FileInfo)file).Length;
        }

        /// <summary>
        /// Shows a modal message box, blocking until the user closes it.
        /// </summary>
        internal static System.Windows.Forms.DialogResult ShowMessage(object text)
        {
            return System.Windows.Forms.MessageBox.Show((string)text);
        }

        /// <summary>
        /// Gives the cached length of an entry; the write path compares the file length against
        /// this value for the full entry.
        /// </summary>
        internal static uint GetEntryLength(object cache, object entry)
        {
            return ((PageCache)cache).GetEntryLength((string)entry);
        }

        internal static object FormatMessage(object format, object first, object second, object third)
        {
            return string.Format((string)format, first, second, third);
        }
    }
}
