/*
 * Plain serializable records for skin data. SkinModel's status uses the SkinCell.SkinState codes,
 * and its unlockType uses the SkinUnlockType codes. SkinCell overwrites status from unlockType and
 * is_useable unless status is already Purchased (4) or Selected (5). TempSkinModel carries a
 * similar field set keyed by skinId, plus charGroup.
 */
using UnityEngine;
using LitJson;

[System.Serializable]
public class SkinModel{
    public int id = 1002;
    public string name = string.Empty;
    public string nameCH;
    public string nameEN;
    public int status = 1;
    public int price = 100;
    public string oneWord = string.Empty;
    public string intro = string.Empty;
    public string getWay = string.Empty;
    public int unlockParam;
    public int unlockType;
    public int unlockValue;
    public int quality = 1;
    public int is_useable;
    public string descCH;
    public string descEN;
    public string unlockDescCH;
    public string unlockDescEN;
}

[System.Serializable]
public class TempSkinModel{
    public int skinId = 1002;
    public string nameCH = string.Empty;
    public int charGroup;
    public string nameEN;
    public int status = 1;
    public string oneWord = string.Empty;
    public string descCH = string.Empty;
    public string descEN = string.Empty;
    public int unlockParam;
    public int unlockValue;
    public int unlockType;
    public string unlockDescCH = string.Empty;
    public string unlockDescEN;
    public int quality = 1;
}
