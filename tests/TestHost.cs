using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test from a clean state: empty saved preferences in a temporary file and the
/// console captured, so a test can read what the game printed.
/// </summary>
public abstract class TestBase : IDisposable
{
    private readonly StringWriter _output = new StringWriter();
    private readonly TextWriter _console = Console.Out;

    protected TestBase()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "test-playerprefs.txt"));
        PlayerPrefs.DeleteAll();
        Console.SetOut(_output);
    }

    /// <summary>What was printed since the test began.</summary>
    protected string Output
    {
        get { return _output.ToString(); }
    }

    /// <summary>Runs host commands, one a line, and returns what they printed.</summary>
    protected string Run(params string[] commands)
    {
        int start = _output.GetStringBuilder().Length;
        foreach (var command in commands) Host.Execute(command);
        return _output.ToString().Substring(start);
    }

    public void Dispose()
    {
        Console.SetOut(_console);
    }
}
