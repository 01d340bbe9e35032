/*
 * Snaps a vertical scroll list to fixed stops, one per option, and reports the chosen option to
 * parentSelect. updateContent sizes content and builds posList, the normalized positions of the
 * stops. While no drag is in progress, Update eases verticalNormalizedPosition toward
 * targetVertical. When a drag ends, the stop nearest an extrapolated release point is chosen. A
 * button click picks a stop directly and hides the selector once the move finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollDragHandler : MonoBehaviour, IBeginDragHandler, IEndDragHandler {

    public RectTransform content;
    private bool isDragging = false;
    private bool stopMove = false;
    private ScrollRect rect;
    [SerializeField]
    private List<float> posList = new List<float>();
    private float targetVertical;
    public float speed = 4f;
    private float startTime;
    private float startDragVertical;
    public int currentIndex = 0;
    public float sensitivity;
    public RepeatItem parentBlock;
    public ScrollSelect parentSelect;
    private bool m_isAutoHide = false;

    void Start() {
        updateContent(2);
    }

    void Update() {
        if (isDragging) {
            return;
        }
        if (stopMove) {
            rect.verticalNormalizedPosition = targetVertical;
        }
        else {
            startTime += Time.deltaTime;
            float t = startTime * speed;
            // t grows by speed per second from the last reset, so at the default speed of 4 the
            // move completes after 0.25 s; later frames then hold exactly at targetVertical.
            rect.verticalNormalizedPosition = Mathf.Lerp(rect.verticalNormalizedPosition, targetVertical, t);
            if (t >= 1) {
                stopMove = true;
                if (m_isAutoHide) {
                    m_isAutoHide = false;
                    parentSelect.hideOptions();
                }
            }
        }
    }

    public void OnButtonClick(int _index) {
        m_isAutoHide = true;
        startTime = 0;
        // Counting _index from the end matches updateContent's mapping for count _index + 2, so
        // option 0 stands for 2.
        targetVertical = posList[posList.Count - 1 - _index];
        stopMove = false;
        currentIndex = _index+2;
        setCurrentOption(currentIndex);
    }
    public void updateContent(int targetNum) {
        posList = new List<float>();
        rect = transform.GetComponent<ScrollRect>();
        RectTransform contentRT = GetComponent<RectTransform>();
        // All children of content except two are treated as options, each one viewport high, and
        // max is the scrollable distance. Option stops therefore fall at 0 to 1, with one extra
        // stop beyond each end. With 11 options, max is 10 viewport heights and posList runs -0.1,
        // 0, 0.1, ... 1.0, 1.1.
        float height = (content.transform.childCount - 2) * contentRT.rect.height;
        content.sizeDelta = new Vector2(contentRT.rect.width, height);
        float max = content.rect.height - contentRT.rect.height;
        posList.Add(contentRT.rect.height * -1f / max);
        for (int i = 0; i < rect.content.transform.childCount - 2; i++) {
            posList.Add(contentRT.rect.height * i / max);
        }
        posList.Add(contentRT.rect.height * (rect.content.transform.childCount - 2) / max);

        targetVertical = posList[posList.Count + 1 - targetNum];
        isDragging = false;
        startTime = 0;
        stopMove = false;
    }
    private void setCurrentOption(int index) {
        parentSelect.setOption(index.ToString());
    }

    public void OnBeginDrag(PointerEventData eventData) {
        m_isAutoHide = false;
        isDragging = true;
        startDragVertical = rect.verticalNormalizedPosition;
    }
    public void OnEndDrag(PointerEventData eventData) {
        float endDragVertical = rect.verticalNormalizedPosition;
        // Pushes the release point further along the drag direction, so a drag from 0.3 to 0.5
        // with sensitivity 1 is treated as ending at 0.7.
        endDragVertical += (endDragVertical - startDragVertical) * sensitivity;
        int index = 0;
        float offset = Mathf.Abs(posList[index] - endDragVertical);
        for (int i = 1; i < posList.Count; i++) {
            float offsetTemp = Mathf.Abs(posList[i] - endDragVertical);
            if (offsetTemp < offset) {
                index = i;
                offset = offsetTemp;
            }
        }
        // Inverse of the mapping in updateContent: stop index i shows count posList.Count + 1 - i,
        // kept within the offered 2 to 12 so a padding stop settles on the nearest option.
        currentIndex = Mathf.Clamp(posList.Count + 1 - index, 2, 12);
        setCurrentOption(currentIndex);
        targetVertical = posList[posList.Count + 1 - currentIndex];
        isDragging = false;
        startTime = 0;
        stopMove = false;
    }
}
