/*
 * Keeps a data-bound element in step with a named data provider. Both handlers hook the element's
 * Loaded and Unloaded events and start on the provider registered as "default". Their AutoUpdate
 * mode is copied from the global setting at construction. On load, a mode other than DISABLED
 * refreshes once. INITIAL_ONCE then turns into DISABLED, while ENABLED subscribes to the
 * provider's ValueChange; every unload unsubscribes. The generic handler also defers a data name
 * or visibility condition containing '#' until load, resolves it through ancestor resolvers, and
 * on change events refreshes value and visibility.
 */
using System.Windows;
using DalroFen.component.data.provider;

namespace DalroFen.component.data.util
{
	/// <summary>
	/// update and OnDataValueChanged do nothing here, so on its own this class only manages the
	/// subscription; derived classes supply the refresh.
	/// </summary>
	public class DataComponentValueChangeHandler
	{
		#region constructors

		public DataComponentValueChangeHandler(FrameworkElement component)
		{
			this.handlingComponent = component;
			// This is a snapshot, so later changes to the global setting don't reach handlers that
			// already exist.
			this.AutoUpdate = VALLATECControlManager.DATACOMPONENT_AUTOUPDATE;
			this.handlingComponent.Unloaded += OnUnloaded;
			this.handlingComponent.Loaded += OnLoaded;
			// This is null when no provider named "default" has been added; each later use checks
			// for null.
			this.DataProvider = provider.DataProvider.getProvider("default");
		}

		#endregion

		#region event handling

		/// <summary>
		/// Example: with INITIAL_ONCE the first load updates and then switches to DISABLED, so the
		/// ENABLED check fails, nothing subscribes, and any later load does nothing.
		/// </summary>
		void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (AutoUpdate != AutoUpdate.DISABLED) {
				update();
				if (AutoUpdate == AutoUpdate.INITIAL_ONCE) {
					AutoUpdate = AutoUpdate.DISABLED;
				}
				if (AutoUpdate == AutoUpdate.ENABLED) {
					registerValueChange();
				}
			}
		}

		void OnUnloaded(object sender, RoutedEventArgs e)
		{
			this.unregisterValueChange();
		}

		#endregion

		#region properties
		
		public AutoUpdate AutoUpdate {
			get;
			set;
		}

		public string DataProviderName
		{
			get
			{ 
				// Returns "default" whenever no provider is set, including after a name that
				// matched no provider was assigned.
				string name = "default";
				if (DataProvider != null) {
					name = DataProvider.getProviderName();
				}
				return name;
			}
			set
			{
				// An unknown name leaves DataProvider null. Subscriptions made on the previous
				// provider stay where they are.
				DataProvider = provider.DataProvider.getProvider(value);
			}
		}

		public IDataProvider DataProvider {
			get;
			private set;
		}

		#endregion

		#region functions
		
		#region registration management
		
		public void registerValueChange()
		{
			if (DataProvider != null) {
				// Removing the handler first keeps repeated loads in ENABLED mode from adding it
				// twice.
				DataProvider.ValueChange -= OnDataValueChanged;
				DataProvider.ValueChange += OnDataValueChanged;
			}
		}
		
		public void unregisterValueChange()
		{
			if (DataProvider != null) {
				DataProvider.ValueChange -= OnDataValueChanged;
			}
		}
		#endregion
		
		#region specific
		protected virtual void update()
		{
		}
		#endregion
		
		#endregion
		
		#region event handling
		
		protected virtual void OnDataValueChanged(object sender, ValueChangeEventArgs e)
		{
		}
		#endregion
		
		#region members
		
		protected FrameworkElement handlingComponent;
		
