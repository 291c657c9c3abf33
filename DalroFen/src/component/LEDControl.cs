/*
 * Shows one lamp image picked from the image resources led_off, led_red, led_green, led_blue and
 * led_orange. Setting LEDState raises LedStateChanged and then rebuilds the image. Steady states
 * set one image and stop the timer. Flashing states start a DispatcherTimer whose ticks switch
 * between the colour and off, or between red and green. LEDPeriod is the time between ticks in
 * milliseconds, so one full on-off cycle lasts two periods. Ticks and the property callbacks all
 * run on the dispatcher and share isBlinkVisible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace DalroFen.component
{
	/// <summary>
	/// Interaction logic for LEDControl.xaml
	/// </summary>
	public partial class LEDControl : System.Windows.Controls.UserControl
	{

		/// <summary>
		/// Defaults to OFF and binds two-way by default; every change goes through
		/// OnLedStateChanged.
		/// </summary>
		public static readonly DependencyProperty LEDStateProperty
			  = DependencyProperty.Register("LEDState", typeof(LEDState), typeof(LEDControl),
			  new FrameworkPropertyMetadata(LEDState.OFF, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnLedStateChanged));

		/// <summary>
		/// Time between blink ticks in milliseconds, 500 by default.
		/// </summary>
		public static readonly DependencyProperty LEDPeriodProperty
			  = DependencyProperty.Register("LEDPeriod", typeof(int), typeof(LEDControl),
			  new FrameworkPropertyMetadata(500, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnLedPeriodChanged));

		private readonly DispatcherTimer blinkTimer;
		/// <summary>
		/// Blink phase: true shows the colour (red for REDGREEN_FLASHING), false shows off (green
		/// for REDGREEN_FLASHING); it is flipped before each image is chosen.
		/// </summary>
		private bool isBlinkVisible;
		public LEDState LEDState
		{
			get { return (LEDState)GetValue(LEDStateProperty); }
			set { SetValue(LEDStateProperty, value); }
		}

		public int LEDPeriod
		{
			get { return (int)GetValue(LEDPeriodProperty); }
			set { SetValue(LEDPeriodProperty, value); }
		}

		public event EventHandler LedStateChanged;

		public LEDControl()
		{
			InitializeComponent();
			blinkTimer = new DispatcherTimer();
			blinkTimer.Tick += BlinkTimer_Tick;
			isBlinkVisible = true;

			// LEDState starts as OFF, which raises no change, so the OFF image is shown here.
			// UpdateLedVisual sets the timer interval itself before every start, so blinking does
			// not depend on the period assignment.
			UpdateLedVisual();
			this.LEDPeriod = 500;
		}

		private static void OnLedPeriodChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var led = d as LEDControl;
			if (led != null)
			{
				// Keeps a timer that is already blinking in step with the new period without
				// re-evaluating the state.
				led.blinkTimer.Interval = TimeSpan.FromMilliseconds(led.LEDPeriod);
			}
		}

		private static void OnLedStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var led = d as LEDControl;
			if (led != null)
			{
				// The event fires before the image is updated, so handlers see the new LEDState
				// while the old image is still shown.
				led.LedStateChanged?.Invoke(led, EventArgs.Empty);
				led.UpdateLedVisual();
			}
		}

		private void UpdateLedVisual()
		{
			// Stopping the timer first means that a switch from flashing to steady leaves no
			// pending tick to overwrite the steady image.
			blinkTimer.Stop();
			isBlinkVisible = true;

			ImageSource visual = null;

			switch (LEDState)
			{
				case LEDState.OFF:
					visual = FindResource("led_off") as ImageSource;
					break;
				case LEDState.RED:
					visual = FindResource("led_red") as ImageSource;
					break;
				case LEDState.GREEN:
					visual = FindResource("led_green") as ImageSource; ;
					break;
				case LEDState.BLUE:
					visual = FindResource("led_blue") as ImageSource;
					break;
				case LEDState.ORANGE:
					visual = FindResource("led_orange") as ImageSource;
					break;
				case LEDState.RED_FLASHING:
				case LEDState.GREEN_FLASHING:
				case LEDState.BLUE_FLASHING:
				case LEDState.ORANGE_FLASHING:
				case LEDState.REDGREEN_FLASHING:
					// The phase is set to false, and the direct tick call below flips it to true,
					// so the colour (red for REDGREEN_FLASHING) shows at once instead of after one
					// period; visual stays null and the tick sets the image.
					isBlinkVisible = false;
					BlinkTimer_Tick(this, EventArgs.Empty);
					blinkTimer.Interval = TimeSpan.FromMilliseconds(LEDPeriod);
					blinkTimer.Start();
					break;
			}

			// Null for flashing states and for a resource that is not an ImageSource; the current
			// image is then left in place.
			if (visual != null)
			{
				led.Source = (ImageSource)visual;
			}
		}

		private void BlinkTimer_Tick(object sender, EventArgs e)
		{
			isBlinkVisible = !isBlinkVisible;
			// Steady states match no case, so a tick arriving after such a state is set changes
			// nothing.
			switch (LEDState)
			{
				case LEDState.RED_FLASHING:
					led.Source = isBlinkVisible ? FindResource("led_red") as ImageSource : FindResource("led_off") as ImageSource;
					break;
				case LEDState.GREEN_FLASHING:
					led.Source = isBlinkVisible ? FindResource("led_green") as ImageSource : FindResource("led_off") as ImageSource;
					break;
				case LEDState.BLUE_FLASHING:
					led.Source = isBlinkVisible ? FindResource("led_blue") as ImageSource : FindResource("led_off") as ImageSource;
					break;
				case LEDState.ORANGE_FLASHING:
					led.Source = isBlinkVisible ? FindResource("led_orange") as ImageSource : FindResource("led_off") as ImageSource;
					break;
				case LEDState.REDGREEN_FLASHING:
					led.Source = isBlinkVisible ? FindResource("led_red") as ImageSource : FindResource("led_green") as ImageSource;
					break;
			}
		}
	}
}
