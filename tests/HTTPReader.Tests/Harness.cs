using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ConfigLib.Config;
using HTTPReader;
using HTTPReaderSettingsLib;
using Xunit;

/// <summary>
/// The program reads its files from Application.StartupPath, which under the test host is the
/// host's folder: the shipped files are copied there for the run. Starts the FTP server and the
/// router stand-in on 127.0.0.1.
/// </summary>
public class Program : IDisposable
{
	public static string Folder = Application.StartupPath;
	public string FtpRoot = Path.Combine(Path.GetTempPath(), "httpreader-ftp-" + Guid.NewGuid());
	public string PageFile = Path.GetTempFileName();
	public int FtpPort = FreePort(), RouterPort = FreePort();
	Process ftp, router;

	public Program()
	{
		foreach (string name in new string[] { "router.ico", "template.txt" })
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(Folder, name), true);
		Directory.CreateDirectory(FtpRoot);
		ftp = Run("-m pyftpdlib -i 127.0.0.1 -p " + FtpPort + " -w -u user -P pass -d " + FtpRoot);
		router = Run(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "router.py") + " " + RouterPort + " admin admin " + PageFile);
		Wait(() => Listening(FtpPort) && Listening(RouterPort), 20);
	}

	public void Dispose()
	{
		ftp.Kill();
		router.Kill();
		Directory.Delete(FtpRoot, true);
		File.Delete(PageFile);
		foreach (string name in new string[] { "router.ico", "template.txt", "settings.cfg" })
			File.Delete(Path.Combine(Folder, name));
	}

	static Process Run(string arguments)
	{
		ProcessStartInfo info = new ProcessStartInfo("/usr/bin/python3", arguments);
		info.UseShellExecute = false;
		return Process.Start(info);
	}

	static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	static bool Listening(int port)
	{
		try { new TcpClient("127.0.0.1", port).Close(); return true; }
		catch (SocketException) { return false; }
	}

	/// <summary>The router page: the marker followed by text.</summary>
	public void Page(string afterMarker)
	{
		File.WriteAllText(PageFile, "<html><body><p>WAN:" + afterMarker + "</p></body></html>");
	}

	/// <summary>Writes a full settings file: these servers, then "key=value" overrides.</summary>
	public void Settings(params string[] overrides)
	{
		Hashtable values = new Hashtable();
		values["ftpIP"] = "127.0.0.1"; values["ftpUser"] = "user"; values["ftpPass"] = "pass";
		values["ftpPort"] = FtpPort.ToString(); values["ftpFile"] = "index.htm"; values["ftpDir"] = "/pub/";
		values["RouterIP"] = "127.0.0.1"; values["RouterUser"] = "admin"; values["RouterPass"] = "admin";
		values["RouterPort"] = RouterPort.ToString(); values["RouterMark"] = "WAN:"; values["ModemIPIndex"] = "0";
		values["UsingRouter"] = "True"; values["AutoStart"] = "False";
		foreach (string pair in overrides)
			values[pair.Substring(0, pair.IndexOf('='))] = pair.Substring(pair.IndexOf('=') + 1);
		ArrayList keys = SettingsParam.ParList;
		string[] list = new string[keys.Count];
		for (int i = 0; i < keys.Count; i++)
			list[i] = (string)values[keys[i]];
		new myConfig(Folder, keys).SetEl(keys, list);
	}

	public static string Stored(string key)
	{
		return new myConfig(Folder, SettingsParam.ParList).GetEl(key);
	}

	/// <summary>Form1 as Main builds it, shown, polling every second once started.</summary>
	public static Form1 Open()
	{
		Form1 form = new Form1();
		form.Show();
		Get<TextBox>(form, "PollingInterval").Text = "1";
		return form;
	}

	public static T Get<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
	}

	/// <summary>Calls an event handler of the form as its control would.</summary>
	public static void Click(object target, string handler)
	{
		target.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(target, new object[] { null, EventArgs.Empty });
	}

	public static string[] Rows(Form1 form)
	{
		ListBox list = Get<ListBox>(form, "listBox1");
		ArrayList rows = new ArrayList();
		for (int i = 0; i < list.Items.Count; i++)
			rows.Add(list.Items[i]);
		return (string[])rows.ToArray(typeof(string));
	}

	/// <summary>Waits for the log to hold count rows and returns the last one.</summary>
	public static string Row(Form1 form, int count)
	{
		Wait(() => Rows(form).Length >= count, 20);
		return Rows(form)[count - 1];
	}

	/// <summary>Waits for the last row of the log to end with end.</summary>
	public static void LastRow(Form1 form, string end)
	{
		Wait(() => Rows(form)[Rows(form).Length - 1].EndsWith(end), 10);
	}

	public static void Wait(Func<bool> done, int seconds)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!done())
		{
			Assert.True(DateTime.Now < end, "timed out");
			Application.DoEvents();
			Thread.Sleep(100);
		}
	}

	/// <summary>Hands the next modal dialog to act, from a timer of this thread's loop.</summary>
	public static void OnDialog(Action<Form> act)
	{
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 200;
		timer.Tick += delegate
		{
			foreach (Form form in Application.OpenForms)
				if (form.Modal)
				{
					timer.Dispose();
					act(form);
					return;
				}
		};
		timer.Start();
	}
}

[CollectionDefinition("Program")]
public class ProgramCollection : ICollectionFixture<Program> { }
