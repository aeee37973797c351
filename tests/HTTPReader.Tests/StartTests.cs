using System;
using System.Collections;
using System.IO;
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
		Form1 form = new Form1();
		Assert.Equal("Rivo's Dynamic Server - Running", form.Text);
		Assert.StartsWith("  Date", Program.Rows(form)[0]);
		Assert.False(Program.Get<Button>(form, "StartButton").Enabled);
		Program.Row(form, 2);
		Program.Click(form, "CloseButton_Click");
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
		Assert.Equal("x=y", read.GetEl("c"));
		Directory.Delete(folder, true);
	}
}
