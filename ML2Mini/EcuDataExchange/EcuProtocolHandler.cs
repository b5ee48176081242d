/*
 * Drives read and write sessions for one ECU type by building a page cache of memory regions and
 * turning the user's choice into script commands. On the first connection with an API present,
 * OnECUConnected reads hex addresses and sizes from a layout element and registers one entry
 * spanning the full image and one entry holding two separate areas; later connections reuse that
 * cache. GenerateReadSequence and GenerateWriteSequence flag cache entries, let the user tick
 * items in a checklist, keep only the ticked keys, and hand off to AppendReadRequests or
 * AppendWriteRequests. Those add one exchange storage to the output list and fill it with
 * commands, each passed through storageChecker. The static helpers at the end are thin casting
 * wrappers over cache, string, file and dialog calls.
 */
namespace EcuDataExchange;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;
using AddressRanges;
using App.Caching;
using CarExchangeStorageLib;
using ML2Mini;
using PackageArchive;
using ScriptAPILib;
using ScriptEvents;
using StringTable = ResourceStrings.StringTable;

internal class EcuProtocolHandler : ECUHelper
{
    /// <summary>
    /// Validates and records every command appended to an exchange storage; each append in this
    /// class returns its bool result so one failure ends the sequence.
    /// </summary>
    private object storageChecker;

    /// <summary>
    /// Stays null until OnECUConnected succeeds once, and that null check is what makes the layout
    /// and cache setup run a single time.
    /// </summary>
    private object pageCache;

    /// <summary>
    /// Address and size fields are filled from the layout on the first connection and read later by
    /// GenerateWriteSequence to match the file length.
    /// </summary>
    private uint fullImageAddress;

    private uint fullImageSize;

    private uint firstAreaAddress;

    private uint firstAreaSize;

    private uint secondAreaAddress;

    private uint secondAreaSize;

    /// <summary>
    /// Only the checker is created here; the cache and layout values wait for a connection because
    /// they need the inherited api and layout.
    /// </summary>
    public EcuProtocolHandler(ECUType ecuType) : base(ecuType)
    {
        storageChecker = new StorageChecker();
    }

    /// <summary>
    /// A new two-element array is built on each access, listing read and write as the supported
    /// functions.
    /// </summary>
    public override ECUFunctions[] ecuFunctions => new ECUFunctions[2]
    {
        ECUFunctions.Read,
        ECUFunctions.Write
    };

    /// <summary>
    /// Returns the embedded protocol resource from GetProtocolResource as a string.
    /// </summary>
    public override string GetProtocolData()
    {
        return (string)GetProtocolResource();
    }

    /// <summary>
    /// error is always set to null, so callers learn of failure only through a false return.
    /// </summary>
    public override bool OnECUConnected(out string error)
    {
        error = null;
        // Without an API nothing can be set up, and pageCache stays null so a later call will try
        // again.
        if (api == null)
        {
            return false;
        }
        // A cache built earlier means the layout was already parsed; the fields keep those first
        // values.
        if (pageCache != null)
        {
            return true;
        }
        XElement layout = GetLayout();
        // Each attribute is parsed as hexadecimal, so "4000" yields 16384; a missing attribute
        // casts to null, which Convert.ToUInt32 turns into 0.
        fullImageAddress = Convert.ToUInt32((string)layout.Attribute("fullStart"), 16);
        fullImageSize = Convert.ToUInt32((string)layout.Attribute("fullSize"), 16);
        firstAreaAddress = Convert.ToUInt32((string)layout.Attribute("part1Start"), 16);
        firstAreaSize = Convert.ToUInt32((string)layout.Attribute("part1Size"), 16);
        secondAreaAddress = Convert.ToUInt32((string)layout.Attribute("part2Start"), 16);
        secondAreaSize = Convert.ToUInt32((string)layout.Attribute("part2Size"), 16);
        pageCache = new PageCache();
        // One page is added, and both entries below are registered under that same page name.
        AddPage(pageCache, StringTable.GetString(64));
        Configure(pageCache, StringTable.GetString(64), StringTable.GetString(64), StringTable.GetString(78), true, true, StringTable.GetString(92));
        // The first entry shares the page's name and covers the whole image as a single segment at
        // file offset 0.
        ReserveAppend(pageCache, StringTable.GetString(64), StringTable.GetString(64), StringTable.GetString(104), fullImageAddress, fullImageSize, 0u);
        Configure(pageCache, StringTable.GetString(64), StringTable.GetString(116), StringTable.GetString(144), true, true, StringTable.GetString(170));
        // The second entry holds two segments: the first area at file offset 0 and the second at
        // file offset 16384, so a file for this entry carries both areas.
        ReserveAppend(pageCache, StringTable.GetString(64), StringTable.GetString(116), StringTable.GetString(194), firstAreaAddress, firstAreaSize, 0u);
        ReserveAppend(pageCache, StringTable.GetString(64), StringTable.GetString(116), StringTable.GetString(208), secondAreaAddress, secondAreaSize, 16384u);
        return true;
    }

