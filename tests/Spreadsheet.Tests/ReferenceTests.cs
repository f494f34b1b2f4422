/*
 * Checks the Cellz reference types directly, without the host. It covers column letters to
 * zero-based indexes and back, address parsing and printing, absolute versus relative single
 * references, and the expansion of a reference into the addresses it covers.
 */
using System.Linq;
using Cellz;
using Xunit;

namespace Spreadsheet.Tests
{
    public class ReferenceTests
    {
        [Fact]
        public void AddressesParseAndPrintColumnLettersOfEveryWidth()
        {
            // Letters count in base 26 with no zero digit: AA is 26*1+0 = 26, ZZ is 26*26+25 =
            // 701, and AAA follows at 702.
            Assert.Equal(new[] { 0, 25, 26, 27, 701, 702 }, new[] { "A", "Z", "AA", "AB", "ZZ", "AAA" }.Select(s => colIndex.parse(s).Item));
            Assert.Equal(new[] { "A", "Z", "AA", "AB", "ZZ", "AAA" }, new[] { 0, 25, 26, 27, 701, 702 }.Select(i => colIndex.NewColIndex(i).ToString()));
            address cell = address.parse("AB12");
            Assert.Equal(27, cell.Item1.Item);
            // Rows are one-based in text and zero-based inside, so 12 gives 11. Lowercase column
            // letters are rejected with FormatException.
            Assert.Equal(11, cell.Item2.Item);
            Assert.Equal("AB12", cell.ToString());
            Assert.Throws<System.FormatException>(() => address.parse("a1"));
        }

        [Fact]
        public void AbsoluteIgnoresTheOriginAndRelativeAddsItsOffsets()
        {
            address origin = address.parse("C5");
            Assert.Equal(address.parse("B2"), single.NewAbsolute(address.parse("B2")).toAddress(origin));
            // The relative offsets are given row first, then column: C5 plus 2 rows and 1 column
            // gives D7.
            Assert.Equal(address.parse("D7"), single.NewRelative(rowIndex.NewRowIndex(2), colIndex.NewColIndex(1)).toAddress(origin));
        }

        [Fact]
        public void ToListGivesOneCellOrTheWholeRectangleWhicheverCornerComesFirst()
        {
            address from = address.parse("A1");
            Assert.Equal(new[] { "B3" }, reference.toList(from).Invoke(reference.NewSingle(single.NewAbsolute(address.parse("B3")))).Select(a => a.ToString()));
            reference range = reference.NewRange(single.NewAbsolute(address.parse("B3")), single.NewRelative(rowIndex.NewRowIndex(0), colIndex.NewColIndex(0)));
            // The range is written from B3 back to the origin A1, which is a zero offset, yet the
            // list runs column by column from A1. The corners are therefore ordered before the
            // rectangle is filled.
            Assert.Equal(new[] { "A1", "A2", "A3", "B1", "B2", "B3" }, reference.toList(from).Invoke(range).Select(a => a.ToString()));
        }
    }
}
