/*
 * Data shapes for a level's guide: a level name with indexed dialogs. Each dialog can show a
 * portrait, focus a map position or a UI element, and place a finger at set positions with a
 * rotation and an animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuideController : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    public class GuideModel
    {
        public string levelName;
        public List<GuideDialogModel> dialogs;
    }
    public class GuideDialogModel
    {
        public int index;
        public string text;
        public string imageName;//要显示的立绘名字
        public string npcDirection;
        public GuideFocusModel focus;//要抓手的对象信息
    }

    public class GuideFocusModel
    {
        public Vector3 mapPosition;
        public string uiName;
        public GuideFingerModel finger;//要显示的手指信息
    }

    /// <summary>
    /// 手指模型， 指明手指的坐标和动画类型
    /// </summary>
    public class GuideFingerModel
    {
        public Vector3[] positons;
        public Vector3 rotate;
        public string animationType;
    }
}
