/*
 * Plays a Spine opening animation, then loops an optional ending one. A click replays the opening
 * only while ClickFlag is false, and ClickFlag turns back off when the opening ends unless
 * CompleteAction is set.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using UnityEngine.EventSystems;
using System;

//主要使用它的Spine控制功能
public class SpineController : MonoBehaviour, IPointerClickHandler
{
    #region Inspector
    [SpineAnimation]
    public string m_startingAnimation;
    [SpineAnimation]
    public string m_endingAnimation;

    public bool ClickFlag;
    #endregion

    public SkeletonGraphic skeletonGraphic;

    public System.Action CompleteAction = null;

    void Start()
    {
        // A disabled graphic is enabled without playing and ClickFlag is set, so clicks are
        // ignored until something clears the flag.
        if (!skeletonGraphic.enabled)
        {
            skeletonGraphic.enabled = true;
            ClickFlag = true;
        }
        else
        {
            skeletonGraphic.AnimationState.SetAnimation(0, m_startingAnimation, false);
        }
        //添加回调
        skeletonGraphic.AnimationState.Complete += AComplete;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(!ClickFlag)
        {
            ClickFlag = true;
            skeletonGraphic.AnimationState.SetAnimation(0, m_startingAnimation, false);           
        }
    }

    private void AComplete(TrackEntry trackEntry)
    {
        if (trackEntry.animation.name == m_startingAnimation)
        {
            // The track is cleared before queuing, so the loop starts right away with zero delay.
            skeletonGraphic.AnimationState.ClearTrack(0);
            if (!string.IsNullOrEmpty(m_endingAnimation))
                //0.番号 1.动画名称 2.是否循环 3.延后时间
                skeletonGraphic.AnimationState.AddAnimation(0, m_endingAnimation, true, 0);
            // With no CompleteAction set, the character can be clicked again once the opening
            // ends; otherwise the action is told and decides.
            if(CompleteAction == null)
            {
                ClickFlag = false;
            }
            else
            {
                CompleteAction();
            }
        }
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the animation state from calling back into a destroyed component.
        skeletonGraphic.AnimationState.Complete -= AComplete;
    }
}
