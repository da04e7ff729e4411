// Boots the start for a test: a prefs file of its own, a fresh engine, Play's scene table, StartingScene loaded.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Boot
{
    public static readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".json");

    public static void Start(string prefsJson = null)
    {
        File.Delete(PrefsFile);
        if (prefsJson != null) File.WriteAllText(PrefsFile, prefsJson);
        Environment.SetEnvironmentVariable("GAME_PREFS", PrefsFile);
        Player.Reset();
        UnityEngine.Random.seed = 1;
        Scenes.Register();
        Player.LoadScene("StartingScene");
    }

    // Runs frames until the condition holds; false if it still fails after maxFrames.
    public static bool StepUntil(Func<bool> condition, int maxFrames = 3000)
    {
        for (int i = 0; i < maxFrames && !condition(); i++) Player.Step();
        return condition();
    }
}
