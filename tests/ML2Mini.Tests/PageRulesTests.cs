using System;
using System.Collections.Generic;
using System.Linq;
using AddressRanges;
using PackageArchive;
using Xunit;

namespace ML2Mini.Tests
{
    /// <summary>The rules the script helpers' pages rest on: merged address ranges and the archive of entries.</summary>
    public class PageRulesTests
    {
        static IEnumerable<(uint, uint)> Spans(RangeMerger m) => m.Ranges.Select(r => (r.Start, r.Length)).OrderBy(r => r.Item1);

        [Fact]
        public void RangeMerger_MergesOverlapsKeepsNeighboursApartAndRefusesConflicts()
        {
            RangeMerger ranges = new RangeMerger();
            ranges.InsertRange(0x100, 0x100, 0x100, false);
            ranges.InsertRange(0x180, 0x100, 0x180, false);
            Assert.Equal(new[] { (0x100u, 0x180u) }, Spans(ranges));

            ranges.InsertRange(0x120, 0x10, 0x120, false);   // covered: nothing changes
            ranges.InsertRange(0x280, 0x10, 0x280, false);   // adjacent: a range of its own
            Assert.Equal(new[] { (0x100u, 0x180u), (0x280u, 0x10u) }, Spans(ranges));

            Assert.Throws<Exception>(() => ranges.InsertRange(0x150, 0x10, 0x0, false));    // other offset
            Assert.Throws<Exception>(() => ranges.InsertRange(0x120, 0x10, 0x120, true));   // other flag
        }

        [Fact]
        public void ArchiveIndex_RefusesDuplicatesAndWritesOnlyLockedEntries()
        {
            ArchiveIndex index = new ArchiveIndex();
            index.AddEntry("FULL", "full", true, true, ".bin");
            index.AddEntry("CAL", "calibrations", true, false, ".cal");
            Assert.Throws<Exception>(() => index.AddEntry("CAL", "again", true, false, ".x"));
            Assert.True(index.AddSegment("FULL", "boot", 0x0, 0x100, 0, false, false));
            Assert.True(index.AddSegment("FULL", "data", 0x100, 0x700, 0x100, true, false));
            Assert.True(index.AddSegment("CAL", "data", 0x400, 0x100, 0, true, false));
            Assert.False(index.AddSegment("FULL", "data", 0x0, 0x10, 0, true, false));
            Assert.False(index.AddSegment("NONE", "data", 0x0, 0x10, 0, true, false));

            index.WriteSegments("/dumps/ecu.hex", out RangeMerger ranges, out List<ArchiveIndex.PackageEntry> selected);
            Assert.Equal(new[] { (0x100u, 0x700u) }, Spans(ranges));
            ArchiveIndex.PackageEntry entry = Assert.Single(selected);
            Assert.Equal(("FULL", "/dumps/ecu.hex", "/dumps/ecu.bin"), (entry.Name, entry.SourcePath, entry.OutputPath));

            index.AddEntry("LOCKED", "", false, true, ".x");   // locked but not available
            Assert.Throws<Exception>(() => index.WriteSegments("/dumps/ecu.hex", out ranges, out selected));
        }
    }
}
