/*
 * Watches the address reported by a router page or by the local host's DNS entries and, when it
 * changes, uploads a page built from a template to an FTP server. The constructor reads the
 * settings file, builds a WebClient and an FtpClient from it in InitializeAll, and may start a
 * loop on its own thread. Each pass of that loop reads the address, uploads when it differs from
 * the previous pass, adds a row to the list box and sleeps for the interval typed in the window.
 * The thread reaches controls only through Invoke. Start and the settings dialog rebuild the
 * clients before starting a new thread, and Stop aborts the current one.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Threading;

using System.Text;
using System.Resources;

namespace HTTPReader
{
	/// <summary>
	/// Descrizione di riepilogo per Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBox2;
		/// <summary>
		/// Variabile di progettazione necessaria.
		/// </summary>
		private System.ComponentModel.IContainer components;

		// HTTP Services //
		private System.Net.WebClient WC;

		// FTP VARs //
		private FTPService.FtpClient FC;
	private System.Threading.Thread Polling;
	private string FTPUserS;
	private string FTPPswdS;
	private string FTPUrlS;
	private string FTPPortS;
	private string FTPFileS;
	private string FTPDirS;
	private string RouterUserS;
	private string RouterPswdS;
	private string RouterUrlS;
	private string RouterPortS;
	/// <summary>
	/// Text on the router page that comes right before the address; GetIPFromRouter reads the 15
	/// characters after it.
	/// </summary>
	private string RouterMarkS;
	/// <summary>
	/// Position, as text, in the local host's address list used by GetIPFromModem, for example "1"
	/// for the second entry.
	/// </summary>
	private string ModemIPIndexS;
	private System.Windows.Forms.NotifyIcon notifyIcon1;
	private System.Windows.Forms.Button CloseButton;
	private System.Windows.Forms.Button HideButton;
	private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Button StartButton;
		private System.Windows.Forms.Button StopButton;
	private bool Running;
	private bool UsingRouter;
	private bool AutoStart;
	private System.Windows.Forms.TextBox PollingInterval;
	private System.Windows.Forms.Label label10;
	private System.Windows.Forms.MainMenu mainMenu1;
	private System.Windows.Forms.MenuItem menuItem1;
	private System.Windows.Forms.MenuItem menuItem3;
	private System.Windows.Forms.MenuItem menuItem4;
	private System.Windows.Forms.MenuItem menuSettingsSave;
	private System.Windows.Forms.MenuItem menuSettingsChange;

	// The polling thread hands its changes to the window's controls to the window's thread
	// through these and Invoke.
	private delegate int AddRow(object row);
	private delegate void SetText(string text);
	
		public Form1()
		{
			//
			// Necessario per il supporto di Progettazione Windows Form
			//
			InitializeComponent();
			UsingRouter=true;
			AutoStart=true;

			// ReadCfg must come first, because InitializeAll builds the router address and both
			// credentials from the fields it fills.
			ReadCfg();
			InitializeAll();
			// Invoke needs the window's handle, which the polling thread may use before Run shows it.
			CreateHandle();
			if (AutoStart) PollingThreadStart();
		}

		/// <summary>
		/// Pulire le risorse in uso.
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

		#region Codice generato da Progettazione Windows Form
		/// <summary>
		/// Metodo necessario per il supporto della finestra di progettazione. Non modificare
		/// il contenuto del metodo con l'editor di codice.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.CloseButton = new System.Windows.Forms.Button();
			this.HideButton = new System.Windows.Forms.Button();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.StartButton = new System.Windows.Forms.Button();
			this.StopButton = new System.Windows.Forms.Button();
			this.PollingInterval = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuSettingsChange = new System.Windows.Forms.MenuItem();
			this.menuSettingsSave = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(24, 328);
			this.textBox2.Multiline = true;
			this.textBox2.Name = "textBox2";
			this.textBox2.ReadOnly = true;
			this.textBox2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox2.Size = new System.Drawing.Size(424, 120);
			this.textBox2.TabIndex = 1;
			this.textBox2.Text = "Status...";
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "Rivo\'s Dynamic Server";
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDown);
			this.notifyIcon1.Click += new System.EventHandler(this.IconClick);
			// 
			// CloseButton
			// 
			this.CloseButton.Location = new System.Drawing.Point(472, 24);
			this.CloseButton.Name = "CloseButton";
			this.CloseButton.TabIndex = 2;
			this.CloseButton.Text = "Close";
			this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
			// 
			// HideButton
			// 
			this.HideButton.Location = new System.Drawing.Point(576, 24);
			this.HideButton.Name = "HideButton";
			this.HideButton.TabIndex = 3;
			this.HideButton.Text = "Hide";
			this.HideButton.Click += new System.EventHandler(this.HideButton_Click);
			// 
			// listBox1
			// 
			this.listBox1.Font = new System.Drawing.Font("Monotype.com", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.listBox1.ItemHeight = 12;
			this.listBox1.Location = new System.Drawing.Point(24, 16);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(424, 292);
			this.listBox1.TabIndex = 4;
			// 
			// StartButton
			// 
			this.StartButton.Location = new System.Drawing.Point(472, 424);
			this.StartButton.Name = "StartButton";
			this.StartButton.TabIndex = 15;
			this.StartButton.Text = "Start";
			this.StartButton.Click += new System.EventHandler(this.StartButton_Click);
			// 
			// StopButton
			// 
			this.StopButton.Enabled = false;
			this.StopButton.Location = new System.Drawing.Point(576, 424);
			this.StopButton.Name = "StopButton";
			this.StopButton.TabIndex = 16;
			this.StopButton.Text = "Stop";
			this.StopButton.Click += new System.EventHandler(this.StopButton_Click);
			// 
			// PollingInterval
			// 
			this.PollingInterval.Location = new System.Drawing.Point(592, 376);
			this.PollingInterval.Name = "PollingInterval";
			this.PollingInterval.Size = new System.Drawing.Size(40, 20);
			this.PollingInterval.TabIndex = 17;
			this.PollingInterval.Text = "50";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(480, 376);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(100, 24);
			this.label10.TabIndex = 18;
			this.label10.Text = "Polling Interval (s)";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem1,
																					  this.menuItem3});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuSettingsChange,
																					  this.menuSettingsSave});
			this.menuItem1.Text = "Settings";
			// 
			// menuSettingsChange
			// 
			this.menuSettingsChange.Index = 0;
			this.menuSettingsChange.Text = "Change";
			this.menuSettingsChange.Click += new System.EventHandler(this.menuSettingsChange_Click);
			// 
			// menuSettingsSave
			// 
			this.menuSettingsSave.Index = 1;
			this.menuSettingsSave.Text = "Save";
			this.menuSettingsSave.Click += new System.EventHandler(this.menuSettingsSave_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem4});
			this.menuItem3.Text = "?";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 0;
			this.menuItem4.Text = "Help";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(674, 464);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label10,
																		  this.PollingInterval,
																		  this.StopButton,
																		  this.StartButton,
																		  this.listBox1,
																		  this.HideButton,
																		  this.CloseButton,
																		  this.textBox2});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = "Rivo\'s Dynamic IP";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Punto di ingresso principale dell'applicazione.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		private void ReadCfg()
		{
			ConfigLib.Config.myConfig cfg=new ConfigLib.Config.myConfig(Application.StartupPath,HTTPReaderSettingsLib.SettingsParam.ParList);
			
			FTPUrlS=cfg.GetEl("ftpIP");
			FTPUserS=cfg.GetEl("ftpUser");
			FTPPswdS=cfg.GetEl("ftpPass");
			FTPPortS=cfg.GetEl("ftpPort");
			FTPFileS=cfg.GetEl("ftpFile");
			FTPDirS=cfg.GetEl("ftpDir");
			RouterUrlS=cfg.GetEl("RouterIP");
			RouterUserS=cfg.GetEl("RouterUser");
			RouterPswdS=cfg.GetEl("RouterPass");
			RouterPortS=cfg.GetEl("RouterPort");			
			RouterMarkS=cfg.GetEl("RouterMark");
			ModemIPIndexS=cfg.GetEl("ModemIPIndex");
			// Boolean.Parse throws on anything but true or false, in any case, so a bad value
			// stops the window from being built.
			UsingRouter=Boolean.Parse(cfg.GetEl("UsingRouter"));
			AutoStart=Boolean.Parse(cfg.GetEl("AutoStart"));			
		}
		
		// Helper methods //		

		
		private void InitializeAll() 
		{
			Text="Rivo's Dynamic Server - Running";
			// The icons and WebClient of an earlier start are released before they are replaced.
			if (WC!=null)
			{
				WC.Dispose();
				notifyIcon1.Icon.Dispose();
				Icon.Dispose();
			}
			notifyIcon1.Icon=new System.Drawing.Icon(Application.StartupPath+"\\router.ico");
			this.Icon=new System.Drawing.Icon(Application.StartupPath+"\\router.ico");
			Running=true;
		
			NetworkCredential netCred =new NetworkCredential(RouterUserS,RouterPswdS);
			NetworkCredential netCred2=new NetworkCredential(FTPUserS,FTPPswdS);
				
			CredentialCache mCCRouter=new CredentialCache();
			// WebClient picks the entry whose address prefix matches the request, so downloads of
			// RouterPage send the router user and password with Basic authentication.
			mCCRouter.Add(new Uri(RouterPage()), "Basic", netCred);
			mCCRouter.Add(new Uri("ftp://" + FTPUrlS), "Basic", netCred2);

			WC=new WebClient();
			WC.Credentials=mCCRouter;
			// Host and port are joined as "host:port"; the FtpClient gets its own user and
			// password and does not use WC's credentials.
			FC=new FTPService.FtpClient(FTPUrlS+":"+FTPPortS,FTPUserS ,FTPPswdS);
			textBox2.Text="";
			listBox1.Items.Clear();

			// Header for the rows PollingThread adds; their date, time, address, log and status
			// columns line up under it.
			listBox1.Items.Add("  Date\t       Time         IP           Changed");
		}

		/// <summary>
		/// The router page's address, RouterPortS put after the host part of RouterUrlS.
		/// </summary>
		private string RouterPage()
		{
			return "http://" + RouterUrlS.Insert((RouterUrlS+"/").IndexOf("/"),":"+RouterPortS);
		}

		private string GetIPFromRouter() 
		{
			string pagedata="";
			string ip="";
			string ip2="";

			try{ 
					
				pagedata=System.Text.Encoding.UTF8.GetString(WC.DownloadData(RouterPage()));

				string mark=RouterMarkS;
				int index=pagedata.IndexOf(mark);
				// A page without the marker holds no address.
				if (index<0) throw new FormatException(mark);
				ip2=pagedata.Substring(index+mark.Length,15);
				int len=0;

				len=ip2.IndexOf("<");
				ip=ip2;
				// The text before the first '<', or all 15 characters when there is none, must
				// parse as an address; anything else throws into the catch below.
				if (len>0)
				{
					IPAddress.Parse(ip2.Remove(len,15-len));
					ip=ip2.Remove(len,15-len);
				}
				else
					IPAddress.Parse(ip2);

			}
			catch
			{
				// ip2 is still empty here if the download or the marker search failed. The window
				// is shown, and "Invalid" is the value PollingThread checks for.
				Invoke(new AddRow(listBox1.Items.Add),new object[]{System.DateTime.Now.ToShortDateString() + " - " + System.DateTime.Now.ToLongTimeString() + " - " + "Stringa non valida ("+ip2+")"});
				Invoke(new EventHandler(IconClick),new object[]{this,EventArgs.Empty});
				ip="Invalid";
			}
			return ip;
		}

		/// <summary>
		/// Writes the template with the address substituted to a file in the temp folder, uploads
		/// it into FTPDirS, then deletes the local copy. Returns false and shows the window on any
		/// exception.
		/// </summary>
		private bool UpdateFTP(string cleanIP) 
		{
			string myhtml;
			string ftpurl;
			string httpurl;

			try 
			{
				myhtml="<br><br>Aggiornato l'ultima volta: " 
					+ System.DateTime.Now.ToLongDateString() + "<br>"
					+ " Alle " + System.DateTime.Now.ToLongTimeString();

				

				ftpurl="<br><a " + "href=ftp://" + cleanIP+":2121" + ">"
					+ " Ftp Server" + "</a><br>" ;
				httpurl="<a " + "href=http://" + cleanIP +":8080" + ">"
					+ " Http Server" + "</a><br>";
				
				StreamReader readme=new StreamReader(Application.StartupPath +"/template.txt");
				string inp=readme.ReadToEnd();
				readme.Close();

				StreamWriter writer=new StreamWriter(Path.GetTempPath() +FTPFileS);
				// Every copy of the placeholder in the template becomes the address; the uploaded
				// file is this temporary copy named FTPFileS.
				writer.Write(inp.Replace("XXX.XXX.XXX.XXX",cleanIP));
				writer.Close();

				FC.Login();
				// The directory is created when missing, so the first upload to a new server still
				// lands in FTPDirS.
				if (!FC.ExistDir(FTPDirS))
					FC.MakeDir(FTPDirS);
				FC.ChangeDir(FTPDirS);
				FC.Upload(Path.GetTempPath() +FTPFileS);
				FC.Close();

				File.Delete(Path.GetTempPath()+FTPFileS);
				return true;
			} 
			catch(Exception E) 
			{
			
				Invoke(new MethodInvoker(textBox2.Clear));
				Invoke(new SetText(textBox2.AppendText),new object[]{E.Message});

				Invoke(new EventHandler(IconClick),new object[]{this,EventArgs.Empty});
				// A local copy left by a failed upload is removed too.
				File.Delete(Path.GetTempPath()+FTPFileS);
				return false;
			}
	
		}

		// Polling Thread //

		private void PollingThread() 
		{
			// Starting empty makes the first valid address differ from oldip, so every new thread
			// uploads on its first pass. After a failed read cleanIP holds "Invalid", so the next
			// valid address is uploaded again.
			string cleanIP="";
			int intPolling;
			string log="YES";
			string status="FAIL";
			while (true)
			{ 
				string oldip=cleanIP;
			
				if (UsingRouter==true)
					cleanIP=GetIPFromRouter();
				else
					cleanIP=GetIPFromModem();
							
				// log is "YES" when an upload was tried this pass, "NO" when the address is
				// unchanged and "N/A" when it could not be read. status is set only on upload or
				// failure, so an unchanged pass repeats the last one.
				if (cleanIP!="Invalid")
				{ 
					log="NO";
					if (oldip!=cleanIP) 
					{
						try 
						{
							log="YES";
							if (UpdateFTP(cleanIP))
								status="OK"; else status="FAIL";
						}
						catch 
						{
							status="FAIL";
							log="YES";
							Invoke(new EventHandler(IconClick),new object[]{this,EventArgs.Empty});
						}
					}
				}
				else	
				{
					status="FAIL";
					log="N/A";
				} 
					
				
				Invoke(new AddRow(listBox1.Items.Add),new object[]{System.DateTime.Now.ToShortDateString() + " - " + System.DateTime.Now.ToLongTimeString() + 
					" - " + cleanIP.PadRight(15,' ') +" - " + log.PadLeft(3,' ') + (" - " + status).PadLeft(5,' ')});					

				// Falls back to 50 seconds when the text box does not hold a whole number of seconds
				// from 0 to 2147483. The box is read each pass, so an edit takes effect after the
				// current sleep.
				intPolling=1000*50;
				try
				{ intPolling=checked((int)Convert.ToUInt32(PollingInterval.Text)*1000); } 
				catch
				{ Invoke(new SetText(textBox2.AppendText),new object[]{"PollingInterval is not valid"}); }
				Thread.Sleep(intPolling);
			}
		}		

		// read Ip from modem
	
		private string GetIPFromModem() 
		{
			try 
			{
				// The host's own name is resolved, and ModemIPIndexS chooses an entry. A
				// non-number or an index past the end of the list returns "Invalid" like a failed
				// router read.
				IPHostEntry iphe=Dns.Resolve(Dns.GetHostName());

				int index=Convert.ToInt32(ModemIPIndexS);
				return iphe.AddressList[index].ToString();
			} 
			catch 
			{
				return "Invalid";
			}
		}

		// Mask the handling of the thread

		private void PollingThreadStart() 
		{
			StartButton.Enabled=false;
			StopButton.Enabled=true;

			// Each start makes a new thread and replaces Polling; it is not a background thread,
			// so it keeps the process alive until aborted.
			ThreadStart Pollingstart = new ThreadStart(PollingThread);
			Polling=new Thread(Pollingstart);
			Polling.Name="PollingThread";
			Polling.Start();
		}

		private void PollingThreadStop() 
		{
			// Abort ends the thread at whatever step it is in, a sleep or an upload alike.
			if (Polling!=null)
				Polling.Abort();
		}
		/// <summary>
		/// Handles clicks on the tray icon, and the polling thread calls it through Invoke to bring
		/// the window back after an error.
		/// </summary>
		public void IconClick(Object sender, EventArgs e)
		{
			Show();
			WindowState=FormWindowState.Normal;
		
		}

		// Events //

		private void CloseButton_Click(object sender, System.EventArgs e)
		{
			// The polling thread is stopped first because it would keep the process running after
			// the window closes.
			if (Polling!=null)
				Polling.Abort();
			this.Close();
		}

		private void HideButton_Click(object sender, System.EventArgs e)
		{
				WindowState=FormWindowState.Minimized;
				// With the window hidden only the tray icon is left, and clicking it runs
				// IconClick.
				Visible=false;
		}

		private void StartButton_Click(object sender, System.EventArgs e)
		{
			StartButton.Enabled=false;
			StopButton.Enabled=true;
			Text="Rivo's Dynamic Server - Running";
			// InitializeAll rebuilds the clients from the current fields and clears the list
			// before the new thread uses them.
			InitializeAll();
			PollingThreadStart();
		}

		private void StopButton_Click(object sender, System.EventArgs e)
		{
			StopButton.Enabled=false;
			StartButton.Enabled=true;
			Text="Rivo's Dynamic Server - Stopped";
			Running=false;
			PollingThreadStop();
		}

		/// <summary>
		/// Writes the settings in use, in the order of SettingsParam.ParList, as ReadCfg reads them.
		/// </summary>
		private void menuSettingsSave_Click(object sender, System.EventArgs e)
		{
			ConfigLib.Config.myConfig cfg=new ConfigLib.Config.myConfig(Application.StartupPath,HTTPReaderSettingsLib.SettingsParam.ParList);
			string [] values={FTPUrlS,FTPUserS,FTPPswdS,FTPPortS,FTPFileS,FTPDirS,RouterUrlS,RouterUserS,
								 RouterPswdS,RouterPortS,RouterMarkS,ModemIPIndexS,UsingRouter.ToString(),AutoStart.ToString()};
			cfg.SetEl(HTTPReaderSettingsLib.SettingsParam.ParList,values);
		}

		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			string filename=Application.StartupPath + "\\help\\help.htm";
			try
			{ 
				Help.ShowHelp(this,filename); 
			}		
			catch 		
			{
				MessageBox.Show("Help non trovato in "+ filename);
			}
		}

		private void notifyIcon1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		private void menuSettingsChange_Click(object sender, System.EventArgs e)
		{
			FormSettings fs=new FormSettings();

			fs.ShowInTaskbar=false;
			fs.FormBorderStyle=FormBorderStyle.FixedSingle;

			
			// ShowDialog blocks until the dialog closes. The loop is then stopped, the file the
			// dialog writes is read again and polling restarts, whether or not Ok saved anything.
			fs.ShowDialog();
			StopButton_Click(sender,e);
			ReadCfg();
			StartButton_Click(sender,e);

		}
	}
}
