/*
 * Gives the program's classes a fixed size and no fields, because Module1 and the tests reach
 * their members only by byte offset; Size makes sizeof, and so each allocation, reach past the
 * highest offset used.
 */
using System.Runtime.InteropServices;

// The program's own classes, sized to cover every offset that Module1 reads.
[StructLayout(LayoutKind.Sequential, Size = 1712)] internal struct CLabourPxUpdateExtDlg { }
[StructLayout(LayoutKind.Sequential, Size = 840)] internal struct CLengthAdjOnLenRuleCategoryDlg { }
[StructLayout(LayoutKind.Sequential, Size = 840)] internal struct CLengthRuleCategoryDlg { }
[StructLayout(LayoutKind.Sequential, Size = 300)] internal struct CLoadDlg { }
[StructLayout(LayoutKind.Sequential, Size = 20592)] internal struct CLoadOrderDlg { }
[StructLayout(LayoutKind.Sequential, Size = 172)] internal struct CLogonIdDlg { }
[StructLayout(LayoutKind.Sequential, Size = 328)] internal struct CMatColourDlg { }
[StructLayout(LayoutKind.Sequential, Size = 216)] internal struct CMainFrame { }
[StructLayout(LayoutKind.Sequential, Size = 1584)] internal struct CFoldingDoorSystemObject { }
[StructLayout(LayoutKind.Sequential, Size = 1024)] internal struct CSecGlzSystemObject { }
[StructLayout(LayoutKind.Sequential, Size = 560)] internal struct CVerSldrSystemObject { }
/// <summary>
/// Its size matches the secondary glazing's 1024 bytes, so the tests can read one block as both.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1024)] internal struct CPatioSystemObject { }
/// <summary>
/// The tests put the count at 4, the lengths from 8 in 4-byte steps, and a flag at 280112, which is
/// its last four bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 280116)] internal struct CCuttingObject { }
// Count at 36; up to 100 entries of 208 bytes from 324144.
[StructLayout(LayoutKind.Sequential, Size = 344944)] internal struct CT9Object { }

namespace a
{
    [StructLayout(LayoutKind.Sequential, Size = 260)] internal struct adl { }
    [StructLayout(LayoutKind.Sequential, Size = 512)] internal struct cg { }
}
