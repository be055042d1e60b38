using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as host/ does, with nothing saved, and drives it with host/'s commands.</summary>
static class Game
{
    public static void Fresh(string systemLanguage = "en-US")
    {
        CultureInfo.CurrentUICulture = new CultureInfo(systemLanguage);
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "drift-tests-" + Environment.ProcessId, "playerprefs.txt");
        PlayerPrefs.DeleteAll();
        FGMenu.language = -1;
        FGGame.mode = 0;
        Time.timeScale = 1f;
        AudioListener.volume = 1f;
        Scenes.Setup();
    }

    public static void Open(int buildIndex)
    {
        EnginePlayer.LoadScene(buildIndex);
        EnginePlayer.Frame();
    }

    /// <summary>From the menu of a first start into a drift game of that mode.</summary>
    public static FGGame Drift(int mode, string systemLanguage = "en-US")
    {
        Fresh(systemLanguage);
        Open(0);
        Run("StartGame " + mode, "wait 0.05");
        return Get<FGGame>("FGGame");
    }

    public static void Run(params string[] lines)
    {
        foreach (var line in lines) Host.Run(line);
    }

    public static string Output(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    public static GameObject Object(string name) => EnginePlayer.objects.FirstOrDefault(o => o.name == name);
    public static T Get<T>(string name) where T : Component => Object(name).GetComponent<T>();
    public static bool Shown(string name) => Object(name)?.activeInHierarchy == true;
    public static string Text(string name) => Get<Text>(name).text;
    public static RCC_CarControllerV3 Car => Get<RCC_CarControllerV3>("Car0");
    public static string Material(string name) => Get<Renderer>(name).materials[0].name;
}
