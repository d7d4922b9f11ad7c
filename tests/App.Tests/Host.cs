using System;
using System.Runtime.InteropServices;
using Xunit;

// The stand-in keeps its windows, timers and heap in static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Stands where the rest of the program and the user stand: makes objects and dialogs, types text.
internal static unsafe class Host
{
    public static T* New<T>() where T : unmanaged
    {
        return (T*)NativeMemory.AllocZeroed((nuint)sizeof(T));
    }

    public static T* Dialog<T>(delegate*<T*, AFX_MSGMAP*> getMessageMap, delegate*<T*, CDataExchange*, void> doDataExchange) where T : unmanaged
    {
        T* dialog = New<T>();
        Module1.Create((CWnd*)dialog, getMessageMap(dialog), doDataExchange);
        return dialog;
    }

    public static int Handle(void* wnd)
    {
        return ((CWnd*)wnd)->m_hWnd;
    }

    public static string Text(void* dialog, int nIDC)
    {
        return Module1.GetWindowTextA(Module1.GetDlgItem(Handle(dialog), nIDC));
    }

    public static void Type(void* dialog, int nIDC, string text)
    {
        Module1.SetWindowTextA(Module1.GetDlgItem(Handle(dialog), nIDC), text);
    }

    public static ref T At<T>(void* ob, int offset) where T : unmanaged
    {
        return ref *(T*)((IntPtr)ob + offset);
    }

    public static string String(void* ob, int offset)
    {
        return Module1.GetString((ATL.ao*)((IntPtr)ob + offset));
    }

    public static sbyte* Ansi(string text)
    {
        return (sbyte*)Marshal.StringToHGlobalAnsi(text);
    }
}
