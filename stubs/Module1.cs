// Stand-in for MFC, ATL, the Windows API and the C runtime, which do not run here: the members that
// src/Module1.cs calls, each doing its plain work on the stand-in's own windows, strings, timers
// and GDI objects, and the few host calls that the start and the tests make where the user or the
// rest of the program would. Every handle and number comes from one counter starting at 1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

internal partial class Module1
{
    private sealed unsafe class Window
    {
        public void* pObject;
        public AFX_MSGMAP* pMessageMap;
        public void* pfnDoDataExchange;
        public string text = "";
        public int? result;
        public readonly Dictionary<int, int> controls = new Dictionary<int, int>();
        public readonly HashSet<uint> timers = new HashSet<uint>();
        public readonly List<int> items = new List<int>();
    }

    private static int nextHandle = 1;
    private static int focus;
    private static readonly Dictionary<int, Window> windows = new Dictionary<int, Window>();
    private static readonly Dictionary<int, int> deviceContexts = new Dictionary<int, int>();
    private static readonly Dictionary<int, int[]> bitmaps = new Dictionary<int, int[]>();
    private static readonly HashSet<uint> heap = new HashSet<uint>();
    private static readonly List<IntPtr> strings = new List<IntPtr> { Marshal.StringToHGlobalAnsi("") };
    unsafe private static readonly CRuntimeClass* dialogClass = RuntimeClass("CDialog");
    unsafe private static readonly CRuntimeClass* mdiFrameClass = RuntimeClass("CMDIFrameWnd");
    private static readonly IntPtr mdiFrameWindowClass = Marshal.StringToHGlobalAnsi("AfxMDIFrame");

    unsafe private static CRuntimeClass* RuntimeClass(string name)
    {
        CRuntimeClass* runtimeClass = (CRuntimeClass*)NativeMemory.AllocZeroed((nuint)sizeof(CRuntimeClass));
        runtimeClass->m_lpszClassName = (sbyte*)Marshal.StringToHGlobalAnsi(name);
        return runtimeClass;
    }

    /// <summary>
    /// BEGIN_MESSAGE_MAP ... END_MESSAGE_MAP: a map with its base map's function and its entries,
    /// closed by an empty entry.
    /// </summary>
    unsafe internal static AFX_MSGMAP* MessageMap(delegate*<AFX_MSGMAP*> pfnGetBaseMap, params AFX_MSGMAP_ENTRY[] entries)
    {
        AFX_MSGMAP_ENTRY* lpEntries = (AFX_MSGMAP_ENTRY*)NativeMemory.AllocZeroed((nuint)(entries.Length + 1), (nuint)sizeof(AFX_MSGMAP_ENTRY));
        entries.CopyTo(new Span<AFX_MSGMAP_ENTRY>(lpEntries, entries.Length));
        AFX_MSGMAP* map = (AFX_MSGMAP*)NativeMemory.AllocZeroed((nuint)sizeof(AFX_MSGMAP));
        map->pfnGetBaseMap = pfnGetBaseMap;
        map->lpEntries = lpEntries;
        return map;
    }

    /// <summary>
    /// CWnd::Create: a window for the object, with what MFC finds through its virtual functions (its
    /// message map and DoDataExchange). A dialog then shows its fields, as OnInitDialog does.
    /// Returns the window's handle, which the object holds at 32.
    /// </summary>
    unsafe internal static int Create(CWnd* pWnd, AFX_MSGMAP* pMessageMap, void* pfnDoDataExchange)
    {
        int hWnd = nextHandle++;
        windows[hWnd] = new Window { pObject = pWnd, pMessageMap = pMessageMap, pfnDoDataExchange = pfnDoDataExchange };
        pWnd->m_hWnd = hWnd;
        if (pfnDoDataExchange != null)
        {
            UpdateData(pWnd, 0);
        }
        return hWnd;
    }

    // DestroyWindow: the window and its controls are gone.
    internal static int DestroyWindow(int hWnd)
    {
        if (!windows.Remove(hWnd, out Window w))
        {
            return 0;
        }
        foreach (int hControl in w.controls.Values)
        {
            windows.Remove(hControl);
        }
        return 1;
    }

