/*
 * Holds the helpers for several dialogs and the main frame, reading and writing object fields by
 * fixed byte offsets. The dialog helpers bind fields to controls in MFC data exchange, return
 * their message maps, run one-shot timers and free owned items. The main-frame helpers work out
 * glass, sash and meeting-rail heights for several window and door systems from profile sizes,
 * rebates and offsets. They also split, sort and pack cut lengths onto stock bars, and wrap Win32,
 * CRT and MFC calls. The cutting helpers change the length array and its count in place, so each
 * caller sees the reordered data.
 */
using System;

internal partial class Module1
{
    /// <summary>
    /// Eleven doubles, 8 bytes apart at offsets 216 to 296, are bound to controls 1734 to 1744.
    /// Eleven control wrappers, 128 bytes apart at offsets 304 to 1584, are attached to controls
    /// 1723 to 1733.
    /// </summary>
    unsafe internal static void LabourPxUpdateExtDlg_DoDataExchange(CLabourPxUpdateExtDlg* b, CDataExchange* pDX)
    {
        // DDX_Text converts in both directions. When pDX is saving, it parses the edit text into
        // the double. Otherwise it writes the double back into the control.
        DDX_Text(pDX, 1734, (double*)((IntPtr)b + 216));
        DDX_Text(pDX, 1735, (double*)((IntPtr)b + 224));
        DDX_Text(pDX, 1736, (double*)((IntPtr)b + 232));
        DDX_Text(pDX, 1737, (double*)((IntPtr)b + 240));
        DDX_Text(pDX, 1738, (double*)((IntPtr)b + 248));
        DDX_Text(pDX, 1739, (double*)((IntPtr)b + 256));
        DDX_Text(pDX, 1740, (double*)((IntPtr)b + 264));
        DDX_Text(pDX, 1741, (double*)((IntPtr)b + 272));
        DDX_Text(pDX, 1742, (double*)((IntPtr)b + 280));
        DDX_Text(pDX, 1743, (double*)((IntPtr)b + 288));
        DDX_Text(pDX, 1744, (double*)((IntPtr)b + 296));
        // Each wrapper is 128 bytes, so the offsets rise by 128 in step with the control IDs.
        DDX_Control(pDX, 1723, (CWnd*)((IntPtr)b + 304));
        DDX_Control(pDX, 1724, (CWnd*)((IntPtr)b + 432));
        DDX_Control(pDX, 1725, (CWnd*)((IntPtr)b + 560));
        DDX_Control(pDX, 1726, (CWnd*)((IntPtr)b + 688));
        DDX_Control(pDX, 1727, (CWnd*)((IntPtr)b + 816));
        DDX_Control(pDX, 1728, (CWnd*)((IntPtr)b + 944));
        DDX_Control(pDX, 1729, (CWnd*)((IntPtr)b + 1072));
        DDX_Control(pDX, 1730, (CWnd*)((IntPtr)b + 1200));
        DDX_Control(pDX, 1731, (CWnd*)((IntPtr)b + 1328));
        DDX_Control(pDX, 1732, (CWnd*)((IntPtr)b + 1456));
        DDX_Control(pDX, 1733, (CWnd*)((IntPtr)b + 1584));
    }

    unsafe internal static AFX_MSGMAP* LabourPxUpdateExtDlg_GetMessageMap(CLabourPxUpdateExtDlg* b)
    {
        return nvz();
    }

