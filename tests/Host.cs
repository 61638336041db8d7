/*
 * Sets up a fresh game or builder scene and runs commands against it, collecting their console
 * output as a string. Builder writes its layout to a temporary file for the program to read. Find,
 * Get, Children and Tags look objects up by name. Level reads and writes the stored level in the
 * encrypted preferences. Test parallelization is turned off because every test shares this static
 * engine, scene and preference state.
 */
using System;
using System.IO;
using System.Linq;
using PelreVan.CryptedPlayerPrefs;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Builds a scene as the example host does and drives it with the host's own commands.
static class Host
{
    public static void Game(bool firstRun = true)
    {
        Fresh(firstRun);
        Program.Game();
        Engine.Begin();
    }

    public static void Builder(string layout)
    {
        Fresh(true);
        string file = Path.GetTempFileName();
        File.WriteAllText(file, layout);
        Program.Builder(file);
        Engine.Begin();
    }

    /// <summary>
    /// Engine.Reset runs every time, while preferences are cleared only on a first run. This lets
    /// Game(firstRun: false) keep the stored level.
    /// </summary>
    static void Fresh(bool firstRun)
    {
        Engine.Reset();
        if (firstRun)
            PlayerPrefs.DeleteAll();
        // CurrentState is static on GameController, so it would otherwise carry over from the
        // previous test.
        GameController.CurrentState = GameController.States.MENU;
    }

    // Runs the commands and returns what they printed.
    public static string Run(params string[] commands)
    {
        // The previous writer is restored in finally, so a command that throws does not leave the
        // console redirected for later tests.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (string command in commands)
                Program.Do(command);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public static GameObject Find(string name) { return Program.Named(name); }
    public static T Get<T>(string name) { return Find(name).GetComponent<T>(); }
    public static int Level { get => CAntiPrefs.GetInt("maxlevel"); set => CAntiPrefs.SetInt("maxlevel", value); }
    public static int Children(string name) { return Find(name).transform.childCount; }
    /// <summary>
    /// Returns the tags of the parent's direct children in child order, which the tests compare to
    /// an exact sequence.
    /// </summary>
    public static string[] Tags(string parent)
    {
        Transform t = Find(parent).transform;
        return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).tag).ToArray();
    }
}
