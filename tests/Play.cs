using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the example's commands on a fresh run and reads its objects and output.</summary>
public static class Play
{
    public static string Start(params string[] commands)
    {
        Program.Start();
        return Run(commands);
    }

    public static string Run(params string[] commands)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (string command in commands) Program.Execute(command);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>The component T on the active objects of that name, in the order they were made.</summary>
    public static T[] All<T>(string name) where T : Component
    {
        return EngineHost.Live().Where(g => g.name == name).Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();
    }

    public static T One<T>(string name) where T : Component
    {
        return All<T>(name).Single();
    }
}
