using System;
using System.Linq;

/// <summary>
/// The start: loads the scene and reads commands from standard input, one a line, until it ends.
/// With the argument ios it runs as an iPhone, as the scene's MasterController holds it there.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Scene.Load();
		if (args.Contains("ios"))
		{
			Commands.Find<MasterController>("MasterController").m_TargetPlatform = MasterController.TargetPlatform.IOS;
		}
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Commands.Execute(line, Console.Out);
		}
	}
}