		#endregion
	}

	/// <summary>
	/// T must be an element, for Loaded, Unloaded and tree lookups, and also an IDataComponent, so
	/// that updateValue can be called on it.
	/// </summary>
	public class DataComponentHandler<T> where T : FrameworkElement, IDataComponent
	{
		#region constructors

		public DataComponentHandler(T component)
		{
			this.handlingComponent = component;
			// Defaults to the component itself; callers may point it at an enclosing element so
			// that a larger part hides together.
			this.VisibilityElement = component;
            this.AutoUpdate = VALLATECControlManager.DATACOMPONENT_AUTOUPDATE;
			this.handlingComponent.Unloaded += OnUnloaded;
			this.handlingComponent.Loaded += OnLoaded;
			this.DataProvider = provider.DataProvider.getProvider("default");
		}

		#endregion

		#region event handling

		void OnLoaded(object sender, RoutedEventArgs e)
		{
			// The raw field is used because the DataName getter returns null while resolution is
			// pending. Resolution throws if a variable finds no resolver or value.
			if (dataNameNeedResolving)
			{
				DataName = variableresolver.VariableResolver.resolveExpression(this.dataName, handlingComponent);
			}
			if (visibilityConditionNeedResolving)
			{
				VisibilityCondition = variableresolver.VariableResolver.resolveExpression(this.visibilityCondition, handlingComponent);
			}
			if (AutoUpdate != AutoUpdate.DISABLED)
			{
				handlingComponent.updateValue();
				setVisible(getVisibilityConditionResult());
				if (AutoUpdate == AutoUpdate.INITIAL_ONCE)
				{
					AutoUpdate = AutoUpdate.DISABLED;
				}
				if (AutoUpdate == AutoUpdate.ENABLED)
				{
					registerValueChange();
				}
            }
		}

		void OnUnloaded(object sender, RoutedEventArgs e)
		{
			this.unregisterValueChange();
		}

		#endregion

		#region properties
		
		public AutoUpdate AutoUpdate {
			get;
			set;
		}

		public string DataProviderName
		{
			get
			{ 
				string name = "default";
				if (DataProvider != null) {
					name = DataProvider.getProviderName();
				}
				return name;
			}
			set
			{
				DataProvider = provider.DataProvider.getProvider(value);
			}
		}

		public string DataName {
			get {
				// While resolution is pending outside the designer, callers get null instead of
				// the unresolved '#' text; the designer still sees the raw text.
				if (dataNameNeedResolving && !DalroFen.util.UITool.isInDesigner(this.handlingComponent)) {
					return null;
				} else {
					return dataName;
				}
			}
			set
			{
				this.dataName = value;
				// With an empty name or no provider, only the field is stored and the pending flag
				// keeps its old value. For example, "#x#" set before a provider exists is never
				// resolved on load.
				if (!string.IsNullOrEmpty(this.dataName) && DataProvider != null)
				{
					if (!variableresolver.VariableResolver.containsVariables (dataName))
					{
						this.dataNameNeedResolving = false;
						OnDataNameSet();
						setVisible(getVisibilityConditionResult());
					} else {
						dataNameNeedResolving = true;
					}
                } 
			}
		}

		public UIElement VisibilityElement {
			get;
			set;
		}

		public string VisibilityCondition {
			get {
				return visibilityCondition;
			}
			set {
				this.visibilityCondition = value;
				// A null or empty condition counts as having no variables and is applied at once.
				// A condition with '#' is deferred to load, but in the designer it is only stored
				// raw and never resolved.
				if (!variableresolver.VariableResolver.containsVariables (visibilityCondition)) {
					this.visibilityConditionNeedResolving = false;
					visibilityConditionCalculation.Condition = visibilityCondition;
					//Register on the data provider as soon as the condition and data has been set.
					if (!string.IsNullOrEmpty (visibilityConditionCalculation.Condition) && !string.IsNullOrEmpty (dataName) && DataProvider != null) {
						// This subscribes even when AutoUpdate is DISABLED or INITIAL_ONCE.
						this.registerValueChange ();
					}
					setVisible(getVisibilityConditionResult());
				} else if (!DalroFen.util.UITool.isInDesigner (this.handlingComponent)) {
					this.visibilityConditionNeedResolving = true;
				}
			}
		}

		public IDataProvider DataProvider {
			get;
			private set;
		}

		#endregion
		
		#region functions

		/// <summary>
		/// Inside a FoldableGroup, the group decides how the element is shown. Otherwise hiding
		/// sets Collapsed, which, unlike Hidden, frees the layout space.
		/// </summary>
		public void setVisible(bool visible)
		{
			//normal foldablegroup visibility handling
			FoldableGroup parent = DalroFen.util.UITool.findParent<FoldableGroup>(VisibilityElement);
			if (parent != null) {
				parent.setVisible(VisibilityElement, visible);
			} else {
				//normal visibility handling
				VisibilityElement.Visibility =  visible ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		public bool getVisibilityConditionResult()
		{
			return visibilityConditionCalculation.calculate(DataProvider, true);
		}
		
		#region registration management

		public void registerValueChange()
		{
			// Unlike the base class, this requires a data name, so a component without one never
			// subscribes.
			if (DataProvider != null && !string.IsNullOrEmpty (dataName)) {
				DataProvider.ValueChange -= OnDataValueChanged;
				DataProvider.ValueChange += OnDataValueChanged;
			}
		}
		
		public void unregisterValueChange()
		{
			if (DataProvider != null) {
				DataProvider.ValueChange -= OnDataValueChanged;
			}
		}
		#endregion
		
		#endregion
		
		#region event handling
		
		protected virtual void OnDataValueChanged(object sender, ValueChangeEventArgs e)
		{
			// needUpdate is also true for an empty ChangedKey, so a provider raising an empty key
			// refreshes every subscribed component.
			if (e.needUpdate (dataName)) {
				handlingComponent.updateValue();
			}
			// This is checked apart from the value check, so one event can refresh both the value
			// and the visibility.
			if (visibilityConditionCalculation.needUpdate(e.ChangedKey)) {
				setVisible(getVisibilityConditionResult());
			}
		}

		protected virtual void OnDataNameSet()
		{
		}

		#endregion

		#region members

		protected T handlingComponent;

		/// <summary>
		/// Holds the raw text, unresolved '#' variables included, until the load handler replaces
		/// it.
		/// </summary>
		protected string dataName;
		protected bool dataNameNeedResolving;

		protected string visibilityCondition;
		protected bool visibilityConditionNeedResolving;
		protected DataVisibilityCondition visibilityConditionCalculation = new DataVisibilityCondition ();

		#endregion
	}
}
