/*
 * Builds the MFC-style message maps of several dialogs and the main frame once, during static
 * initialization, and returns each one from an accessor that takes no arguments. Each map points
 * to its base map's function, so a lookup that misses these entries goes on to CDialog's or
 * CMDIFrameWnd's map. The load order list sorts through ema, in the direction that elz holds.
 */
using System;

internal partial class Module1
{
    /// <summary>
    /// The load order list's sort direction: ascending while 1, descending while 0.
    /// </summary>
    internal static int elz;

    /// <summary>
    /// With no entries of its own, this dialog's IDOK and IDCANCEL reach CDialog's OnOK and
    /// OnCancel through the base map.
    /// </summary>
    unsafe private static readonly AFX_MSGMAP* labourPxUpdateExtDlgMessageMap = MessageMap(&CDialog.GetThisMessageMap);

    /// <summary>
    /// Code 0 and id 0 are what a WM_TIMER lookup asks for, so this one entry takes every timer id,
    /// which arrives as the handler's uint.
    /// </summary>
    unsafe private static readonly AFX_MSGMAP* lengthAdjOnLenRuleCategoryDlgMessageMap = MessageMap(&CDialog.GetThisMessageMap,
        new AFX_MSGMAP_ENTRY { nMessage = 275u, pfn = (delegate*<CLengthAdjOnLenRuleCategoryDlg*, uint, void>)&LengthAdjOnLenRuleCategoryDlg_OnTimer });

    unsafe private static readonly AFX_MSGMAP* lengthRuleCategoryDlgMessageMap = MessageMap(&CDialog.GetThisMessageMap,
        new AFX_MSGMAP_ENTRY { nMessage = 275u, pfn = (delegate*<CLengthRuleCategoryDlg*, uint, void>)&LengthRuleCategoryDlg_OnTimer });

    /// <summary>
    /// These entries are found before CDialog's, so they replace its OK and Cancel handling for
    /// this dialog; both need notification code 0 in the high word of wParam.
    /// </summary>
    unsafe private static readonly AFX_MSGMAP* loadDlgMessageMap = MessageMap(&CDialog.GetThisMessageMap,
        new AFX_MSGMAP_ENTRY { nMessage = 273u, nID = 1u, pfn = (delegate*<CLoadDlg*, void>)&LoadDlg_OnOK },
        new AFX_MSGMAP_ENTRY { nMessage = 273u, nID = 2u, pfn = (delegate*<CLoadDlg*, void>)&LoadDlg_OnCancel });

    // HDN_ITEMCLICKA (-302) from the list's header, whose id is 0.
    unsafe private static readonly AFX_MSGMAP* loadOrderDlgMessageMap = MessageMap(&CDialog.GetThisMessageMap,
        new AFX_MSGMAP_ENTRY { nMessage = 273u, nID = 1u, pfn = (delegate*<CLoadOrderDlg*, void>)&LoadOrderDlg_OnOK },
        new AFX_MSGMAP_ENTRY { nMessage = 78u, nCode = unchecked((uint)-302), pfn = (delegate*<CLoadOrderDlg*, tagNMHDR*, int*, void>)&LoadOrderDlg_OnListNotify });

    unsafe private static readonly AFX_MSGMAP* logonIdDlgMessageMap = MessageMap(&CDialog.GetThisMessageMap);

    /// <summary>
    /// CMDIFrameWnd's map has no entries and no base, so no message to the main frame finds a
    /// handler.
    /// </summary>
    unsafe private static readonly AFX_MSGMAP* mainFrameMessageMap = MessageMap(&CMDIFrameWnd.GetThisMessageMap);

    unsafe private static readonly AFX_MSGMAP* matColourDlgMessageMap = MessageMap(&CDialog.GetThisMessageMap);

    unsafe internal static AFX_MSGMAP* nvz()
    {
        return labourPxUpdateExtDlgMessageMap;
    }

    unsafe internal static AFX_MSGMAP* nwi()
    {
        return lengthAdjOnLenRuleCategoryDlgMessageMap;
    }

    unsafe internal static AFX_MSGMAP* nxh()
    {
        return lengthRuleCategoryDlgMessageMap;
    }

    unsafe internal static AFX_MSGMAP* nyh()
    {
        return loadDlgMessageMap;
    }

    unsafe internal static AFX_MSGMAP* nyq()
    {
        return loadOrderDlgMessageMap;
    }

    unsafe internal static AFX_MSGMAP* nzx()
    {
        return logonIdDlgMessageMap;
    }

    unsafe internal static AFX_MSGMAP* oaf()
    {
        return mainFrameMessageMap;
    }

    unsafe internal static AFX_MSGMAP* oiz()
    {
        return matColourDlgMessageMap;
    }

    /// <summary>
    /// Timer 50's work: the fields are shown in the controls.
    /// </summary>
    unsafe internal static void nww(CLengthAdjOnLenRuleCategoryDlg* b)
    {
        UpdateData((CWnd*)b, 0);
    }

    /// <summary>
    /// Timer 50's work: the focus goes to the category combo box, control 1142, bound at 432.
    /// </summary>
    unsafe internal static void nwq(CLengthAdjOnLenRuleCategoryDlg* b)
    {
        // 464 is 432 plus 32, the offset at which a CWnd keeps its handle; while the control is
        // unbound that handle is 0, and focus goes to 0.
        SetFocus(*(int*)((IntPtr)b + 464));
    }

    unsafe internal static void nxv(CLengthRuleCategoryDlg* b)
    {
        UpdateData((CWnd*)b, 0);
    }

    unsafe internal static void nxl(CLengthRuleCategoryDlg* b)
    {
        SetFocus(*(int*)((IntPtr)b + 464));
    }

    /// <summary>
    /// The LVM_SORTITEMS compare callback of the load order list: orders two items by their data.
    /// </summary>
    internal static int ema(int lParam1, int lParam2, int lParamSort)
    {
        // Any elz other than 1 sorts descending, and lParamSort is unused. With items 3, 1, 2, the
        // list becomes 1, 2, 3 for elz 1 and 3, 2, 1 for elz 0.
        return elz == 1 ? lParam1.CompareTo(lParam2) : lParam2.CompareTo(lParam1);
    }
}
