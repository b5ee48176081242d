using System;
using System.Collections.Generic;
using System.Linq;
using AddressRanges;
using PackageArchive;

namespace App.Caching
{
    /// <summary>
    /// Страницы памяти ЭБУ: на каждую страницу — указатель архива (ArchiveIndex) её записей.
    /// Запись — файл, который читается или пишется (полная прошивка, калибровки ...): доступна ли она для выбора
    /// (IsAvailable), выбрана ли (IsSelected), расширение файла. Сегмент записи — область памяти: адрес (Offset),
    /// длина, смещение в файле (FileOffset) и передаётся ли она по адресам (IsTransferred).
    /// </summary>
    internal class PageCache
    {
        private Dictionary<string, ArchiveIndex> pages = new Dictionary<string, ArchiveIndex>();

        public void AddPage(string page)
        {
            pages.Add(page, new ArchiveIndex());
        }

        public void Configure(string page, string entry, string label, bool available, bool selected, string extension)
        {
            pages[page].AddEntry(entry, label, available, selected, extension);
        }

        public void ReserveAppend(string page, string entry, string segment, uint address, uint length, uint fileOffset)
        {
            pages[page].AddSegment(entry, segment, address, length, fileOffset, true, false);
        }

        public void SetOffset(string entry, string segment, uint fileOffset)
        {
            ChangeSegment(entry, segment, s => { s.FileOffset = fileOffset; return s; });
        }

        public void SetTransferred(string entry, string segment, bool transfer)
        {
            ChangeSegment(entry, segment, s => { s.IsTransferred = transfer; return s; });
        }

        public void SetFlagsForAll(bool available, bool selected)
        {
            foreach (ArchiveIndex index in pages.Values)
            {
                foreach (string entry in index.GetEntries().Keys.ToArray())
                {
                    SetFlags(entry, available, selected);
                }
            }
        }

        public void SetFlags(string entry, bool available, bool selected)
        {
            ChangeEntry(entry, e => { e.IsAvailable = available; e.IsSelected = selected; return e; });
        }

        /// <summary>Записи, доступные для выбора ("имя\tописание"), и выбраны ли они (1/0).</summary>
        public string[] ListNames(ref bool hasDetails, ref uint[] selected)
        {
            List<string> names = new List<string>();
            List<uint> states = new List<uint>();
            foreach (ArchiveIndex index in pages.Values)
            {
                foreach (ArchiveIndex.PackageEntry entry in index.GetEntries().Values.Where(e => e.IsAvailable))
                {
                    hasDetails |= !string.IsNullOrEmpty(entry.Label);
                    names.Add(string.IsNullOrEmpty(entry.Label) ? entry.Name : entry.Name + "\t" + entry.Label);
                    states.Add(entry.IsSelected ? 1u : 0u);
                }
            }
            selected = states.ToArray();
            return names.ToArray();
        }

        /// <summary>Выбранными остаются только названные доступные записи.</summary>
        public void RetainKeys(string[] keys)
        {
            foreach (ArchiveIndex index in pages.Values)
            {
                foreach (string entry in index.GetEntries().Keys.ToArray())
                {
                    ChangeEntry(entry, e => { e.IsSelected = e.IsAvailable && keys.Contains(e.Name); return e; });
                }
            }
        }

        /// <summary>Области памяти выбранных записей страницы и сами записи с путями к файлам.</summary>
        public void GetPageDetails(string page, string path, out RangeMerger ranges, out List<ArchiveIndex.PackageEntry> entries)
        {
            pages[page].WriteSegments(path, out ranges, out entries);
        }

        /// <summary>Длина файла записи: до конца её последнего сегмента в файле.</summary>
        public uint GetEntryLength(string entry)
        {
            uint length = 0;
            foreach (ArchiveIndex index in pages.Values.Where(i => i.GetEntries().ContainsKey(entry)))
            {
                foreach (ArchiveIndex.Segment segment in index.GetEntries()[entry].Segments.Values)
                {
                    length = Math.Max(length, segment.FileOffset + segment.Length);
                }
            }
            return length;
        }

        private void ChangeEntry(string entry, Func<ArchiveIndex.PackageEntry, ArchiveIndex.PackageEntry> change)
        {
            foreach (ArchiveIndex index in pages.Values.Where(i => i.GetEntries().ContainsKey(entry)))
            {
                index.GetEntries()[entry] = change(index.GetEntries()[entry]);
            }
        }

        private void ChangeSegment(string entry, string segment, Func<ArchiveIndex.Segment, ArchiveIndex.Segment> change)
        {
            foreach (ArchiveIndex index in pages.Values.Where(i => i.GetEntries().ContainsKey(entry)))
            {
                Dictionary<string, ArchiveIndex.Segment> segments = index.GetEntries()[entry].Segments;
                if (segments.ContainsKey(segment))
                {
                    segments[segment] = change(segments[segment]);
                }
            }
        }
    }
}
