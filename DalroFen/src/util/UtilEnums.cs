/*
 * Choices for scripts lacking a return keyword, and for how screenshots treat folders and sub
 * windows.
 */
namespace DalroFen.util
{
	public enum OptionOnNoReturnKeywordFoundInScriptAction
	{
		ReturnAutomaticallyLastEvaluatedExpression = 0,
		ReturnNull = 1,
		ThrowSyntaxException = 2
	}

	public enum ScreenShotSaverFileBehavior
	{
		CreateDir = 0,
		BaseDirMustExist = 1
	}

	public enum ScreenShotSaverImageBehavior
	{
		Simple = 0,
		IncludeSubWindows = 1,
		IncludeSubWindowsParentGrayscaled = 2
	}
}
