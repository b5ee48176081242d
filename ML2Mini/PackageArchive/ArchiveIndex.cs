/*
 * Keeps a name-keyed catalogue of package entries, each holding named segments with offsets, a
 * length and transfer and encryption flags. AddEntry registers entries and AddSegment attaches
 * segments to them. WriteSegments then walks the selected entries, gives copies of them source and
 * output paths built from one path, and feeds their transferred segments into a RangeMerger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AddressRanges;

namespace PackageArchive
{
	internal class ArchiveIndex
	{
		public struct Segment
		{
			public bool IsTransferred;

			public uint Offset;

			public uint Length;

			public uint FileOffset;

			public bool IsEncrypted;
		}

		public struct PackageEntry
		{
			public string Name;

			public string Label;

			public bool IsAvailable;

			public bool IsSelected;

			public Dictionary<string, Segment> Segments;

			public string SourcePath;

			public string OutputPath;

			public string Extension;
		}

		private Dictionary<string, PackageEntry> entries;

		private uint version;

		private uint revision;

		internal static object ChangeExtension(object path, object extension)
		{
			return Path.ChangeExtension((string)path, (string)extension);
		}

		internal static void InsertRange(object ranges, uint start, uint length, uint address, bool encrypted)
		{
			((RangeMerger)ranges).InsertRange(start, length, address, encrypted);
		}

		public Dictionary<string, PackageEntry> GetEntries()
		{
			return entries;
		}

		private void SetEntries(Dictionary<string, PackageEntry> value)
		{
			entries = value;
		}

		public uint GetVersion()
		{
			return version;
		}

		private void SetVersion(uint value)
		{
			version = value;
		}

		public uint GetRevision()
		{
			return revision;
		}

		private void SetRevision(uint value)
		{
			revision = value;
		}

		public ArchiveIndex()
		{
			SetEntries(new Dictionary<string, PackageEntry>());
		}

		/// <summary>
		/// Names must be unique, and a duplicate throws before anything is added. A new entry
		/// starts with no segments and null paths.
		/// </summary>
		public void AddEntry(string name, string label, bool isAvailable, bool isSelected, string extension)
		{
			if (GetEntries().ContainsKey(name))
			{
				throw new Exception();
			}
			PackageEntry entry = default(PackageEntry);
			entry.Name = name;
			entry.Label = label;
			entry.IsAvailable = isAvailable;
			entry.IsSelected = isSelected;
			entry.Segments = new Dictionary<string, Segment>();
			entry.SourcePath = null;
			entry.OutputPath = null;
			entry.Extension = extension;
			GetEntries().Add(name, entry);
		}

		/// <summary>
		/// Returns false instead of throwing when the entry is unknown or the segment name is
		/// taken. The indexer returns a struct copy, but Segments is a shared dictionary, so the
		/// add reaches the stored entry.
		/// </summary>
		public bool AddSegment(string entryName, string segmentName, uint offset, uint length, uint fileOffset, bool isTransferred, bool isEncrypted)
		{
			if (!GetEntries().ContainsKey(entryName))
			{
				return false;
			}
			if (GetEntries()[entryName].Segments.ContainsKey(segmentName))
			{
				return false;
			}
			Segment segment = default(Segment);
			segment.Offset = offset;
			segment.Length = length;
			segment.FileOffset = fileOffset;
			segment.IsTransferred = isTransferred;
			segment.IsEncrypted = isEncrypted;
			GetEntries()[entryName].Segments.Add(segmentName, segment);
			return true;
		}

		public void WriteSegments(string path, out RangeMerger ranges, out List<PackageEntry> selected)
		{
			ranges = new RangeMerger();
			selected = new List<PackageEntry>();
			PackageEntry[] all = GetEntries().Values.ToArray();
			for (int i = 0; i < all.Length; i++)
			{
				// A selected but unavailable entry aborts the pass, even if earlier entries were
				// already merged.
				if (all[i].IsSelected && !all[i].IsAvailable)
				{
					throw new Exception();
				}
				if (!all[i].IsSelected)
				{
					continue;
				}
				// This is a struct copy, so the paths set below appear only in the selected list,
				// not in the stored entries.
				PackageEntry entry = all[i];
				entry.SourcePath = path;
				// For example, path "pkg.bin" with extension ".dat" gives "pkg.dat".
				entry.OutputPath = (string)ChangeExtension(path, entry.Extension);
				Segment[] segments = entry.Segments.Values.ToArray();
				for (int j = 0; j < segments.Length; j++)
				{
					Segment segment = segments[j];
					// Segments not marked transferred are left out of the merged ranges.
					if (segment.IsTransferred)
					{
						InsertRange(ranges, segment.Offset, segment.Length, segment.Offset, segment.IsEncrypted);
					}
				}
				selected.Add(entry);
			}
		}
	}
}
