using System.Windows.Controls;

using System.Windows;


namespace LanvoTo.Client.Advanced
{
	/// <summary>
	/// OrganizationScheduleView visualiserer et skema med dage over en
	/// hel eller delvis uge.
	/// </summary>
	public partial class OrganizationScheduleView:CategoryView
	{
		public OrganizationScheduleView()
		{
			// Creates editBorder, headerGrid, the intervals list and the calendar, so nothing may
			// touch them earlier.
			InitializeComponent();
		}
	}
}
