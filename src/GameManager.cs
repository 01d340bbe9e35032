/*
 * Holds session-wide game state and drives loading after login. GetUserInfo fetches the user
 * record; on success it resets state and runs LoadInfo. LoadInfo fills the user fields, loads
 * avatars, items, coins, tasks, sections and shop data in turn, and then opens the lobby a second
 * later. On error GetUserInfo forgets the stored username, returns to welcome and shows the
 * message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using LitJson;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class GameManager : SingletonTemplate<GameManager> {


	public enum LastScene
	{
		Section=0,
		Map=1,
		Shop=2,
		Result=3,
		Lobby=4,
		Welcome=5,
		Pay=6,
		Gasha=7
	}

	public enum Language {
		None = 0,
		Chinese = 1,
		English = 2
	}
	public LastScene lastScene;
	public enum Character
	{
		LDH=10,
		BCM=11,
		BOBO=12
	}
	public Character currentCharacter = Character.LDH;
	public string currentSkin;
	public int lastSection;
	public int currentSection = 1;
	public int currentMap = 1;
	public int LanguageIndex{
		get;
		private set;
	}
	Language _SelectLanguage;
	/// <summary>
	/// LanguageIndex is kept one below the enum value, so Chinese gives 0, English 1 and None −1.
	/// </summary>
	public Language SelectLanguage {
		get {
			return _SelectLanguage;
		}
		set{
			_SelectLanguage = value;
			LanguageIndex = (int)value - 1;
		}
	}


	void Start () {
		DOTween.defaultEaseType = Ease.Linear;
	}
	public void GetUserInfo() {
		HttpRequest.Instance.GET ("/api/teltenia/user",true,(string text)=>{
			Debug.Log(text);

			ResetData();
			JsonData userData = JsonMapper.ToObject(text);
			StartCoroutine (LoadInfo (userData));
		},(string error,string message)=>{
			Debug.Log(error);
			PlayerPrefs.DeleteKey("username");
				telteNia.GameSceneManager.LoadScene("welcome");
			AlertViewManager.ShowToast (message, "Canvas");
		});
		return;
	}

	IEnumerator LoadInfo(JsonData userData) {

		// Each step waits for the previous coroutine to finish before the next one starts.
		InitUserdata (userData["id"],userData["nicknameCN"],userData["nicknameEN"],userData["phoneNumber"]);
		yield return StartCoroutine (AvatarManager.Instance.LoadData (userData ["avatar"],userData["avatars"]));
		yield return StartCoroutine (ItemManager.Instance.LoadData (null));
		yield return StartCoroutine (CoinManager.Instance.LoadData (userData["coin"],userData["diamond"],userData["assets"]));
		yield return StartCoroutine (TaskManager.Instance.LoadData (null));
		yield return StartCoroutine (SectionManager.Instance.LoadData (userData ["levels"]));
		yield return StartCoroutine (ShopManager.Instance.LoadData (userData ["characterId"],userData ["skinId"],userData ["skins"]));
		Invoke("LoadHomeScene",1);
	}

	/// <summary>
	/// Fields are read by position: id, Chinese nickname, English nickname, then phone number. The
	/// username joins both nicknames with a dash, and an empty or null phone marks the account
	/// unbound.
	/// </summary>
	void InitUserdata(params JsonData[] _data) {
		SingletonTemplate<UserManager>.Instance.UID = _data [0].ToString();
		SingletonTemplate<UserManager>.Instance.username = _data [1].ToString()+"-"+_data [2].ToString();
		if (string.IsNullOrEmpty(_data[3]?.ToString())) {
			SingletonTemplate<UserManager>.Instance.isBound = false;
		} else {
			SingletonTemplate<UserManager>.Instance.isBound = true;
		}
	}

	/// <summary>
	/// Loads avatar and chip textures, 168 wide by 163 high, from their streaming-assets folders
	/// one after the other.
	/// </summary>
	IEnumerator LoadImgToSprite() {
		LoadImageSetting avatar = new LoadImageSetting ();
		avatar.texHeigth = 163;
		avatar.texWidth = 168;
		avatar.texPath = telteNia.Helper.GetStreamingAssetsDir ("Avatar");
		LoadImageSetting chips = new LoadImageSetting ();
		chips.texHeigth = 163;
		chips.texWidth = 168;
		chips.texPath = telteNia.Helper.GetStreamingAssetsDir ("Chips");
		yield return ImageManager.Instance.Load (avatar);
		yield return ImageManager.Instance.Load (chips);
	}

	void LoadHomeScene() {
		telteNia.GameSceneManager.LoadScene ("lobby");
	}
	#region methods

	/// <summary>
	/// Restores the section, map, character and last-scene defaults and clears the shop, leaving
	/// other managers untouched.
	/// </summary>
	public void  ResetData(){
		lastScene = LastScene.Section;
		currentCharacter = Character.LDH;
		currentSection = 1;
		currentMap = 1;
		lastSection = 0;
		SingletonTemplate<ShopManager>.Instance.Clear ();
	}
	#endregion
}
