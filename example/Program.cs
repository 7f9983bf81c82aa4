using System;

/// <summary>
/// The start: does Unity's part. Builds the scenes, loads the one named (Menu when none), then takes the
/// player's input as typed commands, one a line, until the input ends.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Scenes.Register();
		Commands.Start(args.Length > 0 ? args[0] : "Menu");
		string line;
		while ((line = Console.ReadLine()) != null) Commands.Run(line);
	}
}
