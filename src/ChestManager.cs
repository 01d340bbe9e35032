/*
 * Runs a paid capsule draw, shown as a Spine ball animation, using either coins or diamonds. Start
 * shows the prices of items 111 and 112 from ItemManager. A click checks the currency's flag and
 * the player's balance; InitAnimationPanel then resets the panel, plays the ball, and starts the
 * timed sound coroutine and the POST request side by side. The request callback stores the prizes
 * in m_curData and charges the price. AfterPlayBallSound polls m_curData and, once it is set, runs
 * the flash and result view, where InitInventoryItem lists the prizes and adds them to the
 * player's items.
 */
using System;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using LitJson;
using UnityEngine.UI;

public class BtnChest : MonoBehaviour
{
    public ChestManager m_manager;

    /// <summary>
    /// Plays AudioClips[0] through the manager when sound is on.
    /// </summary>
    public void PlaySound()
    {
        m_manager.PlayMusicEffect(0);
    }
}

public class ChestManager : MonoBehaviour
{
    //皮皮球
    public SkeletonGraphic[] SpineChests;
    private GameObject m_obj;
    //动画面板
    public GameObject AnimationPanel;
    public GameObject[] AnimationPanelObjects;
    //闪烁组件
    public RectTransform Blink;
    public Image WhiteScreen;
    public Text[] moneyTexts;
    //Token狗盆
    public InventoryItem itemPrefabs;
    public List<InventoryItem> InventoryArr;

    //受控于动画状态的组件
    private Tween[] tween;
    /// <summary>
    /// Prizes array from the latest reply. It is null while a draw waits, and the polling loop
    /// relies on that.
    /// </summary>
    private JsonData m_curData;
    //再次请求时间
    private int m_requestTimes;
    //最大额度
    public int[] m_maxPay;

    public Sprite CoinSprite;
    //暂时只能购买一次
    private bool CoinFlag;
    /// <summary>
    /// Each of these two flags turns false only when the server answers error code 1113 for that
    /// currency. After that, the currency's click shows toast text 153 instead of drawing.
    /// </summary>
    private bool DiamondFlag;
    //音效组件
    public AudioSource m_AudioSource;
    public AudioClip[] AudioClips;
    void Start()
    {
        m_maxPay = new int[2];
        // Index 0 is the coin price (item 111) and index 1 the diamond price (item 112). The same
        // values are charged after a successful reply.
        m_maxPay = new int[] { SingletonTemplate<ItemManager>.Instance.itemsDict[111].priceValue, SingletonTemplate<ItemManager>.Instance.itemsDict[112].priceValue };
        moneyTexts[0].text = m_maxPay[0].ToString();
        moneyTexts[1].text = m_maxPay[1].ToString();
        InitEvent();
    }

    //初始化组件
    private void InitEvent()
    {
        CoinFlag = true;
        DiamondFlag = true;
        tween = new Tween[1];
        AnimationPanel.SetActive(true);
        // Turning the panel on and straight back off leaves it hidden after its objects have been
        // activated once.
        AnimationPanel.SetActive(false);
    }

