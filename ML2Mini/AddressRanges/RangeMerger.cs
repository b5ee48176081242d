/*
 * Keeps address segments that map Start..Start+Length-1 onto a Value base, each with an active
 * flag, and merges new ranges into them. InsertRange checks a new range against all stored
 * segments, then folds the same-flag overlaps into one segment and appends it to the end of the
 * list, so the list is not sorted.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CarAPILib;
using CarExchangeStorageLib;
using ECUConfiguratorLib;
using ScriptAPILib;

namespace AddressRanges
{
	internal partial class RangeMerger
	{
		public List<RangeMerger.RangeSegment> Ranges;
        public RangeMerger()
		{
            Ranges = new List<RangeMerger.RangeSegment>();
		}
        /// <summary>
        /// Adds to the current list without clearing it, so segments already present merge with the
        /// copied ones.
        /// </summary>
        public void RebuildRanges(RangeMerger other)
		{
			foreach(RangeMerger.RangeSegment segment in other.Ranges)
			{
				InsertRange(segment.Start, segment.Length, segment.Value, segment.IsActive);
			}
		}
        public void InsertRange(uint start, uint length, uint value, bool isActive)
		{
			uint end = start + length - 1u;
			for(int i = 0; i < GetRangeCount(Ranges); i++)
			{
				RangeMerger.RangeSegment segment = Ranges[i];
				uint segmentStart = segment.Start;
				uint segmentEnd = segment.Start + segment.Length - 1u;
				uint segmentValue = segment.Value;
				bool segmentActive = segment.IsActive;
				bool overlaps = segmentStart <= end && segmentEnd >= start;
				// Overlapping segments must share the same Start minus Value offset. The offsets
				// are compared in 64-bit so both unsigned subtractions wrap alike, and a mismatch
				// throws.
				if(overlaps && (ulong)start - (ulong)value != (ulong)segmentStart - (ulong)segmentValue)
				{
					throw new Exception();
				}
				// A range wholly inside one segment does nothing when the flags agree and throws
				// when they differ.
				if(segmentStart <= start && segmentEnd >= end)
				{
					if(isActive == segmentActive)
					{
						return;
					}
					throw new Exception();
				}
			}

			uint mergedStart = start;
			uint mergedEnd = end;
			uint mergedValue = value;
			for(int i = 0; i < GetRangeCount(Ranges); i++)
			{
				uint segmentStart = Ranges[i].Start;
				uint segmentEnd = Ranges[i].Start + Ranges[i].Length - 1u;
				uint segmentValue = Ranges[i].Value;
				bool segmentActive = Ranges[i].IsActive;
				// Only same-flag segments that overlap are absorbed, so a segment starting just
				// past mergedEnd stays separate. Value comes from the lowest-starting segment:
				// segment 0x100/len 0x10/value 0x500 plus insert 0x108/len 0x10/value 0x508 gives
				// 0x100/len 0x18/value 0x500.
				if(segmentActive != isActive || segmentStart > mergedEnd || segmentEnd < mergedStart)
				{
					continue;
				}
				if(segmentStart < mergedStart)
				{
					mergedStart = segmentStart;
					mergedValue = segmentValue;
				}
				if(segmentEnd > mergedEnd)
				{
					mergedEnd = segmentEnd;
				}
				RemoveRangeAt(Ranges, i);
				// Restarts the scan because the grown bounds may now overlap segments already
				// passed.
				i = -1;
			}

			RangeMerger.RangeSegment merged = default(RangeMerger.RangeSegment);
			merged.Start = mergedStart;
			merged.Length = mergedEnd - mergedStart + 1u;
			merged.Value = mergedValue;
			merged.IsActive = isActive;
			Ranges.Add(merged);
		}
        public struct RangeSegment
        {
            public uint Start;
            public uint Length;
            public uint Value;
            public bool IsActive;
        }
        internal static int GetRangeCount(object ranges) { return ((List<RangeMerger.RangeSegment>)ranges).Count; }
        internal static void RemoveRangeAt(object ranges, int index) { ((List<RangeMerger.RangeSegment>)ranges).RemoveAt(index); }
    }
}
