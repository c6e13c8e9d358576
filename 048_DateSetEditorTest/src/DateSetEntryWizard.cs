/*
 * Lists the offered types and shows the selected one's Description below the list. The first type
 * is preselected, so OK can return one without a click. DateSetType reads the list's current
 * selection, so it is null only when there were no types to offer.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DateSetEditorTest
{
    /// <summary>
    /// Asks which kind of date set part to add: a list of the offered types with their
    /// descriptions; OK returns the chosen one in DateSetType.
    /// </summary>
    public class DateSetEntryWizard : Form
    {
        ListBox typeList;
        Label descriptionLabel;

        public DateSetEntryWizard(IEnumerable<DateSetType> types)
        {
            Text = SR.GetText("Text_Add");
            typeList = new ListBox();
            typeList.Location = new Point(8, 8);
            typeList.Size = new Size(280, 110);
            foreach (DateSetType type in types)
                typeList.Items.Add(type);
            // The handler uses descriptionLabel, which is created below. This works because the
            // first selection change happens at the end of the constructor, after the label
            // exists.
            typeList.SelectedIndexChanged += (s, e) => descriptionLabel.Text = DateSetType == null ? "" : DateSetType.Description;
            // A double click closes the dialog with OK only when an item is selected. Setting
            // DialogResult is what ends the modal loop.
            typeList.DoubleClick += (s, e) => { if (DateSetType != null) DialogResult = DialogResult.OK; };
            descriptionLabel = new Label();
            descriptionLabel.Location = new Point(8, 122);
            descriptionLabel.Size = new Size(280, 40);
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(130, 168);
            Button cancel = new Button();
            cancel.Text = "Avbryt";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(212, 168);
            Controls.AddRange(new Control[] { typeList, descriptionLabel, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(296, 200);
            // Preselecting runs the handler above, which fills the description. With an empty
            // list, nothing is selected and OK returns null.
            if (typeList.Items.Count > 0)
                typeList.SelectedIndex = 0;
        }

        public DateSetType DateSetType
        {
            // The "as" cast turns a missing selection into null instead of throwing.
            get { return typeList.SelectedItem as DateSetType; }
        }
    }
}
