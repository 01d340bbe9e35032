// The start: does the engine's part of loading the game's first scene. It creates the first
// scene's object holding `main`, runs frames and prints each scene as it becomes active, and ends
// once the "welcome" scene is active (scene contents are the engine's data and are not written).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main()
    {
        string scene = null;
        EngineLoop.Run(() => new GameObject("main").AddComponent<main>());
        bool welcome = EngineLoop.RunUntil(() =>
        {
            string active = SceneManager.GetActiveScene().name;
            if (active != scene)
            {
                scene = active;
                Console.WriteLine("scene: " + (scene == "" ? "(first scene)" : scene));
            }
            return scene == "welcome";
        }, 1000);
        return welcome ? 0 : 1;
    }
}
