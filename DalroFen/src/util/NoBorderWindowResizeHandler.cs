/*
 * Lets a borderless WPF window be moved, resized and maximized by handling mouse events itself.
 * The constructor wires header elements to dragging and the window's mouse down, move and up
 * events to resizing. OnMouseDown records the cursor, mouse position and size at the press,
 * OnMouseMove applies the pointer's offset from that press while the left button is held, and
 * OnMouseUp ends it by releasing capture. LockWindow blocks moving and resizing unless extended
 * operations are allowed and Alt is held, and an attached FramePositionSaver lets clicks store or
 * restore bounds. Maximize saves bounds and border styling, fills the work area, and puts them
 * back when cleared.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using DalroFen.component;

// Treat nullable reference types as regular types.
#pragma warning disable CS8600, CS8602, CS8603, CS8625

namespace DalroFen.util;

public class NoBorderWindowResizeHandler {
    public const int BORDER_WIDTH = 5;
    public const int HEADER_HEIGHT = 50;

    private Window? window;
    /// <summary>
    /// Elements that HitTestResultCallback leaves out of its results.
    /// </summary>
    private List<UIElement> exceptionList = [];
    /// <summary>
    /// Visible, non-Border visuals gathered by HitTestResultCallback.
    /// </summary>
    private List<DependencyObject> hitResultList = [];
    /// <summary>
    /// Cursor shape at the moment of the press; it picks which edge OnMouseMove resizes, and it is
    /// null after mouse-up, so moving without a press resizes nothing.
    /// </summary>
    private Cursor? currentCursor;
    /// <summary>
    /// Window-relative mouse position at the press; every resize delta is measured from it.
    /// </summary>
    private System.Windows.Point pos;
    /// <summary>
    /// Bounds saved by Maximize; orgWidth and orgHeight are also overwritten at each resize press.
    /// </summary>
    private double orgLeft, orgTop, orgWidth, orgHeight;
    private Brush? orgBackground;
    /// <summary>
    /// Corner radius and thickness of the outer and inner ClippingBorder, saved by Maximize and put
    /// back when it is cleared.
    /// </summary>
    private CornerRadius orgBorderRadius1, orgBorderRadius2;
    private Thickness orgBorderThickness1, orgBorderThickness2;

    private bool lockWindow;
    private bool maximized;
    private FramePositionSaver? positionSaver;

#nullable enable
    public NoBorderWindowResizeHandler(Window window, UIElement header, UIElement[] exceptionList = null) : this(window,
                                                                                                                 new[] { header },
                                                                                                                 exceptionList) { }
#nullable disable

    public NoBorderWindowResizeHandler(Window window, UIElement[] headerList, UIElement[] exceptionList = null) {
        this.window = window;

        foreach (UIElement header in headerList) {
            header.MouseDown += OnMouseDownMoveWindow;
        }

        // A null exception list leaves the list empty.
        if (exceptionList != null) this.exceptionList.AddRange(exceptionList);

        window.MouseDown += OnMouseDown;
        window.MouseUp += OnMouseUp;
        window.MouseMove += OnMouseMove;
        // No PositionSaver is attached yet, so this only sets the field.
        LockWindow = false;
        LockWindowAllowExtendedOperations = true;
        maximized = false;
    }

#nullable enable
    /// <summary>
    /// Meant for VisualTreeHelper.HitTest; returning Continue makes it visit every visual under the
    /// point, not just the topmost.
    /// </summary>
    public HitTestResultBehavior HitTestResultCallback(HitTestResult result) {
        if (!(result.VisualHit is Border) && !exceptionList.Contains<DependencyObject>(result.VisualHit)) {
            if (((UIElement)result.VisualHit!).IsVisible) { hitResultList.Add(result.VisualHit); }
        }

        return System.Windows.Media.HitTestResultBehavior.Continue;
    }
#nullable disable

    private void OnMouseDownMoveWindow(object? sender, MouseButtonEventArgs e) {
        if (maximized) { return; }

        // While locked, dragging needs both extended operations and a held Alt key.
        if (LockWindow) {
            if (!LockWindowAllowExtendedOperations || !(Keyboard.IsKeyDown(Key.LeftAlt) ||
                                                        Keyboard.IsKeyDown(Key.RightAlt))) {
                return;
            }
        }

        if (e.ButtonState == MouseButtonState.Pressed && e.ChangedButton == MouseButton.Left) {
            // DragMove lets the system move the window until the button is released.
            window!.DragMove();
        }
    }

    private void OnMouseDown(object? sender, MouseButtonEventArgs e) {
        if (maximized) { return; }

        // While locked, Alt+Ctrl+click stores position and size. This check must precede the
        // Ctrl-only branch below, which would otherwise catch Alt+Ctrl and restore instead.
        if (LockWindow && LockWindowAllowExtendedOperations) {
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) {
                if (LockWindowAllowExtendedOperations) {
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
                        if (PositionSaver != null) {
                            PositionSaver.storePosition();
                            PositionSaver.storeSize();
                        }

                        return;
                    }
                }
            }
        }


        // While locked, Ctrl+click without Alt restores the saved position and size.
        if (LockWindow && LockWindowAllowExtendedOperations) {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
                if (PositionSaver != null) {
                    PositionSaver.restorePosition();
                    PositionSaver.restoreSize();
                }

                return;
            }
        }

        if (LockWindow) {
            if (!LockWindowAllowExtendedOperations || !(Keyboard.IsKeyDown(Key.LeftAlt) ||
                                                        Keyboard.IsKeyDown(Key.RightAlt))) {
                return;
            }
        }

        // A non-Arrow cursor means the last mouse move put the pointer on a resize edge; capturing
        // keeps move events arriving when the pointer leaves the window while resizing.
        if (window.Cursor != Cursors.Arrow) {
            currentCursor = window.Cursor;
            pos = Mouse.GetPosition(window);
            orgWidth = window.Width;
            orgHeight = window.Height;
            Mouse.Capture((UIElement)sender);
        }

        // Leaves the event unhandled, so it keeps bubbling to other handlers.
        e.Handled = false;
    }

    private void OnMouseUp(object? sender, MouseButtonEventArgs e) {
        Mouse.Capture(null);
        currentCursor = null;
    }

    private void OnMouseMove(object? sender, MouseEventArgs e) {
        if (maximized) { return; }

        if (LockWindow) {
            if (!LockWindowAllowExtendedOperations || !(Keyboard.IsKeyDown(Key.LeftAlt) ||
                                                        Keyboard.IsKeyDown(Key.RightAlt))) {
                return;
            }
        }

        // The hover cursor updates on every move, but resizing follows currentCursor from the
        // press, so sliding off the edge mid-drag does not switch which edge is resized.
        window.Cursor = getCursor(e.GetPosition(window));

        if (currentCursor == Cursors.Arrow && e.LeftButton == MouseButtonState.Pressed) {
            // Arrow-cursor drag path: the screen position is passed through UITool.realPixelsToWpf
            // and compared with pos; the new left and top are clamped at zero.
            System.Windows.Point wpfPoint = UITool.realPixelsToWpf(Window.GetWindow(window), window.PointToScreen(Mouse.GetPosition(window)));
            if (wpfPoint != pos) {
                var left = orgLeft + wpfPoint.X - pos.X;
                var top = orgTop + wpfPoint.Y - pos.Y;
                if (left < 0) left = 0;
                if (top < 0) top = 0;
                window.Left = left;
                window.Top = top;

                // avoiding to move away the window beyond the workspace (obtained from info about the current screen)
                var screenSize = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(window).Handle).WorkingArea;
                // Uses only the working area's width and height, so the top-left corner is kept at
                // least 10 units inside that size.
                var rightBottomPoint = UITool.realPixelsToWpf(Window.GetWindow(window), new System.Windows.Point(screenSize.Width, screenSize.Height));

                if (window.Top > rightBottomPoint.Y - 10) window.Top = rightBottomPoint.Y - 10;
                if (window.Left > rightBottomPoint.X - 10) window.Left = rightBottomPoint.X - 10;
            }
        }

        // The corner cursor SizeNWSE runs both this width block and the height block below.
        // Example: orgWidth 400, pressed at X 398, now at X 450 gives width 452; the width changes
        // only if it exceeds MinWidth.
        if (currentCursor == Cursors.SizeWE || currentCursor == Cursors.SizeNWSE) {
            if (e.LeftButton == MouseButtonState.Pressed) {
                var mousePos = Mouse.GetPosition(window);
                if (mousePos != pos) {
                    var w = orgWidth + mousePos.X - pos.X;
                    if (w > window.MinWidth) window.Width = w;
                }
            }
        }

        if (currentCursor == Cursors.SizeNS || currentCursor == Cursors.SizeNWSE) {
            if (e.LeftButton == MouseButtonState.Pressed) {
                var mousePos = Mouse.GetPosition(window);
                if (mousePos != pos) {
                    var h = orgHeight + mousePos.Y - pos.Y;
                    if (h > window.MinHeight) window.Height = h;
                }
            }
        }
    }

    /// <summary>
    /// Only the bottom and right edges resize, each a 5-unit band. For an 800x600 window, (797,
    /// 598) gives SizeNWSE, (400, 597) gives SizeNS, (797, 200) gives SizeWE, and (797, 30) gives
    /// Arrow, because the right edge counts only below Y 50.
    /// </summary>
    private Cursor? getCursor(System.Windows.Point pos) {
        Cursor? curse = null;

        if (pos.Y > window!.Height - 5 && pos.X > window.Width - 5) {
            curse = Cursors.SizeNWSE;
        } else if (pos.Y > window.Height - 5) {
            curse = Cursors.SizeNS;
        } else if (pos.Y > 50 && pos.X > window.Width - 5) {
            curse = Cursors.SizeWE;
        } else {
            curse = Cursors.Arrow;
        }

        return curse;
    }

    public bool LockWindow {
        get { return lockWindow; }
        // Locking first stores the current position and size, then disables further stores so the
        // saved bounds stay as they were while locked; unlocking enables storing again.
        set {
            lockWindow = value;
            if (PositionSaver != null) {
                if (lockWindow) {
                    PositionSaver.storePosition();
                    PositionSaver.storeSize();
                }
                PositionSaver.DisableStore = lockWindow;
            }
        }
    }

    /// <summary>
    /// Holds no logic of its own; the handlers read it together with LockWindow and the Alt key.
    /// </summary>
    public bool LockWindowAllowExtendedOperations {
        get; set;
        /*
         * If LockWindow is set to true, you cannot drag move or resize the window
         * Set LockWindowAllowExtendedOperations to true, to allow resize and
         * move the window by holding alt
         */
    }

    public CornerRadius CornerRadiusMaximized {
        get; set;
    }

