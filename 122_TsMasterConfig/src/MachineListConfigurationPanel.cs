/*
 * Shows and edits the network settings held in the inherited ConfigurationState: stand-alone or
 * domain authentication, TCP port, HTTP prefix and a list of Host entries.
 * OnConfigurationStateChanged copies the state into the controls, and OnCommitChanges writes
 * domain, prefix and port back. Host additions and removals are written to ConfigurationState at
 * once in the button handlers, not at commit. Text and radio edits report through OnValueChanged.
 * The Register button calls HttpListenerConfiguration for the prefix and its items/ subpath, using
 * the first host's user name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using PRITANEX.Shared.Orm;


namespace TsMasterConfig
{
	public class MachineListConfigurationPanel : ConfigurationPanel
	{
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.GroupBox networkGroupBox;
		private System.Windows.Forms.Label serverLabel;
		private System.Windows.Forms.RadioButton domainRadioButton;
		private System.Windows.Forms.RadioButton standAloneRadioButton;
		private System.Windows.Forms.TextBox portTextBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox domainTextBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox httpPrefixTextBox;
		private System.Windows.Forms.Label label3;
		private Button addButton;
		private Button removeButton;
		private TextBox newHostTextBox;
		private ListBox hostsListBox;
		private Label label4;
		private Button registerUrlPrefixButton;

		public MachineListConfigurationPanel()
		{
			InitializeComponent();
		}

		protected override void OnConfigurationStateChanged()
		{
			// An empty or null domain name means stand-alone; OnCommitChanges stores stand-alone
			// as String.Empty, so the two methods round-trip.
			if(String.IsNullOrEmpty(ConfigurationState.DomainName))
				standAloneRadioButton.Checked=true;
			
			else
			{
				domainRadioButton.Checked=true;
				domainTextBox.Text=ConfigurationState.DomainName;
			}

			// A missing port leaves the box empty, and OnCommitChanges turns empty text back into
			// null.
			portTextBox.Text = ConfigurationState.TcpPort.HasValue?ConfigurationState.TcpPort.ToString():null;
			httpPrefixTextBox.Text=ConfigurationState.HttpPrefix;

			foreach(Host h in ConfigurationState.Hosts)
			{
				hostsListBox.Items.Add(h);
			}
		}

		protected override void OnCommitChanges()
		{
			if(standAloneRadioButton.Checked)
				ConfigurationState.DomainName=String.Empty;
			else
				ConfigurationState.DomainName=domainTextBox.Text;

			NormalizeHttpPrefix();
			ConfigurationState.HttpPrefix =httpPrefixTextBox.Text;

			// The port is handled last because the empty-text case returns early, after domain and
			// prefix are already stored.
			int port=0;
			if(String.IsNullOrEmpty(portTextBox.Text))
			{
				ConfigurationState.TcpPort=null;
				return;
			}
			// A failed parse leaves port at 0, so after clamping "abc" gives 0, "70000" gives
			// 65535 and "-5" gives 0; the clamped value is written back so the box shows what was
			// stored.
			int.TryParse(portTextBox.Text, out port);
			ConfigurationState.TcpPort = Math.Max(0,Math.Min(65535,port)); //range validate
			portTextBox.Text = ConfigurationState.TcpPort.ToString();
		}

		private void ValueChanged(object sender, EventArgs args)
		{
			OnValueChanged();	
		}

		/// <summary>
		/// Ensures that the HTTP prefix has a trailing forward slash.
		/// </summary>
		private void NormalizeHttpPrefix()
		{
			if(!String.IsNullOrEmpty(httpPrefixTextBox.Text)&&!httpPrefixTextBox.Text.EndsWith("/"))
				httpPrefixTextBox.Text+="/";
		}

		private void domainRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			domainTextBox.Enabled=domainRadioButton.Checked;
			OnValueChanged();
		}

		private void addButton_Click(object sender, EventArgs e)
		{
			// Empty text is ignored, and names are compared case-insensitively, so "SERVER1" is
			// rejected when "server1" is listed.
			if(newHostTextBox.TextLength>0)
			{
				foreach(Host h in hostsListBox.Items)
				{
					//Check duplicated
					if(String.Compare(h.Name, newHostTextBox.Text.ToString(), true)==0)
						return;
				}
				Host newHost=new Host(newHostTextBox.Text);
				ConfigurationState.AddHost(newHost);
				hostsListBox.Items.Add(newHost);
				newHostTextBox.Clear();
			}
		
		}

		private void removeButton_Click(object sender, EventArgs e)
		{
			// The selection is copied first because removing from Items while enumerating
			// SelectedItems would change the collection being enumerated.
			List<object> hostsCopyList=new List<object>();
			foreach(object o in hostsListBox.SelectedItems)
			{
				hostsCopyList.Add(o);
			}
			foreach(Host h in hostsCopyList)
			{
				ConfigurationState.RemoveHost(h);
				hostsListBox.Items.Remove(h);
			}
		}

		private void hostsListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// SelectedItem is null when nothing is selected, so the name is copied only for a real
			// selection.
			Host h=(Host) hostsListBox.SelectedItem;
			if(h!=null)
				newHostTextBox.Text=h.Name;
		}

		private void registerUrlPrefixButton_Click(object sender, EventArgs e)
		{
			// The slash is added to a local copy only; the text box keeps what the user typed.
			string url = httpPrefixTextBox.Text;
			if (!url.EndsWith("/"))
				url += "/";
			if (!Regex.IsMatch(url, @":\d+/"))
			{
				MessageBox.Show(@"Port must be specified in HTTP Prefix (e.g. 80 for HTTP, 443 for HTTPS)");
				return;
			}

			// Uses the user name of the first host
			List<Host> hosts = new List<Host>(this.ConfigurationState.Hosts);
			// Registration needs at least one host, and the first one must have a user name.
			if (hosts.Count == 0 || string.IsNullOrEmpty(hosts[0].Username))
			{
				MessageBox.Show("User account not configured.");
				return;
			}
			string username = hosts[0].Username;

			// Both removals run before any registration, so registering replaces an existing
			// entry; the flag is true only if neither removal threw.
			bool unregisterResult = false;
			try
			{
				// Removed from both "/" and "/items/"
				HttpListenerConfiguration.RemoveUrlAccessControl(url);
				HttpListenerConfiguration.RemoveUrlAccessControl(url + "items/");
				unregisterResult = true;
			}
			catch { }

			// Shift+Click to unregister
			if ((Control.ModifierKeys & Keys.Shift) == 0)
			{
				try
				{
					HttpListenerConfiguration.SetUrlAccessControl(url, username);
					HttpListenerConfiguration.SetUrlAccessControl(url + "items/", username);

					MessageBox.Show("Prefix registered.");
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error registering URI prefix. \r\n" + ex.ToString(), "Error registering prefix.", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				if (unregisterResult)
					MessageBox.Show("Prefix unregistered.");
				else
					MessageBox.Show("Failed to unregister prefix.");
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.networkGroupBox = new System.Windows.Forms.GroupBox();
            this.addButton = new System.Windows.Forms.Button();
            this.domainRadioButton = new System.Windows.Forms.RadioButton();
            this.removeButton = new System.Windows.Forms.Button();
            this.standAloneRadioButton = new System.Windows.Forms.RadioButton();
            this.newHostTextBox = new System.Windows.Forms.TextBox();
            this.httpPrefixTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.hostsListBox = new System.Windows.Forms.ListBox();
            this.label3 = new System.Windows.Forms.Label();
            this.portTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.domainTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.serverLabel = new System.Windows.Forms.Label();
            this.registerUrlPrefixButton = new System.Windows.Forms.Button();
            this.networkGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // networkGroupBox
            // 
            this.networkGroupBox.Controls.Add(this.registerUrlPrefixButton);
            this.networkGroupBox.Controls.Add(this.addButton);
            this.networkGroupBox.Controls.Add(this.domainRadioButton);
            this.networkGroupBox.Controls.Add(this.removeButton);
            this.networkGroupBox.Controls.Add(this.standAloneRadioButton);
            this.networkGroupBox.Controls.Add(this.newHostTextBox);
            this.networkGroupBox.Controls.Add(this.httpPrefixTextBox);
            this.networkGroupBox.Controls.Add(this.label4);
            this.networkGroupBox.Controls.Add(this.hostsListBox);
            this.networkGroupBox.Controls.Add(this.label3);
            this.networkGroupBox.Controls.Add(this.portTextBox);
            this.networkGroupBox.Controls.Add(this.label2);
            this.networkGroupBox.Controls.Add(this.domainTextBox);
            this.networkGroupBox.Controls.Add(this.label1);
            this.networkGroupBox.Controls.Add(this.serverLabel);
            this.networkGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.networkGroupBox.Location = new System.Drawing.Point(0, 0);
            this.networkGroupBox.Name = "networkGroupBox";
            this.networkGroupBox.Size = new System.Drawing.Size(382, 278);
            this.networkGroupBox.TabIndex = 0;
            this.networkGroupBox.TabStop = false;
            this.networkGroupBox.Text = "Network Settings";
            // 
            // addButton
            // 
            this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.addButton.Location = new System.Drawing.Point(301, 244);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(75, 23);
            this.addButton.TabIndex = 104;
            this.addButton.Text = "Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // domainRadioButton
            // 
            this.domainRadioButton.Checked = true;
            this.domainRadioButton.Location = new System.Drawing.Point(112, 37);
            this.domainRadioButton.Name = "domainRadioButton";
            this.domainRadioButton.Size = new System.Drawing.Size(104, 24);
            this.domainRadioButton.TabIndex = 2;
            this.domainRadioButton.TabStop = true;
            this.domainRadioButton.Text = "Domain";
            this.domainRadioButton.UseVisualStyleBackColor = true;
            this.domainRadioButton.CheckedChanged += new System.EventHandler(this.domainRadioButton_CheckedChanged);
            // 
            // removeButton
            // 
            this.removeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.removeButton.Location = new System.Drawing.Point(301, 145);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(75, 23);
            this.removeButton.TabIndex = 102;
            this.removeButton.Text = "Remove";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // standAloneRadioButton
            // 
            this.standAloneRadioButton.Location = new System.Drawing.Point(112, 16);
            this.standAloneRadioButton.Name = "standAloneRadioButton";
            this.standAloneRadioButton.Size = new System.Drawing.Size(104, 24);
            this.standAloneRadioButton.TabIndex = 1;
            this.standAloneRadioButton.Text = "Stand Alone";
            this.standAloneRadioButton.UseVisualStyleBackColor = true;
            this.standAloneRadioButton.CheckedChanged += new System.EventHandler(this.ValueChanged);
            // 
            // newHostTextBox
            // 
            this.newHostTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.newHostTextBox.Location = new System.Drawing.Point(112, 246);
            this.newHostTextBox.Name = "newHostTextBox";
            this.newHostTextBox.Size = new System.Drawing.Size(183, 20);
            this.newHostTextBox.TabIndex = 103;
            // 
            // httpPrefixTextBox
            // 
            this.httpPrefixTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.httpPrefixTextBox.Location = new System.Drawing.Point(112, 119);
            this.httpPrefixTextBox.Name = "httpPrefixTextBox";
            this.httpPrefixTextBox.Size = new System.Drawing.Size(183, 20);
            this.httpPrefixTextBox.TabIndex = 8;
            this.httpPrefixTextBox.TextChanged += new System.EventHandler(this.ValueChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(6, 145);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 23);
            this.label4.TabIndex = 7;
            this.label4.Text = "Hosts:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // hostsListBox
            // 
            this.hostsListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.hostsListBox.FormattingEnabled = true;
            this.hostsListBox.Location = new System.Drawing.Point(112, 145);
            this.hostsListBox.Name = "hostsListBox";
            this.hostsListBox.Size = new System.Drawing.Size(183, 95);
            this.hostsListBox.TabIndex = 101;
            this.hostsListBox.SelectedIndexChanged += new System.EventHandler(this.hostsListBox_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 119);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 23);
            this.label3.TabIndex = 7;
            this.label3.Text = "HTTP Prefix:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // portTextBox
            // 
            this.portTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.portTextBox.Location = new System.Drawing.Point(112, 93);
            this.portTextBox.Name = "portTextBox";
            this.portTextBox.Size = new System.Drawing.Size(264, 20);
            this.portTextBox.TabIndex = 6;
            this.portTextBox.TextChanged += new System.EventHandler(this.ValueChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(6, 93);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 23);
            this.label2.TabIndex = 5;
            this.label2.Text = "TCP Port:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // domainTextBox
            // 
            this.domainTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.domainTextBox.Location = new System.Drawing.Point(112, 67);
            this.domainTextBox.Name = "domainTextBox";
            this.domainTextBox.Size = new System.Drawing.Size(264, 20);
            this.domainTextBox.TabIndex = 4;
            this.domainTextBox.TextChanged += new System.EventHandler(this.ValueChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 67);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 23);
            this.label1.TabIndex = 3;
            this.label1.Text = "Domain:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // serverLabel
            // 
            this.serverLabel.Location = new System.Drawing.Point(6, 16);
            this.serverLabel.Name = "serverLabel";
            this.serverLabel.Size = new System.Drawing.Size(100, 23);
            this.serverLabel.TabIndex = 0;
            this.serverLabel.Text = "Authentication:";
            this.serverLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // registerUrlPrefixButton
            // 
            this.registerUrlPrefixButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.registerUrlPrefixButton.Location = new System.Drawing.Point(301, 119);
            this.registerUrlPrefixButton.Name = "registerUrlPrefixButton";
            this.registerUrlPrefixButton.Size = new System.Drawing.Size(75, 23);
            this.registerUrlPrefixButton.TabIndex = 105;
            this.registerUrlPrefixButton.Text = "Register";
            this.registerUrlPrefixButton.UseVisualStyleBackColor = true;
            this.registerUrlPrefixButton.Click += new System.EventHandler(this.registerUrlPrefixButton_Click);
            // 
            // MachineListConfigurationPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.networkGroupBox);
            this.Name = "MachineListConfigurationPanel";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.Size = new System.Drawing.Size(386, 278);
            this.networkGroupBox.ResumeLayout(false);
            this.networkGroupBox.PerformLayout();
            this.ResumeLayout(false);
		}
		#endregion
	}
}
