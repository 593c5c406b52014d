using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the example's levels from a clean engine, as the host does, and drives them.
static class Game
{
    // Port 1 on loopback: nothing listens, so RFC_Manager's connect is refused at once.
    public const string NoServer = "127.0.0.1:1";

    public static void Load(int level, int seed = 1, string server = NoServer)
    {
        Engine.Reset();
        AdNetwork.Reset();
        TNet.TNManager.Disconnect();
        RFC_Manager.conn_times = 0;
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");
        UnityEngine.Random.seed = seed;
        Levels.Register(server);
        Engine.LoadLevel(level);
    }

    public static PlayManager Race(int seed = 1)
    {
        Load(2, seed);
        return Find<PlayManager>("_System");
    }

    public static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    public static void Press(string button, bool down = true)
    {
        GameObject.Find("button_" + button).SendMessage("OnPress", down);
    }

    // Steps frames until cond holds or maxSeconds of game time pass; returns whether it held.
    public static bool RunUntil(Func<bool> cond, float maxSeconds)
    {
        for (int i = 0; i < maxSeconds * 50f; i++)
        {
            if (cond()) return true;
            Engine.Step();
        }
        return cond();
    }
}
