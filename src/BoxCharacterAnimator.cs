/*
 * Wraps the character's Animator. Each action method sets a trigger; most also cancel the pending
 * idle look-around, and some play a sound through the audio controller when one is set.
 * Look-arounds start 3–7 s after Start and repeat every 8–14 s until an action cancels them;
 * nothing here schedules them again. InitAnimationData ties animator speed and walkWaitTime to
 * GameController.gameSpeed and keeps them in step through the speed button.
 */
using UnityEngine;

public class BoxCharacterAnimator : MonoBehaviour
{
    public Animator animator;
    public telteNiaAudioController audioController;

    /// <summary>
    /// Milliseconds MoveTo waits after forcing idle mid-walk. It is 220 divided by animator speed,
    /// so 110 at speed 2.
    /// </summary>
    public int walkWaitTime;

    // Use this for initialization
    void Awake()
    {
        animator = transform.GetComponent<Animator>();

        if (audioController == null)
        {
            // Falls back to any audio controller in the scene. InitAnimationData may replace it
            // with the workspace's controller.
            audioController = GameObject.FindObjectOfType<telteNiaAudioController>();
        }
    }

    private void Start()
    {
        Invoke("LookAround", Random.Range(3, 8));
    }

    public void InitAnimationData()
    {
        if (WorkspaceManager.Instance != null)
        {
            audioController = WorkspaceManager.Instance.telteNiaAudioController;
            // Models whose parent name contains Guide keep the default speed and are not tied to
            // the speed button.
            if (transform.parent.name.IndexOf("Guide") == -1)
            {
                animator.speed = GameController.gameSpeed;
                walkWaitTime = (int)(220 / animator.speed);
                // Button index 3 of the start bar re-reads gameSpeed. The listener is added once and
                // removed when the character is destroyed.
                WorkspaceManager.Instance.start_btn.m_buttonArr[3].onClick.RemoveListener(OnSpeedClick);
                WorkspaceManager.Instance.start_btn.m_buttonArr[3].onClick.AddListener(OnSpeedClick);
            }
        }
    }

    void OnSpeedClick()
    {
        animator.speed = GameController.gameSpeed;
        walkWaitTime = (int)(220 / animator.speed);
    }

    void OnDestroy()
    {
        if (WorkspaceManager.Instance != null)
        {
            WorkspaceManager.Instance.start_btn.m_buttonArr[3].onClick.RemoveListener(OnSpeedClick);
        }
    }

    //移动
    public void Walk()
    {
        CancelInvoke("LookAround");
        animator.SetTrigger("walk");
        if(audioController != null)
        {
            audioController.Move();
        }
    }

    public void Idle(bool _flag = true)
    {
        animator.SetTrigger("idle");
    }

    //出现
    public void In()
    {
        animator.SetTrigger("in");
    }

    //闲置动作
    public void LookAround()
    {
        // Re-arms itself, so look-arounds continue until another action cancels the pending call.
        CancelInvoke("LookAround");
        animator.SetTrigger("look_around_idle");
        Invoke("LookAround", Random.Range(8, 15));
    }

    public void Left()
    {
        CancelInvoke("LookAround");
        animator.SetTrigger("left");
        if (audioController != null)
        {
            audioController.Rotate();
        }
    }

    public void Right()
    {
        CancelInvoke("LookAround");
        animator.SetTrigger("right");
        if (audioController != null)
        {
            audioController.Rotate();
        }
    }

    public void WalkError()
    {
        CancelInvoke("LookAround");
        animator.SetTrigger("walk_error");
    }

    public void WalkErrorWall()
    {
        CancelInvoke("LookAround");
        animator.SetTrigger("walk_error_wall");
    }

    public void Jump()
    {
        CancelInvoke("LookAround");
        animator.SetTrigger("jump");
        if (audioController != null)
        {
            audioController.Jump();
        }
    }

    public void Success()
    {
        CancelInvoke("LookAround");
        animator.SetTrigger("success");
        if (audioController != null)
        {
            audioController.Success();
        }
    }

    public void Failure()
    {
        CancelInvoke("LookAround");
        animator.SetTrigger("failure");
        if (audioController != null)
        {
            audioController.Error();
        }
    }

    public void head()
    {
        CancelInvoke("LookAround");
        animator.SetTrigger("head");
    }

    public void belly()
    {
        CancelInvoke("LookAround");
        animator.SetTrigger("belly");
    }

    public void other()
    {
        CancelInvoke("LookAround");
        animator.SetTrigger("other");
    }
}
