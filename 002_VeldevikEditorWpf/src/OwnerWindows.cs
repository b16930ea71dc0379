/*
 * Two ways to stand for the window that owns an editor's windows: a WPF Window or a bare native
 * handle. Each one reports whether it is active, brings itself forward and sets itself as owner of
 * a WPF window, through WPF calls or user32 calls. Equality and hash code follow the wrapped
 * window or handle, so two wrappers of one window compare equal.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Veldevik.Editor.Wpf
{
	/// <summary>
	/// An owner that is a WPF Window.
	/// </summary>
	public class WpfOwnerWindow : OwnerWindow
	{
		readonly Window window;

		public WpfOwnerWindow(Window window)
		{
			this.window = window;
		}

		public override bool IsActive => window.IsActive;

		public override void Activate()
		{
			window.Activate();
		}

		/// <summary>
		/// The parameter hides the field of the same name, so the field is reached through this.
		/// </summary>
		public override void SetAsOwnerFor(Window window)
		{
			window.Owner = this.window;
		}

		public override bool Equals(object obj)
		{
			return obj is WpfOwnerWindow other && other.window == window;
		}

		public override int GetHashCode()
		{
			return window.GetHashCode();
		}
	}

	/// <summary>
	/// An owner known only by its native window handle.
	/// </summary>
	public class InteropOwnerWindow : OwnerWindow
	{
		readonly IntPtr handle;

		[DllImport("user32.dll")]
		static extern IntPtr GetForegroundWindow();

		[DllImport("user32.dll")]
		static extern bool SetForegroundWindow(IntPtr hwnd);

		public InteropOwnerWindow(IntPtr handle)
		{
			this.handle = handle;
		}

		public override bool IsActive => GetForegroundWindow() == handle;

		public override void Activate()
		{
			SetForegroundWindow(handle);
		}

		public override void SetAsOwnerFor(Window window)
		{
			new WindowInteropHelper(window).Owner = handle;
		}

		public override bool Equals(object obj)
		{
			return obj is InteropOwnerWindow other && other.handle == handle;
		}

		public override int GetHashCode()
		{
			return handle.GetHashCode();
		}
	}
}
