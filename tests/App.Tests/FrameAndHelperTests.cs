/*
 * Exercises the program entry point, the main frame and wrapper routines over files, strings,
 * windows, GDI objects and lists. Most tests call a wrapper once where it should succeed and again
 * where it should fail, then compare the return codes, so each pair pins down both the success
 * value and the refusal. Objects come from zeroed memory through Host.New, and some controls are
 * reached at fixed byte offsets inside a dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using static Host;

public unsafe class FrameAndHelperTests
{
    [Fact]
    public void StartShowsTheFramesBaseClassAndWindow()
    {
        // Console output is redirected so the text Main prints can be matched. It is restored in
        // finally so later tests write to the real console even if Main throws.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Assert.Equal(0, Program.Main());
        }
        finally
        {
            Console.SetOut(console);
        }
        // The whole output must be one line: the base class name, a space, a positive number
        // without leading zeros, and a line break.
        Assert.Matches(@"^CMDIFrameWnd [1-9][0-9]*\r?\n$", output.ToString());
    }

    [Fact]
    public void MainFrameTimersAndBitmaps()
    {
        CMainFrame* frame = New<CMainFrame>();
        tagCREATESTRUCTA cs = default;
        // PreCreateWindow must accept the zeroed create structure and fill in a window class name.
        Assert.Equal(1, Module1.MainFrame_PreCreateWindow(frame, &cs));
        Assert.True(cs.lpszClass != null);
        int hWnd = Module1.Create((CWnd*)frame, Module1.MainFrame_GetMessageMap(frame), null);
        Module1.MainFrame_StartTimer57(frame);
        Module1.MainFrame_StartTimer59(frame);
        Module1.MainFrame_StartTimer61(frame);
        Module1.MainFrame_StartTimer63(frame);
        Module1.MainFrame_StartTimer67(frame);
        // KillTimer returns 1 only for a timer that is still set, so all five ids must be set on
        // the frame window after the five start calls.
        foreach (uint id in new[] { 57u, 59u, 61u, 63u, 67u })
        {
            Assert.Equal(1, Module1.KillTimer(hWnd, id));
        }

        yo* bitmaps = New<yo>();
        int[] handles = { Module1.CreateBitmap(8, 8, 1u, 1u, null), Module1.CreateBitmap(16, 16, 1u, 24u, null) };
        foreach (int handle in handles)
        {
            Module1.AddTail(bitmaps, handle);
        }
        // DeleteBitmaps must empty the list, leaving count 0 and no head position, and also delete
        // each bitmap, which is why DeleteObject then returns 0.
        Module1.MainFrame_DeleteBitmaps(frame, bitmaps);
        Assert.Equal(0, Module1.BitmapList_GetCount(bitmaps));
        Assert.True(Module1.BitmapList_GetHeadPosition(bitmaps) == null);
        foreach (int handle in handles)
        {
            Assert.Equal(0, Module1.DeleteObject(handle));
        }
    }

    [Fact]
    public void CreateCopyAndDeleteFiles()
    {
        // A fresh folder name for each run keeps the first CreateDirectory from meeting an
        // existing folder; the second call on the same path returns 0.
        string folder = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));
        Assert.Equal(1, Module1.CreateDirectory(Ansi(folder), null));
        Assert.Equal(0, Module1.CreateDirectory(Ansi(folder), null));
        string source = Path.Combine(folder, "a.txt");
        string target = Path.Combine(folder, "b.txt");
        File.WriteAllText(source, "cutting list");
        Assert.Equal(1, Module1.CopyFile(Ansi(source), Ansi(target), 1));
        Assert.Equal("cutting list", File.ReadAllText(target));
        // The third argument 1 makes CopyFile refuse an existing target, so copying again returns
        // 0.
        Assert.Equal(0, Module1.CopyFile(Ansi(source), Ansi(target), 1));
        Assert.Equal(1, Module1.DeleteFile(Ansi(target)));
        Assert.Equal(0, Module1.DeleteFile(Ansi(target)));
        Directory.Delete(folder, true);
    }

    [Fact]
    public void TextBuffersAndStringComparison()
    {
        a.adl* path = New<a.adl>();
        // 259 characters plus the terminator fit the path buffer, while 260 make CopyPathString
        // return 34 and leave an empty string.
        Assert.Equal(0, Module1.CopyPathString(path, Ansi(new string('p', 259))));
        Assert.Equal(259, new string((sbyte*)path).Length);
        Assert.Equal(34, Module1.CopyPathString(path, Ansi(new string('p', 260))));
        Assert.Equal("", new string((sbyte*)path));

        a.cg* buffer = New<a.cg>();
        // A count of 3 copies only "abc" from "abcdef"; a 600-character source with count 512
        // returns 34 and empties the buffer.
        Assert.Equal(0, Module1.CopyBufferString(buffer, Ansi("abcdef"), 3u));
        Assert.Equal("abc", new string((sbyte*)buffer));
        Assert.Equal(34, Module1.CopyBufferString(buffer, Ansi(new string('b', 600)), 512u));
        Assert.Equal("", new string((sbyte*)buffer));

        ATL.ao greater = default;
        ATL.ao less = default;
        Module1.SetString(&greater, "b");
        Module1.SetString(&less, "a");
        Assert.True(Module1.StringGreaterThan(&greater, &less));
        Assert.False(Module1.StringGreaterThan(&less, &greater));
    }

    [Fact]
    public void FocusDeviceContextAndListItems()
    {
        CLoadOrderDlg* dialog = Dialog<CLoadOrderDlg>(&Module1.LoadOrderDlg_GetMessageMap, &Module1.LoadOrderDlg_DoDataExchange);
        // The child control lives at offset 200 inside the dialog object, and GetFocusWindow must
        // map the focused handle back to that same object.
        CWnd* control = (CWnd*)((IntPtr)dialog + 200);
        Module1.SetFocus(control->m_hWnd);
        Assert.True(Module1.GetFocusWindow() == control);

        CDC* dc = Module1.Wnd_GetDC(control);
        Assert.Equal(1, Module1.Wnd_ReleaseDC(control, dc));
        // A device context releases only once: the second release returns 0.
        Assert.Equal(0, Module1.Wnd_ReleaseDC(control, dc));

        CListCtrl* list = (CListCtrl*)((IntPtr)dialog + 20336);
        Module1.InsertItem(Handle(list), 5);
        // With one item in the list, index 0 is valid and index 1 fails for both EnsureVisible and
        // SetItemData.
        Assert.Equal(1, Module1.ListCtrl_EnsureVisible(list, 0, 0));
        Assert.Equal(0, Module1.ListCtrl_EnsureVisible(list, 1, 0));
        Assert.Equal(1, Module1.ListCtrl_SetItemData(list, 0, 77u));
        Assert.Equal(77, Module1.GetItemData(Handle(list), 0));
        Assert.Equal(0, Module1.ListCtrl_SetItemData(list, 1, 78u));
    }

    [Fact]
    public void BitmapSizeFileDialogToolBarAndBitmapList()
    {
        CGdiObject bitmap = new CGdiObject { m_hObject = Module1.CreateBitmap(10, 4, 1u, 24u, null) };
        int* bm = stackalloc int[6];
        Assert.Equal(24, Module1.GdiObject_GetObject(&bitmap, 24, bm));
        // The 24-byte BITMAP layout gives width 10, height 4, and 30 bytes per row for 10 pixels
        // at 3 bytes each. The planes sit in the low 16 bits and the bits per pixel in the high 16
        // bits of one int.
        Assert.Equal(new[] { 10, 4, 30, 1 | 24 << 16 }, new[] { bm[1], bm[2], bm[3], bm[4] });

        CFileDialog* fileDialog = New<CFileDialog>();
        sbyte* fileName = Ansi("order.txt");
        fileDialog->m_ofn.lpstrFile = fileName;
        // GetStartPosition returns the lpstrFile pointer itself.
        Assert.True(Module1.FileDialog_GetStartPosition(fileDialog) == fileName);

        CToolBar toolBar = default;
        Assert.Equal(1, Module1.ToolBar_LoadToolBar(&toolBar, 128u));
        Assert.Equal(128u, toolBar.m_nIDResource);

        yo* bitmaps = New<yo>();
        Module1.AddTail(bitmaps, 11);
        Module1.AddTail(bitmaps, 12);
        List<int> walked = new List<int>();
        // GetNext returns the current element and advances the position, which becomes null after
        // the last one, so the walk yields the items in AddTail order.
        for (__POSITION* position = Module1.BitmapList_GetHeadPosition(bitmaps); position != null;)
        {
            walked.Add((int)*Module1.BitmapList_GetNext(bitmaps, &position));
        }
        Assert.Equal(new[] { 11, 12 }, walked);
        Assert.Equal(2, Module1.BitmapList_GetCount(bitmaps));
    }
}
