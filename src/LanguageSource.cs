/*
 * Localizes the attached Text or Image at start. A set id is looked up in the language manager;
 * otherwise an entry is picked from per-language arrays by the GameManager's language index.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSource : MonoBehaviour
{
    [SerializeField]
    string[] m_texts;
    [SerializeField]
    Sprite[] m_sprites;
    [SerializeField]
    int id = -1;

    void Start()
    {
        if (id != -1)
        {
            transform.GetComponent<Text>().text = SingletonTemplate<LanguageManager>.Instance.Get(id);
        }
        else
        {
            // An array is used only with at least two entries, and text wins over sprites when
            // both qualify.
            if (m_texts.Length >= 2)
            {
                transform.GetComponent<Text>().text = m_texts[SingletonTemplate<GameManager>.Instance.LanguageIndex];
            }
            else if (m_sprites.Length >= 2)
            {
                transform.GetComponent<Image>().sprite = m_sprites[SingletonTemplate<GameManager>.Instance.LanguageIndex];
            }
        }

    }
}
