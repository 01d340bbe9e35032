/*
 * Keeps one looping AudioSource for background music and stores the music and sound switches in
 * PlayerPrefs, where 1 means on and 2 means off. The setting methods write a switch and then stop
 * or start the music, deferring to WelcomeController in the welcome scene. The bgm methods swap
 * between two Resources clips and track the loaded path in currentBgmClipName.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class AudioManager : SingletonTemplate<AudioManager> {
	
	AudioSource audioSource;
	public static string music_switch = "music_switch";
	public static string sounds_switch = "sounds_switch";
	public string currentBgmClipName;
	void Awake(){
		audioSource = this.gameObject.AddComponent<AudioSource> ();
		audioSource.clip = Resources.Load ("Audio/bg1") as AudioClip;
		audioSource.loop = true;
		audioSource.playOnAwake = false;
	}


	public void SetupAudio(){
		// PlayerPrefs.GetInt returns 0 for an unset key, so the first run turns both switches on,
		// while a stored 2 (off) is kept.
		if (PlayerPrefs.GetInt (sounds_switch) == 0) {
			Debug.Log ("默认打开音效");
			PlayerPrefs.SetInt (sounds_switch, 1);
		}
		if (PlayerPrefs.GetInt (music_switch) == 0) {
			Debug.Log ("默认打开音乐");
			PlayerPrefs.SetInt (music_switch, 1);
		}
	}

	#region 音乐开关
	/// <summary>
	/// 读取存储的音乐开关
	/// </summary>
	/// <returns></returns>
	public bool IsMusicOn()
	{
		return PlayerPrefs.GetInt (music_switch) == 1 ? true : false;
	}

	public bool IsSoundOn()
	{
		return PlayerPrefs.GetInt (sounds_switch) == 1 ? true : false;
	}
	/// <summary>
	/// 设置关闭音乐
	/// </summary>
	public void  SettingCloseMusic()
	{
		PlayerPrefs.SetInt (music_switch, 2);
        if (SceneManager.GetActiveScene().name != "welcome")
        { stop(); }
        else
        { FindObjectOfType<WelcomeController>().AudioController(); }
        stop ();
	}
	/// <summary>
	/// 设置播放音乐
	/// </summary>
	public void SettingPlayMusic()
	{
		PlayerPrefs.SetInt (music_switch, 1);
        if(SceneManager.GetActiveScene().name != "welcome")
        { play(); }
        else
        { FindObjectOfType<WelcomeController>().AudioController(); }
    }
	/// <summary>
	/// 设置关闭音效
	/// </summary>
	public void  SettingCloseSound()
	{
		PlayerPrefs.SetInt (sounds_switch, 2);
	}
	/// <summary>
	/// 设置播放音效
	/// </summary>
	public void  SettingPlaySound()
	{
		PlayerPrefs.SetInt (sounds_switch, 1);
	}
	#endregion

	public void PlayTelteniaBgm() {
		Debug.Log ("PlayTelteniaBgm "+GameConfig.currentLevel);
		// The clip is reloaded only when the path differs; play then starts it unless it is
		// already playing or music is off.
		if (currentBgmClipName != "Audio/bg2") {
			audioSource.clip = Resources.Load ("Audio/bg2") as AudioClip;
		}
		currentBgmClipName = "Audio/bg2";
		play ();
	}

	public void PlayDefalutBgm() {
		if (currentBgmClipName != "Audio/bg1") {
			audioSource.clip = Resources.Load ("Audio/bg1") as AudioClip;
		}
		currentBgmClipName = "Audio/bg1";
		play ();
	}

	/// <summary>
	/// The telteNia scene gets silence here, and every other scene gets the default track.
	/// </summary>
	public void SwithcBgm(string scene) {
		if (scene == "telteNia") {
			stop ();
		} else {
			PlayDefalutBgm ();
		}
	}

	public void play() {
		// Playback needs the music switch to be exactly 1, so an unset switch (0) stays silent
		// until SetupAudio runs.
		if (!audioSource.isPlaying&&PlayerPrefs.GetInt(music_switch)==1) {
			audioSource.Play ();
		}
	}

	public void stop() {
		audioSource.Stop ();
	}
}
