/*
 * Plays a short intro for the skin guide: the character enters and looks around three times at
 * 1.6-second intervals. On the fourth tick the repeat is cancelled, the guide panel appears, and
 * idle starts 1.6 seconds later. The button opens the newShop scene with settings marking the
 * guide as the origin.
 */
using telteNia;
using UnityEngine;

public class SkinGuildSetting{
    public bool isComeFromSkinGuild = true;
}

public class SkinGuildController : MonoBehaviour {

    public BoxCharacterAnimator spriteAniController;

    public GameObject dialogObject;

    public GameObject guildPanelObject;

    private int counter = 3;

	// Use this for initialization
	void Start () {
        spriteAniController.In();
        InvokeRepeating("playLookAround",0f,1.6f);
	}

    private void playLookAround(){
        if (counter > 0)
        {
            spriteAniController.LookAround();
            counter--;
        }else{
            CancelInvoke();
            Invoke("playIde",1.6f);
            showDialog();
        }
    }

    private void playIde(){
        spriteAniController.Idle(true);
    }

    private void showDialog(){
        guildPanelObject.SetActive(true);
    }

    public void HandlerButton()
    {
        var settings = new SkinGuildSetting();
        GameSceneManager.LoadScene("newShop",settings);
    }
}
