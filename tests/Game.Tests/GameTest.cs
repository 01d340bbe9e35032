using System;
using System.IO;
using Server;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The engine's part for every test: a fresh engine (no objects, an empty persistent folder, input
/// at rest) and the game server stand-in on a free loopback port, which every web request goes to.
/// </summary>
public abstract class GameTest : IDisposable
{
    static GameServer server;

    protected static GameServer Server
    {
        get
        {
            if (server == null)
            {
                server = GameServer.Start(0);
            }
            return server;
        }
    }

    protected GameTest()
    {
        EngineLoop.Reset();
        Input.ResetInput();
        EventSystem.SetPointerOverGameObject(false);
        EngineSettings.Quiet = true;
        EngineSettings.PersistentPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        EngineSettings.ServerUrl = Server.Url;
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    /// <summary>Runs frames, giving real time to web requests and delays, until cond holds.</summary>
    protected static void RunUntil(Func<bool> cond, int maxFrames = 2000)
    {
        Assert.True(EngineLoop.RunUntil(cond, maxFrames, 2), "the condition was not reached");
    }
}
