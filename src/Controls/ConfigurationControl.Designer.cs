using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;

namespace OutlookSyncback.Controls
{
	partial class ConfigurationControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
			this.groupBoxAutostart = new System.Windows.Forms.GroupBox();
			this.buttonAutostart = new Crownwood.DotNetMagic.Controls.ButtonWithStyle();
			this.labelAutostart = new System.Windows.Forms.Label();
			this.groupBoxEncryption = new System.Windows.Forms.GroupBox();
			this.buttonEncryption = new Crownwood.DotNetMagic.Controls.ButtonWithStyle();
			this.labelEncryption = new System.Windows.Forms.Label();
			this.groupBoxAutostart.SuspendLayout();
			this.groupBoxEncryption.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxAutostart
			// 
			this.groupBoxAutostart.Controls.Add(this.buttonAutostart);
			this.groupBoxAutostart.Controls.Add(this.labelAutostart);
			this.groupBoxAutostart.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBoxAutostart.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.groupBoxAutostart.Location = new System.Drawing.Point(24, 24);
			this.groupBoxAutostart.Name = "groupBoxAutostart";
			this.groupBoxAutostart.Size = new System.Drawing.Size(490, 86);
			this.groupBoxAutostart.TabIndex = 0;
			this.groupBoxAutostart.TabStop = false;
			this.groupBoxAutostart.Text = "Autostart";
			// 
			// buttonAutostart
			// 
			this.buttonAutostart.AlwaysDrawBorder = true;
			this.buttonAutostart.BackColor = System.Drawing.SystemColors.Info;
			this.buttonAutostart.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.buttonAutostart.Location = new System.Drawing.Point(12, 52);
			this.buttonAutostart.Name = "buttonAutostart";
			this.buttonAutostart.Size = new System.Drawing.Size(120, 24);
			this.buttonAutostart.Style = VisualStyle.Office2007Blue;
			this.buttonAutostart.TabIndex = 9;
			this.buttonAutostart.Text = "<...dynamic text...>";
			this.buttonAutostart.TextEdge = TextEdge.Right;
			this.buttonAutostart.Click += new System.EventHandler(this.ButtonClick);
			// 
			// labelAutostart
			// 
			this.labelAutostart.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelAutostart.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.labelAutostart.Location = new System.Drawing.Point(3, 16);
			this.labelAutostart.Name = "labelAutostart";
			this.labelAutostart.Padding = new System.Windows.Forms.Padding(6);
			this.labelAutostart.Size = new System.Drawing.Size(484, 33);
			this.labelAutostart.TabIndex = 0;
			this.labelAutostart.Text = "Start application automatically every time when current USB device is connected to this computer";
			// 
			// groupBoxEncryption
			// 
			this.groupBoxEncryption.Controls.Add(this.buttonEncryption);
			this.groupBoxEncryption.Controls.Add(this.labelEncryption);
			this.groupBoxEncryption.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBoxEncryption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.groupBoxEncryption.Location = new System.Drawing.Point(24, 110);
			this.groupBoxEncryption.Name = "groupBoxEncryption";
			this.groupBoxEncryption.Size = new System.Drawing.Size(490, 86);
			this.groupBoxEncryption.TabIndex = 1;
			this.groupBoxEncryption.TabStop = false;
			this.groupBoxEncryption.Text = "Encryption";
			// 
			// buttonEncryption
			// 
			this.buttonEncryption.AlwaysDrawBorder = true;
			this.buttonEncryption.BackColor = System.Drawing.SystemColors.Info;
			this.buttonEncryption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.buttonEncryption.Location = new System.Drawing.Point(12, 52);
			this.buttonEncryption.Name = "buttonEncryption";
			this.buttonEncryption.Size = new System.Drawing.Size(120, 24);
			this.buttonEncryption.Style = VisualStyle.Office2007Blue;
			this.buttonEncryption.TabIndex = 9;
			this.buttonEncryption.Text = "<...dynamic text...>";
			this.buttonEncryption.TextEdge = TextEdge.Right;
			this.buttonEncryption.Click += new System.EventHandler(this.ButtonClick);
			// 
			// labelEncryption
			// 
			this.labelEncryption.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelEncryption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.labelEncryption.Location = new System.Drawing.Point(3, 16);
			this.labelEncryption.Name = "labelEncryption";
			this.labelEncryption.Padding = new System.Windows.Forms.Padding(6);
			this.labelEncryption.Size = new System.Drawing.Size(484, 33);
			this.labelEncryption.TabIndex = 0;
			this.labelEncryption.Text = "Encrypt the data stored by the application on your USB device";
			// 
			// ConfigurationControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Info;
			this.Controls.Add(this.groupBoxEncryption);
			this.Controls.Add(this.groupBoxAutostart);
			this.Name = "ConfigurationControl";
			this.Padding = new System.Windows.Forms.Padding(24);
			this.Size = new System.Drawing.Size(538, 311);
			this.groupBoxAutostart.ResumeLayout(false);
			this.groupBoxEncryption.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.GroupBox groupBoxAutostart;
		private System.Windows.Forms.Label labelAutostart;
		private Crownwood.DotNetMagic.Controls.ButtonWithStyle buttonAutostart;
		private System.Windows.Forms.GroupBox groupBoxEncryption;
		private Crownwood.DotNetMagic.Controls.ButtonWithStyle buttonEncryption;
		private System.Windows.Forms.Label labelEncryption;
	}
}
