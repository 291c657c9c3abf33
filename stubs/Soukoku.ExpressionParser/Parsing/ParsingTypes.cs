namespace Soukoku.ExpressionParser.Parsing
{
	public interface IExpressionTokenizer
	{
		ExpressionToken[] Tokenize(string input);
	}

	public enum RawTokenType
	{
		/// <summary>
		/// None is zero, so a default RawTokenType is None.
		/// </summary>
		None = 0,
		WhiteSpace = 1,
		Symbol = 2,
		Literal = 3
	}
}
