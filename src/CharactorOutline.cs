/*
 * Sets the outline material's _Outline width at start: a thinner value in the scene with build
 * index 4, otherwise 0.010.
 */
using UnityEngine;

public class CharactorOutline : MonoBehaviour
{
    public Material m_outline;

    void Start()
    {
        float with = 0.010f;
        var sn = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        switch (sn.buildIndex)
        {
            case 4:
                with = 0.0011f;
                break;
            default:
                break;
        }

        m_outline.SetFloat("_Outline", with);
    }
}
