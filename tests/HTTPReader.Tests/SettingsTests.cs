/*
 * Checks the settings dialog and the form's settings menu items against settings.cfg in the
 * program folder, which the fixture rewrites at the start of each test. A modal dialog blocks the
 * handler that opens it, so OnDialog is armed first and does its work from a timer tick inside the
 * modal loop. The flags it captures are asserted only after the handler returns.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using HTTPReader;
using HTTPReaderSettingsLib;
using Xunit;

[Collection("Program")]
public class SettingsTests
{
	Program program;

	public SettingsTests(Program program)
	{
		this.program = program;
	}

	[Fact]
	public void ChangeSavesTheDialogAndPollingRestartsWithIt()
	{
		program.Settings("ftpFile=old.htm");
		program.Page("198.51.100.7</p>");
		Form1 form = Program.Open();
		string shown = null;
		bool modemSwitches = false, routerSwitchesBack = false, closedByOk = false;
		Program.OnDialog(delegate(Form dialog)
		{
			SettingsCtrl ctrl = ((FormSettings)dialog).settingsCtrl1;
			// Captured to check that the fields are loaded from the file, which holds the
			// fixture's own ports.
			shown = ctrl.FTPIP.Text + ":" + ctrl.FTPPort.Text + " " + ctrl.RouterPort.Text;
			Program.Get<RadioButton>(ctrl, "radioButtonModem").PerformClick();
			// Each radio button enables its own group box and disables the other.
			modemSwitches = Program.Get<GroupBox>(ctrl, "ModemBox1").Enabled && !Program.Get<GroupBox>(ctrl, "RouterBox").Enabled;
			ctrl.radioButtonRouter.PerformClick();
			routerSwitchesBack = !Program.Get<GroupBox>(ctrl, "ModemBox1").Enabled && Program.Get<GroupBox>(ctrl, "RouterBox").Enabled;
			Program.Click(ctrl, "RefreshAddress_Click");
			Program.Get<TextBox>(ctrl, "FTPDir").Text = "/changed/";
			Program.Get<TextBox>(ctrl, "FTPFile").Text = "new.htm";
			Program.Click(dialog, "OkButton_Click");
			closedByOk = !dialog.Visible;
			// Closing makes sure the modal loop ends, so the menu handler returns.
			dialog.Close();
		});
		Program.Click(form, "menuSettingsChange_Click");
		Assert.Equal("127.0.0.1:" + program.FtpPort + " " + program.RouterPort, shown);
		Assert.True(modemSwitches);
		Assert.True(routerSwitchesBack);
		Assert.True(closedByOk);
		Assert.Equal("/changed/", Program.Stored("ftpDir"));
		// Values the dialog did not change are written back unchanged.
		Assert.Equal("0", Program.Stored("ModemIPIndex"));
		// The form was never started, so these rows come from polling that restarted with the new
		// folder and file.
		Assert.EndsWith("198.51.100.7    - YES - OK", Program.Row(form, 2));
		Assert.True(File.Exists(Path.Combine(program.FtpRoot, "changed/new.htm")));
		Program.Click(form, "CloseButton_Click");
	}

	[Fact]
	public void OkTakesOnlyOneFolderLevel()
	{
		program.Settings();
		string file = Path.Combine(Program.Folder, "settings.cfg");
		string before = File.ReadAllText(file);
		FormSettings dialog = new FormSettings();
		dialog.Show();
		// Each of these is refused with a message, the dialog stays open and the file is left
		// untouched: an empty value, a lone slash, no leading slash, and two levels.
		foreach (string bad in new string[] { "", "/", "mydir/", "/a/b/" })
		{
			Program.Get<TextBox>(dialog.settingsCtrl1, "FTPDir").Text = bad;
			bool told = false;
			// Armed before each click, since the message box blocks OkButton_Click until the tick
			// closes it.
			Program.OnDialog(delegate(Form message) { told = true; message.Close(); });
			Program.Click(dialog, "OkButton_Click");
			Assert.True(told, bad);
			Assert.True(dialog.Visible, bad);
			Assert.Equal(before, File.ReadAllText(file));
		}
		// Accepted: a single folder, or "//" for the FTP root, as the modem test uses.
		foreach (string good in new string[] { "/mydir/", "//" })
		{
			// A new dialog is made each time, because an accepted OK hides the one shown.
			dialog = new FormSettings();
			dialog.Show();
			Program.Get<TextBox>(dialog.settingsCtrl1, "FTPDir").Text = good;
			Program.Click(dialog, "OkButton_Click");
			Assert.False(dialog.Visible, good);
			Assert.Equal(good, Program.Stored("ftpDir"));
		}
	}

	[Fact]
	public void WhatTheDialogSavesBothReadBack()
	{
		program.Settings("AutoStart=True");
		FormSettings dialog = new FormSettings();
		dialog.Show();
		Program.Get<RadioButton>(dialog.settingsCtrl1, "radioButtonModem").PerformClick();
		Program.Get<CheckBox>(dialog.settingsCtrl1, "AutoStart").Checked = false;
		dialog.settingsCtrl1.RouterPort.Text = "8099";
		Assert.True(dialog.settingsCtrl1.WriteCfg());
		dialog.Close();

		// A fresh dialog and a fresh form must both read back the modem choice, the unchecked auto
		// start and the port.
		SettingsCtrl ctrl = new FormSettings().settingsCtrl1;
		Assert.False(ctrl.radioButtonRouter.Checked);
		Assert.True(Program.Get<GroupBox>(ctrl, "ModemBox1").Enabled);
		Assert.False(Program.Get<CheckBox>(ctrl, "AutoStart").Checked);
		Assert.Equal("8099", ctrl.RouterPort.Text);
		Form1 form = new Form1();
		Assert.False(Program.Get<bool>(form, "UsingRouter"));
		// With auto start off, the form does not start itself, so Start stays enabled.
		Assert.True(Program.Get<Button>(form, "StartButton").Enabled);
		Assert.Equal("8099", Program.Get<string>(form, "RouterPortS"));
		Program.Click(form, "CloseButton_Click");
	}

	[Fact]
	public void SaveWritesTheSettingsInUse()
	{
		program.Settings("ftpFile=running.htm", "UsingRouter=False");
		Form1 form = new Form1();
		// The file changes after the form has read it, so Save must write the form's own values,
		// not the file's.
		program.Settings("ftpFile=other.htm");
		Program.Click(form, "menuSettingsSave_Click");
		Assert.Equal("running.htm", Program.Stored("ftpFile"));
		Assert.Equal("False", Program.Stored("UsingRouter"));
		Assert.Equal(program.FtpPort.ToString(), Program.Stored("ftpPort"));
		Program.Click(form, "CloseButton_Click");
	}

	[Fact]
	public void HideHidesAndTheTrayIconShows()
	{
		program.Settings();
		Form1 form = Program.Open();
		Program.Click(form, "HideButton_Click");
		Assert.False(form.Visible);
		form.IconClick(null, EventArgs.Empty);
		Assert.True(form.Visible);
		// The tray handler shows the window again in the normal state.
		Assert.Equal(FormWindowState.Normal, form.WindowState);
		Program.Click(form, "CloseButton_Click");
	}

	[Fact]
	public void CloseEndsPollingAndTheWindow()
	{
		program.Settings("AutoStart=True");
		Form1 form = Program.Open();
		Program.Row(form, 2);
		Thread polling = Program.Get<Thread>(form, "Polling");
		Program.Click(form, "CloseButton_Click");
		// Closing must end the polling thread and dispose the form.
		Program.Wait(() => !polling.IsAlive, 10);
		Assert.True(form.IsDisposed);
	}
}
