using System;
using System.Runtime.InteropServices;

internal static class Program
{
    /// <summary>
    /// Creates the main frame as MFC's LoadFrame does, prints its base class and window handle, and
    /// destroys it again.
    /// </summary>
    unsafe internal static int Main()
    {
        CMainFrame* frame = (CMainFrame*)NativeMemory.AllocZeroed((nuint)sizeof(CMainFrame));
        tagCREATESTRUCTA cs = default;
        if (Module1.MainFrame_PreCreateWindow(frame, &cs) == 0)
        {
            return 1;
        }
        int hWnd = Module1.Create((CWnd*)frame, Module1.MainFrame_GetMessageMap(frame), null);
        Console.WriteLine(new string(Module1.MainFrame_GetBaseClass()->m_lpszClassName) + " " + hWnd);
        Module1.DestroyWindow(hWnd);
        return 0;
    }
}
