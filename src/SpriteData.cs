/*
 * SpritesData lists characters; each SpriteModel's state uses SpriteCell.SpriteState codes, and
 * its skins feed the skin grid.
 */
using System.Collections.Generic;

public class SpritesData {
	public List<SpriteModel> character = new List<SpriteModel>();
}

[System.Serializable]
public class SpriteModel{
    public string name = "LDH";
    public int id = 1;
    public int state = 1;
    public int freeSkinId;
    public string currenSkin = string.Empty;
    public List<SkinModel> skins = new List<SkinModel>();
}
