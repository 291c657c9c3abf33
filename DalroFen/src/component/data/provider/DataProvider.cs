using System;
using System.Collections.Generic;

namespace DalroFen.component.data.provider
{
	/// <summary>
    /// Interface in order to communicate with the data.
    /// Implements  different communication types. For example Serial connection or a System.Provider.
    /// 
    /// Implement this interface for new communication types.
    /// </summary>
	public interface IDataProvider
	{
		#region condition
		
        /// <summary>
        /// Called when any data value has been changed.
        /// </summary>
		event EventHandler<ValueChangeEventArgs> ValueChange;
		#endregion
		
		#region functions

        /// <summary>
        /// get the  provider's name
        /// </summary>
        /// <returns>provider's name</returns>
		string getProviderName();

        /// <summary>
        /// get human readable for an item of the communication
        /// </summary>
        /// <param name="key">item name</param>
		string getName(string key);

		string getDescription(string key);

		string getItemName(string key, long id);

		string getItemDescription(string key, long id);
		
        /// <summary>
        /// Get the value for a specific key.
        /// Returns 0 if key is not available.
        /// </summary>
        /// <param name="key">of an item of the communication</param>
        /// <returns>value</returns>
		long getValue(string key);

		void setValue(string key, long value);
		
		long getMinValue(string key);
		
		long getMaxValue(string key);
		
		long getDefaultValue (string key);
		#endregion
	}

    /// <summary>
    /// Base class of ValueChange's event argument.
    /// is ment to get extended if additional informations are
    /// needed.
    /// </summary>
	public class ValueChangeEventArgs : EventArgs
	{
		#region constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
		protected ValueChangeEventArgs() : base()
		{
		}

        /// <summary>
        /// Constructor with key value pair.
        /// </summary>
        /// <param name="changedKey">key of changed key.</param>
        /// <param name="changedValue">new value.</param>
		public ValueChangeEventArgs(string changedKey, long changedValue)
		{
			this.ChangedKey = changedKey;
			this.ChangedValue = changedValue;
		}
		#endregion

		#region properties

		/// <summary>
		/// Setters are internal. A derived class using the protected constructor leaves ChangedKey
		/// null, which needUpdate treats as a match for every key.
		/// </summary>
		public string ChangedKey {
			get;
			internal set;
		}

		public long ChangedValue {
			get;
			internal set;
		}
		#endregion

		#region functions
        /// <summary>
        /// Checks if parameter "communicationname" matches the changed
        /// data key or if data has a wildcard key.
        /// </summary>
        /// <param name="communicationName">communication key to check against.</param>
		public bool needUpdate(string communicationName)
		{
			return string.IsNullOrEmpty(this.ChangedKey) || ChangedKey == communicationName;
		}
		#endregion
	}

    /// <summary>
    /// Holds all known data provider.
    /// </summary>
    /// <remarks>
    /// usually there is no need to access the providers directly.
    /// </remarks>
	public class DataProvider
	{
		#region functions

        /// <summary>
        /// Add a provider to the list
        /// </summary>
        /// <param name="provider">new provider</param>
		public static void addProvider(IDataProvider provider)
		{
			// Dictionary.Add throws on a duplicate or null provider name. Providers must be added
			// before handlers are constructed, because handlers look up "default" in their
			// constructors.
			providerList.Add(provider.getProviderName(), provider);
		}

        /// <summary>
        /// Get a provider by its name.
        /// </summary>
        /// <param name="providerName">name of provider. By default the "default" provider.</param>
        /// <returns>found provider. Null if there is no such provider.</returns>
        /// <remarks>
        /// usually there is no need to access the providers directly.
        /// </remarks>
		public static IDataProvider getProvider(string providerName = "default")
		{
			// ContainsKey throws ArgumentNullException for a null name, so setting
			// DataProviderName to null throws.
			IDataProvider provider = null;
			if (providerList.ContainsKey(providerName)) {
				provider = providerList[providerName];
			}
			return provider;
		}

        /// <summary>
        /// Clear all data provider
        /// </summary>
		public static void dispose()
		{
			// Handlers already holding a provider keep that reference; only later lookups return
			// null.
			providerList.Clear();
		}
		#endregion
		
		#region members

		/// <summary>
		/// Static, so one registry is shared by every control in the process, keyed by
		/// getProviderName().
		/// </summary>
		private static Dictionary<string, IDataProvider> providerList = new Dictionary<string, IDataProvider>();
		#endregion
	}
}
