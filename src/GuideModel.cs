using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using telteNia;
using LitJson;

/// <summary>
/// Guide steps for one level, loaded from Resources by level name.
/// </summary>
[CreateAssetMenu(menuName = "Game Configure/Guide")]
public class GuideModel : ScriptableObject
{
    public string levelName;
    [SerializeField]
    public List<GuideConfig> guideConfig;
    public static IEnumerator GetGuideModeWithLevel(string level, Action<GuideModel> OnCompelete)
    {
        string path = "ScriptableObjectData/GuideModel_" + level;
        ResourceRequest r = Resources.LoadAsync(path, typeof(GuideModel));
        while (!r.isDone)
        {
            yield return null;
        }
        if (OnCompelete != null)
        {
            // Passes null when no asset exists for the level.
            OnCompelete(r.asset as GuideModel);
        }
    }
}

/// <summary>
/// One guide step; empty strings mark unused step kinds.
/// </summary>
[Serializable]
public class GuideConfig
{
    /// <summary>
    /// 左边文字
    /// </summary>
    public string Text;

    /// <summary>
    /// 翻译文字
    /// </summary>
    public string TextEN;

    /// <summary>
    /// 右边积木图解
    /// </summary>
    public string BlockImage;

    /// <summary>
    /// 积木图解英文
    /// </summary>
    public string BlockImageEN;

    /// <summary>
    /// 高亮工作区
    /// </summary>
    public string HighlightBlock;

    /// <summary>
    /// 高亮UI
    /// </summary>
    public string HighlightUI;

    /// <summary>
    /// 触碰
    /// </summary>
    public string TouchBlock;

    /// <summary>
    /// 拖动
    /// </summary>
    public string DragBlock;

    /// <summary>
    /// 拖动到删除区域
    /// </summary>
    public string DragRemove;

    /// <summary>
    /// true时可以通过点击直接进入下一步
    /// </summary>
    public bool IsCanNext;

    /// <summary>
    /// 点击指引的名字
    /// </summary>
    public string ClickButton;

    /// <summary>
    /// 点击指引的Button的Mask（不允许点击的Buttons）
    /// </summary>
    public string[] MaskObj;

    /// <summary>
    /// 指引类型
    /// </summary>
    public enum ConfigType
    {
        /// <summary>
        /// 文字
        /// </summary>
        Text = 1,

        /// <summary>
        /// 说明
        /// </summary>
        Pic,

        /// <summary>
        /// 高亮积木
        /// </summary>
        HighlightBlock,

        /// <summary>
        /// 高亮UI
        /// </summary>
        HighlightUI,

        /// <summary>
        /// 触碰
        /// </summary>
        TouchBlock,

        /// <summary>
        /// 拖动
        /// </summary>
        DragBlock,
    }

    /// <summary>
    /// Arguments follow field order; _flag sets IsCanNext and _clickName sets ClickButton.
    /// </summary>
    public GuideConfig(string _text, string _textEN, string imageCfg, string imageCfgEN, string highlightBlock, string highlightUI, string touchBlock, string dragBlock, string dragRemove, bool _flag, string _clickName, string[] _maskObj)
    {
        Text = _text;
        TextEN = _textEN;
        BlockImage = imageCfg;
        BlockImageEN = imageCfgEN;
        HighlightBlock = highlightBlock;
        HighlightUI = highlightUI;
        TouchBlock = touchBlock;
        DragBlock = dragBlock;
        DragRemove = dragRemove;
        IsCanNext = _flag;
        ClickButton = _clickName;
        MaskObj = _maskObj;
    }
}
