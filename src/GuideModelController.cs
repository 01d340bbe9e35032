/*
 * Plays a looping demonstration of a character following a scripted route. Each entry of
 * animations names the step to run at the matching entry of paths. Every step starts a tween or
 * timer whose completion calls Next, which advances index and reenters Loop, so the steps chain
 * themselves. Once index passes the last path, the character, chips and end block are reset and
 * the script starts over.
 */
using UnityEngine;
using DG.Tweening;

public class GuideModelController : MonoBehaviour
{
    Transform character;
    public Vector3 LocalPos;

    public Transform[] paths;
    public string[] animations;
    public BoxChip[] chips;
    public BoxChip end;

    BoxCharacterAnimator animator;
    int index;
    float moveDuration = 1f;
    float jumpDuration = 0.8f;
    float rotateDuration = 0.4f;

    void Start()
    {
        character = Instantiate(WorkspaceManager.Instance.CharactorPrefab, transform).transform;
        character.localPosition = LocalPos;
        character.localEulerAngles = new Vector3(0, 90, 0);
        animator = character.GetComponent<BoxCharacterAnimator>();
        // With chips present, the end block starts disabled and turns on only after every chip is
        // picked.
        if (chips.Length > 0)
        {
            end.SetEndActive(false);
        }
        Loop();
    }

    async void Loop()//异步回调
    {
        // After the last step there is an 800 ms pause, then position, rotation, chips and end
        // block are restored before step 0 runs.
        if (index > paths.Length - 1)
        {
            await System.Threading.Tasks.Task.Delay(800);
            // The await can resume after this object is destroyed, so the character is checked
            // before it is touched.
            if(character == null)
            {
                return;
            }
            //位置重置
            character.transform.localEulerAngles = new Vector3(0, 90, 0);
            character.transform.localPosition = paths[0].localPosition + Vector3.up * 0.5f;
            index = 0;
            //物块重置
            if (chips.Length > 0)
            {
                foreach (BoxChip chip in chips)
                {
                    chip.isPicked = false;
                    chip.gameObject.SetActive(true);
                    chip.transform.localScale = Vector3.one * 0.012f;
                    // Each reset lowers the chip by one unit from its current local position.
                    chip.transform.localPosition = chip.transform.localPosition + Vector3.down;
                }
            }
            if (end != null)
            {
                end.isPicked = false;
                end.gameObject.SetActive(true);
                end.transform.localScale = Vector3.one * 0.03f;
                end.transform.localPosition = end.transform.localPosition + Vector3.down;
                if (chips.Length > 0)
                {
                    end.SetEndActive(false);
                }
                else
                {
                    end.SetEndActive(true);
                }
            }
        }

        if (character == null)//在guidepanel为空时停止运行
        {
            return;
        }

        // animations must be at least as long as paths, since both share index. A name outside
        // this list calls nothing, so Next is never reached and the loop stops at that step.
        string animation_name = animations[index].ToLower();
        if (animation_name == "move")
            Move();
        else if (animation_name == "idle")
            Idle();
        else if (animation_name == "right")
            RotateR();
        else if (animation_name == "left")
            RotateL();
        else if (animation_name == "jump")
            Jump();
        else if (animation_name == "transfer")
            Transfer();
        else if (animation_name == "end")
            End();
        else if (animation_name == "chip")
            Chip();
        else if (animation_name == "success")
            Success();
    }

    void Success()
    {
        animator.Success();
        int delay = 0;
        // The tweened int is never read; the 0-to-99 tween over 2 seconds only acts as a timer
        // that fires Next.
        DOTween.To(() => { return delay; }, x => delay = x, 99, 2f).OnComplete(() =>
        {
            Next();
        });
    }

    void End()
    {
        end.Pick();
        Next();
    }

    void Chip()
    {
        // Picks only the first unpicked chip per step, then scans all chips. The end block is
        // enabled once none is left unpicked, which includes an empty chips array.
        bool over = true;
        foreach (BoxChip chip in chips)
        {
            if (!chip.isPicked)
            {
                chip.Pick();
                break;
            }
        }
        foreach (BoxChip chip in chips)
        {
            if (!chip.isPicked)
            {
                over = false;
            }
        }
        if (over)
        {
            end.SetEndActive(true);
        }
        Next();
    }

    void Transfer()
    {
        animator.Idle(true);
        int delay = 0;
        // Transfer puts the character straight onto the path point, holds idle for 0.2 s, then
        // continues.
        character.transform.localPosition = paths[index].localPosition + Vector3.up * 0.5f;
        DOTween.To(() => { return delay; }, x => delay = x, 99, 0.2f).OnComplete(() =>
        {
            Next();
        });
    }

    void Idle()
    {
        animator.Idle(true);
        character.transform.localPosition = paths[index].localPosition + Vector3.up * 0.5f;
        int delay = 0;
        DOTween.To(() => { return delay; }, x => delay = x, 99, 0.3f).OnComplete(() =>
        {
            Next();
        });
    }
    void Move()
    {
        animator.Walk();
        // Targets sit 0.5 units above each path point, the same height used by the reset and the
        // other steps.
        character.DOLocalMove(paths[index].localPosition + Vector3.up * 0.5f, moveDuration).OnComplete(() =>
        {
            Next();
        });
    }

    void RotateR()
    {
        animator.Right();
        // Turns are relative to the current angle, 90 degrees per step.
        character.DOLocalRotate(character.localEulerAngles + new Vector3(0, 90, 0), rotateDuration).OnComplete(() =>
        {
            Next();
        });
    }

    void RotateL()
    {
        animator.Left();
        character.DOLocalRotate(character.localEulerAngles + new Vector3(0, -90, 0), rotateDuration).OnComplete(() =>
        {
            Next();
        });
    }

    void Jump()
    {
        animator.Jump();
        character.DOLocalJump(paths[index].localPosition + Vector3.up * 0.5f, 1, 1, jumpDuration).OnComplete(() =>
        {
            Next();
        });
    }

    void Next()
    {
        index++;
        Loop();
    }

}
