/*
 * Edits a five-point curve: five number boxes each hold one point value, and the pointcurve
 * element draws them. Any box change copies all five values into the curve and raises ValueChange.
 * Setting DataName derives one provider key per point, and a nested change handler watches an
 * optional separate key whose nonzero value switches the curve to smooth drawing. Shared settings
 * (provider, range, unit, digits, conversion and width) are fanned out to every box, while
 * visibility and the data provider are taken from point1 alone.
 */
using System;
using DalroFen.component.data.provider;
using DalroFen.component.data.util;
using System.Windows;
using System.Windows.Controls;

namespace DalroFen.component.data
{
    public partial class DataPointCurve5Component : UserControl, IDataComponent
    {
        /// <summary>
        /// Index i holds the box for point i+1; the array lets the setters and OnValueChange treat
        /// the five boxes uniformly.
        /// </summary>
        private DataNumberBox[] numerbox;

        private string dataName;
        private string dataNameSmooth;
        private string alternameResourceName;

        /// <summary>
        /// Reacts to provider changes of the smooth key; it stays disabled until DataNameSmooth is
        /// given a non-empty name.
        /// </summary>
        private DataComponentValueChangeHandlerImpl smoothChangeHandler;

        public DataPointCurve5Component()
        {
            InitializeComponent();
            if (VALLATECControlManager.RESOURCES != null)
            {
                Resources.MergedDictionaries.Add(VALLATECControlManager.RESOURCES);
            }

            // Loaded sets the curve width once the control first has an ActualWidth; later resizes
            // come through SizeChanged.
            Loaded += OnSizeChanged;
            SizeChanged += OnSizeChanged;
            smoothChangeHandler = new DataComponentValueChangeHandlerImpl(this);

            numerbox = new DataNumberBox[5];
            numerbox[0] = point1;
            numerbox[1] = point2;
            numerbox[2] = point3;
            numerbox[3] = point4;
            numerbox[4] = point5;
            // Must run after the array is filled, because the range setters loop over numerbox;
            // the default range is 0 to 100 for both the curve and every box.
            PointMinValue = 0;
            PointMaxValue = 100;
            for (int i = 0; i < numerbox.Length; ++i)
            {
                numerbox[i].AllValueChange += OnValueChange;
            }

            // Only point1 gets this control as its VisibilityElement, and the visibility members
            // below also go only through point1.
            point1.VisibilityElement = this;
        }

        private void OnSizeChanged(object sender, RoutedEventArgs e)
        {
            pointcurve.Width = ActualWidth;
        }

        /// <summary>
        /// Re-sends every point, not just the changed one, so the curve always matches all five
        /// boxes; for example, point3 changing to 40 still rewrites indices 0 to 4.
        /// </summary>
        private void OnValueChange(object sender, NumberBoxEventArgs e)
        {
            for (int i = 0; i < numerbox.Length; ++i)
            {
                pointcurve.setPoint(i, numerbox[i].getValue());
            }

            ValueChange?.Invoke(this, EventArgs.Empty);
        }

        public static readonly DependencyProperty InputNameProperty = DependencyProperty.RegisterAttached(
            "InputName",
            typeof(string),
            typeof(DataPointCurve5Component),
            new FrameworkPropertyMetadata("Input Name", OnInputNameChanged)
        );

        public string InputName
        {
            get
            {
                return inputName.Content.ToString();
            }
            set
            {
                inputName.Content = value;
            }
        }

        private static void OnInputNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((DataPointCurve5Component)source).InputName = (string)e.NewValue;
        }

        /// <summary>
        /// Read-only and taken from point1; updateSmooth checks it for null before use.
        /// </summary>
        public IDataProvider DataProvider
        {
            get { return point1.DataProvider; }
        }

        public string DataProviderName
        {
            get
            {
                return point1.DataProviderName;
            }
            set
            {
                for (int i = 0; i < numerbox.Length; ++i)
                {
                    numerbox[i].DataProviderName = value;
                }
                // Keeps the smooth handler on the same provider name as the boxes.
                smoothChangeHandler.DataProviderName = value;

            }
        }

        public string DataName
        {
            get { return dataName; }
            set
            {
                dataName = value;
                for (int i = 0; i < numerbox.Length; ++i)
                {
                    // Each box gets a derived key; for example, DataName "eq" gives "eq.point1"
                    // through "eq.point5".
                    numerbox[i].DataName = value + ".point" + (i + 1);
                    // Uses the base DataName as the boxes' alternate resource name only while none
                    // has been set. Setting AlternameResourceName afterwards overrides it, and
                    // setting it first prevents this fallback.
                    if (string.IsNullOrEmpty(AlternameResourceName))
                    {
                        numerbox[i].AlternameResourceName = dataName;
                    }
                }
            }
        }

