/*
 * Starts Form1 the way Main would, and checks that settings.cfg reads back whatever the order of
 * its keys.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ConfigLib.Config;
using HTTPReader;
using Xunit;

[Collection("Program")]
public class StartTests
{
	[Fact]
	public void StartsWithTheShippedSettings()
	{
		File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.cfg"), Path.Combine(Program.Folder, "settings.cfg"), true);
		Form1 form = null;
		// Form1 runs on its own STA thread with its own message loop, while the test thread only
		// reads it and waits.
		Thread main = new Thread(delegate() { form = new Form1(); Application.Run(form); });
		main.SetApartmentState(ApartmentState.STA);
		main.Start();
		Program.Wait(() => form != null && form.IsHandleCreated && Program.Rows(form).Length >= 2, 20);
		// The shipped settings start polling at once: the title says it is running and Start is
		// disabled.
		Assert.Equal("Rivo's Dynamic Server - Running", form.Text);
		Assert.StartsWith("  Date", Program.Rows(form)[0]);
		Assert.False(Program.Get<Button>(form, "StartButton").Enabled);
		// Close is run on the form's own thread, and Join shows that the message loop ended.
		form.Invoke(new MethodInvoker(delegate() { Program.Click(form, "CloseButton_Click"); }));
		Assert.True(main.Join(10000));
	}

	[Fact]
	public void SettingsReadBackWhateverTheKeyOrder()
	{
		string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		Directory.CreateDirectory(folder);
		ArrayList written = new ArrayList(new string[] { "b", "a", "c" });
		new myConfig(folder, written).SetEl(written, new string[] { "2", "1", "x=y" });
		myConfig read = new myConfig(folder, new ArrayList(new string[] { "a", "c", "b" }));
		Assert.Equal("1", read.GetEl("a"));
		Assert.Equal("2", read.GetEl("b"));
		// The line "c=x=y" is split at its first '=', so the value keeps the second one.
		Assert.Equal("x=y", read.GetEl("c"));
		Directory.Delete(folder, true);
	}
}
