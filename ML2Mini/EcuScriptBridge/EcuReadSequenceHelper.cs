using System;
using System.Collections.Generic;

using CarExchangeStorageLib;
using System.Xml.Linq;
using System.Linq;
using PackageArchive;
using App.Caching;
using AddressRanges;
using ML2Mini;
using ML2Mini.Properties;


using System.IO;
using System.Windows.Forms;
using ScriptEvents;
using StringTable = ResourceStrings.StringTable;

namespace EcuScriptBridge
{
    internal class EcuReadSequenceHelper : ECUHelper
    {
        private object storageChecker;
        private object scriptState;
        private object pageCache;
        private uint fullImageStart;
        private uint fullImageSize;
        private uint partialImageStart;
        private uint partialImageSize;
        private uint bootStart;
        private uint bootSize;
        private uint reservedValue7;

        public EcuReadSequenceHelper(ECUType ecuType) : base(ecuType)
        {
            storageChecker = new StorageChecker();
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

        public override string GetProtocolData()
        {
            return (string)GetProtocolResource();
        }

        public override bool OnECUConnected(out string errorMsg)
        {
            errorMsg = null;
            if (api == null)
                return false;

            if (pageCache != null)
                return true;

            object layout = GetLayout();
            fullImageStart = ParseUInt32(GetAttributeValue(GetXmlAttribute(layout, ToXName("fullStart"))), 16);
            fullImageSize = ParseUInt32(GetAttributeValue(GetXmlAttribute(layout, ToXName("fullSize"))), 16);
            partialImageStart = ParseUInt32(GetAttributeValue(GetXmlAttribute(layout, ToXName("partStart"))), 16);
            partialImageSize = ParseUInt32(GetAttributeValue(GetXmlAttribute(layout, ToXName("partSize"))), 16);
            bootStart = ParseUInt32(GetAttributeValue(GetXmlAttribute(layout, ToXName("bootStart"))), 16);
            bootSize = ParseUInt32(GetAttributeValue(GetXmlAttribute(layout, ToXName("bootSize"))), 16);

            pageCache = new PageCache();
            AddPage(pageCache, StringTable.GetString(64));
            Configure(pageCache, StringTable.GetString(64), StringTable.GetString(64), StringTable.GetString(78), true, true, StringTable.GetString(92));
            ReserveAppend(pageCache, StringTable.GetString(64), StringTable.GetString(64), StringTable.GetString(104), fullImageStart, fullImageSize, 0u);
            Configure(pageCache, StringTable.GetString(64), StringTable.GetString(8328), StringTable.GetString(144), true, true, StringTable.GetString(170));
            ReserveAppend(pageCache, StringTable.GetString(64), StringTable.GetString(8328), StringTable.GetString(104), partialImageStart, partialImageSize, 0u);
            Configure(pageCache, StringTable.GetString(64), StringTable.GetString(7504), "Загрузчик", true, true, ".boot.bin");
            ReserveAppend(pageCache, StringTable.GetString(64), StringTable.GetString(7504), StringTable.GetString(8276), bootStart, bootSize, 0u);
            return true;
        }

        public override bool GenerateReadSequence(ref List<IExchangeStorage> storages, object target)
        {
            if (storages == null)
                return false;

            SetOffset(pageCache, StringTable.GetString(8328), StringTable.GetString(104), 0u);
            SetTransferred(pageCache, StringTable.GetString(7504), StringTable.GetString(8276), true);
            SetFlagsForAll(pageCache, true, true);

            bool hasDetails = false;
            uint[] itemValues = null;
            string[] items = ((PageCache)pageCache).ListNames(ref hasDetails, ref itemValues);

            uint[] columnWidths;
            if (hasDetails)
                columnWidths = new uint[] { 70u, 30u };
            else
                columnWidths = new uint[] { 100u };

            ScriptAPILib.CoScriptUtilities utilities = new ScriptAPILib.CoScriptUtilitiesClass();
            string selection = (string)ShowCheckList(utilities, StringTable.GetString(222), StringTable.GetString(268), columnWidths, items, itemValues, true, StringTable.GetString(348));
            if (IsNullOrEmptyString(selection))
                return true;

            RetainKeys(pageCache, SplitString(selection, new char[] { '|' }));
            return AppendReadStorage(ref storages, (PageCache)pageCache, (string)target, StringTable.GetString(64), 512u);
        }

        public override bool GenerateWriteSequence(ref List<IExchangeStorage> storages, byte[] data, object target)
        {
            if (storages == null)
                return false;

            long fileLength = GetFileLength(new FileInfo((string)target));
            SetFlagsForAll(pageCache, false, false);
            if (fileLength == fullImageSize)
            {
                SetFlags(pageCache, StringTable.GetString(64), true, true);
                SetFlags(pageCache, StringTable.GetString(8328), true, false);
                SetOffset(pageCache, StringTable.GetString(8328), StringTable.GetString(104), partialImageStart - fullImageStart);
            }
            else if (fileLength == partialImageSize)
            {
                SetFlags(pageCache, StringTable.GetString(8328), true, true);
                SetOffset(pageCache, StringTable.GetString(8328), StringTable.GetString(104), 0u);
            }
            else
            {
                ShowMessage(FormatWithArgs(StringTable.GetString(1664), fullImageSize, partialImageSize));
                return false;
            }

            bool hasDetails = false;
            uint[] itemValues = null;
            string[] items = ((PageCache)pageCache).ListNames(ref hasDetails, ref itemValues);

            uint[] columnWidths;
            if (hasDetails)
                columnWidths = new uint[] { 70u, 30u };
            else
                columnWidths = new uint[] { 100u };

            ScriptAPILib.CoScriptUtilities utilities = new ScriptAPILib.CoScriptUtilitiesClass();
            string selection = (string)ShowCheckList(utilities, StringTable.GetString(1832), StringTable.GetString(1878), columnWidths, items, itemValues, true, StringTable.GetString(348));
            if (IsNullOrEmptyString(selection))
                return true;

            RetainKeys(pageCache, SplitString(selection, new char[] { '|' }));
            return AppendWriteStorage(ref storages, (PageCache)pageCache, (string)target, StringTable.GetString(64), 512u);
        }

        private bool AppendReadStorage(ref List<IExchangeStorage> storages, PageCache cache, string target, string sequenceName, uint chunkSize)
        {
            RangeMerger addressRanges;
            List<ArchiveIndex.PackageEntry> packages;
            cache.GetPageDetails(sequenceName, target, out addressRanges, out packages);

            if (GetRangeCount(addressRanges.Ranges) <= 0 && GetEntryCount(packages) <= 0)
                return true;

            IExchangeStorage storage = new CoExchangeStorageClass();
            storages.Add(storage);
            SetScriptEventByName(storage, StringTable.GetString(8386), StringTable.GetString(8422));
            if (!AddScriptEvent(storageChecker, storage, StringTable.GetString(8580)))
                return false;

            if (GetRangeCount(addressRanges.Ranges) > 0)
            {
                if (!AddScriptEvent(storageChecker, storage, ConcatThreeStrings(StringTable.GetString(414), sequenceName, StringTable.GetString(450))))
                    return false;

                foreach (RangeMerger.RangeSegment range in addressRanges.Ranges)
                {
                    string[] header = new string[]
                    {
                        StringTable.GetString(8638),
                        sequenceName,
                        StringTable.GetString(8684),
                        (string)FormatWithArgs(StringTable.GetString(8732), range.Start, range.Length),
                        StringTable.GetString(8768),
                        sequenceName,
                        StringTable.GetString(8958),
                        (string)FormatWithArgs(StringTable.GetString(8990), range.Start, range.Length - 1u),
                        StringTable.GetString(9120)
                    };
                    if (!AddScriptEvent(storageChecker, storage, ConcatStringArray(header)))
                        return false;

                    uint offset = 0u;
                    while (offset < range.Length)
                    {
                        uint address = range.Start + offset;
                        uint length = range.Length - offset >= chunkSize ? chunkSize : range.Length - offset;
                        if (!AddScriptEvent(storageChecker, storage, FormatWithArgs(ConcatThreeStrings(StringTable.GetString(476), sequenceName, StringTable.GetString(508)), address, length)))
                            return false;
                        offset += length;
                    }
                }
            }

            foreach (ArchiveIndex.PackageEntry package in packages)
            {
                string segmentList = StringTable.GetString(598);
                int index = 0;
                foreach (ArchiveIndex.Segment segment in package.Segments.Values)
                {
                    segmentList = (string)ConcatStrings(segmentList, FormatWithArray(StringTable.GetString(7648), new object[] { index, segment.Offset, segment.Length, segment.FileOffset }));
                    index++;
                }

                if (!AddScriptEvent(storageChecker, storage, ConcatFourStrings(segmentList, FormatWithArray(ConcatThreeStrings(StringTable.GetString(414), sequenceName, StringTable.GetString(1182)), new object[0]), ReplaceText(package.OutputPath, StringTable.GetString(1512), StringTable.GetString(1518)), StringTable.GetString(1526))))
                    return false;
            }

            return AddScriptEvent(storageChecker, storage, StringTable.GetString(1580));
        }

        private bool AppendWriteStorage(ref List<IExchangeStorage> storages, PageCache cache, string target, string sequenceName, uint chunkSize)
        {
            RangeMerger addressRanges;
            List<ArchiveIndex.PackageEntry> packages;
            cache.GetPageDetails(sequenceName, target, out addressRanges, out packages);

            if (GetRangeCount(addressRanges.Ranges) <= 0 && GetEntryCount(packages) <= 0)
                return true;

            IExchangeStorage storage = new CoExchangeStorageClass();
            storages.Add(storage);
            SetScriptEventByName(storage, StringTable.GetString(8386), StringTable.GetString(8422));
            if (!AddScriptEvent(storageChecker, storage, StringTable.GetString(9474)))
                return false;

            if (GetEntryCount(packages) > 0)
            {
                if (!AddScriptEvent(storageChecker, storage, ConcatThreeStrings(StringTable.GetString(414), sequenceName, StringTable.GetString(450))))
                    return false;

                foreach (ArchiveIndex.PackageEntry package in packages)
                {
                    foreach (ArchiveIndex.Segment segment in package.Segments.Values)
                    {
                        object[] arguments = new object[] { ReplaceText(package.SourcePath, StringTable.GetString(1512), StringTable.GetString(1518)), segment.FileOffset, segment.Length, segment.Offset };
                        if (!AddScriptEvent(storageChecker, storage, FormatWithArray(ConcatThreeStrings(StringTable.GetString(414), sequenceName, StringTable.GetString(9638)), arguments)))
                            return false;
                    }
                }
            }

            foreach (RangeMerger.RangeSegment range in addressRanges.Ranges)
            {
                if (!AddScriptEvent(storageChecker, storage, FormatWithArgs(ConcatThreeStrings(StringTable.GetString(2300), sequenceName, StringTable.GetString(508)), range.Start, range.Length)))
                    return false;

                uint offset = 0u;
                while (offset < range.Length)
                {
                    uint address = range.Start + offset;
                    uint length = range.Length - offset >= chunkSize ? chunkSize : range.Length - offset;
                    if (!AddScriptEvent(storageChecker, storage, FormatWithArgs(ConcatThreeStrings(StringTable.GetString(2334), sequenceName, StringTable.GetString(508)), address, length)))
                        return false;
                    offset += length;
                }
            }

            return AddScriptEvent(storageChecker, storage, StringTable.GetString(9812));
        }

        internal static void RaiseError(object helper, object args)
        {
            ((ECUHelper)helper).FireOnError((ML2Mini.ErrorEventArgs)args);
        }

        internal static bool AlwaysTrue()
        {
            return true;
        }

        internal static bool AlwaysFalse()
        {
            return false;
        }

        internal static object GetProtocolResource()
        {
            return Resources.GetDelphiProtocol();
        }

        internal static object GetProtocol(object manager)
        {
            return ((CarAPILib.IProtocolManager)manager).Protocol;
        }

        internal static object GetScript(object protocol)
        {
            return ((ECUConfiguratorLib.IProtocol)protocol).Script;
        }

        internal static object GetScriptHost(object script)
        {
            return ((ECUConfiguratorLib.IScript)script).ScriptHost;
        }

        internal static object EvaluateScript(object host, object expression, double value)
        {
            return ((ScriptAPILib.IScriptHost)host).Evaluate((string)expression, value);
        }

        internal static object ParseXml(object text)
        {
            return XDocument.Parse((string)text);
        }

        internal static object GetXmlRoot(object document)
        {
            return ((XDocument)document).Root;
        }

        internal static object ToXName(object name)
        {
            return (XName)(string)name;
        }

        internal static object GetXmlAttribute(object element, object name)
        {
            return ((XElement)element).Attribute((XName)name);
        }

        internal static object GetAttributeValue(object attribute)
        {
            return ((XAttribute)attribute).Value;
        }

        internal static uint ParseUInt32(object text, int fromBase)
        {
            return Convert.ToUInt32((string)text, fromBase);
        }

        internal static object FormatString(object format, object arg)
        {
            return string.Format((string)format, arg);
        }

        internal static object ConcatStrings(object first, object second)
        {
            return string.Concat((string)first, (string)second);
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

        internal static void SetOffset(object cache, object entry, object segment, uint fileOffset)
        {
            ((PageCache)cache).SetOffset((string)entry, (string)segment, fileOffset);
        }

        internal static void SetTransferred(object cache, object entry, object segment, bool transfer)
        {
            ((PageCache)cache).SetTransferred((string)entry, (string)segment, transfer);
        }

        internal static void SetFlagsForAll(object cache, bool available, bool selected)
        {
            ((PageCache)cache).SetFlagsForAll(available, selected);
        }

        internal static object ShowCheckList(object utilities, object title, object caption, object columnWidths, object items, object checkedStates, bool multiSelect, object separator)
        {
            return ((ScriptAPILib.IScriptUtilities)utilities).ShowCheckList((string)title, (string)caption, columnWidths, items, checkedStates, multiSelect, (string)separator);
        }

        internal static bool IsNullOrEmptyString(object text)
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

        internal static int GetRangeCount(object ranges)
        {
            return ((List<RangeMerger.RangeSegment>)ranges).Count;
        }

        internal static int GetEntryCount(object packages)
        {
            return ((List<ArchiveIndex.PackageEntry>)packages).Count;
        }

        internal static void SetScriptEventByName(object storage, object name, object handler)
        {
            ((IExchangeStorage)storage).SetScriptEventByName((string)name, (string)handler);
        }

        internal static bool AddScriptEvent(object checker, object storage, object item)
        {
            return ((StorageChecker)checker).AddScriptEvent((IExchangeStorage)storage, (string)item);
        }

        internal static object ConcatThreeStrings(object first, object second, object third)
        {
            return string.Concat((string)first, (string)second, (string)third);
        }

        internal static object FormatWithArgs(object format, object arg0, object arg1)
        {
            return string.Format((string)format, arg0, arg1);
        }

        internal static object ConcatStringArray(object parts)
        {
            return string.Concat((string[])parts);
        }

        internal static object FormatWithArray(object format, object args)
        {
            return string.Format((string)format, (object[])args);
        }

        internal static object ReplaceText(object text, object oldValue, object newValue)
        {
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }

        internal static object ConcatFourStrings(object first, object second, object third, object fourth)
        {
            return string.Concat((string)first, (string)second, (string)third, (string)fourth);
        }

        internal static long GetFileLength(object file)
        {
            return ((FileInfo)file).Length;
        }

        internal static void SetFlags(object cache, object entry, bool available, bool selected)
        {
            ((PageCache)cache).SetFlags((string)entry, available, selected);
        }

        internal static DialogResult ShowMessage(object text)
        {
            return MessageBox.Show((string)text);
        }
    }
}
