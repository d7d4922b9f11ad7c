/*
 * Drives the application's dialogs the way a user would, through the Host helpers. Each test
 * builds a dialog with its message map and data-exchange routine, writes member fields at fixed
 * byte offsets, then sends window messages or calls UpdateData. It then checks the control text or
 * the members. UpdateData with 0 copies members into controls and with 1 copies control text back
 * into members, so a round trip checks both directions. Dialog results show whether OK or Cancel
 * ended a dialog.
 */
using System.Globalization;
using System.Linq;
using Xunit;
using static Host;

public unsafe class DialogTests
{
    [Fact]
    public void LabourPricesGoIntoTheControlsAndBack()
    {
        CLabourPxUpdateExtDlg* dialog = Dialog<CLabourPxUpdateExtDlg>(&Module1.LabourPxUpdateExtDlg_GetMessageMap, &Module1.LabourPxUpdateExtDlg_DoDataExchange);
        for (int i = 0; i < 11; i++)
        {
            // Eleven doubles sit back to back, 8 bytes apart, from offset 216; for example i = 3
            // writes 3.5 at offset 240, which control 1737 must show after the first UpdateData.
            At<double>(dialog, 216 + 8 * i) = i + 0.5;
        }
        // Direction 0 copies the members into the edit controls, and the call returns 1 when the
        // exchange succeeds.
        Assert.Equal(1, Module1.UpdateData((CWnd*)dialog, 0));
        for (int i = 0; i < 11; i++)
        {
            Assert.Equal((i + 0.5).ToString(CultureInfo.InvariantCulture), Text(dialog, 1734 + i));
            // Each control gets a new whole number, so UpdateData(1) must parse the typed text and
            // overwrite every member; for example control 1737 turns the member at 240 into 6.
            Type(dialog, 1734 + i, (i * 2).ToString(CultureInfo.InvariantCulture));
        }
        Assert.Equal(1, Module1.UpdateData((CWnd*)dialog, 1));
        for (int i = 0; i < 11; i++)
        {
            Assert.Equal(i * 2, At<double>(dialog, 216 + 8 * i));
        }
    }

    // Timer 50 shows the fields, focuses the category combo and is killed; timer 51 goes to the
    // default handler and stays set.
    private static void SendTimers(void* dialog)
    {
        // Both timers are set first, so KillTimer later shows whether each one is still set: 0
        // means the dialog already removed it, 1 means it is still set.
        int hWnd = Handle(dialog);
        Module1.SetTimer(hWnd, 50u, 1u, 0);
        Module1.SetTimer(hWnd, 51u, 1u, 0);
        // Message 275 is WM_TIMER with the timer id as wParam; the dialog handles id 50 itself.
        Module1.SendMessageA(hWnd, 275u, 50u, 0);
        Assert.Equal(Module1.GetDlgItem(hWnd, 1142), Module1.GetFocus());
        Assert.Equal(0, Module1.KillTimer(hWnd, 50u));
        Module1.SendMessageA(hWnd, 275u, 51u, 0);
        Assert.Equal(1, Module1.KillTimer(hWnd, 51u));
    }

    [Fact]
    public void LengthAdjustmentFieldsAndTimer50()
    {
        CLengthAdjOnLenRuleCategoryDlg* dialog = Dialog<CLengthAdjOnLenRuleCategoryDlg>(&Module1.LengthAdjOnLenRuleCategoryDlg_GetMessageMap, &Module1.LengthAdjOnLenRuleCategoryDlg_DoDataExchange);
        // The values are written after the dialog exists, so the text checked below must come from
        // the timer messages in SendTimers.
        At<int>(dialog, 828) = 12;
        At<double>(dialog, 832) = 2.5;
        SendTimers(dialog);
        Assert.Equal("12", Text(dialog, 1121));
        Assert.Equal("2.5", Text(dialog, 1479));

        // Combo 1142 and controls 1534 and 1262 feed the strings at 816, 820 and 824 in that
        // order; typing "3" into 1121 replaces the 12 written earlier.
        Type(dialog, 1142, "Frames");
        Type(dialog, 1534, "Outer");
        Type(dialog, 1262, "Trim");
        Type(dialog, 1121, "3");
        Assert.Equal(1, Module1.UpdateData((CWnd*)dialog, 1));
        Assert.Equal(new[] { "Frames", "Outer", "Trim" }, new[] { String(dialog, 816), String(dialog, 820), String(dialog, 824) });
        Assert.Equal(3, At<int>(dialog, 828));
    }

    [Fact]
    public void LengthRuleFieldsAndTimer50()
    {
        CLengthRuleCategoryDlg* dialog = Dialog<CLengthRuleCategoryDlg>(&Module1.LengthRuleCategoryDlg_GetMessageMap, &Module1.LengthRuleCategoryDlg_DoDataExchange);
        // This dialog lays its members out differently: the ints at 820, 828 and 832 show in 1118,
        // 1500 and 1479, while the strings read back land at 816, 824 and 836.
        At<int>(dialog, 820) = 4;
        At<int>(dialog, 828) = 5;
        At<int>(dialog, 832) = 6;
        SendTimers(dialog);
        Assert.Equal(new[] { "4", "5", "6" }, new[] { Text(dialog, 1118), Text(dialog, 1500), Text(dialog, 1479) });

        Type(dialog, 1142, "Sashes");
        Type(dialog, 1534, "Inner");
        Type(dialog, 1262, "Bead");
        Type(dialog, 1500, "9");
        Assert.Equal(1, Module1.UpdateData((CWnd*)dialog, 1));
        Assert.Equal(new[] { "Sashes", "Inner", "Bead" }, new[] { String(dialog, 816), String(dialog, 824), String(dialog, 836) });
        Assert.Equal(9, At<int>(dialog, 828));
    }

