/*
 * Keeps sprites keyed by integer ids parsed from their names. The first instance becomes a
 * persistent singleton and builds the avatar and chip dictionaries from the inspector arrays. Load
 * adds the PNG files from a folder to allResource and hands that dictionary to an optional
 * callback. Every sprite and file name must parse as an int, or int.Parse throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

public class LoadImageSetting {
    public string texPath;
    public int texWidth;
    public int texHeigth;      
}

/** 图片管理器 */
public class ImageManager : MonoBehaviour {

    /* ------- 单例模式 ------ */
    private static ImageManager _Instance;

    public static ImageManager Instance {
        get { return _Instance; }
    }
    [SerializeField]
    private Sprite[] AvatarSpriteList;
    [SerializeField]
    private Sprite[] ChipsSpriteList;
    public Dictionary<int, Sprite> AvatarSpriteDict;
    public Dictionary<int, Sprite> ChipSpriteDict;
    /// <summary>
    /// This dictionary is shared across Load calls, so it accumulates sprites from every folder
    /// loaded.
    /// </summary>
    public Dictionary<int, Sprite> allResource = new Dictionary<int, Sprite>();

    private void Start()
    {
        // A later instance leaves the existing singleton and its dictionaries untouched and builds
        // nothing.
        if (ImageManager.Instance != null)
        {
            return;
        }

        ImageManager._Instance = this;
        DontDestroyOnLoad(this.gameObject);
       
        AvatarSpriteDict = new Dictionary<int, Sprite>();
        foreach (Sprite spriteOne in AvatarSpriteList)
        {
            // When two sprites parse to the same id, the first one in the array is kept.
            if (!AvatarSpriteDict.ContainsKey(int.Parse(spriteOne.name)))
            {
                AvatarSpriteDict.Add(int.Parse(spriteOne.name), spriteOne);
            }
        }

        ChipSpriteDict = new Dictionary<int, Sprite>();
        foreach (Sprite spriteOne in ChipsSpriteList)
        {
            if (!ChipSpriteDict.ContainsKey(int.Parse(spriteOne.name)))
            {
                ChipSpriteDict.Add(int.Parse(spriteOne.name), spriteOne);
            }
        }
    }


    /// <summary>
    /// All files are read in the coroutine's first step, so the whole folder loads within one
    /// frame.
    /// </summary>
    public IEnumerator Load(LoadImageSetting setting,System.Action<Dictionary<int, Sprite>> _action=null)
    {
        List<string> filePaths = new List<string>();

        string imgtype = "*.png";
        string[] dirs = Directory.GetFiles(setting.texPath, imgtype);

        for (int i = 0; i < dirs.Length; i++)
        {
            filePaths.Add(dirs[i]);
        }

        for (int i = 0; i < filePaths.Count; i++)
        {
            // LoadImage replaces the initial size with the PNG's own dimensions, and the sprite
            // covers the whole texture with a centred pivot.
            Texture2D texture = new Texture2D(setting.texWidth, setting.texHeigth);
            texture.LoadImage(getImageByte(filePaths[i]));
            Sprite sprite1 = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
            sprite1.name = Path.GetFileNameWithoutExtension(filePaths[i]);
            // A file whose id is already present is ignored, so the sprite loaded first wins.
            if (!allResource.ContainsKey(int.Parse(sprite1.name)))
            {
                allResource.Add(int.Parse(sprite1.name), sprite1);
            }
        }

        if (_action != null)
        {
            _action(allResource);
        }
        else
        {
            yield return null;
        }
    }

    /// <summary>
    /// Reads the whole file into a byte array sized to the file's length.
    /// </summary>
    private byte[] getImageByte(string imagePath)
    {
        byte[] imgByte;
        using (FileStream files = new FileStream(imagePath, FileMode.Open))
        {
            imgByte = new byte[files.Length];
            files.Read(imgByte, 0, imgByte.Length);
            files.Close();
        }
        return imgByte;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override bool Equals(object other)
    {
        return base.Equals(other);
    }

    public override string ToString()
    {
        return base.ToString();
    }
}
