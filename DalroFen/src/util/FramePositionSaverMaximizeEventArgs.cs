using System;
using System.Windows;
using System.Xml.XPath;
using System.Windows.Controls;
using Microsoft.Win32;
using DalroFen.component;
// Treat nullable reference types as regular types.
#pragma warning disable CS8600, CS8602, CS8603

namespace DalroFen.util;

/// <summary>
/// Restore bounds passed to handlers of FramePositionSaver.Maximize.
/// </summary>
public class FramePositionSaverMaximizeEventArgs:EventArgs {

    /// <summary>
    /// Restore position X
    /// </summary>
    public int X { get; set; }

    /// <summary>
    /// Restore position Y
    /// </summary>
    public int Y { get; set; }

    /// <summary>
    /// Restore width
    /// </summary>
    public int W { get; set; }

    /// <summary>
    /// Restore height
    /// </summary>
    public int H { get; set; }

    public FramePositionSaverMaximizeEventArgs() {
    }
}
