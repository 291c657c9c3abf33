namespace DalroFen
{
    /// <summary>
    /// Disables or enables ValueChange Events for components
    /// </summary>
	public enum AutoUpdate
	{
        /// <summary>
        /// No AutoUpdating. Autoupdate Flag wont change if a page is reloaded.
        /// </summary>
        DISABLED = 0,
        /// <summary>
        /// Sets autoupdate to false if initial load has been done
        /// </summary>
        INITIAL_ONCE = 1,
        /// <summary>
        /// AutoUpdate is always on.
        /// </summary>
        ENABLED = 2
	}
}
