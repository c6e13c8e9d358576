/*
 * Binds an AbsoluteDateSetItem to a date picker and a time-of-day control: assigning DateSet loads
 * its date, start and duration into them, and Save writes the control values back. DateSet must
 * hold an AbsoluteDateSetItem, or the casts fail.
 */
using System.Windows.Forms;

namespace DateSetEditorTest
{
	public partial class AbsoluteDateSetPartEditor : DateSetPartEditorControl
	{
		#region Constructor
		public AbsoluteDateSetPartEditor()
		{
			InitializeComponent();
		}
		#endregion

		#region Overrides
		protected override void OnDateSetChanged()
		{
			AbsoluteDateSetType.AbsoluteDateSetItem item = (AbsoluteDateSetType.AbsoluteDateSetItem)DateSet;
			timeOfDay.SetInitial(item.Start, item.Duration);
			dateTimePicker.Value = item.Date;
		}

		protected override void OnSave()
		{
			AbsoluteDateSetType.AbsoluteDateSetItem item = (AbsoluteDateSetType.AbsoluteDateSetItem)DateSet;
			item.Duration = timeOfDay.Duration;
			item.Start = timeOfDay.Start;
			item.Date = dateTimePicker.Value;
		}
		public override int ActualHeight
		{
			get
			{
				// Matches the 55-pixel height the designer gives this control.
				return 55;
			}
		}
		public override string Description
		{
			get
			{
				return "Välj datum";
			}
		}
		#endregion
	}
}