    /// <summary>
    /// Returns false only when ioFiles is null or an append fails; a cancelled dialog still counts
    /// as success with nothing added.
    /// </summary>
    public override bool GenerateReadSequence(ref List<IExchangeStorage> ioFiles, object fileToSave)
    {
        if (ioFiles == null)
        {
            return false;
        }
        // Reading flags every entry as available and selected, unlike writing, which enables just
        // the entry matching the file.
        SetFlagsForAll(pageCache, true, true);
        bool hasDetails = false;
        uint[] selection = null;
        // ListNames reports whether items carry detail text; with details the checklist gets two
        // columns sized 70 and 30, otherwise one column of 100.
        string[] names = ((PageCache)pageCache).ListNames(ref hasDetails, ref selection);
        uint[] columnWidths = new uint[1] { 100u };
        if (hasDetails)
        {
            columnWidths = new uint[2] { 70u, 30u };
        }
        CoScriptUtilities utilities = new CoScriptUtilitiesClass();
        string selected = (string)ShowCheckList(utilities, StringTable.GetString(222), StringTable.GetString(268), columnWidths, names, selection, true, StringTable.GetString(348));
        // An empty or null reply means nothing was ticked or the dialog was cancelled, so no
        // storage is created.
        if (IsEmptyString(selected))
        {
            return true;
        }
        // The dialog returns ticked names joined by '|', and only those keys stay in the cache.
        RetainKeys(pageCache, SplitString(selected, new char[] { '|' }));
        // Reads are split into blocks of at most 4096 bytes.
        return AppendReadRequests(ref ioFiles, (PageCache)pageCache, (string)fileToSave, StringTable.GetString(64), 4096u);
    }

    /// <summary>
    /// Builds one storage holding an opening command, chunked range reads, one command per package
    /// entry, then a closing command.
    /// </summary>
    private bool AppendReadRequests(ref List<IExchangeStorage> ioFiles, PageCache cache, string fileName, string pageName, uint blockSize)
    {
        RangeMerger ranges = null;
        List<ArchiveIndex.PackageEntry> entries = null;
        cache.GetPageDetails(pageName, fileName, out ranges, out entries);
        // With no ranges and no entries nothing is added to ioFiles and the call still succeeds.
        if (GetRangeCount(ranges.Ranges) <= 0 && GetEntryCount(entries) <= 0)
        {
            return true;
        }
        // The storage joins ioFiles before any command is appended, so it remains in the list even
        // when a later append fails.
        IExchangeStorage storage = new CoExchangeStorageClass();
        ioFiles.Add(storage);
        if (!AddScriptEvent(storageChecker, storage, StringTable.GetString(354)))
        {
            return false;
        }
        // The page header command is emitted only when there are address ranges to read.
        if (GetRangeCount(ranges.Ranges) > 0)
        {
            if (!AddScriptEvent(storageChecker, storage, ConcatThreeStrings(StringTable.GetString(414), pageName, StringTable.GetString(450))))
            {
                return false;
            }
            foreach (RangeMerger.RangeSegment segment in ranges.Ranges)
            {
                uint offset = 0u;
                while (offset < segment.Length)
                {
                    uint address = segment.Start + offset;
                    // The last block takes the remainder; a 10000-byte segment with 4096-byte
                    // blocks gives reads of 4096, 4096 and 1808 at offsets 0, 4096 and 8192.
                    uint length = (segment.Length - offset >= blockSize) ? blockSize : (segment.Length - offset);
                    if (!AddScriptEvent(storageChecker, storage, FormatString(ConcatThreeStrings(StringTable.GetString(476), pageName, StringTable.GetString(508)), address, length)))
                    {
                        return false;
                    }
                    offset += length;
                }
            }
        }
        if (GetEntryCount(entries) > 0)
        {
            foreach (ArchiveIndex.PackageEntry entry in entries)
            {
                // Each segment of an entry adds one formatted fragment with its index, offset,
                // length and file offset, building a single list per entry.
                string segmentList = StringTable.GetString(598);
                int index = 0;
                foreach (ArchiveIndex.Segment segment in entry.Segments.Values)
                {
                    segmentList = (string)ConcatStrings(segmentList, FormatWithArgs(StringTable.GetString(976), new object[] { index, segment.Offset, segment.Length, segment.FileOffset }));
                    index++;
                }
                // The header part is formatted with an empty argument array, so its string must
                // hold no placeholders or string.Format throws.
                if (!AddScriptEvent(storageChecker, storage, JoinStrings(segmentList, FormatWithArgs(ConcatThreeStrings(StringTable.GetString(414), pageName, StringTable.GetString(1182)), new object[0]), ReplaceText(entry.OutputPath, StringTable.GetString(1512), StringTable.GetString(1518)), StringTable.GetString(1526))))
                {
                    return false;
                }
            }
        }
        // The closing command is appended only after every range and entry succeeded.
        return AddScriptEvent(storageChecker, storage, StringTable.GetString(1580));
    }

