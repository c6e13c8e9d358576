using System.Windows;

namespace LanvoTo.WebTime.ViewModels.Project {
	/// <summary>
	/// Represents a dependency object that provides feedback when dragging
	/// and dropping, letting us know when the dragging is still in-progress
	/// </summary>
	public class DragDropFeedback : DependencyObject {
		private static DragDropFeedback instance;

		/// <summary>
		/// Gets or sets a boolean indicating whether we are in the middle
	    /// of doing dragN drop
		/// </summary>
		public bool IsDoingDragDrop {
			// The cast holds because the property is registered as bool with a default of false.
			get { return (bool)GetValue(IsDoingDragDropProperty); }
			set { SetValue(IsDoingDragDropProperty, value); }
		}

		/// <summary>
		/// Identifies the IsDoingDragDrop dependency property.
		/// </summary>
		public static readonly DependencyProperty IsDoingDragDropProperty =
            DependencyProperty.Register("IsDoingDragDrop", typeof(bool), typeof(DragDropFeedback),
            new UIPropertyMetadata(false));

		/// <summary>
		/// Gets the instance.
		/// </summary>
		public static DragDropFeedback Instance {
			get {
				// Created on first access and reused afterwards; a DependencyObject belongs to the
				// thread that creates it, so first reach this from the UI thread.
				if (instance == null)
					instance = new DragDropFeedback();
				return instance;
			}
		}
	}
}