    // CWnd::UpdateData: runs DoDataExchange to show (0) or save (1) the fields; 0 when it fails.
    unsafe internal static int UpdateData(CWnd* pWnd, int bSaveAndValidate)
    {
        CDataExchange dx = new CDataExchange { m_bSaveAndValidate = bSaveAndValidate, m_pDlgWnd = pWnd };
        try
        {
            ((delegate*<CWnd*, CDataExchange*, void>)windows[pWnd->m_hWnd].pfnDoDataExchange)(pWnd, &dx);
            return 1;
        }
        catch (CUserException)
        {
            return 0;
        }
    }

    // GetDlgItem: the dialog's control with that id, made on first use as the dialog template would.
    internal static int GetDlgItem(int hDlg, int nIDDlgItem)
    {
        Window dialog = windows[hDlg];
        if (!dialog.controls.TryGetValue(nIDDlgItem, out int hControl))
        {
            hControl = nextHandle++;
            windows[hControl] = new Window();
            dialog.controls[nIDDlgItem] = hControl;
        }
        return hControl;
    }

    internal static string GetWindowTextA(int hWnd)
    {
        return windows[hWnd].text;
    }

    internal static int SetWindowTextA(int hWnd, string lpString)
    {
        windows[hWnd].text = lpString;
        return 1;
    }

    // DDX_Control: binds the dialog's control to the CWnd, which holds its handle at 32.
    unsafe internal static void DDX_Control(CDataExchange* pDX, int nIDC, CWnd* rControl)
    {
        if (rControl->m_hWnd == 0)
        {
            rControl->m_hWnd = GetDlgItem(pDX->m_pDlgWnd->m_hWnd, nIDC);
            windows[rControl->m_hWnd].pObject = rControl;
        }
    }

    // Shows the text in the control when loading; returns the control's text.
    unsafe private static string Exchange(CDataExchange* pDX, int nIDC, string text)
    {
        int hControl = GetDlgItem(pDX->m_pDlgWnd->m_hWnd, nIDC);
        if (pDX->m_bSaveAndValidate == 0)
        {
            SetWindowTextA(hControl, text);
        }
        return GetWindowTextA(hControl);
    }

