namespace Soukoku.ExpressionParser
{
	public enum ExpressionTokenType
	{
		/// <summary>
		/// None is zero, so an uninitialised token type reads as None.
		/// </summary>
		None = 0,
		Operator = 1,
		OpenParenthesis = 2,
		CloseParenthesis = 3,
		Function = 4,
		Comma = 5,
		Field = 6,
		SingleQuoted = 7,
		DoubleQuoted = 8,
		Value = 9
	}
}
