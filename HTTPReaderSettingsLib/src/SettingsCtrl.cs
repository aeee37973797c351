/*
 * Provides a Windows Forms control for editing FTP server, router and modem address settings,
 * loading them from and saving them to myConfig in the application's startup folder. The
 * constructor builds the controls and fills the address list with this machine's resolved
 * addresses. ReadCfg opens the configuration with SettingsParam.ParList and copies each stored
 * value into its control. WriteCfg checks the remote directory format and then saves all fourteen
 * values under its own key list. Two radio buttons choose router or modem, and their change
 * handler switches which group box is enabled.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using ConfigLib.Config;
namespace HTTPReaderSettingsLib
{
	/// <summary>
	/// The control keeps no separate settings state: the text, check and selection values of its
	/// controls are the data that ReadCfg fills and WriteCfg saves.
	/// </summary>
	public class SettingsCtrl : UserControl
	{
		/// <summary>
		/// The FTP and router text boxes and radioButtonRouter are public, so code outside the
		/// control can read or set them directly. FTPFile, FTPDir, AutoStart and the modem controls
		/// are private.
		/// </summary>
		public System.Windows.Forms.GroupBox FTPBox;
		public System.Windows.Forms.TextBox FTPPswd;
		public System.Windows.Forms.TextBox FTPPort;
		public System.Windows.Forms.TextBox FTPUser;
		private System.Windows.Forms.Label label6;
		public System.Windows.Forms.TextBox FTPIP;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.GroupBox RouterBox;
		public System.Windows.Forms.TextBox RouterMarker;
		public System.Windows.Forms.TextBox RouterPswd;
		public System.Windows.Forms.TextBox RouterPort;
		public System.Windows.Forms.TextBox RouterUser;
		private System.Windows.Forms.Label label1;
		public System.Windows.Forms.TextBox RouterIP;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		public System.Windows.Forms.RadioButton radioButtonRouter;
		private System.Windows.Forms.RadioButton radioButtonModem;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.GroupBox ModemBox1;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Button RefreshAddress;
		private System.Windows.Forms.ComboBox ModemIPs;
		private System.Windows.Forms.CheckBox AutoStart;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox FTPFile;
		private System.Windows.Forms.TextBox FTPDir;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// InitializeComponent must run first because it creates ModemIPs, which the next line
		/// binds to data.
		/// </summary>
		public SettingsCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Each bound item is an IPAddress and is shown in its ToString form. The saved
			// ModemIPIndex selects by position in this list, so it depends on the order the
			// resolver returns.
			ModemIPs.DataSource=GetAddresses();
		}

		public System.Net.IPAddress[] GetAddresses()
		{
			// Resolving this machine's own host name gives its local addresses. A resolution error
			// throws out of the constructor or out of the refresh click.
			IPHostEntry hent=Dns.Resolve(Dns.GetHostName());
			return hent.AddressList;
		}

		/// <summary>
		/// Loads every field from the configuration file in the startup folder. UsingRouter and
		/// AutoStart are parsed outside the try block, so a missing or non-boolean value throws to
		/// the caller.
		/// </summary>
		public void ReadCfg()
		{
			// Each GetEl result goes into its text box as returned, with no checks, so invalid
			// port or address text is only seen where the values are used.
			myConfig config=new myConfig(Application.StartupPath, SettingsParam.ParList);
			FTPIP.Text=config.GetEl("ftpIP");
			FTPUser.Text=config.GetEl("ftpUser");
			FTPPswd.Text=config.GetEl("ftpPass");
			FTPPort.Text=config.GetEl("ftpPort");
			FTPFile.Text=config.GetEl("ftpFile");
			FTPDir.Text=config.GetEl("ftpDir");
			RouterIP.Text=config.GetEl("RouterIP");
			RouterUser.Text=config.GetEl("RouterUser");
			RouterPswd.Text=config.GetEl("RouterPass");
			RouterPort.Text=config.GetEl("RouterPort");
			RouterMarker.Text=config.GetEl("RouterMark");
			try 
			{
				// A non-numeric or out-of-range stored index falls into the catch, which selects
				// the first address instead. This requires the list to hold at least one address.
				ModemIPs.SelectedIndex=Convert.ToInt32(config.GetEl("ModemIPIndex"));
			}
			catch
			{
				MessageBox.Show("Network Interface non found (index for Modem Ip out of range). Assuming first interface found");
				ModemIPs.SelectedIndex=0;
			}
			// Both buttons are set explicitly so that the panel enabling in
			// radioButtonRouter_CheckedChanged follows the loaded choice.
			radioButtonRouter.Checked=bool.Parse(config.GetEl("UsingRouter"));
			radioButtonModem.Checked=!(bool.Parse(config.GetEl("UsingRouter")));
			// If this value is missing or not a boolean, the exception is thrown after all the
			// earlier fields have been filled.
			AutoStart.Checked=bool.Parse(config.GetEl("AutoStart"));
			
		}

		/// <summary>
		/// Accepts only a single directory level with a leading and a trailing slash. "/mydir/"
		/// passes because the next '/' after index 0 is at index 6, which is Length-1. "//" passes
		/// because index 1 is Length-1. "/a/b/" fails because a '/' is found at index 2, not 4. "/"
		/// and "mydir/" fail.
		/// </summary>
		private bool CheckValues()
		{
			// An empty entry is refused first, because the FTPDir.Text[0] check below would throw
			// on an empty string.
			if (FTPDir.Text.Length<1) 
			{
				MessageBox.Show("You should enter a value ( // for root dir)");
				return false;
			}
			else if ( (FTPDir.Text[0]!='/') || (FTPDir.Text.IndexOf("/",1)!=FTPDir.Text.Length-1) )
			{
				MessageBox.Show("Only one level directory, formatted as /mydir/ ( // for root dir)");
				return false;
			}
			else
				return true;
                            

		}

		/// <summary>
		/// Returns false and writes nothing when the remote folder check fails.
		/// </summary>
		public bool WriteCfg()
		{

			
			if (CheckValues())
			{
				// These key names match the names ReadCfg passes to GetEl, so ReadCfg can load
				// what this method saves.
				ArrayList  ParamList=new ArrayList();
				ParamList.Add("ftpIP");
				ParamList.Add("ftpUser");
				ParamList.Add("ftpPass");
				ParamList.Add("ftpPort");
				ParamList.Add("ftpFile");
				ParamList.Add("ftpDir");
				ParamList.Add("RouterIP");	
				ParamList.Add("RouterUser");	
				ParamList.Add("RouterPass");
				ParamList.Add("RouterPort");			
				ParamList.Add("RouterMark");
				ParamList.Add("UsingRouter");	
				ParamList.Add("AutoStart");
				// The saved value is a position, not address text. For example, a saved "1"
				// selects the second address on the next load. If fewer than two addresses are
				// present then, the catch in ReadCfg selects index 0.
				ParamList.Add("ModemIPIndex");

				// Each value pairs with the key at the same position in ParamList, so both lists
				// must keep the same order.
				string [] ParamValue={
									  FTPIP.Text,
									  FTPUser.Text,
									  FTPPswd.Text,
									  FTPPort.Text,
									  FTPFile.Text,
									  FTPDir.Text,
									  RouterIP.Text,
									  RouterUser.Text,
									  RouterPswd.Text,
									  RouterPort.Text,
									  RouterMarker.Text,
									  radioButtonRouter.Checked.ToString(),
									  AutoStart.Checked.ToString(),
									  ModemIPs.SelectedIndex.ToString()
									 };  
    
				// The configuration is built from this local key list, not SettingsParam.ParList.
				// SetEl then receives all fourteen keys and values in a single call.
				myConfig config=new myConfig(Application.StartupPath, ParamList);
				config.SetEl(ParamList,ParamValue);
				return true;

			}
			else return false;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on an explicit Dispose, not during finalization.
			// The base call runs in both cases.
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
			this.FTPBox = new System.Windows.Forms.GroupBox();
			this.FTPPswd = new System.Windows.Forms.TextBox();
			this.FTPPort = new System.Windows.Forms.TextBox();
			this.FTPUser = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.FTPIP = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.RouterBox = new System.Windows.Forms.GroupBox();
			this.RouterMarker = new System.Windows.Forms.TextBox();
			this.RouterPswd = new System.Windows.Forms.TextBox();
			this.RouterPort = new System.Windows.Forms.TextBox();
			this.RouterUser = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.RouterIP = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.radioButtonRouter = new System.Windows.Forms.RadioButton();
			this.radioButtonModem = new System.Windows.Forms.RadioButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.ModemBox1 = new System.Windows.Forms.GroupBox();
			this.RefreshAddress = new System.Windows.Forms.Button();
			this.label10 = new System.Windows.Forms.Label();
			this.ModemIPs = new System.Windows.Forms.ComboBox();
			this.AutoStart = new System.Windows.Forms.CheckBox();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.FTPFile = new System.Windows.Forms.TextBox();
			this.FTPDir = new System.Windows.Forms.TextBox();
			this.FTPBox.SuspendLayout();
			this.RouterBox.SuspendLayout();
			this.panel1.SuspendLayout();
			this.ModemBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// FTPBox
			// 
			this.FTPBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.FTPDir,
																				 this.FTPFile,
																				 this.label12,
																				 this.label11,
																				 this.FTPPswd,
																				 this.FTPPort,
																				 this.FTPUser,
																				 this.label6,
																				 this.FTPIP,
																				 this.label7,
																				 this.label8,
																				 this.label9});
			this.FTPBox.Location = new System.Drawing.Point(16, 240);
			this.FTPBox.Name = "FTPBox";
			this.FTPBox.Size = new System.Drawing.Size(480, 80);
			this.FTPBox.TabIndex = 16;
			this.FTPBox.TabStop = false;
			this.FTPBox.Text = "FTP Server";
			// 
			// FTPPswd
			// 
			this.FTPPswd.Location = new System.Drawing.Point(248, 40);
			this.FTPPswd.Name = "FTPPswd";
			this.FTPPswd.PasswordChar = '*';
			this.FTPPswd.Size = new System.Drawing.Size(64, 20);
			this.FTPPswd.TabIndex = 12;
			this.FTPPswd.Text = "";
			// 
			// FTPPort
			// 
			this.FTPPort.Location = new System.Drawing.Point(88, 40);
			this.FTPPort.Name = "FTPPort";
			this.FTPPort.Size = new System.Drawing.Size(64, 20);
			this.FTPPort.TabIndex = 7;
			this.FTPPort.Text = "21";
			// 
			// FTPUser
			// 
			this.FTPUser.Location = new System.Drawing.Point(168, 40);
			this.FTPUser.Name = "FTPUser";
			this.FTPUser.Size = new System.Drawing.Size(64, 20);
			this.FTPUser.TabIndex = 11;
			this.FTPUser.Text = "";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(64, 16);
			this.label6.TabIndex = 6;
			this.label6.Text = "IP/name";
			// 
			// FTPIP
			// 
			this.FTPIP.Location = new System.Drawing.Point(8, 40);
			this.FTPIP.Name = "FTPIP";
			this.FTPIP.Size = new System.Drawing.Size(64, 20);
			this.FTPIP.TabIndex = 5;
			this.FTPIP.Text = "";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(88, 24);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(64, 16);
			this.label7.TabIndex = 8;
			this.label7.Text = "Port";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(168, 24);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(64, 16);
			this.label8.TabIndex = 9;
			this.label8.Text = "User";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(248, 24);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(64, 16);
			this.label9.TabIndex = 10;
			this.label9.Text = "Pswd";
			// 
			// RouterBox
			// 
			this.RouterBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.RouterMarker,
																					this.RouterPswd,
																					this.RouterPort,
																					this.RouterUser,
																					this.label1,
																					this.RouterIP,
																					this.label2,
																					this.label3,
																					this.label4,
																					this.label5});
			this.RouterBox.Location = new System.Drawing.Point(16, 48);
			this.RouterBox.Name = "RouterBox";
			this.RouterBox.Size = new System.Drawing.Size(224, 160);
			this.RouterBox.TabIndex = 15;
			this.RouterBox.TabStop = false;
			this.RouterBox.Text = "Router";
			// 
			// RouterMarker
			// 
			this.RouterMarker.Location = new System.Drawing.Point(40, 128);
			this.RouterMarker.Name = "RouterMarker";
			this.RouterMarker.Size = new System.Drawing.Size(152, 20);
			this.RouterMarker.TabIndex = 13;
			this.RouterMarker.Text = "";
			// 
			// RouterPswd
			// 
			this.RouterPswd.Location = new System.Drawing.Point(128, 80);
			this.RouterPswd.Name = "RouterPswd";
			this.RouterPswd.PasswordChar = '*';
			this.RouterPswd.Size = new System.Drawing.Size(64, 20);
			this.RouterPswd.TabIndex = 12;
			this.RouterPswd.Text = "";
			// 
			// RouterPort
			// 
			this.RouterPort.Location = new System.Drawing.Point(160, 40);
			this.RouterPort.Name = "RouterPort";
			this.RouterPort.Size = new System.Drawing.Size(32, 20);
			this.RouterPort.TabIndex = 7;
			this.RouterPort.Text = "80";
			// 
			// RouterUser
			// 
			this.RouterUser.Location = new System.Drawing.Point(40, 80);
			this.RouterUser.Name = "RouterUser";
			this.RouterUser.Size = new System.Drawing.Size(64, 20);
			this.RouterUser.TabIndex = 11;
			this.RouterUser.Text = "admin";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(40, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 6;
			this.label1.Text = "Page";
			// 
			// RouterIP
			// 
			this.RouterIP.Location = new System.Drawing.Point(40, 40);
			this.RouterIP.Name = "RouterIP";
			this.RouterIP.Size = new System.Drawing.Size(96, 20);
			this.RouterIP.TabIndex = 5;
			this.RouterIP.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(160, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(32, 16);
			this.label2.TabIndex = 8;
			this.label2.Text = "Port";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(40, 64);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.TabIndex = 9;
			this.label3.Text = "User";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(128, 64);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(64, 16);
			this.label4.TabIndex = 10;
			this.label4.Text = "Pswd";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(40, 112);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(100, 16);
			this.label5.TabIndex = 14;
			this.label5.Text = "Marker";
			// 
			// radioButtonRouter
			// 
			this.radioButtonRouter.Checked = true;
			this.radioButtonRouter.Name = "radioButtonRouter";
			this.radioButtonRouter.TabIndex = 17;
			this.radioButtonRouter.TabStop = true;
			this.radioButtonRouter.Text = "Router";
			this.radioButtonRouter.CheckedChanged += new System.EventHandler(this.radioButtonRouter_CheckedChanged);
			// 
			// radioButtonModem
			// 
			this.radioButtonModem.Location = new System.Drawing.Point(192, 0);
			this.radioButtonModem.Name = "radioButtonModem";
			this.radioButtonModem.TabIndex = 18;
			this.radioButtonModem.Text = "Modem";
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.radioButtonRouter,
																				 this.radioButtonModem});
			this.panel1.Location = new System.Drawing.Point(24, 8);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(296, 24);
			this.panel1.TabIndex = 19;
			// 
			// ModemBox1
			// 
			this.ModemBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.RefreshAddress,
																					this.label10,
																					this.ModemIPs});
			this.ModemBox1.Enabled = false;
			this.ModemBox1.Location = new System.Drawing.Point(272, 48);
			this.ModemBox1.Name = "ModemBox1";
			this.ModemBox1.Size = new System.Drawing.Size(224, 160);
			this.ModemBox1.TabIndex = 20;
			this.ModemBox1.TabStop = false;
			this.ModemBox1.Text = "Modem";
			// 
			// RefreshAddress
			// 
			this.RefreshAddress.Location = new System.Drawing.Point(144, 128);
			this.RefreshAddress.Name = "RefreshAddress";
			this.RefreshAddress.Size = new System.Drawing.Size(64, 23);
			this.RefreshAddress.TabIndex = 2;
			this.RefreshAddress.Text = "Refresh";
			this.RefreshAddress.Click += new System.EventHandler(this.RefreshAddress_Click);
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(16, 16);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(192, 80);
			this.label10.TabIndex = 1;
			this.label10.Text = "If you are connected with a modem, or if you have a network adapter with an IP ad" +
				"dress valid for the network you want to be reachable from, select the IP you wa" +
				"nt to use";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ModemIPs
			// 
			this.ModemIPs.Location = new System.Drawing.Point(16, 128);
			this.ModemIPs.Name = "ModemIPs";
			this.ModemIPs.Size = new System.Drawing.Size(121, 21);
			this.ModemIPs.TabIndex = 0;
			this.ModemIPs.Text = "IPList";
			// 
			// AutoStart
			// 
			this.AutoStart.Location = new System.Drawing.Point(320, 8);
			this.AutoStart.Name = "AutoStart";
			this.AutoStart.Size = new System.Drawing.Size(88, 24);
			this.AutoStart.TabIndex = 21;
			this.AutoStart.Text = "AutoStart";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(328, 24);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(56, 16);
			this.label11.TabIndex = 13;
			this.label11.Text = "File name";
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(408, 24);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(64, 16);
			this.label12.TabIndex = 14;
			this.label12.Text = "Remote Dir";
			// 
			// FTPFile
			// 
			this.FTPFile.Location = new System.Drawing.Point(328, 40);
			this.FTPFile.Name = "FTPFile";
			this.FTPFile.Size = new System.Drawing.Size(64, 20);
			this.FTPFile.TabIndex = 15;
			this.FTPFile.Text = "";
			// 
			// FTPDir
			// 
			this.FTPDir.Location = new System.Drawing.Point(408, 40);
			this.FTPDir.Name = "FTPDir";
			this.FTPDir.Size = new System.Drawing.Size(64, 20);
			this.FTPDir.TabIndex = 16;
			this.FTPDir.Text = "textBox1";
			// 
			// SettingsCtrl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.AutoStart,
																		  this.ModemBox1,
																		  this.panel1,
																		  this.FTPBox,
																		  this.RouterBox});
			this.Name = "SettingsCtrl";
			this.Size = new System.Drawing.Size(504, 328);
			this.Load += new System.EventHandler(this.SettingsCtrl_Load);
			this.FTPBox.ResumeLayout(false);
			this.RouterBox.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ModemBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The handler is attached to Load in InitializeComponent but is empty, so stored values
		/// appear only when ReadCfg is called.
		/// </summary>
		private void SettingsCtrl_Load(object sender, System.EventArgs e)
		{
	
		}

		/// <summary>
		/// Flips the modem box on each change and gives the router box the opposite state. This
		/// stays correct only while ModemBox1 starts disabled with the router button checked, as
		/// set in InitializeComponent.
		/// </summary>
		private void radioButtonRouter_CheckedChanged(object sender, System.EventArgs e)
		{
		
			this.ModemBox1.Enabled=!this.ModemBox1.Enabled;
			// This line reads the modem box state that was just set, so the two boxes always end
			// in opposite states.
			this.RouterBox.Enabled=!this.ModemBox1.Enabled;
		
		}
		/// <summary>
		/// Requires an address to be selected in the list.
		/// </summary>
		public string ModemIP
		{
			get
			{
				// The selected item is the bound IPAddress, so the result is that address's
				// standard text form.
				return ModemIPs.SelectedItem.ToString();
			}
		}

		/// <summary>
		/// Re-reading the host addresses rebinds the list, so the earlier selection may not be
		/// kept.
		/// </summary>
		private void RefreshAddress_Click(object sender, System.EventArgs e)
		{
			this.ModemIPs.DataSource=GetAddresses();
		}

	}
}
