/*
 * Types for notification-area interop: icon visibility, mouse events reported for the icon, notify
 * commands and versions, a two-integer point, and a window procedure delegate taking a window
 * handle, message, wParam and lParam.
 */
using System;

namespace DalroFen.taskbar.TaskbarNotification.Interop
{
	public enum IconState
	{
		Visible = 0,
		Hidden = 1
	}

	public enum MouseEvent
	{
		MouseMove = 0,
		IconRightMouseDown = 1,
		IconLeftMouseDown = 2,
		IconRightMouseUp = 3,
		IconLeftMouseUp = 4,
		IconMiddleMouseDown = 5,
		IconMiddleMouseUp = 6,
		IconDoubleClick = 7,
		BalloonToolTipClicked = 8
	}

	public enum NotifyCommand
	{
		Add = 0,
		Modify = 1,
		Delete = 2,
		SetFocus = 3,
		SetVersion = 4
	}

	public enum NotifyIconVersion
	{
		Win95 = 0,
		Win2000 = 3,
		Vista = 4
	}

	public struct Point
	{
		public int X;
		public int Y;
	}

	public delegate IntPtr WindowProcedureHandler(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam);
}
