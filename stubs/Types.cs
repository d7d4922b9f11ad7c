// Stand-in for MFC, ATL, the Windows API and the C runtime, which do not run here: the types that
// src/Module1.cs uses, laid out at the offsets it reads (32-bit handles, 8-byte pointers).
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Size = 128)]
internal struct CWnd
{
    [FieldOffset(32)] public int m_hWnd;
}

[StructLayout(LayoutKind.Sequential, Size = 168)]
internal unsafe struct CDialog
{
    // CDialog's message map: IDOK and IDCANCEL go to OnOK (vji) and OnCancel (vcw).
    private static readonly AFX_MSGMAP* messageMap = Module1.MessageMap(null,
        new AFX_MSGMAP_ENTRY { nMessage = 273u, nID = 1u, pfn = (delegate*<CDialog*, void>)&Module1.vji },
        new AFX_MSGMAP_ENTRY { nMessage = 273u, nID = 2u, pfn = (delegate*<CDialog*, void>)&Module1.vcw });

    internal static AFX_MSGMAP* GetThisMessageMap()
    {
        return messageMap;
    }
}

[StructLayout(LayoutKind.Sequential, Size = 128)] internal struct CListCtrl { }

[StructLayout(LayoutKind.Explicit, Size = 132)]
internal struct CToolBar
{
    [FieldOffset(128)] public uint m_nIDResource;
}

[StructLayout(LayoutKind.Sequential, Size = 216)] internal struct CFrameWnd { }

[StructLayout(LayoutKind.Sequential, Size = 216)]
internal unsafe struct CMDIFrameWnd
{
    private static readonly AFX_MSGMAP* messageMap = Module1.MessageMap(null);

    internal static AFX_MSGMAP* GetThisMessageMap()
    {
        return messageMap;
    }
}

internal unsafe struct CDataExchange
{
    public int m_bSaveAndValidate;
    public CWnd* m_pDlgWnd;
}

// What MFC's DDX and DDV functions throw when an exchange fails.
internal sealed class CUserException : Exception { }

internal unsafe struct AFX_MSGMAP
{
    public delegate*<AFX_MSGMAP*> pfnGetBaseMap;
    public AFX_MSGMAP_ENTRY* lpEntries;
}

// One handler: the message, its notification code and control id, and the function; the last
// entry of a map has no function.
internal unsafe struct AFX_MSGMAP_ENTRY
{
    public uint nMessage;
    public uint nCode;
    public uint nID;
    public void* pfn;
}

internal unsafe struct CRuntimeClass
{
    public sbyte* m_lpszClassName;
}

[StructLayout(LayoutKind.Explicit, Size = 80)]
internal unsafe struct tagOFNA
{
    [FieldOffset(28)] public sbyte* lpstrFile;
}

[StructLayout(LayoutKind.Explicit, Size = 248)]
internal struct CFileDialog
{
    [FieldOffset(168)] public tagOFNA m_ofn;
}

[StructLayout(LayoutKind.Explicit, Size = 12)]
internal struct CDC
{
    [FieldOffset(4)] public int m_hDC;
}

[StructLayout(LayoutKind.Explicit, Size = 8)]
internal struct CGdiObject
{
    [FieldOffset(4)] public int m_hObject;
}

namespace ATL
{
    // CStringT: the number of its text in the stand-in's string table, 0 for the empty string.
    internal struct ao
    {
        public int m_nText;
    }

    // CSimpleStringT, the base of CStringT.
    internal struct au
    {
        public int m_nText;
    }

    internal struct CTime
    {
        public long m_time;
    }

    internal struct CTimeSpan
    {
        public long m_timeSpan;
    }
}

// CList<HBITMAP>: the head at 4, the count at 12.
[StructLayout(LayoutKind.Explicit, Size = 24)]
internal unsafe struct yo
{
    [FieldOffset(4)] public CNode* m_pNodeHead;
    [FieldOffset(12)] public int m_nCount;
    [FieldOffset(16)] public CNode* m_pNodeTail;

    [StructLayout(LayoutKind.Explicit, Size = 16)]
    internal struct CNode
    {
        [FieldOffset(0)] public CNode* pNext;
        [FieldOffset(8)] public HBITMAP__* data;
    }
}

internal struct __POSITION { }

internal struct HBITMAP__
{
    public int unused;
}

// NMHDR as the 32-bit program lays it out; a notification's own fields follow at 12.
internal struct tagNMHDR
{
    public int hwndFrom;
    public int idFrom;
    public int code;
}

internal unsafe struct tagCREATESTRUCTA
{
    public sbyte* lpszClass;
}

internal struct _SECURITY_ATTRIBUTES { }

// The compare callback of LVM_SORTITEMS.
internal delegate int PFNLVCOMPARE(int lParam1, int lParam2, int lParamSort);
