/*
 * Combines a label with a DataSelectionBox and forwards data binding, values, entries, visibility
 * and the alternate resource name to the box. The box's ValueChange is raised again with this
 * component as the sender. The label text comes from InputName.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DalroFen.component.data.provider;

namespace DalroFen.component.data {
	/// <summary>
	/// セレクタとテキストラベルから構成されるコンポーネント
	/// </summary>
	public partial class DataSelectionComponent : UserControl, IDataComponent {
        /// <summary>
        /// Attached property with the default "Input Name"; its callback writes the new value into
        /// the label's content.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached ("InputName",
																						typeof (string),
																						typeof (DataSelectionComponent),
																						new FrameworkPropertyMetadata("Input Name", OnInputNameChanged));
		#region Constructor
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
		public DataSelectionComponent () {
			InitializeComponent();
			// Makes visibility conditions evaluated by the box show or hide the whole component,
			// not only the combo box.
			selectionBox.VisibilityElement = this;
			selectionBox.ValueChange += OnSelectionBoxValueChange;
		}
		#endregion	

        public String InputName {
            get { return inputName.Content.ToString (); }
            set { inputName.Content = value; }
        }

        private static void OnInputNameChanged (DependencyObject source, DependencyPropertyChangedEventArgs e) {
            ((DataSelectionComponent) source).InputName = (string) e.NewValue;
        }

		#region Property

		public String DataProviderName {
			get { return selectionBox.DataProviderName; }
			set { selectionBox.DataProviderName = value; }
		}

		
		public String DataName {
			get { return selectionBox.DataName; }
			set { selectionBox.DataName = value; }
		}


		public String VisibilityCondition {
			get { return selectionBox.VisibilityCondition; }
			set { selectionBox.VisibilityCondition = value; }
		}

		#endregion

		#region IDataComponent

		public void updateValue() {
			selectionBox.updateValue();
		}

		public void updateVisibility() {
			selectionBox.updateVisibility();
		}
		#endregion

		/// <summary>
		/// 現在のセレクタに設定されている値を返します。
		/// </summary>
		/// <returns>現在設定されている値</returns>
		public int getValue () {
			return selectionBox.getValue ();
		}
		/// <summary>
		/// セレクタに指定された値を設定します。
		/// 指定された値がセレクタにないものだった場合、イベントが発生して、
		/// アプリケーション側で設定値の確認やそれに合わせたセレクタの更新が行えます。
		/// </summary>
		/// <param name="value">設定する値</param>
		public void setValue (int value) {
			// As with the box, an unknown value leaves the selection unchanged and is reported
			// through the box's UnknownValue event. This class does not forward that event.
			selectionBox.setValue (value);
		}

		public int Value {
			get { return getValue(); }
			set { setValue (value); }
		}
		
		public String	FillSelectionItems {
			get { return selectionBox.FillSelectionItems; }
			// Forwarded unchanged, so the rule that the data name and provider must be set first
			// still applies.
			set { selectionBox.FillSelectionItems = value; }
		}

		/// <summary>
		/// セレクタに登録されている選択アイテムをクリアします。
		/// </summary>
		public void clearItems () {
			selectionBox.clearItems();
		}
		/// <summary>
		/// セレクタに、数値とテキストを選択肢として追加します。
		/// </summary>
		/// <param name="key">選択したときのセレクタの値</param>
		/// <param name="text">選択肢のテキスト</param>
		public void addItem (long key, String text) {
			selectionBox.addItem (key, text);
		}
		public int getItemCount () {
			return selectionBox.getItemCount();
		}

		/// <summary>
		/// セレクタのサイズを指定します。
		/// </summary>
		public double SelectorWidth {
			get { return selectionBox.Width; }
			set { selectionBox.Width = value; }
		}

        public string AlternameResourceName {
            get {return selectionBox.AlternameResourceName; }
            set { selectionBox.AlternameResourceName = value; }
       }
        #region IDataComponent

		public void setVisible(bool visible) {
			selectionBox.setVisible (visible);
		}
		#endregion

		public event EventHandler ValueChange;

		private void OnSelectionBoxValueChange (object sender, EventArgs e) {
			// Handlers get this component as the sender instead of the inner box.
			if (ValueChange != null)  ValueChange (this, new EventArgs());
		}
		
	}
}
