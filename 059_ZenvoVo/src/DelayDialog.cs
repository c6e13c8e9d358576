using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenvoVo
{
    /// <summary>
    /// The wait dialog of a long call: the text, a progress bar (marquee until progress is
    /// reported) and a Cancel button that appears once the timeout has passed. It runs on its own
    /// thread's message loop, so SetProgress and Dismiss marshal onto it.
    /// </summary>
    public class DelayDialog : Form
    {
        ProgressBar progressBar;
        Button cancelButton;
        Timer timer;

        public DelayDialog(string text, TimeSpan timeout)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            Text = LocalizedStrings.LabelLoading;
            Label label = new Label { Text = text, Location = new Point(12, 12), Size = new Size(280, 20) };
            progressBar = new ProgressBar { Location = new Point(12, 36), Size = new Size(280, 16), Style = ProgressBarStyle.Marquee };
            cancelButton = new Button { Text = "Avbryt", DialogResult = DialogResult.Cancel, Location = new Point(217, 60), Visible = false };
            Controls.AddRange(new Control[] { label, progressBar, cancelButton });
            CancelButton = cancelButton;
            ClientSize = new Size(304, 92);
            timer = new Timer { Interval = Math.Max(1, (int)Math.Min(int.MaxValue, timeout.TotalMilliseconds)) };
            timer.Tick += (s, e) => { timer.Stop(); cancelButton.Visible = true; };
            timer.Start();
        }

        public void SetProgress(ProgressCallbackArgs args)
        {
            if (!IsHandleCreated)
                return;
            BeginInvoke(new MethodInvoker(() =>
            {
                progressBar.Style = ProgressBarStyle.Continuous;
                progressBar.Maximum = Math.Max(1, args.Total);
                progressBar.Value = Math.Min(progressBar.Maximum, Math.Max(0, args.Current));
            }));
        }

        /// <summary>
        /// Closes the dialog with OK, which ends its message loop.
        /// </summary>
        public void Dismiss()
        {
            MethodInvoker close = () => { timer.Stop(); DialogResult = DialogResult.OK; Close(); };
            if (IsHandleCreated)
                BeginInvoke(close);
            else
                HandleCreated += (s, e) => BeginInvoke(close);
        }
    }
}
