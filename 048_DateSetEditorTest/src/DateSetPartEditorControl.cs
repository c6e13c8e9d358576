using System.Windows.Forms;

namespace DateSetEditorTest
{
	/// <summary>
	/// An abstract base class for controls that display the user interface of a part of a date set. E.g
	/// a money mail date selector.
	/// </summary>
	public class DateSetPartEditorControl : System.Windows.Forms.UserControl
	{
		#region Fields
		DateSetItem item;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the part of the date set managed by the control.
		/// </summary>
		public DateSetItem DateSet
		{
			get { return item; }
			// Every assignment, even of the same item, calls OnDateSetChanged so a subclass can
			// reload its fields.
			set
			{
				item = value;
				OnDateSetChanged();
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Writes the user's input back to DateSet through OnSave; the base does nothing.
		/// </summary>
		public void Save()
		{
			OnSave();
		}
		#endregion

		#region Overridables
		/// <summary>
		/// A subclass should write the data provided by the user by this method to the 
		/// date set.
		/// </summary>
		protected virtual void OnSave()
		{
		}
		protected virtual void OnDateSetChanged()
		{
		}
		/// <summary>
		/// Gets a written description of the date selection performed in this control.
		/// </summary>
		public virtual string Description
		{
			get { return null; }
		}
		public virtual int ActualHeight
		{
			get { return Height; }
		}
		#endregion
	}
}
