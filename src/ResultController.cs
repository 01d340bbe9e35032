/*
 * Plays the level result screen: Start takes the ResultRequireModel passed through the scene
 * manager and runs Init, which spawns the chosen character, types out each task with half-second
 * pauses, ticks and stars completed ones, then picks a success or failure animation from
 * ShowAssess before showing coins and buttons. Stars follow the model's task list, while the
 * verdict counts completed tasks in TaskManager's copy for the same level. Share, Next, Restart
 * and GoHome are button handlers; Next unlocks the following level and loads it, or goes home when
 * none is left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using telteNia;
using UnityEngine.UI;

/// <summary>
/// Data handed to the result scene: level name, tasks to display and coins earned.
/// </summary>
public class ResultRequireModel
{
    public string level;
    public List<LevelTasksModel> tasks;
    public int coin;

    public ResultRequireModel(string _level, List<LevelTasksModel> _task,int _coin)
    {
        level = _level;
        tasks = _task;
        coin = _coin;
    }
}

public class ResultController : MonoBehaviour
{
    public GameObject[] characterPrefabs;
    public Text levelLabel,coinLabel;
    public GameObject characterCreatePoint;
    /// <summary>
    /// Indexed like the model's tasks, so stars, m_taskTextArr and m_tickImageArr need at least as
    /// many entries as there are tasks.
    /// </summary>
    public GameObject[] stars;
    public GameObject successEffect;
    public Text dialogText;
    public GameObject qrCode;
    public string[] dialogContents;
    public Sprite m_tickSprite;

    public Text[] m_taskTextArr;        // 显示任务介绍
    public Image[] m_tickImageArr;      // 显示任务完成情况
    
    private ResultRequireModel m_curResult;

    public Text[] m_tipsArr;
    public GameObject[] m_buttons;

    public void ShowBtn()
    {
        for (int i = 0; i < m_buttons.Length; i++)
        {
            m_buttons[i].SetActive(true);
        }
    }

    void Start()
    {
        // The as cast yields null if the scene was loaded without a ResultRequireModel, and Init
        // reads this model throughout.
        m_curResult = GameSceneManager.GetCurrentSceneObject() as ResultRequireModel;
        
        StartCoroutine("Init");
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            // Pressing P reruns Init, which spawns another character each time.
            StartCoroutine("Init");
        }
    }
    IEnumerator Init()
    {
        WaitForSeconds wait = new WaitForSeconds(0.5f);
        
        // The prefab is picked by the enum value's position among the enum's declared values, so
        // characterPrefabs must follow that declaration order.
        GameObject character = Helper.CreateGameObject(
            characterCreatePoint,
            characterPrefabs[Array.IndexOf(Enum.GetValues(SingletonTemplate<GameManager>.Instance.currentCharacter.GetType()), SingletonTemplate<GameManager>.Instance.currentCharacter)]
        );
        character.GetComponent<BoxCharacterSkin>().SetTexture(SingletonTemplate<GameManager>.Instance.currentSkin);
        character.transform.localScale = new Vector3(200,200,200);
        character.transform.localPosition = new Vector3(0, 30, -500);
        character.transform.localEulerAngles = new Vector3(0, 160, 0);

        levelLabel.text = SingletonTemplate<LanguageManager>.Instance.Get(31) + " " + m_curResult.level;
        LevelTasksModel[] levelTasksCopy = SingletonTemplate<TaskManager>.Instance.GetLevelTasks(m_curResult.level);
        
        int completeTaskCount = 0;
        if (m_curResult.tasks.Count > 0)
        {
            for (var i = 0; i < m_curResult.tasks.Count; i++)
            {
                // 显示关卡目标内容
                m_taskTextArr[i].gameObject.SetActive(true);
                m_taskTextArr[i].DOText(
                    SingletonTemplate<GameManager>.Instance.SelectLanguage == GameManager.Language.Chinese ? m_curResult.tasks[i].descCH : m_curResult.tasks[i].descEN,
                    0.4f,
                    true
                );
                
                // Waits after starting the 0.4-second typing effect, so each task has half a
                // second on screen before its result.
                yield return wait;
                if (m_curResult.tasks[i].complete)
                {
                    // 显示对勾
                    m_tickImageArr[i].overrideSprite = m_tickSprite;
                    // 显示加星星
                    stars[i].SetActive(true);
                    // 达成任务，进度条显示为充满
                    int index = i;
                    // index copies i so the tween closures keep this task's image instead of the
                    // shared loop variable.
                    DOTween.To(() =>
                        {
                            return m_tickImageArr[index].fillAmount;
                        },
                        (x) =>
                        {
                            m_tickImageArr[index].fillAmount = x;
                        },
                        1f,
                        0.5f
                    );

                    yield return wait;

                }
                // Every image ends at full fill; an incomplete task gets the fill set directly,
                // with no tween or tick sprite.
                m_tickImageArr[i].fillAmount = 1;

                
            }

            for (int i = 0; i < levelTasksCopy.Length; i++)
            {
                if (levelTasksCopy[i].complete)
                {
                    completeTaskCount++;
                }
            }
            // ShowAssess returns 3 when all tasks are done or there are none and 1 otherwise; any
            // other value leaves the character idle. For example, 3 tasks with 2 complete gives 1
            // and the failure animation.
            switch (ShowAssess(levelTasksCopy.Length, completeTaskCount))
            {
                case 1:
                    character.GetComponent<BoxCharacterAnimator>().Failure();
                    break;
                case 3:
                    character.GetComponent<BoxCharacterAnimator>().Success();
                    GameObject sucessEffect = Helper.CreateGameObject(Helper.GetCanvas(), this.successEffect);
                    sucessEffect.transform.localScale = Vector3.one * 60;
                    sucessEffect.transform.localPosition = new Vector3(0, 605.0f, -838.0f);
                    break;
            }
        }
        else
        {
            // 显示关卡描述提示
            m_tipsArr[0].gameObject.SetActive(false);
            m_tipsArr[1].gameObject.SetActive(true);

            // With no tasks in the model the result always counts as full success; only the tip
            // text depends on whether TaskManager has tasks for the level.
            if (levelTasksCopy != null && levelTasksCopy.Length > 0)
            {

                ShowAssess(1, 1);
                m_tipsArr[1].DOText(SingletonTemplate<LanguageManager>.Instance.Get(32), 0.5f, true);
            }
            else
            {
                ShowAssess(0, 0);
                m_tipsArr[1].DOText(SingletonTemplate<LanguageManager>.Instance.Get(163), 0.5f, true);
            }

            yield return wait;
            character.GetComponent<BoxCharacterAnimator>().Success();

            
            GameObject sucessEffect = Helper.CreateGameObject(Helper.GetCanvas(), this.successEffect);
            sucessEffect.transform.localScale = Vector3.one * 60;
            sucessEffect.transform.localPosition = new Vector3(0, 605.0f, -838.0f);
        }
        
        

        UpdateCoinLabel(m_curResult.coin);
        
        ShowBtn();

        yield return null;
    }
    
    /// <summary>
    /// Types the verdict text and returns 3 or 1 as a rating, turning literal "\n" sequences in the
    /// language strings into line breaks. Example: total 4 with complete 1 leaves lst 3, so string
    /// 35 has "%%" replaced by "3" and 1 is returned.
    /// </summary>
    int ShowAssess(int total, int complete)
    {
        string assessMention;

        if(total == 0)
        {
            dialogText.DOText(SingletonTemplate<LanguageManager>.Instance.Get(33).Replace("\\n","\n"), 0.5f, true);
            return 3;
        }

        int lst = total - complete;
        if (lst == 0)
        {
            dialogText.DOText(SingletonTemplate<LanguageManager>.Instance.Get(34).Replace("\\n","\n"), 0.5f, true);
            return 3;
        }
        else
        {
            assessMention = SingletonTemplate<LanguageManager>.Instance.Get(35).Replace("\\n","\n");
            var moleFontNumber = lst.ToString();
            dialogText.DOText(assessMention.Replace("%%", moleFontNumber), 0.5f, true);
            return 1;
        }
    }

    void UpdateCoinLabel(int _coin)
    {
        // Prefixes a plus sign, so 50 shows "+50"; the label then fades to white over half a
        // second.
        coinLabel.text = "+" + _coin;
        coinLabel.DOColor(Color.white,0.5f);
    }

    public void GoHome()
    {
        GameSceneManager.LoadScene("home");
    }

    public void Share()
    {
        // The QR code is made visible so the screenshot includes it.
        qrCode.SetActive(true);
        // Subscribes before the save starts so the completion event is not missed; ScreenshotSaved
        // unsubscribes so later shares do not stack handlers.
        ScreenshotManager.ScreenshotFinishedSaving += ScreenshotSaved;
        StartCoroutine(ScreenshotManager.Save("teltenia", "zendenix", true));
    }

    void ScreenshotSaved()
    {
        ScreenshotManager.ScreenshotFinishedSaving -= ScreenshotSaved;
        AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(57), "Canvas");
        // Hiding is delayed by 0.02 seconds instead of happening at once.
        Invoke(nameof(HideQR), 0.02f);
    }

    void HideQR()
    {
        qrCode.SetActive(false);
    }

    public void Restart()
    {
        GameSceneManager.LoadScene("telteNia");
    }

    public void Next()
    {
        telteNiaRequireModel _r = new telteNiaRequireModel();

        // Unlocks the following level before asking for its name.
        SingletonTemplate<SectionManager>.Instance.UnLockNextLevel(m_curResult.level);

        string nextLevel = SingletonTemplate<SectionManager>.Instance.GetNextLevel(m_curResult.level);

        Debug.Log(nextLevel);
        
        // An empty name means there is no next level, so the player goes home.
        if (nextLevel.Length != 0)
        {
            _r.level = nextLevel;
            GameSceneManager.LoadScene("telteNia", _r);
        }
        else
        {
            GameSceneManager.LoadScene("home");
        }
    }
}
