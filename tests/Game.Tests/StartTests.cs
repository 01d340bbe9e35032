/*
 * Two tests add a `main` object, run until the "welcome" scene is active, then check the frame
 * rate, the audio switch prefs and which objects survived.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    // The first scene's object holds `main`; it defaults the audio switches, keeps the tagged
    // objects and opens "welcome".
    [Fact]
    public void MainOpensWelcomeKeepingTaggedObjects()
    {
        GameObject kept = new GameObject("kept");
        kept.tag = "DontDestroyOnLoad";
        GameObject dropped = new GameObject("dropped");
        new GameObject("main").AddComponent<main>();

        RunUntil(() => SceneManager.GetActiveScene().name == "welcome", 10);

        Assert.Equal(45, Application.targetFrameRate);
        Assert.Equal(1, PlayerPrefs.GetInt(AudioManager.music_switch));
        Assert.Equal(1, PlayerPrefs.GetInt(AudioManager.sounds_switch));
        Assert.True(kept != null);
        // Unity's overloaded equality makes a destroyed object equal null, so this shows "dropped"
        // was discarded.
        Assert.True(dropped == null);
    }

    [Fact]
    public void SwitchTurnedOffStaysOffAtStart()
    {
        // Set before `main` starts, so the defaulting must keep this 2, which reads as music off.
        PlayerPrefs.SetInt(AudioManager.music_switch, 2);
        new GameObject("main").AddComponent<main>();

        RunUntil(() => SceneManager.GetActiveScene().name == "welcome", 10);

        Assert.Equal(2, PlayerPrefs.GetInt(AudioManager.music_switch));
        Assert.False(AudioManager.Instance.IsMusicOn());
        Assert.True(AudioManager.Instance.IsSoundOn());
    }
}
