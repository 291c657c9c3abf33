/*
 * Contract for ancestors that turn a variable name into its replacement text.
 */
using System.Windows;

namespace DalroFen.component.data.variableresolver
{
	public interface IVariableResolver
	{
		string resolveVariable(string variable);
	}
}
