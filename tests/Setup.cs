using System;
using System.IO;
using UnityEngine;
using Xunit;

// FileIO is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Setup
{
	/// <summary>
	/// A new empty folder under the system's temp folder; it is also where browsing starts.
	/// </summary>
	public static string Temp()
	{
		string dir = Path.Combine(Path.GetTempPath(), "fileio_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		if(FileIO.startFolder == "")
		{
			FileIO.startFolder = dir;
		}
		return dir;
	}

	/// <summary>
	/// Clicks the centre of the first control of the last frame whose text is the given one, then
	/// runs the frames that follow.
	/// </summary>
	public static void ClickOn(string text)
	{
		Host.Control c = Host.Controls.Find(k => k.text == text);
		Assert.True(c != null, "no control \"" + text + "\" on the screen");
		Host.Click(c.rect.x + c.rect.width / 2, c.rect.y + c.rect.height / 2);
		Host.Run();
	}
}
