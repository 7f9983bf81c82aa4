using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays through the example's scenes and typed commands, with its own data folders, and fails
/// when an exception was printed.
/// </summary>
public abstract class Play : IDisposable
{
	static Play() => Scenes.Register();

	protected readonly StringWriter console = new StringWriter();
	readonly int exceptions = Engine.exceptions;
	protected readonly string folder = Directory.CreateTempSubdirectory().FullName;

	protected Play()
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder + "/persistent");
		Environment.SetEnvironmentVariable("BACKTORY_DATA", folder + "/backtory");
		Console.SetOut(console);
	}

	protected static void Do(params string[] lines) { foreach (var line in lines) Commands.Run(line); }

	protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

	public void Dispose()
	{
		Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
		Assert.True(exceptions == Engine.exceptions, console.ToString());
	}
}
