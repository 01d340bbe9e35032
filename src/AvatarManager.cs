/*
 * Loads the avatar catalogue from Config/avatar.json and indexes it by avatarId. It then marks the
 * user's selected avatar with status 1 and owned avatars with status 2; every other entry stays at
 * 3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using telteNia;
using LitJson;
// 不要UI依赖
public class AvatarManager : SingletonTemplate<AvatarManager> {
	public AvatarItemModel[] avatarItems;
	public Dictionary<int,AvatarItemModel> avatarDict;

	public IEnumerator LoadData (JsonData avatar = null,JsonData avatars = null) {
		yield return StartCoroutine (Helper.LoadFile("Config/avatar.json",(string json)=>{
			avatarItems = JsonHelper.getJsonArray<AvatarItemModel>(json);
			InitData(avatarItems);
			string[] avatarIds = JsonHelper.getJsonArray<string> (avatars.ToJson ());
			UpdateLocalData(avatar.ToString(),avatarIds);
		}));
	}

	public void InitData(AvatarItemModel[] items) {
		avatarDict = new Dictionary<int, AvatarItemModel>();
		for (int i = 0; i < items.Length; i++) {
			// With duplicate ids the first entry wins, and later ones are left out of the
			// dictionary.
			if (!avatarDict.ContainsKey (items [i].avatarId)) {
				items [i].avatarStatus = 3;
				avatarDict.Add (items [i].avatarId, items [i]);
			}
		}
	}

	public void UpdateLocalData(string selectedAvatars,string[] avatars){
		// An empty selection falls back to id 21001, which must exist in the dictionary.
		if(selectedAvatars==null || string.IsNullOrEmpty(selectedAvatars)){
			avatarDict[21001].avatarStatus = 1;
		}else{
			int avatarId = int.Parse(selectedAvatars);
			avatarDict[avatarId].avatarStatus = 1;
		}
		if (avatars == null || avatars.Length <= 0) {
			return;
		}

		foreach (var item in avatars) {
			int avatarId = int.Parse(item);
			// Owned ids missing from the dictionary are swallowed by the empty catch, and the
			// selected avatar keeps status 1.
			try { 
				if (avatarDict [avatarId].avatarStatus != 1) {
					avatarDict [avatarId].avatarStatus = 2;
				}
			} catch {
				
			}
		}
	}
}