    /// <summary>
    /// The file's byte length chooses which cache entry is enabled, and that choice happens before
    /// the user sees any checklist.
    /// </summary>
    public override bool GenerateWriteSequence(ref List<IExchangeStorage> ioFiles, byte[] currentContents, object fileToProgram)
    {
        if (ioFiles == null)
        {
            return false;
        }
        long fileLength = GetFileLength(new FileInfo((string)fileToProgram));
        // All flags are cleared first so only the entry picked by size below stays active.
        SetFlagsForAll(pageCache, false, false);
        if (fileLength == fullImageSize)
        {
            // A file exactly the size of the full image enables the full-image entry.
            SetFlags(pageCache, StringTable.GetString(64), true, true);
        }
        else if (fileLength == firstAreaSize + secondAreaSize)
        {
            // A file whose length equals the two area sizes added together enables the two-area
            // entry.
            SetFlags(pageCache, StringTable.GetString(116), true, true);
        }
        else
        {
            // Any other length shows both accepted sizes and stops without touching ioFiles.
            ShowMessage(FormatString(StringTable.GetString(1664), fullImageSize, firstAreaSize + secondAreaSize));
            return false;
        }
        bool hasDetails = false;
        uint[] selection = null;
        string[] names = ((PageCache)pageCache).ListNames(ref hasDetails, ref selection);
        uint[] columnWidths = new uint[1] { 100u };
        if (hasDetails)
        {
            columnWidths = new uint[2] { 70u, 30u };
        }
        CoScriptUtilities utilities = new CoScriptUtilitiesClass();
        // Same checklist flow as reading: an empty reply succeeds with nothing queued, otherwise
        // the ticked names filter the cache.
        string selected = (string)ShowCheckList(utilities, StringTable.GetString(1832), StringTable.GetString(1878), columnWidths, names, selection, true, StringTable.GetString(348));
        if (IsEmptyString(selected))
        {
            return true;
        }
        RetainKeys(pageCache, SplitString(selected, new char[] { '|' }));
        // Writes use 32768-byte blocks for the preparation pass and 4096-byte blocks for the data
        // pass.
        return AppendWriteRequests(ref ioFiles, (PageCache)pageCache, (string)fileToProgram, StringTable.GetString(64), 32768u, 4096u);
    }

