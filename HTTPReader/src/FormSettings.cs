using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace HTTPReader
{	
	/// <summary>
	/// Summary description for FormSettings.
	/// </summary>
	public class FormSettings : System.Windows.Forms.Form
	{
		public HTTPReaderSettingsLib.SettingsCtrl settingsCtrl1;
		private System.Windows.Forms.Button OkButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The control is filled with the stored values before the dialog is shown.
		/// </summary>
		public FormSettings()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			settingsCtrl1.ReadCfg();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.settingsCtrl1 = new HTTPReaderSettingsLib.SettingsCtrl();
			this.OkButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// settingsCtrl1
			// 
			this.settingsCtrl1.Location = new System.Drawing.Point(8, 8);
			this.settingsCtrl1.Name = "settingsCtrl1";
			this.settingsCtrl1.Size = new System.Drawing.Size(640, 424);
			this.settingsCtrl1.TabIndex = 0;
			// 
			// OkButton
			// 
			this.OkButton.Location = new System.Drawing.Point(408, 352);
			this.OkButton.Name = "OkButton";
			this.OkButton.TabIndex = 1;
			this.OkButton.Text = "Ok";
			this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
			// 
			// FormSettings
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(528, 386);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.OkButton,
																		  this.settingsCtrl1});
			this.Name = "FormSettings";
			this.Text = "FormSettings";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The dialog closes only when WriteCfg reports success, so a failed save leaves it open
		/// for correction.
		/// </summary>
		private void OkButton_Click(object sender, System.EventArgs e)
		{
			if (settingsCtrl1.WriteCfg())
				this.Close();
		}
	}
}
