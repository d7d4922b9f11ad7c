/*
 * Checks Module1's main-frame calculations by writing fields into objects at byte offsets through
 * Host's New and At, then asserting the results. The tests cover glass and sash heights for
 * several systems, splitting lengths to a bar and packing them onto bars, a length status check,
 * rounding, line-break replacement, and the time helpers.
 */
using System.Linq;
using Xunit;
using static Host;

public unsafe class CalculationTests
{
    [Fact]
    public void GlassAndSashSizes()
    {
        CFoldingDoorSystemObject* door = New<CFoldingDoorSystemObject>();
        At<int>(door, 188) = 10;
        At<int>(door, 192) = 20;
        At<double>(door, 1560) = 70;
        At<double>(door, 32) = 5;
        At<double>(door, 1568) = 90;
        At<double>(door, 40) = 5;
        At<double>(door, 72) = 8;
        At<double>(door, 1576) = 40;
        double glass = Module1.MainFrame_FoldingDoorGlassHeight(null, 2100, door);
        // 1936 is 2100 − 10 − 20 − 65 − 85 + 16, built from the same terms as the two asserts
        // below it.
        Assert.Equal(1936, glass);
        // Turning that glass back into a sash gives 2080, which is 20 below the 2100 the test
        // started from.
        Assert.Equal(2080, Module1.MainFrame_FoldingDoorSashFromGlass(null, glass, door));
        Assert.Equal(1000 - 10 - 65 - 20 + 16, Module1.MainFrame_FoldingDoorTopGlassHeight(null, 1000, door));
        Assert.Equal(800 - 20 - 85 - 20 + 16, Module1.MainFrame_FoldingDoorBottomGlassHeight(null, 800, door));

        // Secondary glazing and patio read the same offsets.
        CSecGlzSystemObject* secGlz = New<CSecGlzSystemObject>();
        foreach ((int offset, double value) in new[] { (184, 10d), (192, 20d), (1008, 70d), (24, 5d), (1016, 90d), (32, 7d), (64, 8d) })
        {
            At<double>(secGlz, offset) = value;
        }
        Assert.Equal(2100 - 30 + 5 + 7, Module1.MainFrame_SecGlzSashFromGlass(null, Module1.MainFrame_SecGlzGlassHeight(null, 2100, secGlz), secGlz));
        // Both structs are 1024 bytes, so the cast reads the secondary glazing values in place.
        CPatioSystemObject* patio = (CPatioSystemObject*)secGlz;
        Assert.Equal(2100 - 30 - 65 - 83 + 16, Module1.MainFrame_PatioGlassHeight(null, 2100, patio));
        Assert.Equal(2100 - 30 + 16, Module1.MainFrame_PatioSashHeight(null, 2100, patio));

        CVerSldrSystemObject* slider = New<CVerSldrSystemObject>();
        At<double>(slider, 208) = 30;
        At<double>(slider, 216) = 30;
        At<double>(slider, 376) = 40;
        At<double>(slider, 552) = 40;
        At<double>(slider, 544) = 60;
        Assert.Equal(900, Module1.MainFrame_VerSldrGlassHeight(null, 2000, slider));
        Assert.Equal(1000, Module1.MainFrame_VerSldrMeetingRailHeight(null, 2000, slider));
    }

    /// <summary>
    /// Cutting(2000, 15000) writes 2 at 4, 2000 at 8 and 15000 at 12, and Lengths reads the same
    /// layout back.
    /// </summary>
    private static CCuttingObject* Cutting(params int[] lengths)
    {
        CCuttingObject* cutting = New<CCuttingObject>();
        At<int>(cutting, 4) = lengths.Length;
        for (int i = 0; i < lengths.Length; i++)
        {
            At<int>(cutting, 8 + 4 * i) = lengths[i];
        }
        return cutting;
    }

    private static int[] Lengths(CCuttingObject* cutting)
    {
        return Enumerable.Range(0, At<int>(cutting, 4)).Select(i => At<int>(cutting, 8 + 4 * i)).ToArray();
    }

    [Fact]
    public void SplitAndSortLengths()
    {
        CCuttingObject* cutting = Cutting(2000, 15000);
        Module1.MainFrame_SplitAndSortLengths(null, 6000, cutting, 0);
        // 15000 gives two full 6000 bars with 3000 left over, and all four lengths come out
        // longest first.
        Assert.Equal(new[] { 6000, 6000, 3000, 2000 }, Lengths(cutting));
    }

    [Fact]
    public void SplitRulesCutFullBarsAndReplacementBar()
    {
        // Without the flag at 280112, 9000 splits into equal halves; with the flag set to 1, it
        // becomes a full 6000 bar and the 3000 rest.
        CCuttingObject* halves = Cutting(9000);
        Module1.MainFrame_SplitAndSortLengths(null, 6000, halves, 0);
        Assert.Equal(new[] { 4500, 4500 }, Lengths(halves));

        CCuttingObject* fullBars = Cutting(9000);
        At<int>(fullBars, 280112) = 1;
        Module1.MainFrame_SplitAndSortLengths(null, 6000, fullBars, 0);
        Assert.Equal(new[] { 6000, 3000 }, Lengths(fullBars));

        // A length that fits the replacement bar stays whole; a longer one is still split.
        CCuttingObject* replaced = Cutting(9000, 12000);
        Module1.MainFrame_SplitAndSortLengths(null, 6000, replaced, 10000);
        Assert.Equal(new[] { 9000, 6000, 6000 }, Lengths(replaced));
    }

