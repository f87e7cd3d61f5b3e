/*
 * Provides the base class for xUnit tests that drive a simulated engine. The constructor sends
 * Console output into a StringWriter, resets the engine, seeds Unity's random generator with 7 and
 * points Application.dataPath at the host's Game_Data folder. Dispose resets the engine again and
 * puts the saved console writer back. The helpers load the host's scene, find live components by
 * object name, advance time by frames or seconds, press keys and read non-public fields. Most
 * checks in the derived tests look for printed lines such as "sound: ..." in Output.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using InControl;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Shared fixture: a fresh engine each test, the host's scene, frames, keys and what was printed.
/// </summary>
public abstract class GameTest : IDisposable
{
    public static readonly string DataPath = FindDataPath();
    /// <summary>
    /// Captured when the field is initialised, which is before the constructor body calls SetOut,
    /// so this holds the real console writer.
    /// </summary>
    readonly TextWriter _console = Console.Out;
    protected readonly StringWriter Output = new StringWriter();

    protected GameTest()
    {
        Console.SetOut(Output);
        Engine.Reset();
        // A fixed seed makes random picks such as sound variations and severity rolls repeat from
        // run to run.
        UnityEngine.Random.InitState(7);
        Application.dataPath = DataPath;
    }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(_console);
    }

    static string FindDataPath()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "host", "Game_Data"))) dir = dir.Parent;
        return Path.Combine(dir.FullName, "host", "Game_Data");
    }

    /// <summary>Builds the host's scene; a pad is plugged in first when given.</summary>
    protected static void Load(InputDevice pad = null)
    {
        if (pad != null) InputManager.AttachDevice(pad);
        SceneManager.AddScene(FinalScene.Name, FinalScene.Build);
        Engine.Load(FinalScene.Name);
    }

    /// <summary>The scene with the rival and the meta game's things switched off, so that the player acts alone; returns the player.</summary>
    protected static MotionController LoadAlone(InputDevice pad = null)
    {
        Load(pad);
        Find<MotionController>("Rival").gameObject.SetActive(false);
        Find<BugInterfaceController>().gameObject.SetActive(false);
        return Find<MotionController>("Player");
    }

    /// <summary>
    /// With a name, only objects with exactly that name are searched; First throws
    /// InvalidOperationException when no live object has a T, so a missing object fails the test at
    /// the lookup.
    /// </summary>
    protected static T Find<T>(string name = null) => Engine.Live().Where(g => name == null || g.name == name)
        .Select(g => g.GetComponent<T>()).First(c => c != null);

    protected static void Run(float seconds) => Engine.Run(seconds);

    /// <summary>
    /// Two steps: one frame with the key down and one after release, so both the press and the
    /// release are each seen in their own frame.
    /// </summary>
    protected static void Tap(KeyCode key)
    {
        Input.Press(key);
        Engine.Step();
        Input.Release(key);
        Engine.Step();
    }

    /// <summary>
    /// No step follows the release, so the key-up is only seen at the next advance the caller
    /// makes.
    /// </summary>
    protected static void Hold(KeyCode key, float seconds)
    {
        Input.Press(key);
        Run(seconds);
        Input.Release(key);
    }

    protected static T Field<T>(object target, string name)
    {
        // Walks the base types because GetField with NonPublic does not return private fields
        // declared on a base class.
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (field != null) return (T)field.GetValue(target);
        }
        throw new MissingFieldException(name);
    }

    /// <summary>
    /// Reads the private _currState field and returns its Type, so tests can check the state
    /// without a public accessor.
    /// </summary>
    protected static EPlayerState State(MotionController motion) => Field<PlayerState>(motion, "_currState").Type;

    /// <summary>
    /// Counts whole lines equal to the text after Trim, which also drops a trailing \r; a line that
    /// merely contains the text is not counted.
    /// </summary>
    protected int Count(string text) => Output.ToString().Split('\n').Count(l => l.Trim() == text);
}