    // DDX_Text for an int; text that is not a number fails the exchange.
    unsafe internal static void DDX_Text(CDataExchange* pDX, int nIDC, int* value)
    {
        string text = Exchange(pDX, nIDC, value->ToString(CultureInfo.InvariantCulture));
        if (pDX->m_bSaveAndValidate != 0)
        {
            *value = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number) ? number : throw new CUserException();
        }
    }

    // DDX_Text for a double, shown with 15 digits as MFC does.
    unsafe internal static void DDX_Text(CDataExchange* pDX, int nIDC, double* value)
    {
        string text = Exchange(pDX, nIDC, value->ToString("G15", CultureInfo.InvariantCulture));
        if (pDX->m_bSaveAndValidate != 0)
        {
            *value = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : throw new CUserException();
        }
    }

    // DDX_Text for a CString.
    unsafe internal static void DDX_Text(CDataExchange* pDX, int nIDC, ATL.ao* value)
    {
        string text = Exchange(pDX, nIDC, GetString(value));
        if (pDX->m_bSaveAndValidate != 0)
        {
            SetString(value, text);
        }
    }

    // DDX_CBString: the combo box's text, exchanged as DDX_Text does.
    unsafe internal static void DDX_CBString(CDataExchange* pDX, int nIDC, ATL.ao* value)
    {
        DDX_Text(pDX, nIDC, value);
    }

    // DDV_MaxChars: on saving, a text longer than nChars fails the exchange.
    unsafe internal static void DDV_MaxChars(CDataExchange* pDX, ATL.ao* value, int nChars)
    {
        if (pDX->m_bSaveAndValidate != 0 && GetString(value).Length > nChars)
        {
            throw new CUserException();
        }
    }

    // CSimpleStringT::SetString: the CString takes a new entry of the string table.
    unsafe internal static void SetString(ATL.ao* str, string text)
    {
        strings.Add(Marshal.StringToHGlobalAnsi(text));
        str->m_nText = strings.Count - 1;
    }

    unsafe internal static string GetString(ATL.ao* str)
    {
        return new string(vdv((ATL.au*)str));
    }

    // vdv: CString's operator LPCSTR.
    unsafe internal static sbyte* vdv(ATL.au* str)
    {
        return (sbyte*)strings[str->m_nText];
    }

    // vdc: CString::Compare, ordinal: below, at or above 0.
    unsafe internal static int vdc(ATL.ao* str, sbyte* psz)
    {
        return string.CompareOrdinal(GetString(str), new string(psz));
    }

    internal static uint SetTimer(int hWnd, uint nIDEvent, uint uElapse, int lpTimerFunc)
    {
        if (!windows.TryGetValue(hWnd, out Window w))
        {
            return 0u;
        }
        w.timers.Add(nIDEvent);
        return nIDEvent;
    }

    // KillTimer: 0 for an id that is not set.
    internal static int KillTimer(int hWnd, uint uIDEvent)
    {
        return windows.TryGetValue(hWnd, out Window w) && w.timers.Remove(uIDEvent) ? 1 : 0;
    }

    /// <summary>
    /// SendMessageA: a list control answers LVM_ENSUREVISIBLE; a program window hands WM_TIMER,
    /// WM_COMMAND and WM_NOTIFY to the handler that its message map, or a base map, registers.
    /// </summary>
    unsafe internal static int SendMessageA(int hWnd, uint Msg, uint wParam, nint lParam)
    {
        if (!windows.TryGetValue(hWnd, out Window w))
        {
            return 0;
        }
        AFX_MSGMAP_ENTRY* entry;
        switch (Msg)
        {
            case 4115u:
                return (int)wParam >= 0 && (int)wParam < w.items.Count ? 1 : 0;
            case 275u:
                if ((entry = FindEntry(w.pMessageMap, Msg, 0u, 0u)) != null)
                {
                    ((delegate*<void*, uint, void>)entry->pfn)(w.pObject, wParam);
                }
                return 0;
            case 273u:
                // The notification code is in the high word, the control id in the low word.
                if ((entry = FindEntry(w.pMessageMap, Msg, wParam >> 16, wParam & 0xFFFFu)) != null)
                {
                    ((delegate*<void*, void>)entry->pfn)(w.pObject);
                }
                return 0;
            case 78u:
                tagNMHDR* pNMHDR = (tagNMHDR*)lParam;
                int result = 0;
                if ((entry = FindEntry(w.pMessageMap, Msg, (uint)pNMHDR->code, (uint)pNMHDR->idFrom)) != null)
                {
                    ((delegate*<void*, tagNMHDR*, int*, void>)entry->pfn)(w.pObject, pNMHDR, &result);
                }
                return result;
        }
        return 0;
    }

    // SendMessageA with LVM_SORTITEMS: reorders the list's items by the callback on their data.
    internal static int SendMessageA(int hWnd, uint Msg, uint wParam, PFNLVCOMPARE lParam)
    {
        if (Msg != 4144u || !windows.TryGetValue(hWnd, out Window w))
        {
            return 0;
        }
        w.items.Sort((item1, item2) => lParam(item1, item2, (int)wParam));
        return 1;
    }

    unsafe private static AFX_MSGMAP_ENTRY* FindEntry(AFX_MSGMAP* map, uint nMessage, uint nCode, uint nID)
    {
        for (; map != null; map = map->pfnGetBaseMap == null ? null : map->pfnGetBaseMap())
        {
            for (AFX_MSGMAP_ENTRY* entry = map->lpEntries; entry->pfn != null; entry++)
            {
                if (entry->nMessage == nMessage && entry->nCode == nCode && entry->nID == nID)
                {
                    return entry;
                }
            }
        }
        return null;
    }

    // CListCtrl::InsertItem: an item with its data at the end of the list; returns its index.
    internal static int InsertItem(int hWnd, int lParam)
    {
        windows[hWnd].items.Add(lParam);
        return windows[hWnd].items.Count - 1;
    }

    internal static int GetItemData(int hWnd, int nItem)
    {
        return windows[hWnd].items[nItem];
    }

    // kmf: CListCtrl::SetItem; 0 for an item out of range, and LVIF_PARAM (4) sets its data.
    unsafe internal static int kmf(CListCtrl* b, int nItem, int nSubItem, uint nMask, int lpszItem, int nImage, uint nState, uint nStateMask, int lParam)
    {
        List<int> items = windows[((CWnd*)b)->m_hWnd].items;
        if (nItem < 0 || nItem >= items.Count)
        {
            return 0;
        }
        if ((nMask & 4u) != 0)
        {
            items[nItem] = lParam;
        }
        return 1;
    }

    internal static int GetFocus()
    {
        return focus;
    }

    internal static int SetFocus(int hWnd)
    {
        int previous = focus;
        focus = hWnd;
        return previous;
    }

    // vhr: CWnd::FromHandle: the bound CWnd, a temporary one for an unbound handle, null for 0.
    unsafe internal static CWnd* vhr(int hWnd)
    {
        if (hWnd == 0)
        {
            return null;
        }
        if (windows.TryGetValue(hWnd, out Window w) && w.pObject != null)
        {
            return (CWnd*)w.pObject;
        }
        CWnd* temporary = (CWnd*)NativeMemory.AllocZeroed((nuint)sizeof(CWnd));
        temporary->m_hWnd = hWnd;
        return temporary;
    }

    // GetDC: a DC that belongs to the window until ReleaseDC.
    internal static int GetDC(int hWnd)
    {
        int hDC = nextHandle++;
        deviceContexts[hDC] = hWnd;
        return hDC;
    }

    // ReleaseDC: 0 for a DC already released or got from another window.
    internal static int ReleaseDC(int hWnd, int hDC)
    {
        return deviceContexts.TryGetValue(hDC, out int owner) && owner == hWnd && deviceContexts.Remove(hDC) ? 1 : 0;
    }

    // vjw: CDC::FromHandle.
    unsafe internal static CDC* vjw(int hDC)
    {
        CDC* dc = (CDC*)NativeMemory.AllocZeroed((nuint)sizeof(CDC));
        dc->m_hDC = hDC;
        return dc;
    }

    unsafe internal static int CreateBitmap(int nWidth, int nHeight, uint nPlanes, uint nBitCount, void* lpBits)
    {
        int hBitmap = nextHandle++;
        bitmaps[hBitmap] = new[] { nWidth, nHeight, (int)nPlanes, (int)nBitCount };
        return hBitmap;
    }

    /// <summary>
    /// GetObjectA: a bitmap's 32-bit BITMAP (type, width, height, bytes a row rounded to a word,
    /// planes and bits a pixel as words, no bits), at most nCount bytes of it. Returns the bytes
    /// copied, 0 for an unknown handle.
    /// </summary>
    unsafe internal static int GetObjectA(int h, int nCount, void* lpObject)
    {
        if (!bitmaps.TryGetValue(h, out int[] bitmap))
        {
            return 0;
        }
        int* bm = stackalloc int[] { 0, bitmap[0], bitmap[1], (bitmap[0] * bitmap[3] + 15) / 16 * 2, bitmap[2] | bitmap[3] << 16, 0 };
        int copied = Math.Min(nCount, 24);
        Buffer.MemoryCopy(bm, lpObject, copied, copied);
        return copied;
    }

    internal static int DeleteObject(int ho)
    {
        return bitmaps.Remove(ho) ? 1 : 0;
    }

    // CreateDirectoryA: 0 when the folder (or a file of that name) exists or its parent does not.
    unsafe internal static int CreateDirectoryA(sbyte* lpPathName, _SECURITY_ATTRIBUTES* lpSecurityAttributes)
    {
        string path = new string(lpPathName);
        if (Directory.Exists(path) || File.Exists(path) || !Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(path))))
        {
            return 0;
        }
        Directory.CreateDirectory(path);
        return 1;
    }

    unsafe internal static int DeleteFileA(sbyte* lpFileName)
    {
        string path = new string(lpFileName);
        if (!File.Exists(path))
        {
            return 0;
        }
        File.Delete(path);
        return 1;
    }

    unsafe internal static int CopyFileA(sbyte* lpExistingFileName, sbyte* lpNewFileName, int bFailIfExists)
    {
        string source = new string(lpExistingFileName);
        string target = new string(lpNewFileName);
        if (!File.Exists(source) || (bFailIfExists != 0 && File.Exists(target)))
        {
            return 0;
        }
        File.Copy(source, target, true);
        return 1;
    }

    unsafe internal static int strcpy_s(sbyte* _Destination, uint _SizeInBytes, sbyte* _Source)
    {
        return strncpy_s(_Destination, _SizeInBytes, _Source, uint.MaxValue);
    }

    // strncpy_s: at most _Count characters and the terminator; when they do not fit, the
    // destination is left empty and ERANGE (34) is returned.
    unsafe internal static int strncpy_s(sbyte* _Destination, uint _SizeInBytes, sbyte* _Source, uint _Count)
    {
        uint length = 0u;
        while (length < _Count && _Source[length] != 0)
        {
            length++;
        }
        if (length >= _SizeInBytes)
        {
            *_Destination = 0;
            return 34;
        }
        Buffer.MemoryCopy(_Source, _Destination, _SizeInBytes, length);
        _Destination[length] = 0;
        return 0;
    }

    // operator new: a number for a block of size bytes.
    internal static uint @new(uint size)
    {
        uint block = (uint)nextHandle++;
        heap.Add(block);
        return block;
    }

    // operator delete: freeing a number that is not live is a fault, as the debug heap reports it.
    internal static void delete(uint block, uint size)
    {
        if (!heap.Remove(block))
        {
            throw new InvalidOperationException("delete of a block that is not allocated: " + block);
        }
    }

    // vcz: CWnd::OnTimer, which calls Default.
    unsafe internal static void vcz(CWnd* b)
    {
        vjp(b);
    }

    // vjp: CWnd::Default: DefWindowProc's 0.
    unsafe internal static int vjp(CWnd* b)
    {
        return 0;
    }

    // vji: CDialog::OnOK: UpdateData(TRUE), and when that succeeds EndDialog(IDOK).
    unsafe internal static void vji(CDialog* b)
    {
        if (UpdateData((CWnd*)b, 1) != 0)
        {
            EndDialog(((CWnd*)b)->m_hWnd, 1);
        }
    }

    // vcw: CDialog::OnCancel: EndDialog(IDCANCEL).
    unsafe internal static void vcw(CDialog* b)
    {
        EndDialog(((CWnd*)b)->m_hWnd, 2);
    }

    internal static int EndDialog(int hDlg, int nResult)
    {
        windows[hDlg].result = nResult;
        return 1;
    }

    // The result that the dialog ended with; null while it is open.
    internal static int? GetDialogResult(int hDlg)
    {
        return windows[hDlg].result;
    }

    // vet: RUNTIME_CLASS(CDialog).
    unsafe internal static CRuntimeClass* vet()
    {
        return dialogClass;
    }

    // vks: RUNTIME_CLASS(CMDIFrameWnd).
    unsafe internal static CRuntimeClass* vks()
    {
        return mdiFrameClass;
    }

    // vkh: CMDIFrameWnd::PreCreateWindow: the MDI frame's window class when none is given.
    unsafe internal static int vkh(CMDIFrameWnd* b, tagCREATESTRUCTA* cs)
    {
        if (cs->lpszClass == null)
        {
            cs->lpszClass = (sbyte*)mdiFrameWindowClass;
        }
        return 1;
    }

    // vfd: CFrameWnd::AssertValid: the frame's handle is 0 or a live window.
    unsafe internal static void vfd(CFrameWnd* b)
    {
        int hWnd = ((CWnd*)b)->m_hWnd;
        if (hWnd != 0 && !windows.ContainsKey(hWnd))
        {
            throw new InvalidOperationException("the frame's window is not a live window: " + hWnd);
        }
    }

    // vfg: the same check, reached from CMDIFrameWnd.
    unsafe internal static void vfg(CFrameWnd* b)
    {
        vfd(b);
    }

    // CList::AddTail.
    unsafe internal static void AddTail(yo* b, int hBitmap)
    {
        yo.CNode* node = (yo.CNode*)NativeMemory.AllocZeroed((nuint)sizeof(yo.CNode));
        node->data = (HBITMAP__*)hBitmap;
        if (b->m_pNodeTail == null)
        {
            b->m_pNodeHead = node;
        }
        else
        {
            b->m_pNodeTail->pNext = node;
        }
        b->m_pNodeTail = node;
        b->m_nCount++;
    }

    // mid: CList::RemoveAll: frees every node; the count becomes 0.
    unsafe internal static void mid(yo* b)
    {
        while (b->m_pNodeHead != null)
        {
            yo.CNode* node = b->m_pNodeHead;
            b->m_pNodeHead = node->pNext;
            NativeMemory.Free(node);
        }
        b->m_pNodeTail = null;
        b->m_nCount = 0;
    }

    // vjs: CFileDialog::GetOFN.
    unsafe internal static tagOFNA* vjs(CFileDialog* b)
    {
        return &b->m_ofn;
    }

    // oiq: CToolBar::LoadToolBar: keeps the id of a MAKEINTRESOURCE name; 0 for any other name.
    unsafe internal static int oiq(CToolBar* b, sbyte* lpszResourceName)
    {
        if ((nuint)lpszResourceName >> 16 != 0)
        {
            return 0;
        }
        b->m_nIDResource = (uint)(nuint)lpszResourceName;
        return 1;
    }
}
