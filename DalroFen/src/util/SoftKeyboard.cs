using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;
// Treat nullable reference types as regular types.
#pragma warning disable CS8600, CS8602, CS8603

namespace DalroFen.util;

public class SoftKeyboard
{
    private const uint WM_SYSCOMMAND = 0x0112;
    private const int SC_CLOSE = 0xF060;

    private readonly string virtualKeyboardPath;
    private readonly bool hasTouchScreen;

    public SoftKeyboard()
    {
        hasTouchScreen = HasTouchInput();
        
        // Let's see where the executable lives
        virtualKeyboardPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), 
                                           @"Microsoft Shared\ink\TabTip.exe");
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr FindWindow(String sClassName, String sAppName);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 uMsg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Show onscreen keyboard
    /// </summary>
    public void ShowTouchKeyboard(bool force = false)
    {
        // Without a touch screen the keyboard only opens when force is true.
        if (!hasTouchScreen && !force) return;

        try
        {
            Process.Start(virtualKeyboardPath);
        }
        catch (Exception e)
        {
            // ignored
        }
    }

    /// <summary>
    /// Hide onscreen keyboard
    /// </summary>
    public void HideTouchKeyboard(bool force = false)
    {
        // Without a touch screen the keyboard only closes when force is true, as it opens.
        if (!hasTouchScreen && !force) return;

        IntPtr HWND_DESKTOP = new IntPtr(0);
        IntPtr closeCommand = new IntPtr(SC_CLOSE);
        // The touch keyboard window is located by its window class name; FindWindow returns a zero
        // handle when none is open.
        IntPtr hWnd = FindWindow("IPTip_Main_Window", null);

        if (hWnd != HWND_DESKTOP)
        {
            // WM_SYSCOMMAND with SC_CLOSE asks the window to close the way its close button would.
            SendMessage(hWnd, WM_SYSCOMMAND, closeCommand, (IntPtr)0);
        }
    }

    /// <summary>
    /// Returns true is the PC has a touchscreen.
    /// </summary>
    public static bool HasTouchInput()
    {
        // True if at least one tablet device reports touch; a pen-only tablet returns false.
        var tabletDevices = Tablet.TabletDevices;
        return tabletDevices
            .Cast<TabletDevice>()
            .Any(tabletDevice => tabletDevice.Type == TabletDeviceType.Touch);
    }
}