    /// <summary>
    /// Controls 1142 and 1534 are bound twice: once as control wrappers and once as combo-box
    /// strings.
    /// </summary>
    unsafe internal static void LengthAdjOnLenRuleCategoryDlg_DoDataExchange(CLengthAdjOnLenRuleCategoryDlg* b, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1429, (CWnd*)((IntPtr)b + 176));
        DDX_Control(pDX, 1534, (CWnd*)((IntPtr)b + 304));
        DDX_Control(pDX, 1142, (CWnd*)((IntPtr)b + 432));
        DDX_Control(pDX, 1428, (CWnd*)((IntPtr)b + 688));
        DDX_Control(pDX, 1433, (CWnd*)((IntPtr)b + 560));
        DDX_CBString(pDX, 1142, (ATL.ao*)((IntPtr)b + 816));
        DDX_CBString(pDX, 1534, (ATL.ao*)((IntPtr)b + 820));
        DDX_Text(pDX, 1121, (int*)((IntPtr)b + 828));
        DDX_Text(pDX, 1479, (double*)((IntPtr)b + 832));
        DDX_Text(pDX, 1262, (ATL.ao*)((IntPtr)b + 824));
    }

    unsafe internal static AFX_MSGMAP* LengthAdjOnLenRuleCategoryDlg_GetMessageMap(CLengthAdjOnLenRuleCategoryDlg* b)
    {
        return nwi();
    }

    /// <summary>
    /// Timer 50 runs once. The work runs first and the timer is then killed, so it does not fire
    /// again. Any other id goes to vcz.
    /// </summary>
    unsafe internal static void LengthAdjOnLenRuleCategoryDlg_OnTimer(CLengthAdjOnLenRuleCategoryDlg* b, uint nIDEvent)
    {
        if (nIDEvent == 50u)
        {
            nww(b);
            nwq(b);
            // The int at offset 32 is passed to KillTimer as the window handle. SetTimer in the
            // main frame uses the same offset.
            KillTimer(*(int*)((IntPtr)b + 32), 50u);
        }
        else
        {
            vcz((CWnd*)b);
        }
    }

    unsafe internal static void LengthRuleCategoryDlg_DoDataExchange(CLengthRuleCategoryDlg* b, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1429, (CWnd*)((IntPtr)b + 176));
        DDX_Control(pDX, 1534, (CWnd*)((IntPtr)b + 304));
        DDX_Control(pDX, 1142, (CWnd*)((IntPtr)b + 432));
        DDX_Control(pDX, 1052, (CWnd*)((IntPtr)b + 560));
        DDX_Control(pDX, 1428, (CWnd*)((IntPtr)b + 688));
        DDX_CBString(pDX, 1142, (ATL.ao*)((IntPtr)b + 816));
        DDX_Text(pDX, 1118, (int*)((IntPtr)b + 820));
        DDX_CBString(pDX, 1534, (ATL.ao*)((IntPtr)b + 824));
        DDX_Text(pDX, 1500, (int*)((IntPtr)b + 828));
        DDX_Text(pDX, 1479, (int*)((IntPtr)b + 832));
        DDX_Text(pDX, 1262, (ATL.ao*)((IntPtr)b + 836));
    }

    unsafe internal static AFX_MSGMAP* LengthRuleCategoryDlg_GetMessageMap(CLengthRuleCategoryDlg* b)
    {
        return nxh();
    }

    unsafe internal static void LengthRuleCategoryDlg_UpdateControls(CLengthRuleCategoryDlg* b)
    {
    }

    /// <summary>
    /// nxv runs first, then the (empty) UpdateControls, then nxl, before the one-shot timer 50 is
    /// killed. Any other id goes to vcz.
    /// </summary>
    unsafe internal static void LengthRuleCategoryDlg_OnTimer(CLengthRuleCategoryDlg* b, uint nIDEvent)
    {
        if (nIDEvent == 50u)
        {
            nxv(b);
            LengthRuleCategoryDlg_UpdateControls(b);
            nxl(b);
            KillTimer(*(int*)((IntPtr)b + 32), 50u);
        }
        else
        {
            vcz((CWnd*)b);
        }
    }

    unsafe internal static void LoadDlg_DoDataExchange(CLoadDlg* b, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1011, (CWnd*)((IntPtr)b + 168));
        DDX_CBString(pDX, 1011, (ATL.ao*)((IntPtr)b + 296));
    }

    unsafe internal static AFX_MSGMAP* LoadDlg_GetMessageMap(CLoadDlg* b)
    {
        return nyh();
    }

    unsafe internal static void LoadDlg_OnOK(CLoadDlg* b)
    {
        vji((CDialog*)b);
    }

    unsafe internal static void LoadDlg_OnCancel(CLoadDlg* b)
    {
        vcw((CDialog*)b);
    }

    /// <summary>
    /// Control 1737 is bound both as text into the string at offset 328 and as the control wrapper
    /// at offset 20464.
    /// </summary>
    unsafe internal static void LoadOrderDlg_DoDataExchange(CLoadOrderDlg* b, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1029, (CWnd*)((IntPtr)b + 20336));
        DDX_Control(pDX, 1621, (CWnd*)((IntPtr)b + 200));
        DDX_Text(pDX, 1737, (ATL.ao*)((IntPtr)b + 328));
        DDX_Control(pDX, 1737, (CWnd*)((IntPtr)b + 20464));
    }

    unsafe internal static AFX_MSGMAP* LoadOrderDlg_GetMessageMap(CLoadOrderDlg* b)
    {
        return nyq();
    }

    /// <summary>
    /// Reads the int at offset 12 of the notification block. When it equals 2, the static elz flips
    /// between 0 and 1 and message 4144 is sent with wParam 2 and lParam ema. *pResult is set to 0
    /// on every path.
    /// </summary>
    unsafe internal static void LoadOrderDlg_OnListNotify(CLoadOrderDlg* b, tagNMHDR* pNMHDR, int* pResult)
    {
        if (*(int*)((IntPtr)pNMHDR + 12) == 2)
        {
            elz = elz == 0 ? 1 : 0;
            SendMessageA(*(int*)((IntPtr)b + 20368), 4144u, 2u, ema);
        }
        *pResult = 0;
    }

    unsafe internal static int LoadOrderDlg_DefaultHandler(CLoadOrderDlg* b)
    {
        return vjp((CWnd*)b);
    }

    /// <summary>
    /// The item count is at offset 332 and an inline array of item pointers starts at offset 336.
    /// Each non-zero entry is deleted with size 8, then the count is reset to 0. The old pointers
    /// stay in the array, so only the count shows that it is empty.
    /// </summary>
    unsafe internal static void LoadOrderDlg_FreeItems(CLoadOrderDlg* b)
    {
        int* count = (int*)((IntPtr)b + 332);
        int* items = (int*)((IntPtr)b + 336);
        for (int i = 0; i < *count; i++)
        {
            uint item = (uint)items[i];
            if (item != 0u)
            {
                delete(item, 8u);
            }
        }
        *count = 0;
    }

    unsafe internal static void LoadOrderDlg_OnOK(CLoadOrderDlg* b)
    {
        // Items are freed before the dialog is closed through vji, while the object is still
        // valid.
        LoadOrderDlg_FreeItems(b);
        vji((CDialog*)b);
    }

    unsafe internal static int CreateDirectory(sbyte* lpPathName, _SECURITY_ATTRIBUTES* lpSecurityAttributes)
    {
        return CreateDirectoryA(lpPathName, lpSecurityAttributes);
    }

    unsafe internal static int ListCtrl_EnsureVisible(CListCtrl* b, int nItem, int bPartialOK)
    {
        // bPartialOK is narrowed to 16 bits and sent as lParam, with the item index as wParam.
        return SendMessageA(*(int*)((IntPtr)b + 32), 4115u, (uint)nItem, (ushort)bPartialOK);
    }

    unsafe internal static int ListCtrl_SetItemData(CListCtrl* b, int nItem, uint dwData)
    {
        // dwData goes as the last argument to kmf, alongside item nItem and the value 4.
        return kmf(b, nItem, 0, 4u, 0, 0, 0u, 0u, (int)dwData);
    }

    unsafe internal static int DeleteFile(sbyte* lpFileName)
    {
        return DeleteFileA(lpFileName);
    }

    unsafe internal static CWnd* GetFocusWindow()
    {
        return vhr(GetFocus());
    }

    unsafe internal static CRuntimeClass* LogonIdDlg_GetBaseClass()
    {
        return vet();
    }

    unsafe internal static void LogonIdDlg_DoDataExchange(CLogonIdDlg* b, CDataExchange* pDX)
    {
        ATL.ao* logonId = (ATL.ao*)((IntPtr)b + 168);
        DDX_Text(pDX, 1624, logonId);
        // MFC applies DDV_MaxChars to the control just exchanged, so it must follow DDX_Text. On
        // save, text longer than 3 characters fails validation.
        DDV_MaxChars(pDX, logonId, 3);
    }

    unsafe internal static AFX_MSGMAP* LogonIdDlg_GetMessageMap(CLogonIdDlg* b)
    {
        return nzx();
    }

    unsafe internal static CRuntimeClass* MainFrame_GetBaseClass()
    {
        return vks();
    }

    unsafe internal static AFX_MSGMAP* MainFrame_GetMessageMap(CMainFrame* b)
    {
        return oaf();
    }

    unsafe internal static void MDIFrameWnd_CallFrameBase(CMDIFrameWnd* b)
    {
        vfg((CFrameWnd*)b);
    }

    unsafe internal static int MainFrame_PreCreateWindow(CMainFrame* b, tagCREATESTRUCTA* cs)
    {
        return vkh((CMDIFrameWnd*)b, cs) != 0 ? 1 : 0;
    }

    unsafe internal static int MainFrame_DefaultHandler(CMainFrame* b)
    {
        return vjp((CWnd*)b);
    }

    /// <summary>
    /// A 1 ms timer with no callback makes the window receive WM_TIMER with id 61 almost at once.
    /// The other StartTimer helpers differ only in the id.
    /// </summary>
    unsafe internal static void MainFrame_StartTimer61(CMainFrame* b)
    {
        SetTimer(*(int*)((IntPtr)b + 32), 61u, 1u, 0);
    }

    unsafe internal static void MainFrame_StartTimer67(CMainFrame* b)
    {
        SetTimer(*(int*)((IntPtr)b + 32), 67u, 1u, 0);
    }

    unsafe internal static void MainFrame_StartTimer57(CMainFrame* b)
    {
        SetTimer(*(int*)((IntPtr)b + 32), 57u, 1u, 0);
    }

    unsafe internal static void MainFrame_StartTimer63(CMainFrame* b)
    {
        SetTimer(*(int*)((IntPtr)b + 32), 63u, 1u, 0);
    }

    unsafe internal static void MainFrame_StartTimer59(CMainFrame* b)
    {
        SetTimer(*(int*)((IntPtr)b + 32), 59u, 1u, 0);
    }

    /// <summary>
    /// Returns 1 only when a matching entry exists in the second scan and its status is 0 or 9. If
    /// the first scan matches, that entry's status must also be 0 or 9. Example: a first match with
    /// status 3 returns 0 straight away; with no first match, a second match with status 9 returns
    /// 1.
    /// </summary>
    unsafe internal static int MainFrame_CheckLengthStatus(CMainFrame* b, int lLengthNo, CT9Object* pT9Ob)
    {
        int count = *(int*)((IntPtr)pT9Ob + 36);
        for (int i = 0; i < count; i++)
        {
            // Entries are 208 bytes apart. Their fields start beyond offset 324144 of the object,
            // and the entry count is read from offset 36.
            IntPtr entry = (IntPtr)pT9Ob + i * 208;
            if (*(int*)(entry + 324252) == 2 && *(int*)(entry + 324268) == lLengthNo)
            {
                int status = *(int*)(entry + 324144);
                if (status != 0 && status != 9)
                {
                    return 0;
                }
                // Only the first match of the first scan is checked, and a passing status goes on
                // to the second scan.
                break;
            }
        }
        for (int i = 0; i < count; i++)
        {
            IntPtr entry = (IntPtr)pT9Ob + i * 208;
            if (*(int*)(entry + 324256) == 2 && *(int*)(entry + 324272) == lLengthNo)
            {
                int status = *(int*)(entry + 324144);
                // The first match of the second scan decides the result. No match in either loop
                // leads to 0.
                return (status == 0 || status == 9) ? 1 : 0;
            }
        }
        return 0;
    }

    /// <summary>
    /// Does nothing when the count at offset 12 is zero. Otherwise it walks the nodes from the head
    /// at offset 4 and frees the handle stored at node offset 8, then passes the list to mid.
    /// </summary>
    unsafe internal static void MainFrame_DeleteBitmaps(CMainFrame* b, yo* pBitmapHandleList)
    {
        if (*(int*)((IntPtr)pBitmapHandleList + 12) > 0)
        {
            __POSITION* position = *(__POSITION**)((IntPtr)pBitmapHandleList + 4);
            while (position != null)
            {
                __POSITION* node = position;
                // The next pointer at the start of the node is read before DeleteObject, so the
                // walk does not depend on the node after its handle is freed.
                position = *(__POSITION**)position;
                DeleteObject(*(int*)((IntPtr)node + 8));
            }
            mid(pBitmapHandleList);
        }
    }

    /// <summary>
    /// Total height minus the two ints at 188 and 192, minus the two differences 1560-32 and
    /// 1568-40, plus twice the rebate. Example: 2000-50-40-(70-20)-(60-15)+10+10 = 1835.
    /// </summary>
    unsafe internal static double MainFrame_FoldingDoorGlassHeight(CMainFrame* b, double fTotalHeight, CFoldingDoorSystemObject* pFDoorSysOb)
    {
        IntPtr ob = (IntPtr)pFDoorSysOb;
        double rebate = *(double*)(ob + 72);
        return fTotalHeight - *(int*)(ob + 188) - *(int*)(ob + 192) - (*(double*)(ob + 1560) - *(double*)(ob + 32)) - (*(double*)(ob + 1568) - *(double*)(ob + 40)) + rebate + rebate;
    }

    /// <summary>
    /// Like the full height, but it uses only the top terms (188 and 1560-32) and takes half of the
    /// double at 1576 in place of the bottom terms.
    /// </summary>
    unsafe internal static double MainFrame_FoldingDoorTopGlassHeight(CMainFrame* b, double fTopOfFrameDrop, CFoldingDoorSystemObject* pFDoorSysOb)
    {
        IntPtr ob = (IntPtr)pFDoorSysOb;
        double rebate = *(double*)(ob + 72);
        return fTopOfFrameDrop - *(int*)(ob + 188) - (*(double*)(ob + 1560) - *(double*)(ob + 32)) - *(double*)(ob + 1576) * 0.5 + rebate + rebate;
    }

    /// <summary>
    /// Mirrors the top-glass formula with the bottom terms, 192 and 1568-40, plus half of the
    /// double at 1576.
    /// </summary>
    unsafe internal static double MainFrame_FoldingDoorBottomGlassHeight(CMainFrame* b, double fMidRailFromBottom, CFoldingDoorSystemObject* pFDoorSysOb)
    {
        IntPtr ob = (IntPtr)pFDoorSysOb;
        double rebate = *(double*)(ob + 72);
        return fMidRailFromBottom - *(int*)(ob + 192) - (*(double*)(ob + 1568) - *(double*)(ob + 40)) - *(double*)(ob + 1576) * 0.5 + rebate + rebate;
    }

    unsafe internal static double MainFrame_FoldingDoorSashFromGlass(CMainFrame* b, double fGlassHeight, CFoldingDoorSystemObject* pFDoorSysOb)
    {
        IntPtr ob = (IntPtr)pFDoorSysOb;
        // Subtracts two rebates and adds both doubles at 1560 and 1568. Example: glass 1835 with
        // rebate 10 and 70 and 60 gives 1835-20+130 = 1945.
        return fGlassHeight - *(double*)(ob + 72) * 2d + *(double*)(ob + 1560) + *(double*)(ob + 1568);
    }

    unsafe internal static double MainFrame_RoundToPrecision(CMainFrame* b, double fVal, int iPrecision)
    {
        // Adding half a unit of the last kept digit, then truncating through an int cast, rounds
        // to nearest. Example: 1.237 with precision 2 gives (1.237+0.005)*100 = 124.2, which
        // truncates to 124 and returns 1.24.
        double scale = Math.Pow(10d, iPrecision);
        return (int)((5d / Math.Pow(10d, iPrecision + 1) + fVal) * scale) / scale;
    }

    /// <summary>
    /// Each CR LF pair is rewritten in place as comma and space, so the buffer length never
    /// changes. Example: "a\r\nb" becomes "a, b".
    /// </summary>
    unsafe internal static void MainFrame_ReplaceLineBreaks(CMainFrame* b, sbyte* cBuff)
    {
        sbyte* end = cBuff;
        while (*end != 0)
        {
            end++;
        }
        int length = (int)(end - cBuff);
        for (int i = 0; i < length; i++)
        {
            // At the last index, cBuff[i+1] is the terminating zero, so the pair test stays inside
            // the string.
            if (cBuff[i] == '\r' && cBuff[i + 1] == '\n')
            {
                cBuff[i] = (sbyte)',';
                cBuff[i + 1] = (sbyte)' ';
            }
        }
    }

    unsafe internal static double MainFrame_SecGlzGlassHeight(CMainFrame* b, double fTotalHeight, CSecGlzSystemObject* pSecGlzSysOb)
    {
        IntPtr ob = (IntPtr)pSecGlzSysOb;
        double rebate = *(double*)(ob + 64);
        // Same form as the folding-door and patio formulas, with the rebate at offset 64 and all
        // sizes read as doubles.
        return fTotalHeight - *(double*)(ob + 184) - *(double*)(ob + 192) - (*(double*)(ob + 1008) - *(double*)(ob + 24)) - (*(double*)(ob + 1016) - *(double*)(ob + 32)) + rebate + rebate;
    }

    unsafe internal static double MainFrame_SecGlzSashFromGlass(CMainFrame* b, double fGlassHeight, CSecGlzSystemObject* pSecGlzSysOb)
    {
        IntPtr ob = (IntPtr)pSecGlzSysOb;
        return fGlassHeight - *(double*)(ob + 64) * 2d + *(double*)(ob + 1008) + *(double*)(ob + 1016);
    }

    unsafe internal static double MainFrame_VerSldrGlassHeight(CMainFrame* b, double fTotalHeight, CVerSldrSystemObject* pVerSldrSysOb)
    {
        IntPtr ob = (IntPtr)pVerSldrSysOb;
        // The frame terms and the combined meeting-rail term are removed from the total, then the
        // result is halved to give each of the two panes.
        return (fTotalHeight - *(double*)(ob + 208) - *(double*)(ob + 216) - (*(double*)(ob + 376) - *(double*)(ob + 24)) - (*(double*)(ob + 552) - *(double*)(ob + 80)) - (*(double*)(ob + 544) + *(double*)(ob + 384) - *(double*)(ob + 32) - *(double*)(ob + 72))) * 0.5;
    }

    unsafe internal static double MainFrame_VerSldrMeetingRailHeight(CMainFrame* b, double fTotalHeight, CVerSldrSystemObject* pVerSldrSysOb)
    {
        IntPtr ob = (IntPtr)pVerSldrSysOb;
        double glassHeight = MainFrame_VerSldrGlassHeight(b, fTotalHeight, pVerSldrSysOb);
        // Half the meeting-rail term, plus the offset difference 376-24, plus the double at 208
        // and one glass height, places the meeting rail from the bottom.
        return (*(double*)(ob + 544) + *(double*)(ob + 384) - *(double*)(ob + 32) - *(double*)(ob + 72)) * 0.5 + (*(double*)(ob + 376) - *(double*)(ob + 24) + *(double*)(ob + 208) + glassHeight);
    }

    unsafe internal static double MainFrame_PatioGlassHeight(CMainFrame* b, double fTotalHeight, CPatioSystemObject* pPatioSysOb)
    {
        IntPtr ob = (IntPtr)pPatioSysOb;
        double rebate = *(double*)(ob + 64);
        return fTotalHeight - *(double*)(ob + 184) - *(double*)(ob + 192) - (*(double*)(ob + 1008) - *(double*)(ob + 24)) - (*(double*)(ob + 1016) - *(double*)(ob + 32)) + rebate + rebate;
    }

    unsafe internal static double MainFrame_PatioSashHeight(CMainFrame* b, double fTotalHeight, CPatioSystemObject* pPatioSysOb)
    {
        IntPtr ob = (IntPtr)pPatioSysOb;
        double rebate = *(double*)(ob + 64);
        // Uses only the two outer sizes and the rebates. PatioGlassHeight subtracts the two
        // further profile differences from this same value.
        return fTotalHeight - *(double*)(ob + 184) - *(double*)(ob + 192) + rebate + rebate;
    }

    /// <summary>
    /// Packs lArray[iStartAt..iFinishAt) greedily into a bar and returns the unused amount.
    /// Example: bar 100 with [60,50,30]: 60 fits and leaves 40. 50 does not, so 30 is pulled
    /// forward to give [60,30,50], leaving 10. Then 50 does not fit and the function returns 10.
    /// </summary>
    unsafe internal static int MainFrame_FitLengthsToBar(CMainFrame* b, int lBarSize, int iStartAt, int iFinishAt, int* lArray)
    {
        int remaining = lBarSize;
        bool moved = false;
        for (int i = iStartAt; i < iFinishAt; i++)
        {
            int length = lArray[i];
            if (length <= remaining)
            {
                remaining -= length;
            }
            else if (i + 1 < iFinishAt)
            {
                int next = i + 1;
                // Searches forward for the first later length that fits. If none fits, the
                // leftover is returned at once.
                while (lArray[next] > remaining)
                {
                    next++;
                    if (next >= iFinishAt)
                    {
                        return remaining;
                    }
                }
                int fitting = lArray[next];
                // Shifts the skipped entries right by one so that the fitting length can take slot
                // i without losing any value.
                for (int k = next; k > i; k--)
                {
                    lArray[k] = lArray[k - 1];
                }
                lArray[i] = fitting;
                remaining -= fitting;
                moved = true;
            }
            else if (!moved)
            {
                break;
            }
        }
        return remaining;
    }

    /// <summary>
    /// Uses the same packing as FitLengthsToBar on the object's array, with the count at offset 4
    /// and the lengths at offset 8. It returns the index where the next bar starts instead of the
    /// leftover. Example: 100 with [60,50,30,20] reorders to [60,30,50,20] and returns 2.
    /// </summary>
    unsafe internal static int MainFrame_FillBar(CMainFrame* b, int iStartAt, int lLenSize, CCuttingObject* pCOb)
    {
        int* count = (int*)((IntPtr)pCOb + 4);
        int* lengths = (int*)((IntPtr)pCOb + 8);
        int remaining = lLenSize;
        int i = iStartAt;
        while (i < *count)
        {
            int length = lengths[i];
            if (length <= remaining)
            {
                remaining -= length;
            }
            else
            {
                int total = *count;
                int next = i + 1;
                if (next < total)
                {
                    while (lengths[next] > remaining)
                    {
                        next++;
                        if (next >= total)
                        {
                            // No later length fits, so position i begins the next bar.
                            return i;
                        }
                    }
                    int fitting = lengths[next];
                    for (int k = next; k > i; k--)
                    {
                        lengths[k] = lengths[k - 1];
                    }
                    lengths[i] = fitting;
                    remaining -= fitting;
                }
                else
                {
                    // When the last length does not fit, the loop stops and i, which still points
                    // at it, is returned.
                    break;
                }
            }
            i++;
        }
        // If every length fits, i ends equal to the count.
        return i;
    }

    /// <summary>
    /// Each length longer than the bar is cut into pieces no longer than the bar, and the extra
    /// pieces are appended at the end. The array is then sorted longest first. A positive
    /// lReplBarSize limits splitting to lengths that exceed both sizes.
    /// </summary>
    unsafe internal static void MainFrame_SplitAndSortLengths(CMainFrame* b, int lBarSize, CCuttingObject* pCOb, int lReplBarSize)
    {
        int* count = (int*)((IntPtr)pCOb + 4);
        int* lengths = (int*)((IntPtr)pCOb + 8);
        // Nonzero at offset 280112 chooses one full bar plus the remainder over two halves, when
        // half the length already fits.
        bool cutFullBars = *(int*)((IntPtr)pCOb + 280112) != 0;
        if (lReplBarSize < 1)
        {
            // The bound re-reads the count, so appended pieces are visited too. They are at most
            // the bar size and are left unchanged.
            for (int i = 0; i <= *count - 1; i++)
            {
                int length = lengths[i];
                if (length > lBarSize)
                {
                    // Example with bar 6000: 15000 has half 7500, above the bar, so it becomes
                    // 6000, 6000 and 3000. 9000 has half 4500, so it becomes 6000 and 3000, or
                    // 4500 and 4500.
                    int half = length / 2;
                    if (half > lBarSize)
                    {
                        lengths[i] = lBarSize;
                        int rest = length - lBarSize;
                        while (rest > lBarSize)
                        {
                            lengths[*count] = lBarSize;
                            *count = *count + 1;
                            rest -= lBarSize;
                        }
                        lengths[*count] = rest;
                        *count = *count + 1;
                    }
                    else if (cutFullBars)
                    {
                        lengths[i] = lBarSize;
                        lengths[*count] = length - lBarSize;
                        *count = *count + 1;
                    }
                    else
                    {
                        lengths[i] = half;
                        lengths[*count] = half;
                        *count = *count + 1;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i <= *count - 1; i++)
            {
                int length = lengths[i];
                if (length > lBarSize && length > lReplBarSize)
                {
                    int half = length / 2;
                    if (half > lBarSize)
                    {
                        lengths[i] = lBarSize;
                        int rest = length - lBarSize;
                        while (rest > lBarSize)
                        {
                            lengths[*count] = lBarSize;
                            *count = *count + 1;
                            rest -= lBarSize;
                        }
                        lengths[*count] = rest;
                        *count = *count + 1;
                    }
                    else if (cutFullBars)
                    {
                        lengths[i] = lBarSize;
                        lengths[*count] = length - lBarSize;
                        *count = *count + 1;
                    }
                    else
                    {
                        lengths[i] = half;
                        lengths[*count] = half;
                        *count = *count + 1;
                    }
                }
            }
        }
        // Each pass swaps any larger later value into slot p-1, so the slots fill in descending
        // order. Example: [3,9,5] becomes [9,3,5] and then [9,5,3].
        for (int p = 1; p < *count; p++)
        {
            for (int w = p; w < *count; w++)
            {
                int current = lengths[p - 1];
                if (current < lengths[w])
                {
                    lengths[p - 1] = lengths[w];
                    lengths[w] = current;
                }
            }
        }
    }

    /// <summary>
    /// Walks the sorted lengths bar by bar. When the current length does not fit, the first later
    /// length that fits is moved into its slot. If none fits, a new bar starts with the current
    /// length.
    /// </summary>
    unsafe internal static void MainFrame_ArrangeLengthsOnBars(CMainFrame* b, int lBarSize, CCuttingObject* pCOb)
    {
        int* count = (int*)((IntPtr)pCOb + 4);
        int* lengths = (int*)((IntPtr)pCOb + 8);
        int remaining = lBarSize;
        // The loop stops one short of the count. Nothing follows the final entry that could be
        // moved ahead of it.
        for (int i = 0; i < *count - 1; i++)
        {
            int length = lengths[i];
            if (length <= remaining)
            {
                remaining -= length;
            }
            else
            {
                int next = i + 1;
                bool found = false;
                while (next < *count)
                {
                    if (lengths[next] <= remaining)
                    {
                        found = true;
                        break;
                    }
                    next++;
                }
                if (found)
                {
                    int fitting = lengths[next];
                    for (int k = next; k > i; k--)
                    {
                        lengths[k] = lengths[k - 1];
                    }
                    lengths[i] = fitting;
                    remaining -= fitting;
                }
                else
                {
                    // The new bar's leftover is the bar size minus the length that opened it.
                    remaining = lBarSize - length;
                }
            }
        }
    }

    unsafe internal static void MainFrame_CallFrameBase(CMainFrame* b)
    {
        vfd((CFrameWnd*)b);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    unsafe internal static bool StringGreaterThan(ATL.ao* str1, ATL.ao* str2)
    {
        // True only when vdc returns a positive value comparing str1 with vdv of str2.
        return vdc(str1, vdv((ATL.au*)str2)) > 0;
    }

    unsafe internal static int BitmapList_GetCount(yo* b)
    {
        return *(int*)((IntPtr)b + 12);
    }

    unsafe internal static __POSITION* BitmapList_GetHeadPosition(yo* b)
    {
        return *(__POSITION**)((IntPtr)b + 4);
    }

    /// <summary>
    /// Moves the caller's position to the next node before returning the address of this node's
    /// value at offset 8. This is the same walk DeleteBitmaps does.
    /// </summary>
    unsafe internal static HBITMAP__** BitmapList_GetNext(yo* b, __POSITION** rPosition)
    {
        yo.CNode* node = (yo.CNode*)*rPosition;
        *rPosition = *(__POSITION**)node;
        return (HBITMAP__**)((IntPtr)node + 8);
    }

    unsafe internal static int CopyPathString(a.adl* _Destination, sbyte* _Source)
    {
        // The destination capacity is fixed at 260 bytes. strcpy_s reports an error instead of
        // writing past it when the source is longer.
        return strcpy_s((sbyte*)_Destination, 260u, _Source);
    }

    unsafe internal static int CopyBufferString(a.cg* _Destination, sbyte* _Source, uint _Count)
    {
        // Copies at most _Count characters into a 512-byte destination. strncpy_s still needs room
        // for the terminator within 512.
        return strncpy_s((sbyte*)_Destination, 512u, _Source, _Count);
    }

    unsafe internal static uint FrameWnd_GetState(CFrameWnd* b)
    {
        return (uint)*(int*)((IntPtr)b + 212);
    }

    unsafe internal static int CopyFile(sbyte* lpExistingFileName, sbyte* lpNewFileName, int bFailIfExists)
    {
        return CopyFileA(lpExistingFileName, lpNewFileName, bFailIfExists);
    }

    unsafe internal static __POSITION* FileDialog_GetStartPosition(CFileDialog* b)
    {
        return *(__POSITION**)((IntPtr)vjs(b) + 28);
    }

    unsafe internal static int Wnd_ReleaseDC(CWnd* b, CDC* pDC)
    {
        return ReleaseDC(*(int*)((IntPtr)b + 32), *(int*)((IntPtr)pDC + 4));
    }

    unsafe internal static CDC* Wnd_GetDC(CWnd* b)
    {
        // GetDC is paired with Wnd_ReleaseDC, which returns the handle read from offset 4 of the
        // wrapper.
        return vjw(GetDC(*(int*)((IntPtr)b + 32)));
    }

    unsafe internal static int GdiObject_GetObject(CGdiObject* b, int nCount, void* lpObject)
    {
        return GetObjectA(*(int*)((IntPtr)b + 4), nCount, lpObject);
    }

    unsafe internal static int GdiObject_GetObject2(CGdiObject* b, int nCount, void* lpObject)
    {
        return GetObjectA(*(int*)((IntPtr)b + 4), nCount, lpObject);
    }

    unsafe internal static ATL.CTime* Time_Construct(ATL.CTime* b)
    {
        *(long*)b = 0L;
        return b;
    }

    /// <summary>
    /// Stores a total in seconds. Example: 1 day, 2 hours, 3 minutes and 4 seconds gives
    /// ((24+2)*60+3)*60+4 = 93784.
    /// </summary>
    unsafe internal static ATL.CTimeSpan* TimeSpan_Construct(ATL.CTimeSpan* b, int lDays, int nHours, int nMins, int nSecs)
    {
        *(long*)b = ((lDays * 24L + nHours) * 60L + nMins) * 60L + nSecs;
        return b;
    }

    unsafe internal static long TimeSpan_GetTimeSpan(ATL.CTimeSpan* b)
    {
        return *(long*)b;
    }

    unsafe internal static int ToolBar_LoadToolBar(CToolBar* b, uint nIDResource)
    {
        // The resource ID is passed in the low word of the string-pointer argument, the Win32
        // convention for integer resource names.
        return oiq(b, (sbyte*)(ushort)nIDResource);
    }

    unsafe internal static CRuntimeClass* MatColourDlg_GetBaseClass()
    {
        return vet();
    }

    /// <summary>
    /// The string fields at 304, 308 and 324 and the double at 312 are bound to controls 1592 to
    /// 1595, and control 1591 is attached to a wrapper at offset 176.
    /// </summary>
    unsafe internal static void MatColourDlg_DoDataExchange(CMatColourDlg* b, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1591, (CWnd*)((IntPtr)b + 176));
        DDX_Text(pDX, 1592, (ATL.ao*)((IntPtr)b + 304));
        DDX_Text(pDX, 1593, (ATL.ao*)((IntPtr)b + 308));
        DDX_Text(pDX, 1594, (double*)((IntPtr)b + 312));
        DDX_Text(pDX, 1595, (ATL.ao*)((IntPtr)b + 324));
    }

    unsafe internal static AFX_MSGMAP* MatColourDlg_GetMessageMap(CMatColourDlg* b)
    {
        return oiz();
    }
}
