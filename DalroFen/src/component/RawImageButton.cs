/*
 * An Image that acts as a button: it swaps its Source among four images for normal, highlighted,
 * pressed and disabled, and raises Click. The mouse handlers update the isHighlighted and
 * isPressed flags. Every flag or image change calls applyState, which picks the image by priority:
 * disabled first, then pressed, then highlighted, then normal. A change in the enabled state
 * reapplies the image through the dispatcher instead of at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DalroFen.component
{
    public class RawImageButton : Image
    {
        private bool isPressed = false;
        private bool isHighlighted = false;

        private System.Windows.Media.ImageSource imageSource;
        private System.Windows.Media.ImageSource imageSourceHighlighted;
        private System.Windows.Media.ImageSource imageSourceDisabled;
        private System.Windows.Media.ImageSource imageSourcePressed;


        public event EventHandler<EventArgs> Click;

        public RawImageButton()
        {
            this.MouseEnter += this.OnMouseEnter;
            this.MouseLeave += this.OnMouseLeave;
            this.MouseLeftButtonDown += this.OnMouseDown;
            this.MouseLeftButtonUp += this.OnMouseUp;
            // Runs before any image is assigned, so Source starts out null until a Source property
            // is set.
            this.applyState();
            this.IsEnabledChanged += OnEnableChange;
        }

        private void OnEnableChange(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Queued on the dispatcher, so the image updates in a later pass rather than inside
            // the property-change callback.
            applyStateLater();
        }


        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // While the control is disabled, every mouse handler does nothing and the flags keep
            // their values.
            if (this.IsEnabled)
            {
                isHighlighted = true;
                applyState();
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (this.IsEnabled)
            {
                isHighlighted = false;
                applyState();
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsEnabled)
            {
                // Mouse capture makes the matching MouseLeftButtonUp arrive here even if the
                // button is released outside the image.
                this.CaptureMouse();
                this.isPressed = true;
                applyState();
            }
        }


        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.IsEnabled)
            {
                this.ReleaseMouseCapture();
                // Click fires only if isHighlighted is still set, that is, no MouseLeave has
                // cleared it. The original sender and mouse args are passed through.
                if (isHighlighted) Click?.Invoke(sender, e);
                this.isPressed = false;
                applyState();
            }
        }

        public System.Windows.Media.ImageSource SourceNormal
        {
            get => imageSource;
            set
            {
                // Each image setter reapplies the state, so a new image for the current state
                // shows at once.
                imageSource = value;
                applyState();
            }
        }
        public System.Windows.Media.ImageSource SourceHighlighted
        {
            get => imageSourceHighlighted;
            set {
                imageSourceHighlighted = value;
                applyState();
            }
        }
        public System.Windows.Media.ImageSource SourceDisabled
        {
            get => imageSourceDisabled;
            set
            {
                imageSourceDisabled = value;
                applyState();
            }
        }
        public System.Windows.Media.ImageSource SourcePressed
        {
            get => imageSourcePressed;
            set
            {
                imageSourcePressed = value;
                applyState();
            }
        }


        private void applyStateLater()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                applyState();
            }));
        }

        private void applyState()
        {
            // Disabled wins over every other state. A null image for a state leaves the control
            // blank in that state.
            if (!IsEnabled)
            {
                this.Source = this.imageSourceDisabled;
                return;
            }

            if (this.isPressed)
            {
                this.Source = this.imageSourcePressed;
                return;
            }
            
            if (this.isHighlighted)
            {
                this.Source = this.imageSourceHighlighted;
                return;
            }
            this.Source = imageSource;
        }
    }
}