    /// <summary>
    /// Orders work as package entries first, then per range a preparation pass followed by a data
    /// pass, framed by the same opening and closing commands as reading.
    /// </summary>
    private bool AppendWriteRequests(ref List<IExchangeStorage> ioFiles, PageCache cache, string fileName, string pageName, uint prepareBlockSize, uint dataBlockSize)
    {
        RangeMerger ranges = null;
        List<ArchiveIndex.PackageEntry> entries = null;
        cache.GetPageDetails(pageName, fileName, out ranges, out entries);
        if (GetRangeCount(ranges.Ranges) <= 0 && GetEntryCount(entries) <= 0)
        {
            return true;
        }
        IExchangeStorage storage = new CoExchangeStorageClass();
        ioFiles.Add(storage);
        if (!AddScriptEvent(storageChecker, storage, StringTable.GetString(354)))
        {
            return false;
        }
        // Unlike reading, the page header command here is emitted only when package entries exist.
        if (GetEntryCount(entries) > 0)
        {
            if (!AddScriptEvent(storageChecker, storage, ConcatThreeStrings(StringTable.GetString(414), pageName, StringTable.GetString(450))))
            {
                return false;
            }
            foreach (ArchiveIndex.PackageEntry entry in entries)
            {
                foreach (ArchiveIndex.Segment segment in entry.Segments.Values)
                {
                    // Each segment of each entry gets its own command carrying the entry's source
                    // path, file offset, length and target offset.
                    if (!AddScriptEvent(storageChecker, storage, FormatWithArgs(ConcatThreeStrings(StringTable.GetString(414), pageName, StringTable.GetString(1960)), new object[] { ReplaceText(entry.SourcePath, StringTable.GetString(1512), StringTable.GetString(1518)), segment.FileOffset, segment.Length, segment.Offset })))
                    {
                        return false;
                    }
                }
            }
        }
        if (GetRangeCount(ranges.Ranges) > 0)
        {
            foreach (RangeMerger.RangeSegment segment in ranges.Ranges)
            {
                // A segment with exactly this start and length gets the fixed command set in place
                // of the chunked preparation pass; its data pass below still runs.
                if (segment.Start == 2684354560u && segment.Length == 1540096u)
                {
                    if (!AppendFixedAreaRequests(storage))
                    {
                        return false;
                    }
                }
                else if (prepareBlockSize > 0u)
                {
                    // A prepare block size of 0 skips this pass; a 40000-byte segment gives
                    // preparation blocks of 32768 and 7232.
                    uint prepareOffset = 0u;
                    while (prepareOffset < segment.Length)
                    {
                        uint address = segment.Start + prepareOffset;
                        uint length = (segment.Length - prepareOffset >= prepareBlockSize) ? prepareBlockSize : (segment.Length - prepareOffset);
                        if (!AddScriptEvent(storageChecker, storage, FormatString(ConcatThreeStrings(StringTable.GetString(2300), pageName, StringTable.GetString(508)), address, length)))
                        {
                            return false;
                        }
                        prepareOffset += length;
                    }
                }
                // Every range, including the fixed one, gets data commands; 40000 bytes give nine
                // blocks of 4096 and a final 3136.
                uint dataOffset = 0u;
                while (dataOffset < segment.Length)
                {
                    uint address = segment.Start + dataOffset;
                    uint length = (segment.Length - dataOffset >= dataBlockSize) ? dataBlockSize : (segment.Length - dataOffset);
                    if (!AddScriptEvent(storageChecker, storage, FormatString(ConcatThreeStrings(StringTable.GetString(2334), pageName, StringTable.GetString(508)), address, length)))
                    {
                        return false;
                    }
                    dataOffset += length;
                }
            }
        }
        // The closing command is appended only after every entry and range succeeded.
        return AddScriptEvent(storageChecker, storage, StringTable.GetString(1580));
    }

    /// <summary>
    /// Appends five fixed commands in order and stops at the first one the checker rejects.
    /// </summary>
    private bool AppendFixedAreaRequests(IExchangeStorage storage)
    {
        if (!AddScriptEvent(storageChecker, storage, StringTable.GetString(22698)))
        {
            return false;
        }
        if (!AddScriptEvent(storageChecker, storage, StringTable.GetString(2644)))
        {
            return false;
        }
        if (!AddScriptEvent(storageChecker, storage, StringTable.GetString(2782)))
        {
            return false;
        }
        if (!AddScriptEvent(storageChecker, storage, StringTable.GetString(22836)))
        {
            return false;
        }
        return AddScriptEvent(storageChecker, storage, StringTable.GetString(22974));
    }

