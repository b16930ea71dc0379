using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Veldevik.Common
{
	#region ErrorBehavior
	/// <summary>
	/// Enumerates all possible provider error processing behavior.
	/// </summary>
	public enum ErrorBehavior
	{
		/// <summary>
		/// Error behaviour - message box with error
		/// </summary>
		Message,
		/// <summary>
		/// Error behaviour - generate exception
		/// </summary>
		Exception,
		/// <summary>
		/// Error behaviour - cancel operation
		/// </summary>
		None
	}
	#endregion

	#region DesignerCategoryNames
	/// <summary>
	/// Contains names for property categories in designer.
	/// </summary>
	public static class DesignerCategoryNames
	{
		/// <summary>
		/// Behavoir property category name.
		/// </summary>
		public const string Behavior = "Behavior";

		/// <summary>
		/// Appearance property category name.
		/// </summary>
		public const string Appearance = "Appearance";
	}
	#endregion

	#region EditBorderStyle
	/// <summary>
	/// Enumerates edit border styles.
	/// </summary>
	public enum EditBorderStyle
	{
		/// <summary>
		/// Edit has no border.
		/// </summary>
		None,
		/// <summary>
		/// Edit has 3D border.
		/// </summary>
		Fixed3D,
		/// <summary>
		/// Edit has single border.
		/// </summary>
		FixedSingle,
		/// <summary>
		/// Edit has border defined by OS skins.
		/// </summary>
		System
	}
	#endregion

	#region Delegates

	/// <summary>
	/// Represents callback method used when enumerating child windows.
	/// </summary>
	public delegate bool EnumChildProc(IntPtr hwnd, IntPtr lparam);

	/// <summary>
	/// Represents hook procedure.
	/// </summary>
	public delegate IntPtr HookHandler(int ncode, IntPtr wparam, IntPtr lparam);

	#endregion Delegates

	#region XPThemeName

	/// <summary>
	/// Enumerates XP themes supported by this library 
	/// </summary>
	public enum XPThemeName
	{
		/// <summary>
		/// XP themes are not used.
		/// </summary>
		None,
		/// <summary>
		/// XP Blue theme
		/// </summary>
		Blue,
		/// <summary>
		/// XP HomeStead theme
		/// </summary>
		HomeStead,
		/// <summary>
		/// XP Metallic theme
		/// </summary>
		Metallic,
		/// <summary>
		/// XP some other theme
		/// </summary>
		Custom
	}

	#endregion

	#region INotifier

	/// <summary>
    /// Represents notifier handler to support notification when object is changed.
    /// </summary>
    public interface INotifier
    {
        /// <summary>
        /// Will be called when one object is changed.
        /// </summary>
        /// <param name="sender">Source of event.</param>
        /// <param name="e">Notorification arguments.</param>
        void Notification(object sender, EventArgs e);
    }

    #endregion INotifier

    #region INotify

    /// <summary>
    /// Represents interface to support notification when one object is changed.
    /// </summary>
    public interface INotify : IUpdate
    {
        /// <summary>
        /// Adds notification handler.
        /// </summary>
        void AddNotifier(INotifier sender);

        /// <summary>
        /// Removes notification handler.
        /// </summary>
        void RemoveNotifier(INotifier sender);

        /// <summary>
        /// Notifies about changings.
        /// </summary>
        /// <param name="e">Notification arguments.</param>
        void Notify(EventArgs e);
    }

    #endregion INotify

    #region IRange

    /// <summary>
    /// Represents a range defined by start and end points.
    /// </summary>
    public interface IRange : ICloneable
    {
        /// <summary>
        /// Gets or sets start point of the range.
        /// </summary>
        Point StartPoint
        {
            // Point is a value type, so this getter returns a copy. Changing X or Y on the result
            // leaves the range unchanged; assign a whole new Point instead.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets end point of the range.
        /// </summary>
        Point EndPoint
        {
            // The same rule as StartPoint applies: to move the end, assign a whole Point and do
            // not change a returned copy.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets size of the range.
        /// </summary>
        Size Size
        {
            // Size is a value type too, so a change has effect only when a whole new value is
            // assigned to this property.
            get;
            set;
        }

        /// <summary>
        /// Indicates whether the range is empty.
        /// </summary>
        bool IsEmpty
        {
            // Callers cannot set this directly; it depends on the range's points and size.
            get;
        }

        /// <summary>
        /// Copies the contents of another range.
        /// </summary>
        void Assign(IRange source);
    }

    #endregion IRange

    #region ISortList

    /// <summary>
    /// Represents a list that supports sorting and searching.
    /// </summary>
    public interface ISortList<T> : IList<T>
    {
        /// <summary>
        /// Searches for an item equal to the given one.
        /// </summary>
        bool FindExact(T obj, out int index, IComparer<T> comparer);

        /// <summary>
        /// Searches for the first item matching the given one.
        /// </summary>
        bool FindFirst(T obj, out int index, IComparer<T> comparer);

        /// <summary>
        /// Searches for the last item matching the given one.
        /// </summary>
        bool FindLast(T obj, out int index, IComparer<T> comparer);

        /// <summary>
        /// Searches for an item equal to the given object.
        /// </summary>
        bool FindExact(object obj, out int index, IComparer comparer);

        /// <summary>
        /// Searches for the first item matching the given object.
        /// </summary>
        bool FindFirst(object obj, out int index, IComparer comparer);

        /// <summary>
        /// Searches for the last item matching the given object.
        /// </summary>
        bool FindLast(object obj, out int index, IComparer comparer);

        /// <summary>
        /// Sorts the list using the given comparer.
        /// </summary>
        void Sort(IComparer<T> comparer);

        /// <summary>
        /// Indicates whether the list needs to be sorted.
        /// </summary>
        bool NeedSort(IComparer<T> comparer);
    }

    #endregion ISortList

    #region IRangeList

    /// <summary>
    /// Represents a sorted list of ranges.
    /// </summary>
    public interface IRangeList : ISortList<IRange>
    {
        /// <summary>
        /// Updates position of the given range.
        /// </summary>
        bool UpdatePosition(IRange range, int x, int y, int deltaX, int deltaY);
    }

    #endregion IRangeList

    #region ISortRange

    /// <summary>
    /// Represents a range that contains nested sorted ranges.
    /// </summary>
    public interface ISortRange : IRange, ICloneable
    {
        /// <summary>
        /// Gets the range.
        /// </summary>
        IRange Range
        {
            get;
        }

        /// <summary>
        /// Gets nested ranges.
        /// </summary>
        ISortList<IRange> Ranges
        {
            // The nested ranges are kept in an ISortList, so callers can use NeedSort and Sort to
            // keep them in order after positions change.
            get;
        }

        /// <summary>
        /// Gets index of the range.
        /// </summary>
        int Index
        {
            get;
        }

        /// <summary>
        /// Removes all nested ranges.
        /// </summary>
        void Clear();

        /// <summary>
        /// Indicates whether the given range is contained.
        /// </summary>
        bool Contains(IRange range);

        /// <summary>
        /// Adds a nested range.
        /// </summary>
        int Add(ISortRange range);

        /// <summary>
        /// Fills the given list with ranges.
        /// </summary>
        void GetRanges(IList<IRange> ranges);

        /// <summary>
        /// Processes deleting of a block.
        /// </summary>
        bool BlockDeleting(Rectangle rect, IRangeList list, IComparer<IRange> comparer);

        /// <summary>
        /// Processes position change.
        /// </summary>
        bool PositionChanged(int x, int y, int deltaX, int deltaY, IRangeList list, IComparer<IRange> comparer);
    }

    #endregion ISortRange

    #region ISerializationInfo

    /// <summary>
    /// Represents serialization information.
    /// </summary>
    public interface ISerializationInfo
    {
        /// <summary>
        /// Loads the data.
        /// </summary>
        void Load();

        /// <summary>
        /// Fixes up references after loading.
        /// </summary>
        void FixupReferences(object owner);
    }

    #endregion ISerializationInfo

    #region IUpdate

    /// <summary>
    /// Represents interface for objects that supports action flow control -
    /// BeginUpdate, EndUpdate, DisableUpdate, EnableUpdate, Update.
    /// </summary>
    public interface IUpdate
    {
        /// <summary>
        /// BeginUpdate() was called num times and EndUpdate() wasn't yet.
        /// </summary>
        int UpdateCount
        {
            // Zero means no BeginUpdate is open. Each BeginUpdate must be matched by exactly one
            // EndUpdate to bring it back to zero.
            get;
        }

        /// <summary>
        /// Begins an update operation. Must be applied end there than EndUpdate(), DisableUpdate(), EnableUpdate(), Update().
        /// </summary>
        int BeginUpdate();

        /// <summary>
        /// Ends an update operation. Must be applied after BeginUpdate() only.
        /// </summary>
        int EndUpdate();

        /// <summary>
        /// Disables an update operation.
        /// </summary>
        int DisableUpdate();

        /// <summary>
        /// Enables an update operation has been before disabled by DisableUpdate().
        /// </summary>
        int EnableUpdate();

        /// <summary>
        /// Does an update operation is it's can and does need it.
        /// </summary>
        void Update();
    }

    #endregion IUpdate

	#region TechnologyEnvironment

	/// <summary>
	///	Specifies used UI technology.
	/// </summary>
	public enum TechnologyEnvironment
	{
		/// <summary>
		///	Windows Forms.
		/// </summary>
		WindowsForms,
		/// <summary>
		///	WPF.
		/// </summary>
		Wpf,
	}

	#endregion TechnologyEnvironment

	#region TargetNETFrameworkVersion

	/// <summary>
	///	Specifies targeted .NET Framework version.
	/// </summary>
	public enum TargetNETFrameworkVersion
	{
		/// <summary>
		///   Targeted .NET Framework version 4.5
		/// </summary>
		Version45 = 5,

		/// <summary>
		///   Targeted .NET Framework version is the latest.
		/// </summary>
		VersionLatest = 5,

		/// <summary>
		///   Targeted .NET Framework version depends on currently referenced framework version.
		/// </summary>
		VersionAuto = 100,
	}

	#endregion TargetNETFrameworkVersion
}
