using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Veldevik.Editor.Wpf
{
	/// <summary>
	/// Provides an abstraction over native window handles and WPF's Window.
	/// </summary>
	public abstract class OwnerWindow
	{
		public abstract bool IsActive { get; }

		public abstract void Activate();
		public abstract void SetAsOwnerFor(Window window);

		// Factory methods

		public static OwnerWindow FromVisual(Visual control)
		{
			// Is this control hosted in a window?
			Window parent = Window.GetWindow(control);
			if (parent != null)
				return new WpfOwnerWindow(parent);

			// Otherwise, try to obtain the native handle for this control
			HwndSource source = (HwndSource)PresentationSource.FromVisual(control);
			if (source != null && source.Handle != IntPtr.Zero)
				return new InteropOwnerWindow(source.Handle);

			// Null means the visual has neither a window nor a native handle.
			return null;
		}

		/// <summary>
		/// A native owner handle takes precedence over a WPF owner when both are set.
		/// </summary>
		public static OwnerWindow GetOwnerFor(Window window)
		{
			// First, check if there's a native owner
			IntPtr ownerHandle = new WindowInteropHelper(window).Owner;

			// If there's no native owner, check if there's a WPF owner
			if (ownerHandle != IntPtr.Zero)
				return new InteropOwnerWindow(ownerHandle);
			else if (window.Owner != null)
				return new WpfOwnerWindow(window.Owner);
			else
				return null;
		}

		public static void ClearOwnerFor(Window window)
		{
			// Both owners are cleared, since GetOwnerFor would otherwise still report whichever
			// one remained.
			new WindowInteropHelper(window).Owner = IntPtr.Zero;
			window.Owner = null;
		}

		public static bool operator ==(OwnerWindow x, OwnerWindow y)
		{
			// Cast to object so the null check does not call this operator again and recurse.
			if ((object)x == null)
				return (object)y == null;

			// Equality follows the runtime type's Equals, which by default is reference identity.
			return x.Equals(y);
		}

		public static bool operator !=(OwnerWindow x, OwnerWindow y)
		{
			return !(x == y);
		}

		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
