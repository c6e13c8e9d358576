/*
 * A WPF control that edits a DateTime by fixed steps inside a minimum and maximum range. Buttons
 * named in the control template are wired to step by one day, one hour or five minutes.
 * AddTimeCommand takes any TimeSpan. Each step is applied only when the result stays within range.
 * The same check enables or disables the matching button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using M3.Presentation.ViewModel;

namespace WebTimeTouch
{
	public class TouchDateTimePicker : Control
	{
		/// <summary>
		/// Defaults: the value starts at today's date, and the bounds are the full DateTime range,
		/// so by default only DateTime's own limits apply.
		/// </summary>
		public static readonly DependencyProperty SelectedDateTimeProperty = DependencyProperty.Register("SelectedDateTime", typeof(DateTime), typeof(TouchDateTimePicker), new UIPropertyMetadata(DateTime.Today));
		public static readonly DependencyProperty MinimumDateTimeProperty = DependencyProperty.Register("MinimumDateTime", typeof(DateTime), typeof(TouchDateTimePicker), new UIPropertyMetadata(DateTime.MinValue));
		public static readonly DependencyProperty MaximumDateTimeProperty = DependencyProperty.Register("MaximumDateTime", typeof(DateTime), typeof(TouchDateTimePicker), new UIPropertyMetadata(DateTime.MaxValue));

		static TouchDateTimePicker()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TouchDateTimePicker), new FrameworkPropertyMetadata(typeof(TouchDateTimePicker)));
		}

		public ICommand AddTimeCommand { get; private set; }

		public TouchDateTimePicker()
		{
			AddTimeCommand = new DelegateCommand<TimeSpan>(AddSpan, CanAddSpan);
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Each part is optional. A template without a given name just lacks that button.
			TryHookupCommand("PART_AddDay", () => AddSpan(TimeSpan.FromDays(1)), () => CanAddSpan(TimeSpan.FromDays(1)));
			TryHookupCommand("PART_SubtractDay", () => AddSpan(TimeSpan.FromDays(-1)), () => CanAddSpan(TimeSpan.FromDays(-1)));
			TryHookupCommand("PART_AddHour", () => AddSpan(TimeSpan.FromHours(1)), () => CanAddSpan(TimeSpan.FromHours(1)));
			TryHookupCommand("PART_SubtractHour", () => AddSpan(TimeSpan.FromHours(-1)), () => CanAddSpan(TimeSpan.FromHours(-1)));
			TryHookupCommand("PART_AddMinutes", () => AddSpan(TimeSpan.FromMinutes(5)), () => CanAddSpan(TimeSpan.FromMinutes(5)));
			TryHookupCommand("PART_SubtractMinutes", () => AddSpan(TimeSpan.FromMinutes(-5)), () => CanAddSpan(TimeSpan.FromMinutes(-5)));
		}

		private void AddSpan(TimeSpan timeSpan)
		{
			try 
			{
				// DateTime.Add throws ArgumentOutOfRangeException past DateTime's own range, e.g.
				// MaxValue plus one day. That is caught below and the value stays unchanged.
				var newDateTime = SelectedDateTime.Add(timeSpan);
				// Out of range steps are ignored: with the value at 23:58 and the maximum at 23:59
				// the same day, +5 minutes gives 00:03 the next day and nothing changes.
				if (newDateTime >= MinimumDateTime && newDateTime <= MaximumDateTime)
				{
					SelectedDateTime = newDateTime;
				}
			}
			catch (ArgumentOutOfRangeException)
			{
			}
		}

		/// <summary>
		/// Uses the same test as AddSpan, so a button is enabled exactly when pressing it would
		/// change the value.
		/// </summary>
		private bool CanAddSpan(TimeSpan timeSpan)
		{
			try
			{
				var newDateTime = SelectedDateTime.Add(timeSpan);
				return newDateTime >= MinimumDateTime && newDateTime <= MaximumDateTime;
			}
			catch (ArgumentOutOfRangeException)
			{
				return false;
			}
		}

		private void TryHookupCommand(string templateItem, Action onExecute, Func<bool> onCanExecute)
		{
			// FindName needs the applied template, so this only works from OnApplyTemplate or
			// later. Parts that are not ButtonBase are skipped.
			var button = Template.FindName(templateItem, this) as ButtonBase;
			if (button != null)
			{
				button.Command = new DelegateCommand(onExecute, onCanExecute);
			}			
		}

		public DateTime SelectedDateTime
		{
			get { return (DateTime)GetValue(SelectedDateTimeProperty); }
			set { SetValue(SelectedDateTimeProperty, value); }
		}

		public DateTime MinimumDateTime
		{
			get { return (DateTime)GetValue(MinimumDateTimeProperty); }
			set { SetValue(MinimumDateTimeProperty, value); }
		}

		public DateTime MaximumDateTime
		{
			get { return (DateTime)GetValue(MaximumDateTimeProperty); }
			set { SetValue(MaximumDateTimeProperty, value); }
		}
	}
}