    [Fact]
    public void FitLengthsToBar()
    {
        int* lengths = stackalloc int[] { 4000, 2500, 1500 };
        // 4000 + 2500 = 6500 is more than the 6000 bar, so 1500 moves up beside 4000 and 500 is
        // left spare; the array is reordered in place.
        Assert.Equal(500, Module1.MainFrame_FitLengthsToBar(null, 6000, 0, 3, lengths));
        Assert.Equal(new[] { 4000, 1500, 2500 }, new[] { lengths[0], lengths[1], lengths[2] });
    }

    [Fact]
    public void FillBarReturnsTheLengthThatStartsTheNextBar()
    {
        CCuttingObject* moved = Cutting(4000, 2500, 1500);
        // 4000 + 1500 = 5500, so 1500 moves to index 1, and 2500 at index 2 starts the next bar.
        Assert.Equal(2, Module1.MainFrame_FillBar(null, 0, 6000, moved));
        Assert.Equal(new[] { 4000, 1500, 2500 }, Lengths(moved));
        // 4000 + 2500 is more than the bar, so index 1 starts the next one; 4000 + 2000 fills 6000
        // exactly, so the answer is 2, the count.
        Assert.Equal(1, Module1.MainFrame_FillBar(null, 0, 6000, Cutting(4000, 2500)));
        Assert.Equal(2, Module1.MainFrame_FillBar(null, 0, 6000, Cutting(4000, 2000)));
    }

    [Fact]
    public void ArrangeLengthsOnBars()
    {
        // 4000 finds nothing after it and opens a new bar, in which 1500 then moves before 3000.
        CCuttingObject* cutting = Cutting(5000, 4000, 3000, 1500, 900);
        Module1.MainFrame_ArrangeLengthsOnBars(null, 6000, cutting);
        // The bars hold 5000 + 900 = 5900, 4000 + 1500 = 5500, and 3000.
        Assert.Equal(new[] { 5000, 900, 4000, 1500, 3000 }, Lengths(cutting));
    }

    [Fact]
    public void LengthStatusPassesOnlyForStatus0Or9WithASecondPassEntry()
    {
        CT9Object* t9 = New<CT9Object>();
        // The count of 2 goes at 36; entry 0 gets 2 at +108 and 7 at +124, and entry 1 gets 2 at
        // +112 and 7 at +128.
        At<int>(t9, 36) = 2;
        At<int>(t9, 324252) = 2;
        At<int>(t9, 324268) = 7;
        At<int>(t9, 324256 + 208) = 2;
        At<int>(t9, 324272 + 208) = 7;
        // Each case sets the status at the start of both entries; (3, 0) and (0, 3) fail because
        // one status is neither 0 nor 9.
        foreach ((int first, int second, int passes) in new[] { (0, 9, 1), (9, 0, 1), (3, 0, 0), (0, 3, 0) })
        {
            At<int>(t9, 324144) = first;
            At<int>(t9, 324144 + 208) = second;
            Assert.Equal(passes, Module1.MainFrame_CheckLengthStatus(null, 7, t9));
        }
        // Both statuses are now 0, yet clearing entry 1's field at +112 makes the check fail.
        At<int>(t9, 324144 + 208) = 0;
        At<int>(t9, 324256 + 208) = 0;
        Assert.Equal(0, Module1.MainFrame_CheckLengthStatus(null, 7, t9));
    }

    [Fact]
    public void RoundingAndLineBreaks()
    {
        Assert.Equal(1.24, Module1.MainFrame_RoundToPrecision(null, 1.236, 2), 10);
        Assert.Equal(-1.23, Module1.MainFrame_RoundToPrecision(null, -1.236, 2), 10);
        sbyte* text = Ansi("a\r\nb\rc\nd\r\n");
        Module1.MainFrame_ReplaceLineBreaks(null, text);
        // Only CR LF pairs become a comma and a space, while a lone CR or LF stays; because two
        // bytes replace two, the text changes in place.
        Assert.Equal("a, b\rc\nd, ", new string(text));
    }

    [Fact]
    public void TimeSpanAndNewTime()
    {
        ATL.CTimeSpan span;
        // 1 day, 2 hours, 3 minutes and 4 seconds come to 86400 + 7200 + 180 + 4 = 93784 seconds.
        Assert.Equal(93784, Module1.TimeSpan_GetTimeSpan(Module1.TimeSpan_Construct(&span, 1, 2, 3, 4)));
        ATL.CTime time = new ATL.CTime { m_time = 5 };
        Assert.Equal(0, Module1.Time_Construct(&time)->m_time);
    }
}
