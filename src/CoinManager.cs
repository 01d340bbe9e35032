/*
 * Holds the coin and diamond counts seeded from user JSON, and copies asset counts into
 * ItemManager's item quantities. Each gain or pay changes a count and then asks the on-screen Coin
 * or Diamond object, found by name, to refresh. If that object is absent, nothing more happens.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using DG.Tweening;
using System.Collections;
using UnityEngine.UI;

public class AssetModel {
	public int itemId;
	public int itemCount;
}


public class CoinManager : SingletonTemplate<CoinManager> {

	//金币数
	public  int CoinValue = 0;
	//钻石数
	public  int DiamondValue = 0;

	/// <summary>
	/// The values are parsed through their string form, so a non-numeric value throws.
	/// </summary>
	public IEnumerator LoadData(JsonData coin ,JsonData diamond ,JsonData assets) {
		CoinValue = int.Parse(coin.ToString());
		DiamondValue = int.Parse(diamond.ToString());
		UpdateAssetIndex (assets);
		yield return null;
	}

	public void UpdateAssetIndex(JsonData assets) {
		if (assets.Count <= 0) {
			return;
		}
		// Assets are serialised and re-read as typed objects. For example, an entry with itemId 5
		// and itemCount 3 sets item 5's quantity to 3.
		AssetModel[] items = JsonMapper.ToObject<AssetModel[]> (JsonMapper.ToJson (assets));
		foreach (var item in items) {
			// An id missing from itemsDict is skipped.
			if (SingletonTemplate<ItemManager>.Instance.itemsDict.ContainsKey (item.itemId)) {
				SingletonTemplate<ItemManager>.Instance.itemsDict [item.itemId].quantity = item.itemCount;
			}
		}
	}

	#region gains and plus coins
	/// <summary>
	/// Each gain or pay returns the new total after refreshing the display.
	/// </summary>
	public int GainCoin(int value)
    {
		CoinValue += value;
		UpdateCoin ();
        return CoinValue;
    }
    public int PayCoin(int value)
    {
		CoinValue -= value;
		UpdateCoin ();
        return CoinValue;
    }

	public int GainDiamond(int value)
	{
		DiamondValue += value;
		UpdateDiamond ();
		return DiamondValue;
	}

	public int PayDiamond(int value)
	{
		DiamondValue -= value;
		UpdateDiamond ();
		return DiamondValue;
	}

	/// <summary>
	/// Clears both counts without refreshing any display.
	/// </summary>
	public void ResetData(){
		CoinValue = 0;
		DiamondValue = 0;
	}

	void UpdateDiamond() {
		GameObject diamondIns = GameObject.Find ("Diamond");
		if (diamondIns != null) {
			Diamond diamond = diamondIns.GetComponent<Diamond> ();
			if (diamond != null) {
				diamond.UpdateDiamond ();
			} 
		}
	}

	void UpdateCoin() {
		GameObject coinIns = GameObject.Find ("Coin");
		if (coinIns != null) {
			Coin coin = coinIns.GetComponent<Coin> ();
			if (coin != null) {
				coin.UpdateCoin ();
			} 
		}
	}
	#endregion
}
