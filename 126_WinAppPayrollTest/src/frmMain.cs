/*
 * A Windows Forms test harness for time spans, rounding, date differences, a sortable list view
 * and the static `PayrollPublication` checks. `Parse` reads the first two text boxes into `Ts1`
 * and `Ts2`, `Add` or `Sub` stores the result in `Ts3`, and `Present` writes `Ts3` and its parts
 * back to the form, so `Parse` must run before any arithmetic. The publication buttons pass the
 * path and file boxes straight to `PayrollPublication` and write each returned value into
 * `txtResult`.
 */
using System;
using LanvoTo.Payroll.Base;
using System.Windows.Forms;

namespace WinAppPayrollTest
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// `Ts1` and `Ts2` are operands filled by `Parse`, and `Ts3` is the result shown by
        /// `Present`; all three start at zero.
        /// </summary>
        private TimeSpan Ts1;
        private TimeSpan Ts2;
        private TimeSpan Ts3;

        /// <summary>
        /// `ColumnClick` changes this comparer's `SortColumn` and `Order` before re-sorting.
        /// </summary>
        private ListViewItemComparer _lvwItemComparer;


        public frmMain()
        {
            InitializeComponent();
            InitializeListView();

            // Runs with `Ts3` still zero, so the boxes show 00:00:00, and it adds the first three
            // sample rows.
            Present();
        }

        void InitializeListView()
        {
            listView1.View = View.Details;
            listView1.LabelEdit = true;
            listView1.AllowColumnReorder = true;
            listView1.FullRowSelect = true;
            listView1.GridLines = true;
            listView1.Sorting = SortOrder.Ascending;

            listView1.Columns.Add("Title", 300, HorizontalAlignment.Left);
            listView1.Columns.Add("ID", 70, HorizontalAlignment.Left);
            listView1.Columns.Add("Price", 70, HorizontalAlignment.Left);
            listView1.Columns.Add("Publi-Date", 100, HorizontalAlignment.Left);

            _lvwItemComparer = new ListViewItemComparer();
            listView1.ListViewItemSorter = _lvwItemComparer;
        }
   

        private void Parse()
        {
            // A failed parse leaves the field at `TimeSpan.Zero`. The default inputs are 1 day
            // 02:23:44 and 2 days 23:59:00.
            TimeSpan.TryParse(txtTimeSpan1.Text, out Ts1);
            TimeSpan.TryParse(txtTimeSpan2.Text, out Ts2);
        }

        private void Present()
        {
            // `Days`, `Hours`, `Minutes` and `Seconds` are components, not totals, and all are
            // negative for a negative span. `Duration` gives the absolute value and `Negate` flips
            // the sign.
            txtTimeSpan3.Text = Ts3.ToString();
            txtDays.Text = Ts3.Days.ToString();
            txtHours.Text = Ts3.Hours.ToString();
            txtMinutes.Text = Ts3.Minutes.ToString();
            txtSeconds.Text = Ts3.Seconds.ToString();
            txtNegate.Text = Ts3.Negate().ToString();
            txtDuration.Text = Ts3.Duration().ToString();


            // Copying the result into the first box lets the next `Add` or `Sub` continue from it.
            if( chkMove.Checked )
            {
                txtTimeSpan1.Text = txtTimeSpan3.Text;
            }

            // These rows are appended on every `Present` call, so each `Add`, `Sub` or `Clear`
            // adds three more.
            ListViewItem lvwi = new ListViewItem("Titella");
            lvwi.SubItems.Add("101");
            lvwi.SubItems.Add("12.17");
            lvwi.SubItems.Add("2010-10-01");
            listView1.Items.Add(lvwi);

            lvwi = new ListViewItem("Andra titella");
            lvwi.SubItems.Add("301");
            lvwi.SubItems.Add("122.17");
            lvwi.SubItems.Add("2009-10-01");
            listView1.Items.Add(lvwi);

            lvwi = new ListViewItem("4 titella");
            lvwi.SubItems.Add("10");
            lvwi.SubItems.Add("199");
            lvwi.SubItems.Add("2010-10-21");
            listView1.Items.Add(lvwi);
        }


        private void Add(object sender, EventArgs e)
        {
            Parse();
            // With the defaults, 1.02:23:44 + 2.23:59:00 = 4.02:22:44.
            Ts3 = Ts1 + Ts2;
            Present();
        }

        private void Sub(object sender, EventArgs e)
        {
            Parse();
            // With the defaults, the result is -1.21:35:16, so `Days` is -1, `Hours` is -21 and
            // `Duration` is 1.21:35:16.
            Ts3 = Ts1 - Ts2;
            Present();
        }

        private void cmdClear_Click(object sender, EventArgs e)
        {
            txtTimeSpan1.Text = "00:00";
            txtTimeSpan2.Text = "00:00";
            txtTimeSpan3.Text = "00:00";
            Ts1 = TimeSpan.Zero;
            Ts2 = TimeSpan.Zero;
            Ts3 = TimeSpan.Zero;

            // Re-reading "00:00" yields zero for both operands, so `Present` shows zeros.
            Parse();
            Present();
        }

        private void cmdCalc_Click(object sender, EventArgs e)
        {
            double val = 0.0;

            // Parsing follows the current culture, and a failure leaves 0. Where comma is the
            // decimal separator, 12,6758 gives `Round` 12.68, `Floor` 12, `Ceiling` 13 and
            // `Truncate` 12. For -12.6758, `Floor` gives -13 but `Truncate` gives -12.
            double.TryParse(txtValue.Text, out val );
            txtRound.Text = Math.Round(val, 2).ToString();
            txtFloor.Text = Math.Floor(val).ToString();
            txtCeling.Text = Math.Ceiling(val).ToString();
            txtTruncate.Text = Math.Truncate(val).ToString();
        }

        private void cmdStartEnd_Click(object sender, EventArgs e)
        {
            DateTime start = DateTime.MinValue;
            DateTime end = DateTime.MinValue;
            TimeSpan ts = TimeSpan.Zero;

            // A failed parse leaves `DateTime.MinValue`. The defaults 07:00 and 09:00 give
            // 02:00:00.
            DateTime.TryParse(txtStart.Text, out start);
            DateTime.TryParse(txtEnd.Text, out end);

            ts = end - start;
            txtCalcDuration.Text = ts.ToString();
        }

        private void cmdBrowser_Click(object sender, EventArgs e)
        {
            Form frmB = new frmBrowser();

            // The window is modeless, so each click opens another one.
            frmB.Show();
        }

        private void ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Clicking the current sort column toggles its order, while a new column always starts
            // ascending.
            if (e.Column == _lvwItemComparer.SortColumn)
            {
                if (_lvwItemComparer.Order == SortOrder.Ascending)
                {
                    _lvwItemComparer.Order = SortOrder.Descending;
                }
                else
                {
                    _lvwItemComparer.Order = SortOrder.Ascending;
                }
            }
            else
            {
                _lvwItemComparer.SortColumn = e.Column;
                _lvwItemComparer.Order = SortOrder.Ascending;
            }

            // `Sort` reapplies the comparer with its updated settings.
            listView1.Sort();

        }

        private void cmdPathExists_Click(object sender, EventArgs e)
        {
            txtResult.Text = string.Format( "PathExists: {0}", PayrollPublication.PathExists(txtFromPath.Text) );
        }

        private void cmdValidateFileName_Click(object sender, EventArgs e)
        {
            txtResult.Text = string.Format("ValidateFileName: {0}", PayrollPublication.ValidateFileName(txtFromPath.Text, txtFromFile.Text));
        }

        private void cmdValidateAccessability_Click(object sender, EventArgs e)
        {
            txtResult.Text = string.Format("ValidateAccessability: {0}", PayrollPublication.ValidateAccessability(txtFromPath.Text));
        }

        private void cmdFileExists_Click(object sender, EventArgs e)
        {
            txtResult.Text = string.Format("FileExists: {0}", PayrollPublication.FileExists(txtFromPath.Text, txtFromFile.Text));
        }   

        private void cmdPublish_Click(object sender, EventArgs e)
        {
            // `chkOver.Checked` is passed as the last argument alongside the source and target
            // paths and file names.
            txtResult.Text = string.Format("PublishFile: {0}", PayrollPublication.PublishFile(txtFromPath.Text, txtFromFile.Text, txtToPath.Text, txtToFile.Text, chkOver.Checked));
        }

    }
}