    //获取对应类型的礼物
    public void OnCoinClick(int id)
    {
        if (!CoinFlag)
        {
            AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(153), "Canvas");
            return;
        }
        // The balance is checked here, but the price is taken only in the request callback, once
        // the server answers with prizes.
        if (SingletonTemplate<CoinManager>.Instance.CoinValue >= m_maxPay[0])
        {
            // id goes to the request as the item id, while 0 picks the coin ball in SpineChests.
            StartCoroutine(InitAnimationPanel(id, 0));
        }
        else
        {
            AlertViewManager.ShowToast("金币不足！无法扭蛋", "Canvas");
        }
    }

    public void OnDiamondClick(int id)
    {
        if (!DiamondFlag)
        {
            AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(153), "Canvas");
            return;
        }
        if (SingletonTemplate<CoinManager>.Instance.DiamondValue >= m_maxPay[1])
        {
            StartCoroutine(InitAnimationPanel(id, 1));
        }
        else
        {
            AlertViewManager.ShowToast("钻石不足！无法扭蛋！", "Canvas");
        }
    }

    /// <summary>
    /// 开始播放动画颠皮皮球
    /// </summary>
    /// <returns></returns>
    private IEnumerator InitAnimationPanel(int id, int _type)
    {
        PlayMusicEffect(1);
        yield return null;
        ResetChest();
        AnimationPanel.SetActive(true);
        SpineChests[_type].gameObject.SetActive(true);
        SpineChests[_type].AnimationState.SetAnimation(0, "animation", false);
        // Started by name so that the coroutine can stop itself with StopCoroutine using the same
        // name.
        StartCoroutine("AfterPlayBallSound");
        // The request runs alongside the sounds. Its reply is awaited through m_curData, not here.
        StartCoroutine(SendRequest(id));
    }

    /// <summary>
    /// 播放音效并等待时间
    /// </summary>
    /// <returns></returns>
    private IEnumerator AfterPlayBallSound()
    {
        // Sounds 2, 3 and 4 play at 0.6, 1.9 and 2.45 seconds, and polling starts at 2.65 seconds.
        yield return new WaitForSeconds(0.6f);
        PlayMusicEffect(2);
        yield return new WaitForSeconds(1.3f);
        PlayMusicEffect(3);
        yield return new WaitForSeconds(0.55f);
        PlayMusicEffect(4);
        yield return new WaitForSeconds(0.2f);
        // Polls for the reply each second; on the third miss the panel closes and the count
        // resets, and a later reply opens it again with the prizes.
        while (m_curData == null)
        {
            yield return new WaitForSeconds(1);
            m_requestTimes++;
            if (m_requestTimes == 3)
            {
                AnimationPanel.SetActive(false);
                StopCoroutine("AfterPlayBallSound");
                m_requestTimes = 0;
            }
        }
        // When the reply lands while the panel is still open, the request callback leaves this
        // start to the coroutine.
        StartCoroutine("AfterPlayBlinkAndResult");
    }

    async void AComplete(TrackEntry trackEntry)
    {
        bool nextFlag = false;
        int _time = 0;
        //发送请求 + 等待请求
        while (m_curData == null)
        {
            await System.Threading.Tasks.Task.Delay(1000);
            m_requestTimes++;
            if (m_requestTimes == 3)
            {
                AnimationPanel.SetActive(false);
                m_requestTimes = 0;
                nextFlag = true;
                break;
            }
        }

        if (nextFlag)
        {
            OnChestCloseClick();
        }
    }

    /// <summary>
    /// 播放闪烁动画
    /// </summary>
    /// <returns></returns>
    private IEnumerator AfterPlayBlinkAndResult()
    {
        Blink.gameObject.SetActive(true);
        // The flash grows over 0.2 seconds from the 200 by 200 that ResetChest sets to 512 by 512,
        // while the white screen fades in from zero alpha.
        Blink.DOSizeDelta(new Vector2(512, 512), 0.2f);
        yield return new WaitForSeconds(0.1f);

        WhiteScreen.gameObject.SetActive(true);
        WhiteScreen.DOColor(Color.white, 0.5f);
        yield return new WaitForSeconds(0.5f);
        Blink.gameObject.SetActive(false);
        WhiteScreen.gameObject.SetActive(false);
        PlayMusicEffect(5);
        AnimationPanelObjects[2].SetActive(false);
        AnimationPanelObjects[3].SetActive(true);

        //动画层 + 音效
        if (tween[0] == null)
        {
            // The tween is made once with auto kill off. Later draws Restart it, which plays the
            // slide again from its first start point to local Y 0.
            tween[0] = AnimationPanelObjects[3].transform.DOLocalMoveY(0, 0.5f).SetAutoKill(false);
        }
        else
        {
            tween[0].Restart();
        }
        //开始结算界面
        InitInventoryItem();
        yield return new WaitForSeconds(0.5f);
        AnimationPanelObjects[4].SetActive(true);
    }

    /// <summary>
    /// 重置皮皮球界面
    /// </summary>
    private void ResetChest()
    {
        for (int i = 0; i < AnimationPanelObjects.Length; i++)
        {
            AnimationPanelObjects[i].SetActive(false);
        }
        Blink.gameObject.SetActive(false);
        WhiteScreen.gameObject.SetActive(false);
        WhiteScreen.color = new Color(1, 1, 1, 0);
        Blink.sizeDelta = new Vector2(200, 200);
        m_requestTimes = 0;
        // Clearing the previous reply makes AfterPlayBallSound wait for the new one.
        m_curData = null;
        // Rows from earlier draws are reused, so they stay hidden until InitInventoryItem fills
        // them.
        for (int i = 0; i < InventoryArr.Count; i++)
        {
            InventoryArr[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 停止动画
    /// </summary>
    private void StopAnimation()
    {
        AnimationPanelObjects[4].SetActive(false);
        for (int i = 0; i < tween.Length; i++)
        {           
            // Complete puts the result panel at its end position, and Pause keeps the tween
            // available for Restart.
            tween[i].Complete();
            tween[i].Pause();
        }
    }

    /// <summary>
    /// 初始化结算区域
    /// </summary>
    private void InitInventoryItem()
    {
        // This method only adds rows. With 3 rows and 5 prizes, 2 new rows go under the first
        // child of object 3; with more rows than prizes, the extras stay hidden.
        int _count = m_curData.Count - InventoryArr.Count;
        if (_count > 0)
        {
            for (int i = 0; i < _count; i++)
            {
                InventoryItem _item = Instantiate(itemPrefabs.gameObject, AnimationPanelObjects[3].transform.GetChild(0)).GetComponent<InventoryItem>();
                InventoryArr.Add(_item);
            }
        }
        for (int i = 0; i < m_curData.Count; i++)
        {
            JsonData _data = m_curData[i];
            int _itemId = int.Parse(_data["itemId"].ToString());
            int _quantity = int.Parse(_data["quantity"].ToString());
            ItemModel m_itemSetting = SingletonTemplate<ItemManager>.Instance.itemsDict[_itemId];
            m_itemSetting.quantity += _quantity;
            InventoryArr[i].gameObject.SetActive(true);
            InventoryArr[i].itemName.text = SingletonTemplate<GameManager>.Instance.SelectLanguage == GameManager.Language.Chinese ? m_itemSetting.nameCH : m_itemSetting.nameEN;
            InventoryArr[i].count.text = _quantity.ToString();

            if (m_itemSetting.itemType == "TOKEN")
            {
                InventoryArr[i].item.SetActive(true);
                InventoryArr[i].Image.gameObject.SetActive(false);
                // The img field holds a number, which is parsed as a float and cut to an int to
                // find the chip sprite. Unknown ids fall back to chip 1001.
                int chipId = (int)float.Parse(m_itemSetting.img);
                if (ImageManager.Instance.ChipSpriteDict.ContainsKey(chipId))
                {
                    InventoryArr[i].tokenImage.overrideSprite = ImageManager.Instance.ChipSpriteDict[chipId];
                }
                else
                {
                    InventoryArr[i].tokenImage.overrideSprite = ImageManager.Instance.ChipSpriteDict[1001];
                }
            }
            else
            {
                InventoryArr[i].item.SetActive(false);
                InventoryArr[i].Image.gameObject.SetActive(true);
                if (m_itemSetting.itemType == "COIN")
                {
                    InventoryArr[i].Image.overrideSprite = CoinSprite;
                    // Coin prizes also credit coins: an itemValue of "50" with quantity 3 gives
                    // 150.
                    SingletonTemplate<CoinManager>.Instance.GainCoin(int.Parse(m_itemSetting.itemValue) * _quantity);
                }
                else
                {
                    InventoryArr[i].Image.overrideSprite = ImageManager.Instance.ChipSpriteDict[1001];
                }
            }
        }
    }

    /// <summary>
    /// 获取对应类型的宝箱
    /// </summary>
    /// <param name="_type"></param>
    /// <returns></returns>
    private IEnumerator SendRequest(int _type)
    {
        JsonData param = new JsonData();
        param["itemId"] = _type;
        SingletonTemplate<HttpRequest>.Instance.POST("/api/teltenia/gashapon", param, false, text =>
        {
            Debug.Log("success " + text);
            JsonData _data = JsonMapper.ToObject(text);
            m_curData = _data["prizes"];
            //减掉宝箱种类对应费用
            if (_type == 111)
            {
                SingletonTemplate<CoinManager>.Instance.PayCoin(m_maxPay[0]);
            }
            else
            {
                SingletonTemplate<CoinManager>.Instance.PayDiamond(m_maxPay[1]);
            }
            // A reply that comes after the wait gave up and closed the panel is shown now.
            if (!AnimationPanel.activeSelf)
            {
                AnimationPanel.SetActive(true);
                StartCoroutine("AfterPlayBlinkAndResult");
            }
        }, (error, message) =>
        {
            //异常处理
            JsonData _data = JsonMapper.ToObject(error);
            // Error code 1113 disables the currency that was tried. Any other error shows toast
            // text 66, or m_obj when it is set.
            if (_data["error_code"].ToString() == "1113")
            {
                if (_type == 111)
                {
                    CoinFlag = false;
                }
                else
                {
                    DiamondFlag = false;
                }
            }
            else
            {
                if (m_obj == null)
                {
                    AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(66), "Canvas");
                }
                else
                {
                    m_obj.SetActive(true);
                }
            }
        });
        yield return null;
    }

    /// <summary>
    /// 关闭宝箱
    /// </summary>
    public void OnChestCloseClick()
    {
        StopAnimation();
        AnimationPanel.SetActive(false);
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="_index"></param>
    public void PlayMusicEffect(int _index)
    {
        if (SingletonTemplate<AudioManager>.Instance.IsSoundOn())
        {
            // Clips in use: 0 comes from BtnChest, 1 plays at the start, 2 to 4 during the ball,
            // and 5 at the result.
            m_AudioSource.PlayOneShot(AudioClips[_index]);
        }
    }
}
