/*
 * Shows the player's current character in the lobby: Start maps each character to its prefab, and
 * after a 0.1 second delay Init spawns the prefab for GameManager's current character under
 * SpritePanel, applies the current skin and calls In on its animator.
 */
using System.Collections.Generic;
using UnityEngine;

public class LobbySpriteController : MonoBehaviour
{
    [System.Serializable]
    public struct SpriteButton
    {
        public GameManager.Character character;
        public GameObject prefab;
    }
    public Dictionary<GameManager.Character, GameObject> spriteMods;
    // 5种形象
    public SpriteButton[] spriteModsList;
    // UI里的角色面板
    public Transform SpritePanel;

    void SetSpriteBtnDictionay()
    {
        spriteMods = new Dictionary<GameManager.Character, GameObject>();
        for (int i = 0; i < spriteModsList.Length; i++)
        {
            // A character listed twice keeps its first prefab.
            if (!spriteMods.ContainsKey(spriteModsList[i].character))
            {
                spriteMods.Add(spriteModsList[i].character, spriteModsList[i].prefab);
            }

        }
    }

    // Start is called before the first frame update
    void Start()
    {

        SetSpriteBtnDictionay();

        // Init indexes spriteMods by the current character, so a character missing from the list
        // throws KeyNotFoundException there.
        Invoke("Init", 0.1f);
    }

    void Init()
    {
        GameObject myUserSprite = Instantiate(spriteMods[SingletonTemplate<GameManager>.Instance.currentCharacter]);
        myUserSprite.GetComponent<Transform>().SetParent(SpritePanel.transform);
        myUserSprite.GetComponent<Transform>().localPosition = new Vector3(0, -220f, 0);
        myUserSprite.GetComponent<Transform>().localRotation = new Quaternion(0, 180f, 0, 0);
        myUserSprite.GetComponent<Transform>().localScale = new Vector3(200f, 200f, 200f);
        myUserSprite.GetComponent<BoxCharacterSkin>().SetTexture(SingletonTemplate<GameManager>.Instance.currentSkin);
        myUserSprite.GetComponent<BoxCharacterAnimator>().In();

    }

}
