/*
 * Edits a time-of-day date set item through one TimeOfDay child control. OnDateSetChanged copies
 * the item's Start and Duration into the control, and OnSave writes the control's values back onto
 * the same item object.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;


namespace DateSetEditorTest
{
    public class TimeOfDayDateSetPartEditor : DateSetPartEditorControl
    {
        IContainer components = null;
        TimeOfDay timeOfDay;

        public TimeOfDayDateSetPartEditor()
        {
            InitializeComponent();
        }

        protected override void OnDateSetChanged()
        {
            // The cast throws InvalidCastException if DateSet holds any other item type, so this
            // editor works only with TimeOfDayDateSetItem instances.
            TimeOfDayDateSetType.TimeOfDayDateSetItem item = (TimeOfDayDateSetType.TimeOfDayDateSetItem)this.DateSet;
            timeOfDay.SetInitial(item.Start, item.Duration);
        }

        protected override void OnSave()
        {
            TimeOfDayDateSetType.TimeOfDayDateSetItem item = (TimeOfDayDateSetType.TimeOfDayDateSetItem)this.DateSet;
            item.Start = timeOfDay.Start;
            item.Duration = timeOfDay.Duration;
        }

        public override int ActualHeight
        {
            get
            {
                // Matches the 30-pixel height set in InitializeComponent.
                return 30;
            }
        }

        public override string Description
        {
            get { return "Välj start och sluttid"; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.timeOfDay = new TimeOfDay();
            this.SuspendLayout();
            // 
            // timeOfDay
            // 
            this.timeOfDay.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.timeOfDay.Location = new Point(3, 3);
            this.timeOfDay.Name = "timeOfDay";
            this.timeOfDay.Size = new Size(238, 26);
            this.timeOfDay.TabIndex = 0;
            this.Controls.Add(this.timeOfDay);
            // 
            // TimeOfDayDateSetPartEditor
            // 
            this.Name = "TimeOfDayDateSetPartEditor";
            this.Size = new Size(242, 30);
            this.ResumeLayout(false);
        }
    }
}
