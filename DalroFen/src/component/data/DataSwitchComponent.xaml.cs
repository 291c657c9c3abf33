/*
 * Combines a label with a DataSwitchBox and forwards data binding, the bit position, the alternate
 * resource name, values and visibility to the switch. The switch's ValueChange is raised again
 * with this component as the sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DalroFen.component.data.provider;

namespace DalroFen.component.data {
	/// <summary>
	/// スイッチボックスとテキストラベルから構成されるコンポーネント
	/// </summary>
	public partial class DataSwitchComponent : UserControl, IDataComponent {
        /// <summary>
        /// Attached property with the default "Input Name"; its callback copies the new value into
        /// the label's content.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached ("InputName",
																						typeof (string),
																						typeof (DataSwitchComponent),
																						new FrameworkPropertyMetadata("Input Name", OnInputNameChanged));
		#region Constructor
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
		public DataSwitchComponent () {
			InitializeComponent();
			// Makes the switch's visibility condition show or hide the whole component, label
			// included.
			switchBox.VisibilityElement = this;
			// Despite its name, this handler forwards the switch's value changes.
			switchBox.ValueChange += OnNumberBoxValueChange;
		}
		#endregion	

        public String InputName {
            get { return inputName.Content.ToString (); }
            set { inputName.Content = value; }
        }

        private static void OnInputNameChanged (DependencyObject source, DependencyPropertyChangedEventArgs e) {
            ((DataSwitchComponent) source).InputName = (string) e.NewValue;
        }

		#region Property

		public String DataProviderName {
			get { return switchBox.DataProviderName; }
			set { switchBox.DataProviderName = value; }
		}

		
		public String DataName {
			get { return switchBox.DataName; }
			set { switchBox.DataName = value; }
		}


		public String VisibilityCondition {
			get { return switchBox.VisibilityCondition; }
			set { switchBox.VisibilityCondition = value; }
		}

		#endregion

		#region IDataComponent

		public void updateValue() {
			switchBox.updateValue();
		}

		public void updateVisibility() {
			switchBox.updateVisibility();
		}
		#endregion

		/// <summary>
		/// スイッチの状態を返します。
		/// </summary>
		/// <returns>スイッチの状態</returns>
		public bool getValue () {
			return switchBox.getValue ();
		}
		/// <summary>
		/// スイッチの状態を設定します。
		/// ビットオンの時にtrue、ビットオフの時にfalseになります。
		/// </summary>
		/// <param name="value">スイッチの状態</param>
		public void setValue (bool value) {
			// Changes only the switch state; the provider is written only when the switch raises
			// its click handler.
			switchBox.setValue (value);
		}

		public bool Value {
			get { return getValue(); }
			set { setValue (value); }
		}


		public int BitPosition {
			get { return switchBox.BitPosition; }
			// A value of -1, the box's default, binds the whole value; 0 or more binds that single
			// bit.
			set { switchBox.BitPosition = value; }
		}
        public string AlternameResourceName {
            get { return switchBox.AlternameResourceName; }
            set { switchBox.AlternameResourceName = value; }
        }

		#region IDataComponent

		public void setVisible(bool visible) {
			switchBox.setVisible (visible);
		}
		#endregion

		public event EventHandler ValueChange;

		private void OnNumberBoxValueChange (object sender, EventArgs e) {
			// Handlers get this component as the sender instead of the inner switch.
			if (ValueChange != null)  ValueChange (this, new EventArgs());
		}
    }
}
