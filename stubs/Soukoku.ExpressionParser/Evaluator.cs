/*
 * Stand-in for the Soukoku.ExpressionParser package (not served by a registry): it evaluates the
 * expressions DataVisibilityCondition builds for real: numbers, parentheses, the unary ! and -, and
 * * / % + - < <= > >= == != & | && || with C's precedence; logic results are "1" and "0".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Soukoku.ExpressionParser.Parsing;

namespace Soukoku.ExpressionParser
{
    /// <summary>What an evaluation may look up; the stand-in's expressions need nothing from it.</summary>
    public class EvaluationContext
    {
    }

    public class ExpressionToken
    {
        public ExpressionTokenType TokenType { get; set; }
        public string Value { get; set; }

        /// <summary>A value is true unless it is empty, "0" or "false".</summary>
        public bool IsTrue(string value)
        {
            return !string.IsNullOrEmpty(value) && value != "0" && !value.Equals("false", StringComparison.OrdinalIgnoreCase)
                && !(double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) && number == 0);
        }
    }

    public class Evaluator
    {
        private static readonly string[][] binaryLevels =
        {
            new[] { "||" }, new[] { "&&" }, new[] { "|" }, new[] { "&" }, new[] { "==", "!=" },
            new[] { "<", "<=", ">", ">=" }, new[] { "+", "-" }, new[] { "*", "/", "%" },
        };

        private readonly EvaluationContext context;
        private ExpressionToken[] tokens;
        private int position;

        public Evaluator(EvaluationContext context)
        {
            this.context = context;
        }

        public ExpressionToken Evaluate(string input, bool coerceToBoolean)
        {
            tokens = new Tokenizer().Tokenize(input);
            position = 0;
            double result = parse(0);
            if (position < tokens.Length)
            {
                throw new FormatException("Unexpected token " + tokens[position].Value);
            }
            string value = coerceToBoolean ? (result != 0 ? "1" : "0") : result.ToString(CultureInfo.InvariantCulture);
            return new ExpressionToken { TokenType = ExpressionTokenType.Value, Value = value };
        }

        private double parse(int level)
        {
            if (level == binaryLevels.Length)
            {
                return unary();
            }
            double left = parse(level + 1);
            while (position < tokens.Length && tokens[position].TokenType == ExpressionTokenType.Operator && Array.IndexOf(binaryLevels[level], tokens[position].Value) >= 0)
            {
                string op = tokens[position++].Value;
                double right = parse(level + 1);
                left = apply(op, left, right);
            }
            return left;
        }

        private static double apply(string op, double left, double right)
        {
            switch (op)
            {
                case "||": return left != 0 || right != 0 ? 1 : 0;
                case "&&": return left != 0 && right != 0 ? 1 : 0;
                case "|": return (long)left | (long)right;
                case "&": return (long)left & (long)right;
                case "==": return left == right ? 1 : 0;
                case "!=": return left != right ? 1 : 0;
                case "<": return left < right ? 1 : 0;
                case "<=": return left <= right ? 1 : 0;
                case ">": return left > right ? 1 : 0;
                case ">=": return left >= right ? 1 : 0;
                case "+": return left + right;
                case "-": return left - right;
                case "*": return left * right;
                case "/": return left / right;
                default: return left % right;
            }
        }

        private double unary()
        {
            if (position >= tokens.Length)
            {
                throw new FormatException("Unexpected end of expression");
            }
            var token = tokens[position++];
            if (token.TokenType == ExpressionTokenType.Operator && token.Value == "!") return unary() == 0 ? 1 : 0;
            if (token.TokenType == ExpressionTokenType.Operator && token.Value == "-") return -unary();
            if (token.TokenType == ExpressionTokenType.Operator && token.Value == "+") return unary();
            if (token.TokenType == ExpressionTokenType.OpenParenthesis)
            {
                double value = parse(0);
                if (position >= tokens.Length || tokens[position++].TokenType != ExpressionTokenType.CloseParenthesis)
                {
                    throw new FormatException("Missing )");
                }
                return value;
            }
            if (token.TokenType == ExpressionTokenType.Value)
            {
                return double.Parse(token.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            throw new FormatException("Unexpected token " + token.Value);
        }
    }

    /// <summary>Splits an expression into numbers, operators and parentheses.</summary>
    public class Tokenizer : IExpressionTokenizer
    {
        private static readonly string[] operators = { "||", "&&", "==", "!=", "<=", ">=", "|", "&", "<", ">", "+", "-", "*", "/", "%", "!" };

        public ExpressionToken[] Tokenize(string input)
        {
            var tokens = new List<ExpressionToken>();
            int i = 0;
            while (i < input.Length)
            {
                char c = input[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '(' || c == ')')
                {
                    tokens.Add(new ExpressionToken { TokenType = c == '(' ? ExpressionTokenType.OpenParenthesis : ExpressionTokenType.CloseParenthesis, Value = c.ToString() });
                    i++;
                }
                else if (char.IsDigit(c) || c == '.')
                {
                    int start = i;
                    while (i < input.Length && (char.IsDigit(input[i]) || input[i] == '.')) i++;
                    tokens.Add(new ExpressionToken { TokenType = ExpressionTokenType.Value, Value = input.Substring(start, i - start) });
                }
                else
                {
                    string op = Array.Find(operators, o => string.CompareOrdinal(input, i, o, 0, o.Length) == 0);
                    if (op == null)
                    {
                        throw new FormatException("Unknown character '" + c + "' at " + i);
                    }
                    tokens.Add(new ExpressionToken { TokenType = ExpressionTokenType.Operator, Value = op });
                    i += op.Length;
                }
            }
            return tokens.ToArray();
        }
    }
}
