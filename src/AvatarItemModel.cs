/*
 * Serializable data for one avatar; avatarStatus holds the AvatarItem.AvatarItemStatus numbers 1
 * to 3 that the grid reads.
 */
using UnityEngine;

[System.Serializable]
public class AvatarItemModel
{
    public int avatarId;
    public string nameCH;
    public string nameEN;
    public int status;
    public string unlockDescCH;
    public string unlockDescEN;
    public int unlockParam;
    public int unlockType;
    public int unlockValue;
    public int avatarStatus;
}
