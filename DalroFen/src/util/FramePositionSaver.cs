using System;
using System.Windows;
using DalbeMex.settings;

namespace DalroFen.util
{
	/// <summary>
	/// Keeps a window's position and size in DalbeMex's RegistryStore under a name: moves and
	/// resizes are stored as they happen unless DisableStore is set, and the restore calls put the
	/// window back. A window stored as maximized raises Maximize on restoreSize, with the bounds to
	/// restore to.
	/// </summary>
	public class FramePositionSaver
	{
		private readonly Window window;
		private readonly string name;
		private bool customMaximized;

		public FramePositionSaver(Window window, string name)
		{
			this.window = window;
			this.name = name;
			window.LocationChanged += (sender, e) => { if (!DisableStore && !CustomMaximized) storePosition(); };
			window.SizeChanged += (sender, e) => { if (!DisableStore && !CustomMaximized) storeSize(); };
		}

		public bool DisableStore { get; set; }

		/// <summary>
		/// Set by the window's own maximize; stored so that restoreSize maximizes again.
		/// </summary>
		public bool CustomMaximized
		{
			get { return customMaximized; }
			set
			{
				customMaximized = value;
				if (!DisableStore) RegistryStore.set(name + "Maximized", value);
			}
		}

		public event EventHandler<FramePositionSaverMaximizeEventArgs> Maximize;

		public void storePosition()
		{
			RegistryStore.set(name + "X", (int)window.Left);
			RegistryStore.set(name + "Y", (int)window.Top);
		}

		public void storeSize()
		{
			RegistryStore.set(name + "W", (int)window.Width);
			RegistryStore.set(name + "H", (int)window.Height);
		}

		public void restorePosition()
		{
			window.Left = RegistryStore.get(name + "X", (int)window.Left);
			window.Top = RegistryStore.get(name + "Y", (int)window.Top);
		}

		public void restoreSize()
		{
			window.Width = RegistryStore.get(name + "W", (int)window.Width);
			window.Height = RegistryStore.get(name + "H", (int)window.Height);
			if (RegistryStore.get(name + "Maximized", false))
			{
				Maximize?.Invoke(this, new FramePositionSaverMaximizeEventArgs { X = (int)window.Left, Y = (int)window.Top, W = (int)window.Width, H = (int)window.Height });
			}
		}
	}
}
