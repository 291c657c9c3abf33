/*
 * Shows a three-point curve with three linked number boxes, one box for each curve point. Edits in
 * any box copy all three values into the curve and raise ValueChange. Data name, provider, unit,
 * digits, range and width are pushed to all three boxes, while the data provider and visibility
 * are read through the first box. A private handler watches a separate "smooth" data name and
 * switches curve smoothing from the provider value. Set DataProviderName before relying on
 * DataProvider, because the provider is resolved by the boxes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DalroFen.component.data.provider;
using DalroFen.component.data.util;

namespace DalroFen.component.data {
	/// <summary>
	/// DataPointCurve3Component.xaml の相互作用ロジック
	/// </summary>
	public partial class DataPointCurve3Component : UserControl, IDataComponent {
        /// <summary>
        /// Attached property with the default "Input Name"; its change callback copies the new
        /// value into the label through InputName. The CLR InputName property reads the label
        /// content, not this dependency property.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached ("InputName",
																						typeof (string),
																						typeof (DataPointCurve3Component),
																						new FrameworkPropertyMetadata("Input Name", OnInputNameChanged));


        #region Property
        /// <summary>
        /// Holds point1, point2 and point3 in curve-index order, so index i of this array feeds
        /// point i of the curve.
        /// </summary>
        private DataNumberBox[] numerbox;
        private string dataName;
        private string dataNameSmooth;
        private string alternameResourceName;
        /// <summary>
        /// Created with auto-update disabled; it is only enabled once DataNameSmooth holds a
        /// non-empty name.
        /// </summary>
        private DataComponentValueChangeHandlerImpl smoothChangeHandler;
        #endregion

        public DataPointCurve3Component() {
			InitializeComponent();

			if (VALLATECControlManager.RESOURCES != null)
				Resources.MergedDictionaries.Add (VALLATECControlManager.RESOURCES);

			// The same handler serves Loaded and SizeChanged, so the curve takes the control's
			// width both at first layout and after every resize.
			Loaded += OnSizeChanged;
			SizeChanged += OnSizeChanged;

            smoothChangeHandler = new DataComponentValueChangeHandlerImpl (this);

			// This array is built before the range setters below run, because those setters loop
			// over it.
			numerbox = new DataNumberBox[3] {point1, point2, point3};
            // The range setters also write MinValue and MaxValue to each box, so the curve and the
            // boxes start with the same 0 to 100 range.
            PointMinValue = 0;
            PointMaxValue = 100;
            for (int i = 0; i < numerbox.Length; i++) {
				numerbox[i].AllValueChange += OnValueChange;
			}

			// Only the first box drives visibility; pointing it at this control makes a visibility
			// change hide or show the whole component.
			point1.VisibilityElement = this;
		}

		private void OnSizeChanged (object sender, RoutedEventArgs e) {
			pointcurve.Width = ActualWidth;
		}

		public String InputName {
			get { return inputName.Content.ToString (); }
			set { inputName.Content = value; }
		}

		private static void OnInputNameChanged (DependencyObject source, DependencyPropertyChangedEventArgs e) {
			((DataPointCurve3Component) source).InputName = (string) e.NewValue;
		}

		/// <summary>
		/// Copies every box value, not only the one that changed, so the curve always matches all
		/// three boxes.
		/// </summary>
		private void OnValueChange (object sender, NumberBoxEventArgs e) {
			for (int i = 0; i < numerbox.Length; i++) {
				pointcurve.setPoint (i, numerbox[i].getValue());
			}

			if (ValueChange != null)  ValueChange (this, new EventArgs());
		}

		public IDataProvider	DataProvider {
			get { return point1.DataProvider; }
		}

		public String DataProviderName {
			get { return point1.DataProviderName; }
			set {
				for (int i = 0; i < numerbox.Length; i++) {
					numerbox[i].DataProviderName = value;
				}
				smoothChangeHandler.DataProviderName = value;
			}
		}

		
		/// <summary>
		/// Each box gets its own suffixed name, for example "Gain" gives "Gain.point1",
		/// "Gain.point2" and "Gain.point3". If no alternate resource name is set yet, the boxes use
		/// the unsuffixed name for their resources. Setting AlternameResourceName afterwards
		/// overwrites that.
		/// </summary>
		public String DataName {
			get { return dataName; }
			set {
				dataName = value;
				for (int i = 0; i < numerbox.Length; i++) {
					numerbox[i].DataName = value + ".point" + (i + 1);
					if (String.IsNullOrEmpty (AlternameResourceName)) {
						numerbox[i].AlternameResourceName = dataName;
					}
				}
			}
		}

        public String DataNameSmooth {
            get { return dataNameSmooth; }
            set {
                dataNameSmooth = value;
                // An empty name turns off auto-updates, so provider changes no longer reach
                // updateSmooth.
                smoothChangeHandler.AutoUpdate = String.IsNullOrEmpty (dataNameSmooth) ? AutoUpdate.DISABLED : AutoUpdate.ENABLED;
            }
        }

        public String VisibilityCondition {
			get { return point1.VisibilityCondition; }
			set { point1.VisibilityCondition = value; }
		}

		public void updateValue() {
			for (int i = 0; i < numerbox.Length; i++) {
				numerbox[i].updateValue();
			}
            updateSmooth();
		}

        public void updateSmooth() {
            if (DataProvider != null && !String.IsNullOrEmpty (dataNameSmooth)) {
                // Any non-zero provider value turns smoothing on, and zero turns it off.
                // InvalidateVisual then forces a redraw with the new setting.
                pointcurve.Smooth = DataProvider.getValue (dataNameSmooth) != 0;

                pointcurve.InvalidateVisual();
            }
        }

		public void updateVisibility() {
			point1.updateVisibility();
		}
		
		public String AlternameResourceName {
			get { return alternameResourceName; }
			set {
				alternameResourceName = value;
				for (int i = 0; i < numerbox.Length; i++) {
					numerbox[i].AlternameResourceName = value;
				}
			}
		}
				
		public int PointMinValue {
			get { return pointcurve.PointMinValue; }
			set {
				pointcurve.PointMinValue = value;
				for (int i = 0; i < numerbox.Length; i++) {
					numerbox[i].MinValue = value;
				}
			}
		}
		public int PointMaxValue {
			get { return pointcurve.PointMaxValue; }
			set {
				pointcurve.PointMaxValue = value;
				for (int i = 0; i < numerbox.Length; i++) {
					numerbox[i].MaxValue = value;
				}
			}
		}
		public String Unit {
			// The getter reads box 0 only; the three boxes stay equal as long as they are changed
			// only through this setter.
			get { return numerbox[0].Unit; }
			set {
				for (int i = 0; i < numerbox.Length; i++) {
					numerbox[i].Unit = value;
				}
			}
		}
		public int DigitCount {
			get { return numerbox[0].DigitCount; }
			set {
				for (int i = 0; i < numerbox.Length; i++) {
					numerbox[i].DigitCount = value;
				}
			}
		}
		public double ConversionFactor {
			get { return numerbox[0].ConversionFactor; }
			set {
				for (int i = 0; i < numerbox.Length; i++) {
					numerbox[i].ConversionFactor = value;
				}
			}
		}
		public double EditWidth {
			// Reads the first box's Width, which matches the others only when it is set through
			// this property.
			get { return point1.Width; }
			set {
				for (int i = 0; i < numerbox.Length; i++) {
					numerbox[i].Width = value;
				}
			}
		}
		#region IDataComponent

		public void setVisible(bool visible) {
			point1.setVisible(visible);
		}
		#endregion

		public event EventHandler ValueChange;

        private class DataComponentValueChangeHandlerImpl : DataComponentValueChangeHandler {
            public DataComponentValueChangeHandlerImpl (FrameworkElement component) : base (component) {
                AutoUpdate = AutoUpdate.DISABLED;
            }
            protected override void OnDataValueChanged (object sender, ValueChangeEventArgs e) {
                DataPointCurve3Component component = (DataPointCurve3Component)handlingComponent;
                // Reacts only when the event concerns the smooth data name, so changes to the
                // point values do not trigger a smoothing refresh.
                if (!String.IsNullOrEmpty (component.dataNameSmooth) && e.needUpdate (component.dataNameSmooth))
                    update();
            }
            protected override void update() {
                ((DataPointCurve3Component)handlingComponent).updateSmooth();
            }
        }
    }
}