        public string DataNameSmooth
        {
            get
            {
                return dataNameSmooth;
            }
            set
            {
                dataNameSmooth = value;
                // A null or empty smooth key disables the handler, so provider changes no longer
                // reach updateSmooth through it.
                smoothChangeHandler.AutoUpdate = string.IsNullOrEmpty(dataNameSmooth) ? 
                    AutoUpdate.DISABLED : AutoUpdate.ENABLED;
            }
        }

        public string VisibilityCondition
        {
            get
            {
                return point1.VisibilityCondition;
            }
            set
            {
                point1.VisibilityCondition = value;
            }
        }

        /// <summary>
        /// Refreshes each box from its own key, then the smooth flag, which no box holds.
        /// </summary>
        public void updateValue()
        {
            for (int i = 0; i < numerbox.Length; ++i)
            {
                numerbox[i].updateValue();
            }

            updateSmooth();
        }


        public void updateSmooth()
        {
            if (DataProvider != null && !string.IsNullOrEmpty(dataNameSmooth))
            {
                // Any nonzero provider value turns smoothing on and 0 turns it off;
                // InvalidateVisual makes the curve redraw in the new mode.
                pointcurve.Smooth = DataProvider.getValue(dataNameSmooth) != 0;
                pointcurve.InvalidateVisual();
            }
        }

        public void updateVisibility()
        {
            point1.updateVisibility();
        }

        public string AlternameResourceName
        {
            get { return alternameResourceName; }
            set
            {
                alternameResourceName = value;
                for (int i = 0; i < numerbox.Length; ++i)
                {
                    numerbox[i].AlternameResourceName = value;
                }
            }
        }

        public int PointMinValue
        {
            get
            {
                return pointcurve.PointMinValue;
            }
            set
            {
                pointcurve.PointMinValue = value;
                for (int i = 0; i < numerbox.Length; ++i)
                {
                    numerbox[i].MinValue = value;
                }
            }
        }

        public int PointMaxValue
        {
            get
            {
                return pointcurve.PointMaxValue;
            }
            set
            {
                pointcurve.PointMaxValue = value;
                for (int i = 0; i < numerbox.Length; ++i)
                {
                    numerbox[i].MaxValue = value;
                }
            }
        }

        public string Unit
        {
            get
            {
                // Reads box 0 only; the setter writes the same value to all five, so the boxes
                // agree unless one is changed directly.
                return numerbox[0].Unit;
            }
            set
            {
                for (int i = 0; i < numerbox.Length; ++i)
                {
                    numerbox[i].Unit = value;
                }
            }
        }

        public int DigitCount
        {
            get
            {
                return numerbox[0].DigitCount;
            }
            set
            {
                for (int i = 0; i < numerbox.Length; ++i)
                {
                    numerbox[i].DigitCount = value;
                }
            }
        }

        public double ConversionFactor
        {
            get { return numerbox[0].ConversionFactor; }
            set
            {
                for (int i = 0; i < numerbox.Length; ++i)
                {
                    numerbox[i].ConversionFactor = value;
                }
            }
        }

        public double EditWidth
        {
            // Reported from point1 and written to every box, so all five edit fields share one
            // width.
            get { return point1.Width; }
            set
            {
                for (int i = 0; i < numerbox.Length; ++i)
                {
                    numerbox[i].Width = value;
                }
            }
        }

        public void setVisible(bool visible)
        {
            point1.setVisible(visible);
        }

        public event EventHandler ValueChange;

        private class DataComponentValueChangeHandlerImpl : DataComponentValueChangeHandler
        {
            public DataComponentValueChangeHandlerImpl(FrameworkElement component) : base(component) 
            {
                AutoUpdate = AutoUpdate.DISABLED;
            }

            protected override void OnDataValueChanged(object sender, ValueChangeEventArgs e)
            {
                DataPointCurve5Component pointcurve = (DataPointCurve5Component)handlingComponent;
                // Acts only when e.needUpdate reports the smooth key; other keys leave the smooth
                // flag alone.
                if (!string.IsNullOrEmpty(pointcurve.dataNameSmooth) && e.needUpdate(pointcurve.dataNameSmooth))
                {
                    update();
                }
            }

            protected override void update()
            {
                ((DataPointCurve5Component)handlingComponent).updateSmooth();
            }
        }
    }
}
