/*
 * A switch bound to a provider value, either as a whole value that is off when zero, or as one bit
 * of it when BitPosition is 0 or more. A click writes the switch state to the provider, changing
 * only the chosen bit in bit mode, and then raises ValueChange. updateValue sets the switch from
 * the provider. The tooltip shows the description, the name and the item name of the default
 * value, using a resource name with a "_bit" suffix in bit mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DalroFen.component.data.provider;
using DalroFen.component.data.util;

namespace DalroFen.component.data {
	public class DataSwitchBox : SwitchBox, IDataComponent {
		public event EventHandler ValueChange;
        private DataComponentHandler<DataSwitchBox> dataHandler;

        public int BitPosition {
            get;
            set;
        }
        public string AlternameResourceName {
            get;
            set;
        }
        #region Constructor
		/// <summary>
		/// デフォルトの設定をしたスイッチボックスを作成します。
		/// </summary>
		public DataSwitchBox () {
			//デフォルトコンストラクタ
			InitializeComponent();

			if (VALLATECControlManager.RESOURCES != null)
				Resources.MergedDictionaries.Add (VALLATECControlManager.RESOURCES);

			addTooltipElement (this);

			// -1 means no bit is selected, so the whole value is treated as one on/off state. Only
			// 0 to 63 address distinct bits, since C# masks a long shift count to six bits.
			BitPosition = -1;
            dataHandler = new DataComponentHandler<DataSwitchBox> (this);
            this.Click += OnSwitchBoxClicked;
		}
		#endregion	

        #region Property

        /// <summary>
        /// 現在のデータプロバイダを取得します。
        /// </summary>
        /// <value>現在のデータプロバイダ</value>
        public IDataProvider DataProvider {
            get { return dataHandler.DataProvider; }
        }


        /// <summary>
        /// 現在のデータプロバイダの名前を取得/設定します。
        /// </summary>
        public String DataProviderName {
            get { return dataHandler.DataProviderName; }
            set { dataHandler.DataProviderName = value; }
        }

        /// <summary>
        /// このスイッチボックスで使用するデータ名を取得/設定します。
        /// </summary>
        /// <value>データ名</value>
        /// @see DalroFen.data.DataProviderManager
        public String DataName {
            get { return dataHandler.DataName; }
            set { dataHandler.DataName = value; }
        }

        public String VisibilityCondition {
            get { return dataHandler.VisibilityCondition; }
            set { dataHandler.VisibilityCondition = value; }
        }

        public UIElement VisibilityElement {
            get { return dataHandler.VisibilityElement; }
            set { dataHandler.VisibilityElement = value; }
        }

        #endregion

        #region TooltipElement
        public void addTooltipElement (FrameworkElement element) {
            // A non-null placeholder so WPF raises ToolTipOpening, whose handler builds the real
            // tooltip.
            element.ToolTip = " ";
            element.ToolTipOpening += OnToolTipOpening;
        }
        private void OnToolTipOpening (object sender, EventArgs e) {
            if (!String.IsNullOrEmpty (DataName) && DataProvider != null) {
                try {
                    String resourcename = DataName;
                    if (!String.IsNullOrEmpty (AlternameResourceName)) {
                        resourcename = AlternameResourceName;
                    }
                    if (BitPosition >= 0) {
                        // For example, the data name "Flags" with BitPosition 3 looks up the
                        // resource "Flags_3".
                        resourcename = resourcename + "_" + BitPosition;
                    }

                    String description = DataProvider.getDescription (resourcename);
                    if (String.IsNullOrEmpty (description))
                        description = VALLATECControlManager.getText ("TOOLTIP_MISSING");
                    long valueDefault = DataProvider.getDefaultValue (DataName);
                    String value = "";
                    if (BitPosition >= 0) {
                        // For example, default 5 (binary 101) with BitPosition 2 gives 1, and the
                        // shown text is the item name for 1 under the suffixed resource.
                        int bitvalue = (valueDefault & (1L << BitPosition)) != 0 ? 1 : 0;
                        value = DataProvider.getItemName (resourcename, bitvalue);
                        // With no item name, the raw default is shown, the whole value even in bit
                        // mode.
                        if (value == null || value == "") {
                            value = "" + valueDefault;
                        }
                    } else {

                        value = DataProvider.getItemName (resourcename, valueDefault);
                        if (value == null || value == "") {
                            value = "" + valueDefault;
                        }
                    }

                    System.Windows.Controls.ToolTip tooltip;
                    tooltip = DalroFen.util.UITool.createTooltip (description, DataProvider.getName (resourcename), VALLATECControlManager.getText ("TOOLTIP_DEFAULT") + " " + value + "\r", 220);

                    setToolTip (tooltip);
                    ((FrameworkElement)sender).ToolTip = tooltip;
                } catch (Exception exp) {
                    // The fallback drops the bit suffix and the default value line.
                    String resourcename = dataHandler.DataName;
                    if (!String.IsNullOrEmpty (AlternameResourceName)) {
                        resourcename = AlternameResourceName;
                    }
                    String description = DataProvider.getDescription (resourcename);
                    if (String.IsNullOrEmpty (description))
                        description = VALLATECControlManager.getText ("TOOLTIP_MISSING");
                    setToolTip (description,
                                DataProvider.getName (resourcename),
                                "");
                    ((FrameworkElement)sender).ToolTip = DalroFen.util.UITool.createTooltip (description,
                                                                                                DataProvider.getName (resourcename), "", 220);
                }
            }
        }
        #endregion

        #region IDataComponent

        public void updateValue() {
            if (!String.IsNullOrEmpty (DataName) && dataHandler.DataProvider != null) {
                if (BitPosition >= 0) {
                    // Only the selected bit decides the state, so other bits in the value have no
                    // effect on this switch.
                    setValue ((dataHandler.DataProvider.getValue (DataName) & (1L << BitPosition)) != 0);
                } else {
                    setValue (dataHandler.DataProvider.getValue (DataName) != 0);
                }
            }
        }

        public void updateVisibility() {
            setVisible (dataHandler.getVisibilityConditionResult());
        }
        #endregion

        private void OnSwitchBoxClicked (object sender, EventArgs e) {
            if (!String.IsNullOrEmpty (DataName) && dataHandler.DataProvider != null) {
                if (BitPosition >= 0) {
                    // Read-modify-write on the current provider value: the bit is cleared, then
                    // set again if the switch is on. For example, 6 (binary 110) with BitPosition
                    // 1 turned off gives 4.
                    long tmp = dataHandler.DataProvider.getValue (DataName);
                    tmp &= ~(1L << BitPosition);
                    if (getValue ()) tmp |= (1L << BitPosition);
                    dataHandler.DataProvider.setValue (DataName, tmp);
                } else {
                    // In whole-value mode, any previous non-zero value is replaced by exactly 1 or
                    // 0.
                    dataHandler.DataProvider.setValue (DataName, getValue () ? 1 : 0);
                }
            }
            fireValueChange();
        }
        public void fireValueChange() {
            if (ValueChange != null)
                ValueChange (this, new EventArgs());
        }

        #region IDataComponent

        public void setVisible (bool visible) {
            dataHandler.setVisible (visible);
        }
        #endregion

        public bool getValue () {
            return this.IsChecked;
        }

        public void setValue (bool value) {
            this.IsChecked = value;
		}
	}
}
