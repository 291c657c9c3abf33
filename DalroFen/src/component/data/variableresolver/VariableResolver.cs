/*
 * Replaces '#name#' variables in data expressions with values from the nearest visual-tree
 * ancestor that implements IVariableResolver. resolveExpression collects the distinct names found
 * between '#' pairs and substitutes each one. It throws as soon as a name stays unresolved.
 * VariableResolverHandler answers from its own dictionary first and otherwise asks the resolvers
 * above its element, so lookups chain outward through nested scopes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace DalroFen.component.data.variableresolver
{
	public class VariableResolver
	{
		#region function

		public static string resolveExpression(string expression, FrameworkElement element)
		{
			string[] variables = getVariables(expression);
			foreach (string variable in variables) {
				string resolved = resolveVariable(variable, element);
				if (resolved == null) {
					throw new Exception("Unable to resolve variable: "+variable+" in expression "+expression);
				} else {
					// Every occurrence is replaced at once. Example: "a#x#b#x#" gives the single
					// variable x; with x resolved to "1" the result is "a1b1".
					expression = expression.Replace("#"+variable+"#", resolved);
				}
			}
			return expression;
		}

		public static string resolveVariable(string variable, FrameworkElement element)
		{
			string result = null;
			IVariableResolver resolver = findParentIDataNameResolver(element);
			if (resolver != null) {
				result = resolver.resolveVariable(variable);
			}
			return result;
		}

		public static string[] getVariables(string expression)
		{
			Dictionary<string, bool> list = new Dictionary<string, bool>();
			// Pieces at odd indexes lie after an odd number of '#'. Example: "a#x#b#y#" splits
			// into a, x, b, y and "", which yields x and y. A lone "a#x" still yields x.
			string[] varparts = expression.Split(new char[] {'#'});
			for (int i=0; i<varparts.Length; ++i) {
				if (i%2==1) {
					list[varparts[i]] = true;
				}
			}
			return list.Keys.ToArray();
		}

		public static bool containsVariables(string expression)
		{
			// A single '#' is enough; null or empty text never counts as having variables.
			return !string.IsNullOrEmpty (expression) && expression.Contains ('#');
		}

		public static IVariableResolver findParentIDataNameResolver(DependencyObject element)
		{
			// The search starts at the parent, so an element that is itself a resolver is skipped.
			// At the root it returns null.
			DependencyObject parent = VisualTreeHelper.GetParent(element);
			if (parent == null) {
				return null;
			}
			
			IVariableResolver resolver = parent as IVariableResolver;
			if (resolver != null) {
				return resolver;			
			} else {
				return findParentIDataNameResolver(parent);
			}
		}

		#endregion
	}

	public class VariableResolverHandler : IVariableResolver
	{
		#region constructors

		public VariableResolverHandler(FrameworkElement element)
		{
			this.element = element;
		}
		
		#endregion

		#region functions

		public void setVariable(string name, string value)
		{
			variables[name] = value;
		}
		
		public string getVariable(string name)
		{
			// Throws KeyNotFoundException for an unknown name, while resolveVariable returns null
			// instead.
			return variables[name];
		}

		public string resolveVariable(string variable) {
			string value = null;
			if (variables.ContainsKey(variable)) {
				value = variables[variable];
			} else {
				// Asks the ancestors of the handler's element, so a name missing here is searched
				// further up; null means no scope defined it.
				value = VariableResolver.resolveVariable(variable, element);
			}
			return value;
		}
		#endregion

		#region members

		private FrameworkElement element;

		private Dictionary<string, string> variables = new Dictionary<string, string>();

		#endregion
	}
}