    /// <summary>
    /// Fetches the protocol text from the application's resources.
    /// </summary>
    internal static object GetProtocolResource()
    {
        return global::ML2Mini.Properties.Resources.GetME17_9_7RepairProtocol();
    }

    internal static void AddPage(object cache, object name)
    {
        ((PageCache)cache).AddPage((string)name);
    }

    internal static void Configure(object cache, object page, object entry, object label, bool available, bool selected, object extension)
    {
        ((PageCache)cache).Configure((string)page, (string)entry, (string)label, available, selected, (string)extension);
    }

    internal static void ReserveAppend(object cache, object page, object entry, object segment, uint address, uint length, uint fileOffset)
    {
        ((PageCache)cache).ReserveAppend((string)page, (string)entry, (string)segment, address, length, fileOffset);
    }

    internal static void SetFlagsForAll(object cache, bool first, bool second)
    {
        ((PageCache)cache).SetFlagsForAll(first, second);
    }

    /// <summary>
    /// Shows the checklist through IScriptUtilities and returns its reply, which callers treat as a
    /// '|'-joined string.
    /// </summary>
    internal static object ShowCheckList(object utilities, object title, object prompt, object columnWidths, object items, object selection, bool multiSelect, object separator)
    {
        return ((IScriptUtilities)utilities).ShowCheckList((string)title, (string)prompt, columnWidths, items, selection, multiSelect, (string)separator);
    }

    /// <summary>
    /// Treats both null and "" as no selection.
    /// </summary>
    internal static bool IsEmptyString(object text)
    {
        return string.IsNullOrEmpty((string)text);
    }

    internal static object SplitString(object text, object separators)
    {
        return ((string)text).Split((char[])separators);
    }

    internal static void RetainKeys(object cache, object keys)
    {
        ((PageCache)cache).RetainKeys((string[])keys);
    }

    /// <summary>
    /// These count helpers throw on a null list, so GetPageDetails must always hand back non-null
    /// range and entry lists.
    /// </summary>
    internal static int GetRangeCount(object segments)
    {
        return ((List<RangeMerger.RangeSegment>)segments).Count;
    }

    internal static int GetEntryCount(object entries)
    {
        return ((List<ArchiveIndex.PackageEntry>)entries).Count;
    }

    /// <summary>
    /// Every command goes through the shared checker, and its bool result decides whether a
    /// sequence continues.
    /// </summary>
    internal static bool AddScriptEvent(object checker, object storage, object command)
    {
        return ((StorageChecker)checker).AddScriptEvent((IExchangeStorage)storage, (string)command);
    }

    /// <summary>
    /// Used to wrap the page name between a prefix and a suffix taken from the string table.
    /// </summary>
    internal static object ConcatThreeStrings(object first, object second, object third)
    {
        return string.Concat((string)first, (string)second, (string)third);
    }

    internal static object FormatString(object format, object first, object second)
    {
        return string.Format((string)format, first, second);
    }

    /// <summary>
    /// The argument array is spread into the format placeholders, so {0} takes args[0].
    /// </summary>
    internal static object FormatWithArgs(object format, object args)
    {
        return string.Format((string)format, (object[])args);
    }

    internal static object ConcatStrings(object first, object second)
    {
        return string.Concat((string)first, (string)second);
    }

    internal static object ReplaceText(object text, object oldValue, object newValue)
    {
        return ((string)text).Replace((string)oldValue, (string)newValue);
    }

    /// <summary>
    /// Joins the four pieces with no separator between them.
    /// </summary>
    internal static object JoinStrings(object first, object second, object third, object fourth)
    {
        return string.Concat((string)first, (string)second, (string)third, (string)fourth);
    }

    /// <summary>
    /// Throws if the file does not exist, since FileInfo.Length needs an existing file.
    /// </summary>
    internal static long GetFileLength(object file)
    {
        return ((FileInfo)file).Length;
    }

    internal static void SetFlags(object cache, object name, bool first, bool second)
    {
        ((PageCache)cache).SetFlags((string)name, first, second);
    }

    /// <summary>
    /// Shows a plain message box; its result is not used by GenerateWriteSequence.
    /// </summary>
    internal static DialogResult ShowMessage(object text)
    {
        return MessageBox.Show((string)text);
    }
}
