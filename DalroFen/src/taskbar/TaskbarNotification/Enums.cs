/*
 * Balloon tip icon choices, and which mouse clicks open a taskbar icon's popup.
 */
namespace DalroFen.taskbar.TaskbarNotification
{
	public enum BalloonIcon
	{
		None = 0,
		Info = 1,
		Warning = 2,
		Error = 3
	}

	public enum PopupActivationMode
	{
		LeftClick = 0,
		RightClick = 1,
		DoubleClick = 2,
		LeftOrRightClick = 3,
		LeftOrDoubleClick = 4,
		MiddleClick = 5,
		All = 6
	}
}
