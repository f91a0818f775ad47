using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One game session in this process, run the way the host runs it: a data folder, the scene loaded,
// player commands, and everything the game printed.
public sealed class Play : IDisposable
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;
    public readonly string data;

    public Play(params string[] options) : this(null, options) { }

    // A session on the save of an earlier one (a restart), or on a new install when data is null.
    public Play(string data, params string[] options)
    {
        // C# binds `new Play("--lang", "Russian")` here, not to Play(params string[]): an option in
        // the data slot is an option.
        if (data != null && data.StartsWith("--"))
        {
            options = new[] { data }.Concat(options).ToArray();
            data = null;
        }
        this.data = data ?? Directory.CreateTempSubdirectory("game-test-").FullName;
        Console.SetOut(log);
        var args = new System.Collections.Generic.List<string> { "--data", this.data, "--seed", "1" };
        args.AddRange(options);
        Program.Start(args.ToArray());
    }

    // Runs the commands and returns what they printed.
    public string Do(params string[] commands)
    {
        int from = log.GetStringBuilder().Length;
        foreach (string c in commands) Program.Run(c);
        return log.ToString().Substring(from);
    }

    public string output => log.ToString();

    public void Dispose()
    {
        Console.SetOut(console);
        Assert.DoesNotContain("[Exception]", log.ToString());
    }
}
