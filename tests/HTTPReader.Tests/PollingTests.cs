/*
 * Drives Form1's polling against the fixture's FTP server and router page. Each test writes the
 * settings and the page before it builds the form, calls the form's handlers through reflection,
 * and reads results from the log rows, the status box and the files under the FTP root. Each test
 * ends by closing the form so its polling thread stops.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using HTTPReader;
using Xunit;

[Collection("Program")]
public class PollingTests
{
	Program program;

	public PollingTests(Program program)
	{
		this.program = program;
	}

	[Fact]
	public void UploadsThePageWhenTheAddressChanges()
	{
		// The polling thread must leave the window's controls to the window's thread.
		Control.CheckForIllegalCrossThreadCalls = true;
		program.Settings("ftpDir=/up/");
		program.Page("198.51.100.1</p>");
		Form1 form = Program.Open();
		Program.Click(form, "StartButton_Click");
		Assert.EndsWith("198.51.100.1    - YES - OK", Program.Row(form, 2));
		string page = File.ReadAllText(Path.Combine(program.FtpRoot, "up/index.htm"));
		Assert.Contains("198.51.100.1", page);
		// The uploaded page must not keep the template's placeholder.
		Assert.DoesNotContain("XXX.XXX.XXX.XXX", page);
		Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "index.htm")));
		// The next read finds the same address, so this row reads NO.
		Assert.EndsWith("198.51.100.1    -  NO - OK", Program.Row(form, 3));
		program.Page("198.51.100.22</p>");
		Program.LastRow(form, "198.51.100.22   - YES - OK");
		Assert.Contains("198.51.100.22", File.ReadAllText(Path.Combine(program.FtpRoot, "up/index.htm")));
		Program.Click(form, "CloseButton_Click");
		Control.CheckForIllegalCrossThreadCalls = false;
	}

	[Fact]
	public void ABadPageIsInvalidAndTheNextGoodReadUploadsAgain()
	{
		program.Settings("ftpDir=/bad/");
		program.Page("198.51.100.3</p>");
		Form1 form = Program.Open();
		Program.Click(form, "StartButton_Click");
		Assert.EndsWith("YES - OK", Program.Row(form, 2));
		program.Page("no address</p>");
		Program.LastRow(form, "Invalid         - N/A - FAIL");
		Assert.Contains(Program.Rows(form), row => row.Contains("Stringa non valida (no address</p>"));
		program.Page("198.51.100.3</p>");
		// After the bad read, the old address counts as changed again.
		Program.LastRow(form, "198.51.100.3    - YES - OK");
		Program.Click(form, "CloseButton_Click");
	}

	[Fact]
	public void AnFtpFailureShowsTheServersMessage()
	{
		program.Settings("ftpPass=wrong");
		program.Page("198.51.100.4</p>");
		Form1 form = Program.Open();
		Program.Click(form, "StartButton_Click");
		Assert.EndsWith("198.51.100.4    - YES - FAIL", Program.Row(form, 2));
		// 530 is the FTP server's reply to a refused login, and it is passed through to the status
		// box.
		Assert.Contains("530", Program.Get<TextBox>(form, "textBox2").Text);
		Program.Click(form, "CloseButton_Click");
	}

	[Fact]
	public void ModemModeUploadsTheHostAddressAtTheIndex()
	{
		// "//" names the FTP root, so the file lands at the root's top level.
		program.Settings("UsingRouter=False", "ftpDir=//", "ftpFile=modem.htm");
		Form1 form = Program.Open();
		Program.Click(form, "StartButton_Click");
		// ModemIPIndex 0 picks the first host address. The 99 below is past the end of the list
		// and gives Invalid.
		string address = Dns.GetHostEntry(Dns.GetHostName()).AddressList[0].ToString();
		Assert.EndsWith(address.PadRight(15) + " - YES - OK", Program.Row(form, 2));
		Assert.Contains(address, File.ReadAllText(Path.Combine(program.FtpRoot, "modem.htm")));
		Program.Click(form, "CloseButton_Click");

		program.Settings("UsingRouter=False", "ModemIPIndex=99");
		form = Program.Open();
		Program.Click(form, "StartButton_Click");
		Assert.EndsWith("Invalid         - N/A - FAIL", Program.Row(form, 2));
		Program.Click(form, "CloseButton_Click");
	}

	[Fact]
	public void AnIntervalThatIsNotANumberIsReportedAndPollingGoesOn()
	{
		program.Settings();
		program.Page("198.51.100.5</p>");
		Form1 form = Program.Open();
		Program.Get<TextBox>(form, "PollingInterval").Text = "x";
		Program.Click(form, "StartButton_Click");
		Program.Wait(() => Program.Get<TextBox>(form, "textBox2").Text.Contains("PollingInterval is not valid"), 10);
		// The bad interval is reported, yet the polling thread keeps running.
		Assert.True(Program.Get<Thread>(form, "Polling").IsAlive);
		Program.Click(form, "CloseButton_Click");
	}

	[Fact]
	public void StopEndsPollingAndStartPollsAgain()
	{
		program.Settings("AutoStart=True");
		program.Page("198.51.100.6</p>");
		Form1 form = Program.Open();
		Program.Row(form, 2);
		Program.Click(form, "StopButton_Click");
		Assert.Equal("Rivo's Dynamic Server - Stopped", form.Text);
		int rows = Program.Rows(form).Length;
		Thread.Sleep(2000);
		// With a one-second interval, two seconds without new rows shows that polling has stopped.
		Assert.Equal(rows, Program.Rows(form).Length);
		Program.Click(form, "StartButton_Click");
		Assert.Equal("Rivo's Dynamic Server - Running", form.Text);
		Assert.EndsWith("198.51.100.6    - YES - OK", Program.Row(form, 2));
		Program.Click(form, "CloseButton_Click");
	}
}