    [Fact]
    public void LoadOkKeepsTheChoiceAndCancelEnds()
    {
        CLoadDlg* dialog = Dialog<CLoadDlg>(&Module1.LoadDlg_GetMessageMap, &Module1.LoadDlg_DoDataExchange);
        Type(dialog, 1011, "Job 42");
        // Message 273 is WM_COMMAND and id 1 is OK, which closes the dialog with result 1 and
        // keeps the edit text in the string at 296.
        Module1.SendMessageA(Handle(dialog), 273u, 1u, 0);
        Assert.Equal(1, Module1.GetDialogResult(Handle(dialog)));
        Assert.Equal("Job 42", String(dialog, 296));

        CLoadDlg* cancelled = Dialog<CLoadDlg>(&Module1.LoadDlg_GetMessageMap, &Module1.LoadDlg_DoDataExchange);
        Module1.SendMessageA(Handle(cancelled), 273u, 2u, 0);
        Assert.Equal(2, Module1.GetDialogResult(Handle(cancelled)));
    }

    [Fact]
    public void LoadOrderHeaderClickSortsAndOkFreesTheItems()
    {
        Module1.elz = 0;
        CLoadOrderDlg* dialog = Dialog<CLoadOrderDlg>(&Module1.LoadOrderDlg_GetMessageMap, &Module1.LoadOrderDlg_DoDataExchange);
        int hList = At<int>(dialog, 20368);
        uint[] items = { Module1.@new(8u), Module1.@new(8u), Module1.@new(8u) };
        // The dialog holds a count at 332 and an array of item pointers from 336, 4 bytes each,
        // which it frees on OK.
        At<int>(dialog, 332) = items.Length;
        for (int i = 0; i < items.Length; i++)
        {
            At<uint>(dialog, 336 + 4 * i) = items[i];
        }
        // Inserting in the order 1, 2, 0 leaves the list unsorted, so a matching order after a
        // click can only come from sorting.
        foreach (int i in new[] { 1, 2, 0 })
        {
            Module1.InsertItem(hList, (int)items[i]);
        }
        int[] ascending = items.Select(item => (int)item).ToArray();

        // An NMHEADER from the header (id 0): HDN_ITEMCLICKA and the clicked column.
        int* header = stackalloc int[] { 0, 0, -302, 2 };
        // A first click on column 2 and a click on column 0 both give ascending item data, and a
        // second click on column 2 reverses it. Clicking the same column again flips the order,
        // while another column starts ascending.
        foreach ((int column, int[] order) in new[] { (2, ascending), (0, ascending), (2, ascending.Reverse().ToArray()) })
        {
            header[3] = column;
            // Message 78 is WM_NOTIFY, with lParam pointing at the header block above.
            Module1.SendMessageA(Handle(dialog), 78u, 0u, (nint)header);
            Assert.Equal(order, Enumerable.Range(0, 3).Select(i => Module1.GetItemData(hList, i)));
        }

        Module1.SendMessageA(Handle(dialog), 273u, 1u, 0);
        Assert.Equal(1, Module1.GetDialogResult(Handle(dialog)));
        // After OK the dialog has already freed every item, so deleting one again must throw.
        foreach (uint item in items)
        {
            Assert.Throws<System.InvalidOperationException>(() => Module1.delete(item, 8u));
        }
        // Freeing again after OK must finish without throwing.
        Module1.LoadOrderDlg_FreeItems(dialog);
    }

    [Fact]
    public void LogonIdTakesAtMostThreeCharacters()
    {
        CLogonIdDlg* dialog = Dialog<CLogonIdDlg>(&Module1.LogonIdDlg_GetMessageMap, &Module1.LogonIdDlg_DoDataExchange);
        // Four characters exceed the limit, so OK is refused and the dialog result stays null,
        // which means the dialog has not ended.
        Type(dialog, 1624, "ABCD");
        Module1.SendMessageA(Handle(dialog), 273u, 1u, 0);
        Assert.Null(Module1.GetDialogResult(Handle(dialog)));
        Type(dialog, 1624, "ABC");
        Module1.SendMessageA(Handle(dialog), 273u, 1u, 0);
        Assert.Equal(1, Module1.GetDialogResult(Handle(dialog)));
        Assert.Equal("ABC", String(dialog, 168));
    }

    [Fact]
    public void MaterialColourFieldsBothWays()
    {
        CMatColourDlg* dialog = Dialog<CMatColourDlg>(&Module1.MatColourDlg_GetMessageMap, &Module1.MatColourDlg_DoDataExchange);
        // Controls 1592, 1593 and 1595 map to the strings at 304, 308 and 324, and 1594 maps to
        // the double at 312, so "1.5" is parsed as a number.
        int[] ids = { 1592, 1593, 1594, 1595 };
        string[] texts = { "White", "RAL 9010", "1.5", "Gloss" };
        for (int i = 0; i < ids.Length; i++)
        {
            Type(dialog, ids[i], texts[i]);
        }
        Assert.Equal(1, Module1.UpdateData((CWnd*)dialog, 1));
        Assert.Equal(1.5, At<double>(dialog, 312));
        Assert.Equal(new[] { "White", "RAL 9010", "Gloss" }, new[] { String(dialog, 304), String(dialog, 308), String(dialog, 324) });
        // Blanking every control before UpdateData(0) shows that the text checked afterwards was
        // written back from the members, with 1.5 formatted as "1.5" again.
        foreach (int id in ids)
        {
            Type(dialog, id, "");
        }
        Assert.Equal(1, Module1.UpdateData((CWnd*)dialog, 0));
        Assert.Equal(texts, ids.Select(id => Text(dialog, id)));
    }
}
