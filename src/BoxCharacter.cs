/*
 * Drives one grid character: it spawns the model from a UFO, then turns move, jump and turn
 * commands into DOTween motions on this transform. Each command returns a Task that resolves when
 * its tween completes or is killed. Target cells come from the BuilderController found by name in
 * Start, with faceVector as the one-step grid offset that Rotate and RotateToNext keep in step
 * with the heading. After a move or jump lands, HandleEventBlock checks the cell underneath for
 * transfer, red or blue blocks. The model's animator and effect component play alongside each
 * motion.
 */
using System;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

public class BoxCharacter : MonoBehaviour
{
    public GameObject[] characterPrefabs;
    /// <summary>
    /// One grid step in the facing direction. MoveTo and jump add it to localPosition, and RotateTo
    /// sets it from a whole-degree yaw.
    /// </summary>
    public Vector3 faceVector;

    private BuilderController builderController;
    private BoxCharacterEffect effectController;

    public BoxCharacterAnimator animator;

    public Transform UFO;

    /// <summary>
    /// First Renderer under the model spawned by SetCharacter. It is null until then, so
    /// SwitchShader needs a character to have been spawned first.
    /// </summary>
    private Renderer currentModelMaterial;

    /// <summary>
    /// Last tween started by RotateToNext, kept to tell whether a turn is still playing.
    /// </summary>
    private DG.Tweening.Tweener curretnTweener;

    /// <summary>
    /// Seconds. Move, jump and rotate are divided by gameSpeed, so gameSpeed 2 turns the 1 s move
    /// into 0.5 s. The two wrong-walk waits are used unscaled.
    /// </summary>
    private float moveDuration = 1, jumpDuration = 0.8f, rotateDuration = 0.4f, walkWrongDuration = 1.5f, walkWrongWallDuration = 1f;

    public enum RotateType
    {
        Left90 = 1, Right90 = 2, Left180 = 3, Right180 = 4
    };

    // Use this for initialization
    void Start ()
    {
        builderController = GameObject.Find("BuilderController").GetComponent<BuilderController>();
        effectController = GetComponent<BoxCharacterEffect>();
    }

