using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the app for a test: a world file of its own (the sample plus the test's records),
/// the scene the player loads, and the player's own commands.
/// </summary>
public sealed class App : IDisposable
{
	public readonly string WorldPath = Path.Combine(Path.GetTempPath(), "ixvaro-test-" + Guid.NewGuid().ToString("N") + ".txt");
	public readonly StringWriter Output = new StringWriter();
	private readonly TextWriter m_Console = Console.Out;

	[DllImport("libc")]
	private static extern int setenv(string name, string value, int overwrite);

	/// <summary>Records of the kinds phone, signedin and doll replace the sample's; others are added.</summary>
	public App(params string[] records)
	{
		string[] replaced = records.Select(Kind).Where(k => k == "phone" || k == "signedin" || k == "doll").ToArray();
		string[] sample = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "IxvaRo-world.txt"));
		File.WriteAllLines(WorldPath, sample.Where(line => !replaced.Contains(Kind(line))).Concat(records));
		setenv("IXVARO_WORLD", WorldPath, 1);
		Console.SetOut(Output);
		Scene.Load();
	}

	private static string Kind(string record)
	{
		return record.Split('\t')[0];
	}

	public static string Record(params object[] fields)
	{
		return string.Join("\t", fields);
	}

	public MasterController Master
	{
		get { return GameObject.Find("MasterController").GetComponent<MasterController>(); }
	}

	public MasterController.ScreenState Screen
	{
		get { return Master.m_CurrentScreenState; }
	}

	public void Do(params string[] lines)
	{
		foreach (string line in lines)
		{
			Commands.Execute(line, Output);
		}
	}

	/// <summary>Runs frames until the condition holds; fails after a generous timeout.</summary>
	public void Until(Func<bool> condition, string what, float timeout = 30f)
	{
		for (float waited = 0f; !condition(); waited += 0.1f)
		{
			Assert.True(waited < timeout, "timed out waiting for " + what + "; " + Show());
			Do("wait 0.1");
		}
	}

	public void Until(MasterController.ScreenState screen)
	{
		Until(() => Screen == screen && GameObject.FindGameObjectsWithTag("Screen").Length == 1, "screen " + screen);
	}

	/// <summary>The title of the dialog shown, or null.</summary>
	public string Dialog
	{
		get
		{
			GameObject one = GameObject.Find("ModalPanel");
			GameObject two = GameObject.Find("ModalPanel2");
			return two != null ? two.GetComponent<ModalDialog2>().m_Title.text : one != null ? one.GetComponent<ModalDialog>().m_Title.text : null;
		}
	}

	/// <summary>Waits until no progress indicator shows: the screen's work is done.</summary>
	public void UntilIdle()
	{
		Until(() => GameObject.Find("ProgressIndicator") == null, "the progress indicator to hide");
	}

	/// <summary>Waits for a dialog whose title holds the given words.</summary>
	public void UntilDialog(string words)
	{
		Until(() => Dialog != null && Dialog.Contains(words), "dialog " + words);
	}

	public T Find<T>(string name)
	{
		return Commands.Find<T>(name);
	}

	public string Show()
	{
		StringWriter shown = new StringWriter();
		Commands.Execute("show", shown);
		return shown.ToString();
	}

	public string[] World(string kind)
	{
		return File.ReadAllLines(WorldPath).Where(line => Kind(line) == kind).ToArray();
	}

	/// <summary>Changes the world as a person would while the app runs.</summary>
	public void Edit(string oldText, string newText)
	{
		string text = File.ReadAllText(WorldPath);
		Assert.Contains(oldText, text);
		File.WriteAllText(WorldPath + ".edit", text.Replace(oldText, newText));
		File.Move(WorldPath + ".edit", WorldPath, true);
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		Console.SetOut(m_Console);
		File.Delete(WorldPath);
	}
}
