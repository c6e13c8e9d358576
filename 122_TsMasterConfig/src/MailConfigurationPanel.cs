/*
 * Edits SMTP mail settings that ConfigurationState stores as a MailSettings object.
 * OnConfigurationStateChanged picks the stored settings, or MailSettings.Default, into config and
 * fills the controls with UpdateUI. OnCommitChanges copies the controls back into that same object
 * and assigns it to the state. The Test button checks the fields with VerifyInput and then sends a
 * message from the From address to itself on a BackgroundWorker. The field values are passed to
 * the worker as an object array so it does not read the controls; the completion handler then
 * restores the progress bar and the button.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Net.Mail;
using System.ComponentModel;

namespace TsMasterConfig
{
    public class MailConfigurationPanel : ConfigurationPanel
    {
        /// <summary>
        /// This is set in OnConfigurationStateChanged, so OnCommitChanges needs that call to have
        /// run first or config is null.
        /// </summary>
        private MailSettings config;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelServer;
        private System.Windows.Forms.TextBox textBoxSmtpServer;
        private System.Windows.Forms.Label labelFrom;
        private System.Windows.Forms.Label labelSsl;
        private System.Windows.Forms.Label labelPort;
        private System.Windows.Forms.Label labelAccountLogin;
        private System.Windows.Forms.Label labelAccountPassword;
        private System.Windows.Forms.GroupBox groupBoxMail;
        private System.Windows.Forms.CheckBox checkBoxSsl;
        private System.Windows.Forms.TextBox textBoxPort;
        private System.Windows.Forms.TextBox textBoxAccountPassword;
        private System.Windows.Forms.TextBox textBoxAccountLogin;
        private System.Windows.Forms.TextBox textBoxFrom;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.Button buttonTest;
        private System.Windows.Forms.ProgressBar progressBarTest;

        public MailConfigurationPanel()
        {
            InitializeComponent();
        }

        protected override void OnConfigurationStateChanged()
        {
            // When the state has no mail settings, MailSettings.Default is used.
            config = ConfigurationState.MailSettings ?? MailSettings.Default;
            OnValueChanged();
            UpdateUI();
        }

        protected override void OnCommitChanges()
        {
            config.AccountLogin=textBoxAccountLogin.Text;
            config.AccountPassword=textBoxAccountPassword.Text;
            config.From=textBoxFrom.Text;
            // VerifyInput does not run on this path, and Convert.ToInt32 throws FormatException
            // for empty or non-numeric text such as "25a".
            config.Port=Convert.ToInt32(textBoxPort.Text); 
            config.SmtpServer =textBoxSmtpServer.Text;
            config.EnableSsl=checkBoxSsl.Checked;

            ConfigurationState.MailSettings = config;
        }

        private void UpdateUI()
        {
            textBoxAccountLogin.Text=config.AccountLogin;
            textBoxAccountPassword.Text=config.AccountPassword;
            textBoxFrom.Text = config.From;
            textBoxPort.Text = config.Port.ToString();
            textBoxSmtpServer.Text = config.SmtpServer;
            checkBoxSsl.Checked=config.EnableSsl;
        }

        private void buttonTest_Click(object sender, EventArgs e)
        {
             // Invalid fields are already marked red by VerifyInput, so the method simply returns.
             if (!VerifyInput())
                return;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += worker_DoWork;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;

            progressBarTest.Style = ProgressBarStyle.Marquee;
            progressBarTest.MarqueeAnimationSpeed = 30;
            // The button stays disabled until worker_RunWorkerCompleted, so only one test runs at
            // a time.
            buttonTest.Enabled=false;
            // The index order must match the casts in worker_DoWork: 0 from, 1 server, 2 SSL flag,
            // 3 login, 4 password, 5 port text.
            worker.RunWorkerAsync(new object[] { textBoxFrom.Text, textBoxSmtpServer.Text, checkBoxSsl.Checked, textBoxAccountLogin.Text, textBoxAccountPassword.Text, textBoxPort.Text });
        }

        /// <summary>
        /// Runs after DoWork ends, including when DoWork threw outside its try block; the result
        /// and e.Error are not inspected.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            progressBarTest.Style = ProgressBarStyle.Continuous; 
            buttonTest.Enabled=true;
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The From address is both sender and recipient, so a successful test lands in that
            // mailbox.
            object[] args = (object[])e.Argument;
            string from = (string)args[0];
            MailMessage msg = new MailMessage();
            msg.Subject = "This is a mail setup test from Webtime.";
            msg.From = new MailAddress(from);
            msg.To.Add(new MailAddress(from));
            msg.Body = "This is a mail setup test from Webtime.";
            SmtpClient client = new SmtpClient((string)args[1]);
            client.EnableSsl = (bool)args[2];
            client.UseDefaultCredentials = false;
            client.Credentials = new NetworkCredential((string)args[3], (string)args[4]) as ICredentialsByHost;
            client.Port = Convert.ToInt32((string)args[5]);
            client.DeliveryMethod = SmtpDeliveryMethod.Network;

            // Only Send is guarded here; bad addresses or port text throw earlier and end the
            // worker without a message box.
            try
            {
                client.Send(msg);
                MessageBox.Show("Mail send successfull to " + from);
            }
            catch (Exception ex)
            {
                // Shows the exception message, followed by the inner exception's message when
                // there is one.
                MessageBox.Show(ex.Message + Environment.NewLine + (ex.InnerException != null ? ex.InnerException.Message : String.Empty), "Error");
            }
         
        }

        private bool VerifyInput()
        { 
            // Every check runs rather than stopping at the first failure, so all bad fields turn
            // red together, and fields that pass are reset to white.
            bool result = true;
            if (textBoxAccountLogin.Text == String.Empty)
            {
                textBoxAccountLogin.BackColor = System.Drawing.Color.Red;
                result = false;
            }
            else
                textBoxAccountLogin.BackColor = System.Drawing.Color.White;

            if (textBoxAccountPassword.Text == String.Empty)
            {
                textBoxAccountPassword.BackColor = System.Drawing.Color.Red;
                result = false;
            }
            else
                textBoxAccountPassword.BackColor = System.Drawing.Color.White;

            if (textBoxFrom.Text == String.Empty)
            {
                textBoxFrom.BackColor = System.Drawing.Color.Red;
                result = false;
            }
            else
                textBoxFrom.BackColor = System.Drawing.Color.White;

            // The MailAddress constructor is used only for its exception, so a malformed address
            // such as "user@" marks the box red.
            if(textBoxFrom.Text != String.Empty)
            {
                try
                {
                    MailAddress addr = new MailAddress(textBoxFrom.Text);
                }
                catch (Exception ex)
                {
                    textBoxFrom.BackColor = System.Drawing.Color.Red;
                    result = false;
                }
            }
                
            if (textBoxSmtpServer.Text == String.Empty)
            {
                textBoxSmtpServer.BackColor = System.Drawing.Color.Red;
                result = false;
            }
            else
                textBoxSmtpServer.BackColor = System.Drawing.Color.White;

            if (textBoxPort.Text == String.Empty)
            {
                textBoxPort.BackColor = System.Drawing.Color.Red;
                result = false;
            }
            else
                textBoxPort.BackColor = System.Drawing.Color.White;

            // Parsing catches every exception, so "abc" (FormatException) and "99999999999"
            // (OverflowException) both fail, while "587" passes.
            if (textBoxPort.Text != String.Empty)
            {
                try
                {
                    int test = Convert.ToInt32(textBoxPort.Text);
                    textBoxPort.BackColor = System.Drawing.Color.White;
                }
                catch(Exception ex)
                {
                    textBoxPort.BackColor = System.Drawing.Color.Red;
                    result = false;
                }
            }
            
            return result;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelServer = new System.Windows.Forms.Label();
            this.textBoxSmtpServer = new System.Windows.Forms.TextBox();
            this.labelFrom = new System.Windows.Forms.Label();
            this.labelSsl = new System.Windows.Forms.Label();
            this.labelPort = new System.Windows.Forms.Label();
            this.labelAccountLogin = new System.Windows.Forms.Label();
            this.labelAccountPassword = new System.Windows.Forms.Label();
            this.groupBoxMail = new System.Windows.Forms.GroupBox();
            this.progressBarTest = new System.Windows.Forms.ProgressBar();
            this.buttonTest = new System.Windows.Forms.Button();
            this.labelInfo = new System.Windows.Forms.Label();
            this.checkBoxSsl = new System.Windows.Forms.CheckBox();
            this.textBoxPort = new System.Windows.Forms.TextBox();
            this.textBoxAccountPassword = new System.Windows.Forms.TextBox();
            this.textBoxAccountLogin = new System.Windows.Forms.TextBox();
            this.textBoxFrom = new System.Windows.Forms.TextBox();
            this.groupBoxMail.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelServer
            // 
            this.labelServer.AutoSize = true;
            this.labelServer.CausesValidation = false;
            this.labelServer.Location = new System.Drawing.Point(6, 69);
            this.labelServer.Name = "labelServer";
            this.labelServer.Size = new System.Drawing.Size(65, 13);
            this.labelServer.TabIndex = 0;
            this.labelServer.Text = "Smtp Server";
            // 
            // textBoxSmtpServer
            // 
            this.textBoxSmtpServer.Location = new System.Drawing.Point(114, 66);
            this.textBoxSmtpServer.Name = "textBoxSmtpServer";
            this.textBoxSmtpServer.Size = new System.Drawing.Size(294, 20);
            this.textBoxSmtpServer.TabIndex = 1;
            // 
            // labelFrom
            // 
            this.labelFrom.AutoSize = true;
            this.labelFrom.Location = new System.Drawing.Point(6, 96);
            this.labelFrom.Name = "labelFrom";
            this.labelFrom.Size = new System.Drawing.Size(30, 13);
            this.labelFrom.TabIndex = 2;
            this.labelFrom.Text = "From";
            // 
            // labelSsl
            // 
            this.labelSsl.AutoSize = true;
            this.labelSsl.Location = new System.Drawing.Point(6, 199);
            this.labelSsl.Name = "labelSsl";
            this.labelSsl.Size = new System.Drawing.Size(63, 13);
            this.labelSsl.TabIndex = 2;
            this.labelSsl.Text = "Enable SSL";
            // 
            // labelPort
            // 
            this.labelPort.AutoSize = true;
            this.labelPort.Location = new System.Drawing.Point(6, 174);
            this.labelPort.Name = "labelPort";
            this.labelPort.Size = new System.Drawing.Size(26, 13);
            this.labelPort.TabIndex = 2;
            this.labelPort.Text = "Port";
            // 
            // labelAccountLogin
            // 
            this.labelAccountLogin.AutoSize = true;
            this.labelAccountLogin.Location = new System.Drawing.Point(6, 122);
            this.labelAccountLogin.Name = "labelAccountLogin";
            this.labelAccountLogin.Size = new System.Drawing.Size(72, 13);
            this.labelAccountLogin.TabIndex = 2;
            this.labelAccountLogin.Text = "Account login";
            // 
            // labelAccountPassword
            // 
            this.labelAccountPassword.AutoSize = true;
            this.labelAccountPassword.Location = new System.Drawing.Point(6, 148);
            this.labelAccountPassword.Name = "labelAccountPassword";
            this.labelAccountPassword.Size = new System.Drawing.Size(95, 13);
            this.labelAccountPassword.TabIndex = 2;
            this.labelAccountPassword.Text = "Account password";
            // 
            // groupBoxMail
            // 
            this.groupBoxMail.Controls.Add(this.progressBarTest);
            this.groupBoxMail.Controls.Add(this.buttonTest);
            this.groupBoxMail.Controls.Add(this.labelInfo);
            this.groupBoxMail.Controls.Add(this.checkBoxSsl);
            this.groupBoxMail.Controls.Add(this.textBoxPort);
            this.groupBoxMail.Controls.Add(this.textBoxAccountPassword);
            this.groupBoxMail.Controls.Add(this.textBoxAccountLogin);
            this.groupBoxMail.Controls.Add(this.textBoxFrom);
            this.groupBoxMail.Controls.Add(this.labelAccountPassword);
            this.groupBoxMail.Controls.Add(this.labelServer);
            this.groupBoxMail.Controls.Add(this.labelAccountLogin);
            this.groupBoxMail.Controls.Add(this.textBoxSmtpServer);
            this.groupBoxMail.Controls.Add(this.labelSsl);
            this.groupBoxMail.Controls.Add(this.labelPort);
            this.groupBoxMail.Controls.Add(this.labelFrom);
            this.groupBoxMail.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxMail.Location = new System.Drawing.Point(0, 0);
            this.groupBoxMail.Name = "groupBoxMail";
            this.groupBoxMail.Size = new System.Drawing.Size(420, 267);
            this.groupBoxMail.TabIndex = 3;
            this.groupBoxMail.TabStop = false;
            this.groupBoxMail.Text = "Mail";
            // 
            // progressBarTest
            // 
            this.progressBarTest.Location = new System.Drawing.Point(114, 235);
            this.progressBarTest.Name = "progressBarTest";
            this.progressBarTest.Size = new System.Drawing.Size(294, 23);
            this.progressBarTest.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBarTest.TabIndex = 7;
            // 
            // buttonTest
            // 
            this.buttonTest.Location = new System.Drawing.Point(12, 235);
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.Size = new System.Drawing.Size(75, 23);
            this.buttonTest.TabIndex = 6;
            this.buttonTest.Text = "Test";
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
            // 
            // labelInfo
            // 
            this.labelInfo.AutoSize = true;
            this.labelInfo.Location = new System.Drawing.Point(9, 20);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(331, 13);
            this.labelInfo.TabIndex = 5;
            this.labelInfo.Text = "Use this to enable webTime to send mail, for example alert reminders.";
            // 
            // checkBoxSsl
            // 
            this.checkBoxSsl.AutoSize = true;
            this.checkBoxSsl.Location = new System.Drawing.Point(114, 198);
            this.checkBoxSsl.Name = "checkBoxSsl";
            this.checkBoxSsl.Size = new System.Drawing.Size(15, 14);
            this.checkBoxSsl.TabIndex = 4;
            this.checkBoxSsl.UseVisualStyleBackColor = true;
            // 
            // textBoxPort
            // 
            this.textBoxPort.Location = new System.Drawing.Point(114, 171);
            this.textBoxPort.Name = "textBoxPort";
            this.textBoxPort.Size = new System.Drawing.Size(41, 20);
            this.textBoxPort.TabIndex = 3;
            // 
            // textBoxAccountPassword
            // 
            this.textBoxAccountPassword.Location = new System.Drawing.Point(114, 145);
            this.textBoxAccountPassword.Name = "textBoxAccountPassword";
            this.textBoxAccountPassword.Size = new System.Drawing.Size(294, 20);
            this.textBoxAccountPassword.TabIndex = 3;
            this.textBoxAccountPassword.UseSystemPasswordChar = true;
            // 
            // textBoxAccountLogin
            // 
            this.textBoxAccountLogin.Location = new System.Drawing.Point(114, 119);
            this.textBoxAccountLogin.Name = "textBoxAccountLogin";
            this.textBoxAccountLogin.Size = new System.Drawing.Size(294, 20);
            this.textBoxAccountLogin.TabIndex = 3;
            // 
            // textBoxFrom
            // 
            this.textBoxFrom.Location = new System.Drawing.Point(114, 93);
            this.textBoxFrom.Name = "textBoxFrom";
            this.textBoxFrom.Size = new System.Drawing.Size(294, 20);
            this.textBoxFrom.TabIndex = 3;
            // 
            // MailConfigurationPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxMail);
            this.Name = "MailConfigurationPanel";
            this.Size = new System.Drawing.Size(420, 270);
            this.groupBoxMail.ResumeLayout(false);
            this.groupBoxMail.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

    }
}
