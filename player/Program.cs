using System;

/// <summary>
/// The start: loads the scene and reads commands from standard input, one a line, until it ends.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Scene.Load();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Commands.Execute(line, Console.Out);
		}
	}
}