#nullable enable
    public Brush? BackgroundMaximized { get; set; }
#nullable disable

    public Thickness BorderThicknessMaximized {
        get; set;
    }

    public bool Maximize {
        get => maximized;
        set {
            if (value) {
                orgTop = window.Top;
                orgLeft = window.Left;
                orgWidth = window.Width;
                orgHeight = window.Height;

                // The background is swapped only when it is the shared Brushes.Transparent
                // instance and a maximized brush is set.
                if (BackgroundMaximized != null && window.Background != null && window.Background == Brushes.Transparent) {
                    orgBackground = window.Background;
                    window.Background = BackgroundMaximized;
                }

                // Up to two nested ClippingBorder levels, the content and its direct child, take
                // the maximized corner radius and thickness.
                if (window.Content is ClippingBorder) {
                    var b = window.Content as ClippingBorder;
                    orgBorderRadius1 = b.CornerRadius;
                    b.CornerRadius = CornerRadiusMaximized;

                    orgBorderThickness1 = b.BorderThickness;
                    b.BorderThickness = BorderThicknessMaximized;

                    var b1 = b.Child as ClippingBorder;
                    if (b1 != null) {
                        orgBorderRadius2 = b1.CornerRadius;
                        b1.CornerRadius = CornerRadiusMaximized;

                        orgBorderThickness2 = b1.BorderThickness;
                        b1.BorderThickness = BorderThicknessMaximized;
                    }
                }
                
                // SystemParameters.WorkArea is the primary display's work area minus the taskbar.
                window.Top = 0;
                window.Left = 0;
                window.Width = SystemParameters.WorkArea.Width;
                window.Height = SystemParameters.WorkArea.Height;
                if (positionSaver != null) { positionSaver.CustomMaximized = true; }
            } else {
                // Restores the bounds saved by the last maximize.
                window.Top = orgTop;
                window.Left = orgLeft;
                window.Width = orgWidth;
                window.Height = orgHeight;

                if (orgBackground != null) { window.Background = orgBackground; }

                if (window.Content is ClippingBorder) {
                    var b = window.Content as ClippingBorder;
                    b.CornerRadius = orgBorderRadius1;
                    b.BorderThickness = orgBorderThickness1;

                    var b1 = b.Child as ClippingBorder;
                    if (b1 != null) {
                        b1.CornerRadius = orgBorderRadius2;
                        b1.BorderThickness = orgBorderThickness2;
                    }
                }
                if (positionSaver != null) { positionSaver.CustomMaximized = false; }
            }
        
            // Set after the window changes; the mouse handlers return early while it is true.
            maximized = value;
        }
    }

#nullable enable
    public FramePositionSaver? PositionSaver {
        get => positionSaver;
        set {
            positionSaver = value;
            if (positionSaver != null) {
                // Each assignment of a non-null saver adds a handler that maximizes this window
                // when the saver raises Maximize; the event arguments are not read.
                positionSaver.Maximize += delegate(object? sender, FramePositionSaverMaximizeEventArgs args) {
                    Maximize = true;
                };
            }
        }
    }
}
