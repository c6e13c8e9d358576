/*
 * A control that turns a mouse drag into a DateTime range. The vertical position picks a whole day
 * offset from ViewStart within the ViewStart to ViewEnd span, and the horizontal position picks a
 * time of day. Pressing the left button captures the mouse, sets SelectionStart and IsSelecting
 * and runs the started command. Mouse moves update SelectionEnd, releasing the button sets the
 * final end and runs the finished command, and Escape cancels. Start and end are not reordered, so
 * dragging upward or to the left leaves SelectionEnd earlier than SelectionStart.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRITANEX.Localization;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
	/// <summary>
	/// Displays a surface where a time range can be selected by dragging
	/// with the mouse.
	/// </summary>
	public class TimeSelector : Control
	{
		static TimeSelector()
		{
			// Override default style, we do not want the base style inherited
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSelector), new FrameworkPropertyMetadata(typeof(TimeSelector)));
		}

		/// <summary>
		/// The defaults span the whole DateTime range, so a view that is not bound maps the height
		/// across that entire range.
		/// </summary>
		public static readonly DependencyProperty ViewStartProperty = DependencyProperty.Register("ViewStart", typeof(DateTime), typeof(TimeSelector), new UIPropertyMetadata(DateTime.MinValue));
		public DateTime ViewStart
		{
			get { return (DateTime)GetValue(ViewStartProperty); }
			set { SetValue(ViewStartProperty, value); }
		}

		public static readonly DependencyProperty ViewEndProperty = DependencyProperty.Register("ViewEnd", typeof(DateTime), typeof(TimeSelector), new UIPropertyMetadata(DateTime.MaxValue));
		public DateTime ViewEnd
		{
			get { return (DateTime)GetValue(ViewEndProperty); }
			set { SetValue(ViewEndProperty, value); }
		}

		public static readonly DependencyProperty SelectionStartProperty = DependencyProperty.Register("SelectionStart", typeof(DateTime), typeof(TimeSelector), new UIPropertyMetadata(DateTime.MinValue));
		public DateTime SelectionStart
		{
			get { return (DateTime)GetValue(SelectionStartProperty); }
			set { SetValue(SelectionStartProperty, value); }
		}

		public static readonly DependencyProperty SelectionEndProperty = DependencyProperty.Register("SelectionEnd", typeof(DateTime), typeof(TimeSelector), new UIPropertyMetadata(DateTime.MaxValue));
		public DateTime SelectionEnd
		{
			get { return (DateTime)GetValue(SelectionEndProperty); }
			set { SetValue(SelectionEndProperty, value); }
		}

		/// <summary>
		/// True only between a captured button press and either the release or Escape; moves and
		/// releases outside this window do not change the selection.
		/// </summary>
		public static readonly DependencyProperty IsSelectingProperty = DependencyProperty.Register("IsSelecting", typeof(bool), typeof(TimeSelector), new UIPropertyMetadata(false));
		public bool IsSelecting
		{
			get { return (bool)GetValue(IsSelectingProperty); }
			set { SetValue(IsSelectingProperty, value); }
		}

		public static readonly DependencyProperty SelectionStartedCommandProperty = DependencyProperty.Register("SelectionStartedCommand", typeof(ICommand), typeof(TimeSelector), new UIPropertyMetadata(null));
		public ICommand SelectionStartedCommand
		{
			get { return (ICommand)GetValue(SelectionStartedCommandProperty); }
			set { SetValue(SelectionStartedCommandProperty, value); }
		}

		public static readonly DependencyProperty SelectionChangedCommandProperty = DependencyProperty.Register("SelectionChangedCommand", typeof(ICommand), typeof(TimeSelector), new UIPropertyMetadata(null));
		public ICommand SelectionChangedCommand
		{
			get { return (ICommand)GetValue(SelectionChangedCommandProperty); }
			set { SetValue(SelectionChangedCommandProperty, value); }
		}

		public static readonly DependencyProperty SelectionFinishedCommandProperty = DependencyProperty.Register("SelectionFinishedCommand", typeof(ICommand), typeof(TimeSelector), new UIPropertyMetadata(null));
		public ICommand SelectionFinishedCommand
		{
			get { return (ICommand)GetValue(SelectionFinishedCommandProperty); }
			set { SetValue(SelectionFinishedCommandProperty, value); }
		}

		public static readonly DependencyProperty SelectionCanceledCommandProperty = DependencyProperty.Register("SelectionCanceledCommand", typeof(ICommand), typeof(TimeSelector), new UIPropertyMetadata(null));
		public ICommand SelectionCanceledCommand
		{
			get { return (ICommand)GetValue(SelectionCanceledCommandProperty); }
			set { SetValue(SelectionCanceledCommandProperty, value); }
		}

		/// <summary>
		/// Passed to both CanExecute and Execute of each of the four commands.
		/// </summary>
		public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(Object), typeof(TimeSelector), new UIPropertyMetadata(null));
		public object CommandParameter
		{
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}

		/// <summary>
		/// A null command, or one whose CanExecute returns false, is skipped silently; the other
		/// three helpers follow the same pattern.
		/// </summary>
		private void OnSelectionStarted()
		{
			if (SelectionStartedCommand != null)
			{
				if (SelectionStartedCommand.CanExecute(CommandParameter))
				{
					SelectionStartedCommand.Execute(CommandParameter);
				}
			}
		}

		private void OnSelectionChanged()
		{
			if (SelectionChangedCommand != null)
			{
				if (SelectionChangedCommand.CanExecute(CommandParameter))
				{
					SelectionChangedCommand.Execute(CommandParameter);
				}
			}
		}

		private void OnSelectionFinished()
		{
			if (SelectionFinishedCommand != null)
			{
				if (SelectionFinishedCommand.CanExecute(CommandParameter))
				{
					SelectionFinishedCommand.Execute(CommandParameter);
				}
			}
		}

		private void OnSelectionCanceled()
		{
			if (SelectionCanceledCommand != null)
			{
				if (SelectionCanceledCommand.CanExecute(CommandParameter))
				{
					SelectionCanceledCommand.Execute(CommandParameter);
				}
			}
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			e.Handled = true;
			CaptureMouse();

			// Selection starts only if the capture succeeded, so a refused capture leaves the
			// start and IsSelecting unchanged.
			if (IsMouseCaptured)
			{
				SelectionStart = GetDateTimeAt(e.GetPosition(this));
				// Takes keyboard focus so that Escape reaches OnKeyDown during the drag.
				Focus();
				IsSelecting = true;
				OnSelectionStarted();
			}

			base.OnMouseLeftButtonDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (IsMouseCaptured && IsSelecting)
			{
				SelectionEnd = GetDateTimeAt(e.GetPosition(this));
				Focus();
				OnSelectionChanged();
			}

			base.OnMouseMove(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (IsSelecting && e.Key == Key.Escape)
			{
				e.Handled = true;

				if (IsMouseCaptured)
					ReleaseMouseCapture();

				// A cancel leaves SelectionStart and SelectionEnd at their last values; only the
				// flag and the command signal that it was canceled.
				IsSelecting = false;
				OnSelectionCanceled();
			}

			base.OnKeyDown(e);
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			e.Handled = true;

			// Capture is released even when no selection is in progress, because a press always
			// attempts a capture.
			if (IsMouseCaptured)
				ReleaseMouseCapture();

			if (IsSelecting)
			{
				SelectionEnd = GetDateTimeAt(e.GetPosition(this));
				IsSelecting = false;
				OnSelectionFinished();
			}

			base.OnMouseLeftButtonUp(e);
		}

		private DateTime GetDateTimeAt(Point point)
		{
			// For example, with a 7-day view, ActualHeight 350 and Y 120, the offset is 120/350 of
			// 7 days, which is 2.4 days, and .Days cuts it to 2. With ActualWidth 480 and X 300,
			// the time part is 300/480 of 24 h, which is 15 h. The date part keeps ViewStart's own
			// time of day.
			var datePart = ViewStart.AddDays(ConvertPosition(ViewEnd - ViewStart, this.ActualHeight, point.Y).Days);
			var timePart = ConvertPosition(TimeSpan.FromDays(1), this.ActualWidth, point.X);
			return datePart + timePart;
		}

		private TimeSpan ConvertPosition(TimeSpan duration, double length, double position)
		{
			// The position is clamped to the range 0 to length, so drags beyond either edge stop
			// at the ends; when length is 0, 0/0 gives NaN and TimeSpan.FromSeconds throws.
			return TimeSpan.FromSeconds(duration.TotalSeconds * Math.Max(0, Math.Min(position, length)) / length);
		}
	}
}
