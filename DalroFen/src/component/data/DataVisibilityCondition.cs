using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Soukoku.ExpressionParser;

namespace DalroFen.component.data {
	/// <summary>
	/// Visibility rule written as an expression over named settings.
	/// </summary>
	public class DataVisibilityCondition {
		public List<String> VariableList {
			get; private set;
		} = new List<String> ();

		private String condition;
		public String Condition {
			get { return condition; }
			set { 
				condition = value;
				if (!String.IsNullOrEmpty (condition)) {
					// Only whole words are replaced, so names such as ERROR_STATE or STANDBY keep
					// their letters. Example: "A > 1 AND B < 3" becomes "A > 1 && B < 3" with
					// variables A and B.
					condition = Regex.Replace (condition, @"\bBITAND\b", "&");
					condition = Regex.Replace (condition, @"\bBITOR\b", "|");
					condition = Regex.Replace (condition, @"\bAND\b", "&&");
					condition = Regex.Replace (condition, @"\bOR\b", "||");
					VariableList.Clear();
					// Tokens are split on spaces, parentheses and operator characters. Numeric
					// tokens such as "3" or "-0.5" are not variables.
					foreach (String s in condition.Split (new char[] {' ', '(', ')', '=', '!', '|', '&', '<', '>'}, StringSplitOptions.RemoveEmptyEntries)) {
						System.Text.RegularExpressions.Regex r1 = new System.Text.RegularExpressions.Regex (@"^[-+]?[0-9]*\.?[0-9]+$");
						if (!r1.IsMatch(s)) {
							VariableList.Add (s);
						}
					}
				}
			}
		}

		/// <summary>
		/// Without a provider or a condition, the element's current visibility is kept.
		/// </summary>
		public bool calculate (provider.IDataProvider dataProvider, UIElement uielement) {
			return calculate (dataProvider, uielement.Visibility == Visibility.Visible);
		}
		public bool calculate (provider.IDataProvider dataProvider, bool defaultvalue = true) {
			if (dataProvider != null && !String.IsNullOrEmpty (condition)) {
				Evaluator evaluator = new Evaluator (new EvaluationContext ());

				String tmp = condition;
				foreach (String key in VariableList) {
					// Each variable name is replaced as a whole name by its current value before
					// evaluation, so SPEED leaves SPEED_MAX and SPEED.max alone; a lone operator
					// such as "+" has no word edge and stays an operator.
					tmp = Regex.Replace (tmp, @"(?<!\.)\b" + Regex.Escape (key) + @"\b(?!\.)", "" + dataProvider.getValue(key));
				}
				ExpressionToken result = evaluator.Evaluate (tmp, false);
				return result.IsTrue (result.Value);
			}
			return defaultvalue;
		}


		public bool needUpdate (String dataName) {
			// An empty name always asks for recalculation.
			if (String.IsNullOrEmpty (dataName)) {
				return true;
			}
			return VariableList.Contains(dataName);
			}
		}
}