    public void SetCharacter(GameManager.Character type, string skin, Action OnComplete)
    {
        // Step one: the UFO glides to x=0, z=0 of its parent at its current height over 1 s. The
        // rest of the spawn runs from its completion.
        UFO.DOLocalMove(new Vector3(0, UFO.transform.localPosition.y, 0), 1).SetEase(Ease.OutCirc).OnComplete(() => {

            //UFO动画的回调
            UFO.Find("飞碟 传送角色").GetComponent<ParticleSystem>().Play();
            int delay = 0;
            // A throwaway int tween serves as a 0.4 s timer before the model appears.
            DG.Tweening.DOTween.To(() => delay, x => delay = x, 99, 0.4f).OnComplete(() =>
            {
                // The prefab slot is the position of type among the enum's values, so
                // characterPrefabs must follow the enum's order. An empty slot falls back to slot
                // 0.
                int index = Array.IndexOf(Enum.GetValues(type.GetType()), type);

                GameObject go = characterPrefabs[index];
                //如果没找到预制个模型，反转为主模型
                if (go == null)
                {
                    go = characterPrefabs[0];
                }
                GameObject characterModel = Instantiate(go);
                characterModel.transform.SetParent(transform);

                // Spawning stops here, and the model is destroyed, if this object's name lacks
                // BoxCharacter.
                if (!characterModel.transform.parent.name.Contains("BoxCharacter"))
                {
                    Destroy(characterModel, 0);
                    return;
                }
                
                // Called right after Instantiate, when the skin's Awake has built its lookup but
                // its Start has not yet run. A recognised name therefore keeps Start from applying
                // the default texture.
                characterModel.GetComponent<BoxCharacterSkin>().SetTexture(skin);
                
                currentModelMaterial = characterModel.transform.GetComponentInChildren<Renderer>();
                animator = characterModel.GetComponent<BoxCharacterAnimator>();
                // The model follows the speed button from here on.
                animator.InitAnimationData();


                characterModel.transform.localEulerAngles = Vector3.zero;

                // The model starts 2.8 units up at zero scale, then over 0.5 s drops to y -0.473
                // and grows to half size. The scale tween's completion fires the landing effect
                // and the caller's OnComplete.
                characterModel.transform.localPosition = new Vector3(0f, 2.8f, 0);
                characterModel.transform.localScale = Vector3.zero;

                animator.In();//飞碟升天，人物进入动画
                characterModel.transform.DOLocalMove( new Vector3(0, -0.473f, 0), 0.5f).SetEase(Ease.OutCirc);
                characterModel.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f).SetEase(Ease.OutCirc).OnComplete(() => {

                    effectController.Landing();
                    OnComplete();
                });

            });
        });
        // Set up at once with a 2.2 s delay. The model lands after 1 + 0.4 + 0.5 = 1.9 s, so the
        // UFO flies off to x=30 over 2 s after that and is then destroyed.
        UFO.DOLocalMove(new Vector3(30, UFO.transform.localPosition.y, 0), 2).SetEase(Ease.Linear).OnComplete(()=> {

            Destroy(UFO.gameObject, 0);

        }).SetDelay(2.2f);


    }


    /// <summary>
    /// Reacts to the block under pos once a move or jump has snapped into place. With no cell, or
    /// an ordinary type, it completes straight away.
    /// </summary>
    private void HandleEventBlock(Vector3 pos, TaskCompletionSource<bool> tcs ,Action OnComplete)
    {
        MapModel curCell = builderController.GetMapModel(pos + Vector3.down);
        if (curCell != null)
        {
            switch (curCell.type)
            {
                case MapModel.Type.Transfer:
                    // (-1,-1,-1) marks a transfer with no linked cell. Otherwise the character is
                    // placed one above the linked cell, with a landing effect: relation (3,0,5)
                    // gives (3,1,5).
                    if (curCell.relation != new Vector3(-1, -1, -1))
                    {
                        WorkspaceManager.Instance.GameRecordController.RecordBehavior(GameRecordController.BehaviorType.transfer);
                        transform.localPosition = curCell.relation + Vector3.up ;
                        effectController.Landing();

                        OnComplete();
                    }
                    break;
                case MapModel.Type.Red:
                    // Red and blue blocks record their behavior with the game record controller.
                    WorkspaceManager.Instance.GameRecordController.RecordBehavior(GameRecordController.BehaviorType.red);
                    break;
                case MapModel.Type.Blue:
                    WorkspaceManager.Instance.GameRecordController.RecordBehavior(GameRecordController.BehaviorType.blue);
                    break;
                default:
                    OnComplete();
                    break;
            }
        }
        else
        {
            OnComplete();
        }
    }
    
    /// <summary>
    /// Walks one cell along faceVector when the cell below the target is walkable and the target
    /// itself is empty or passable. A walkable target counts as a wall and plays a bump animation.
    /// Every other case plays a failed-walk animation in place.
    /// </summary>
    public async Task MoveTo()
    {
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        Vector3 next = this.transform.localPosition + faceVector;
        
        MapModel downCell = builderController.GetMapModel(next + Vector3.down);
        MapModel middleCell = builderController.GetMapModel(next);
        if (downCell != null && downCell.canWalk && ((middleCell != null && middleCell.canThrough) || middleCell == null))
        {
            // 正常行走逻辑
            if (animator.animator.GetCurrentAnimatorStateInfo(0).IsName("walk"))
            {
                animator.Idle();
                await Task.Delay(animator.walkWaitTime);
            }

            animator.Walk();
            // OnKill also resolves the task, so an awaiting caller is released if the tween is
            // killed early; TrySetResult ignores any second call.
            transform.DOLocalMove(next, moveDuration * (1 / GameController.gameSpeed))
                .SetEase(Ease.InOutSine)
                .OnComplete(() => {
                // Makes the position exactly next before HandleEventBlock looks up the grid cell
                // under it.
                transform.localPosition = next;
                HandleEventBlock(next, tcs, () => {
                        tcs.TrySetResult(true);
                });
                })
                .OnKill(() =>
                {
                    tcs.TrySetResult(true);
                });
        }
        else if (middleCell != null && middleCell.canWalk)
        {
            animator.WalkErrorWall();
            
            int temp = 0;

            // A dummy int tween acts as a walkWrongWallDuration timer. The task resolves when it
            // ends or is killed.
            DG.Tweening.DOTween.To(() => temp, x => temp = x, 99, walkWrongWallDuration)
            .OnComplete(() => {
                tcs.TrySetResult(true);
            })
            .OnKill(() =>
            {
                tcs.TrySetResult(true);
            });

        }
        // 错误行走逻辑
        else
        {
            animator.WalkError();

            int temp = 0;

            // Same timer pattern, lasting walkWrongDuration for the failed-walk animation.
            DG.Tweening.DOTween.To(() => temp, x => temp = x, 99, walkWrongDuration)
            .OnComplete(()=> {
                tcs.TrySetResult(true);
            })
            .OnKill(()=>
            {
                tcs.TrySetResult(true);
            });
        }
        await tcs.Task;
    }

    /// <summary>
    /// Jumps one cell along faceVector. It can drop onto the first walkable block below the target
    /// column, climb one row onto a walkable block that has space above it, or jump in place when
    /// neither works. Cells are read at call time, but the choice is made after a 0.05 s timer; the
    /// jump animation and effect start at once.
    /// </summary>
    public Task jump()
    {
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        Vector3 next = transform.localPosition + faceVector;
        Debug.Log("jump   " + next);

        MapModel middleCell = builderController.GetMapModel(next);
        MapModel upCell = builderController.GetMapModel(next + Vector3.up);
        MapModel downCell = builderController.GetMapModel(next + Vector3.down);

        int temp = 0;
        float jumpPower = 0.7f;
        DG.Tweening.DOTween.To(() => temp, x => temp = x, 99, 0.05f)
        .OnComplete(()=> {

            // The target and the cell under it are both empty or passable, so the character is
            // leaving an edge and searches down the column.
            if ((middleCell != null && middleCell.canThrough || middleCell == null) && (downCell != null && downCell.canThrough || downCell == null))
            {
                //向下寻边
                int emptyRows = 0;
                // Scans rows y-1 down to 0 at the target x and z. A block that is neither walkable
                // nor passable turns this into a jump in place. The first walkable block at row i
                // sets the landing to i+1 and scales jumpPower by the drop: from y 3 with ground
                // at i 1, the landing y is 2 and jumpPower is 0.7 × 2 = 1.4.
                for (int i = (int)transform.localPosition.y - 1; i >= 0; i--)
                {
                    MapModel cell = builderController.GetMapModel(new Vector3(next.x, i, next.z));
                    if (cell != null && !cell.canWalk && !cell.canThrough)
                    {
                        next = transform.localPosition;
                        break;
                    }
                    if (cell != null && cell.canWalk)
                    {
                        next.Set(next.x, i + 1, next.z);
                        jumpPower *= Mathf.Round(Mathf.Abs(transform.localPosition.y - i));
                        break;
                    }
                    emptyRows++;
                }
                // No ground was found: every row down to 0 was empty or passable, or the start was
                // y 0, where the loop never runs. The jump stays in place.
                if (emptyRows == (int)transform.localPosition.y)
                {
                    next = transform.localPosition;
                }
            }
            else if (middleCell != null && middleCell.canWalk && (upCell != null && upCell.canThrough || upCell == null))
            {
                // Climbing: the block in front is walkable and the cell above it is empty or
                // passable, so the landing is one row up.
                next.Set(next.x, next.y + 1, next.z);
            }
            else
            {
                next = transform.localPosition;
            }
            // One hop of jumpPower height over jumpDuration / gameSpeed. Landing snaps the
            // position, spawns the landing effect and hands off to HandleEventBlock.
            transform.DOLocalJump(next, jumpPower, 1, jumpDuration* (1 / GameController.gameSpeed)).OnComplete(()=> {

                transform.localPosition = next;
                effectController.Landing();
                HandleEventBlock(next, tcs, ()=> {
                    tcs.TrySetResult(true);
                });
            }).OnKill(()=>
            {
                tcs.TrySetResult(true);
            });




        });
        animator.Jump();
        effectController.Jump();
        return tcs.Task;
    }

    //角色旋转动作指令 Left90,Right90
    public Task Rotate(RotateType type)
    {
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        Vector3 toward = Vector3.zero;

        // Left90 adds -90 and Right90 adds 90 to the current yaw.
        switch (type)
        {
            case RotateType.Left90:
                animator.Left();
                toward = new Vector3(0, -90, 0);
                break;
            case RotateType.Right90:
                animator.Right();
                toward = new Vector3(0, 90, 0);
                break;
        }
        Vector3 next = transform.localEulerAngles + toward;
        // faceVector is set right away from the rounded target angle, taken below 360, before the
        // rotation tween finishes.
        int target = (int)Mathf.Round(next.y) % 360;
        RotateTo(target);

        // Takes rotateDuration / gameSpeed; as with moves, OnKill also resolves the task.
        transform.DOLocalRotate(next, rotateDuration* (1 / GameController.gameSpeed)).OnComplete(()=> {
            tcs.TrySetResult(true);
        }).OnKill(()=> {

            tcs.TrySetResult(true);
        });
        
        return tcs.Task;
    }

    /// <summary>
    /// Maps a whole-degree yaw to a grid step. 270 and -90 both mean left, and 0 and 360 mean
    /// forward. Any other value leaves faceVector unchanged.
    /// </summary>
    public void RotateTo(int y)
    {
        switch (y)
        {
            case 0:
                faceVector = Vector3.forward;
                break;
            case -90:
                faceVector = Vector3.left;
                break;
            case 90:
                faceVector = Vector3.right;
                break;
            case 180:
                faceVector = Vector3.back;
                break;
            case 270:
                faceVector = Vector3.left;
                break;
            case 360:
                faceVector = Vector3.forward;
                break;
        }
    }

    /// <summary>
    /// Turns a quarter to the right in 0.1 s and passes the final euler angles to complete. The yaw
    /// is rounded and fed to RotateTo before the tween check. A call made while a turn is still
    /// playing starts no tween and never calls complete.
    /// </summary>
    public void RotateToNext(Action<Vector3> complete)
    {
        float angle = transform.localEulerAngles.y + 90;

        angle = telteNia.Helper.ClampAngle(angle, 0, 360);
        angle = (int)Mathf.Round(angle);
        RotateTo((int)angle);

        if(curretnTweener == null)
        {
            curretnTweener = transform.DOLocalRotate(new Vector3 (0, angle, 0), 0.1f).OnComplete(()=> {
                // Setting the angle exactly after the tween leaves a whole-degree yaw for later
                // Rotate and RotateToNext calls.
                transform.transform.localEulerAngles = new Vector3(0, angle, 0);

                complete(transform.transform.localEulerAngles);
            });
        }
        else if(!curretnTweener.IsPlaying())
        {
            curretnTweener = transform.DOLocalRotate(new Vector3(0, angle, 0), 0.1f).OnComplete(() => {
                transform.transform.localEulerAngles = new Vector3(0, angle, 0);

                complete(transform.transform.localEulerAngles);
            }); 
        }
    }
    
    /// <summary>
    /// The Edit state swaps the model to a cutout shader and the Tip state to a rim shader. Other
    /// states change nothing. Renderer.material gives this renderer its own material instance.
    /// </summary>
    public void SwitchShader(GameConfig.GameState state)
    {
        Debug.Log("currentModelMaterial  =" + currentModelMaterial);
        if (state == GameConfig.GameState.Edit)
        {
            currentModelMaterial.material.shader = Shader.Find("Unlit/Transparent Cutout");
        }
        else if (state == GameConfig.GameState.Tip)
        {
            currentModelMaterial.material.shader = Shader.Find("Base/Rim");
        }
    }
}
