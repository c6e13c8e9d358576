/*
 * A drop-down that lists every LogLevel value in enum order. It starts at None and raises
 * LevelChanged whenever the selection changes.
 */
using System;
using System.Windows.Forms;

namespace TsMasterConfig
{
    /// <summary>
    /// Picks one LogLevel from a drop-down list.
    /// </summary>
    public class LogLevelControl : UserControl
    {
        private ComboBox levelComboBox;

        public event EventHandler LevelChanged;

        public LogLevelControl()
        {
            levelComboBox = new ComboBox();
            levelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            levelComboBox.Dock = DockStyle.Fill;
            levelComboBox.Name = "levelComboBox";
            foreach (LogLevel level in Enum.GetValues(typeof(LogLevel)))
                levelComboBox.Items.Add(level);
            levelComboBox.SelectedItem = LogLevel.None;
            // This fires for changes made in code through Level as well as for changes made by the
            // user.
            levelComboBox.SelectedIndexChanged += delegate
            {
                if (LevelChanged != null)
                    LevelChanged(this, EventArgs.Empty);
            };
            Controls.Add(levelComboBox);
            Height = levelComboBox.Height;
        }

        public LogLevel Level
        {
            get { return (LogLevel)levelComboBox.SelectedItem; }
            // A value not in the list leaves the selection as it was.
            set { levelComboBox.SelectedItem = value; }
        }
    }
}
