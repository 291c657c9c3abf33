using System;
using System.Linq;
namespace DalroFen.component.data
{
    #region ui
	/// <summary>
	/// Base interface for components fetching data from and providing to the DataProvider.
	/// </summary>
    #endregion
	public interface IDataComponent
	{
		#region properties
        /// <summary>
        /// Get or set the name of its data provider
        /// </summary>
		string DataProviderName {
			get;
			set;
		}

        /// <summary>
        /// Get or set name of data
        /// </summary>
		string DataName {
			// Implementations backed by DataComponentHandler return null here while the name still
			// contains unresolved #variables#, except in the designer.
			get;
			set;
		}

        /// <summary>
        /// Get or set visibility condition
        /// </summary>
		string VisibilityCondition {
			// A condition containing '#' is held until Loaded resolves its variables. A condition
			// without one is applied immediately.
			get;
			set;
		}
		#endregion
	
		#region functions
        /// <summary>
        /// Set visibility
        /// </summary>
        /// <param name="visible">set visible</param>
		void setVisible(bool visible);

        /// <summary>
        /// update value from <see cref="DataName"/> and <see cref="DataProviderName"/>
        /// </summary>
        void updateValue();

        /// <summary>
        /// update visibility depending on <see cref="VisibilityCondition"/>
        /// </summary>
		void updateVisibility();
		#endregion

		#region events
        /// <summary>
        /// Indicate value's change event
        /// </summary>
		event EventHandler ValueChange;
		#endregion
	}
}
