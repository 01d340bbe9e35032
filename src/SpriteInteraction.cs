/*
 * Plays a character reaction through BoxCharacterAnimator when the head or body is clicked, then
 * schedules LookAround after a random delay.
 */
using UnityEngine;

public class SpriteInteraction : MonoBehaviour
{
    private BoxCharacterAnimator cAnimator;
    // Start is called before the first frame update
    void Start()
    {
        cAnimator = GetComponent<BoxCharacterAnimator>();
    }

    public void HandlerHead()
    {
        print("clicked head");
        cAnimator.head();
        Invoke("LookAround", Random.Range(4, 9));
    }

    public void HandlerBody()
    {
        print("clicked body");
        // Integer Random.Range excludes its maximum, so 1-10 gives a belly reaction for 1-7 (70%)
        // and the other reaction otherwise; the follow-up delays are 5-11 or 3-7 seconds.
        int _clickNum = Random.Range(1, 11);
        if (_clickNum <= 7)
        {
            cAnimator.belly();
            Invoke("LookAround", Random.Range(5, 12));
        }
        else
        {
            cAnimator.other();
            Invoke("LookAround", Random.Range(3, 8));
        }
    }
    //四处张望
    public void LookAround()
    {
        cAnimator.LookAround();
    }
}
