/*
 * Applies a named texture to the model material's main texture slot, looking the name up in a
 * dictionary built in Awake from the textures array. Start applies the first texture only when no
 * name has been set yet.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoxCharacterSkin : MonoBehaviour
{
    public Renderer render;
    public Texture[] textures;
    public List<string> textureNames = new List<string>();
    private Dictionary<string, Texture> textureDictonary;


    public string currentTextureName;

    private void Awake()
    {
        textureDictonary = new Dictionary<string, Texture>();
        foreach (Texture texture in textures)
        {
            string name = texture.name;
            // A duplicate texture name keeps the first texture but still adds another entry to
            // textureNames.
            if (!textureDictonary.ContainsKey(name))
            {
                textureDictonary.Add(name, texture);
            }
            textureNames.Add(name);
        }
    }

    private void Start()
    {
        if (currentTextureName.Length == 0)
        {
            SetTexture(textureNames[0]);
        }
    }

    public void SetTexture(string textureName)
    {
        try
        {
            // An unknown name throws in the lookup, is logged as a warning and leaves
            // currentTextureName as it was.
            render.material.SetTexture("_MainTex", textureDictonary[textureName]);
            currentTextureName = textureName;
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning(ex);
        }
    }

    public void SetMask(bool mask)
    {
        if (mask)
        {
            // The mask tints the material to a dark grey of 40/255 per channel.
            render.material.SetColor("_Color", new Color(0x28 / (float)0xff, 0x28 / (float)0xff, 0x28 / (float)0xff, 0xff));
        }
        else
        {
            render.material.SetColor("_Color", Color.white);
        }
    }

    public void SetUnknownMask()
    {
        render.material.SetColor("_Color", Color.black);
    }
}
