/*
 * Shows a DelayDialog on a thread-pool thread, which runs its own message loop while the calling
 * thread blocks in ShowDialog until that loop ends. Another thread ends the loop by calling
 * Dismiss. Dismiss shares dismissLock and isDismissed with the display thread, so a Dismiss that
 * arrives before the dialog exists stops it from being shown at all. While the dialog runs,
 * progress reports from UserSession.Current are passed on to it.
 */
using System;
using System.Threading;

using System.Windows.Forms;

namespace ZenvoVo
{
    public class BlockingDelayDialog
    {
        string text;
        TimeSpan timeout;
        /// <summary>
        /// Stays OK when the dialog is never shown, for example when Dismiss runs first.
        /// </summary>
        DialogResult result = DialogResult.OK;

        AutoResetEvent autoEvent;
        DelayDialog delayDialog = null;

        Object dismissLock = null;
        bool isDismissed = false;

        /// <summary>
        /// Point.Empty means no active form was found. An actual form centre of (0,0) is treated
        /// the same way and falls back to screen centring.
        /// </summary>
        System.Drawing.Point parentCenter;

        //When this constructor is used, the dialog will be displayed in the middle of the application window
        public BlockingDelayDialog(string text, TimeSpan timeout)
        {
            this.text = text;
            this.timeout = timeout;

            dismissLock = new object();
            autoEvent = new AutoResetEvent(false);

            // Example: an active form at (100,50) sized 800x600 gives a centre of (500,350).
            if (Form.ActiveForm != null)
                parentCenter = new System.Drawing.Point(
                    Form.ActiveForm.Location.X + Form.ActiveForm.Width / 2,
                    Form.ActiveForm.Location.Y + Form.ActiveForm.Height / 2);
            else
                parentCenter = System.Drawing.Point.Empty;
        }

        public DialogResult ShowDialog()
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(DisplayThreadEntry));
            // Only the finally block in DisplayThreadEntry releases this wait. The event is closed
            // afterwards, so each instance supports a single ShowDialog call.
            autoEvent.WaitOne();

            autoEvent.Close();

            return result;
        }

        void OnProgress(ProgressCallbackArgs args)
        {
            if (delayDialog != null)
                delayDialog.SetProgress(args);
        }

        void DisplayThreadEntry(object state)
        {
            try
            {
                UserSession.Current.RegisterProgressCallback(new Action<ProgressCallbackArgs>(OnProgress));

                lock (dismissLock)
                {
                    //If the Dismiss() method was called before we got here, we do not show the dialog
                    if (!isDismissed)
                    {
                        delayDialog = new DelayDialog(text, timeout);
                        if (!parentCenter.Equals(System.Drawing.Point.Empty))
                        {
                            delayDialog.StartPosition = FormStartPosition.Manual;
                            // Centres the dialog on the saved point: a 300x100 dialog with centre
                            // (500,350) is placed at (350,300).
                            delayDialog.Location = new System.Drawing.Point(parentCenter.X - delayDialog.Width / 2, parentCenter.Y - delayDialog.Height / 2);
                        }
                        else
                            delayDialog.StartPosition = FormStartPosition.CenterScreen;
                    }

                }

                if (delayDialog != null)
                {
                    Application.Run(delayDialog); //This code will run until the Dismiss() method is called
                    result = delayDialog.DialogResult;
                }
            }
            finally
            {
                // Unregistering here stops later progress from reaching the dialog. Setting the
                // event last releases ShowDialog even when creating or running the dialog throws.
                UserSession.Current.RegisterProgressCallback(null);

                autoEvent.Set();
            }
        }

        public void Dismiss()
        {
            lock (dismissLock)
            {
                if (delayDialog != null)
                    delayDialog.Dismiss();

                isDismissed = true;
            }
        }
    }
}
