/*
 * Tracks whether a UI element is held: pointer down sets isDown, and releasing or leaving the
 * element clears it. While it is held, Update moves lastIsDownTime forward in steps of at least
 * 0.2 seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class OnButtonPressed : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    //是否按下按钮
    [HideInInspector]
    public bool isDown;
    float delay = 0.2f;
    float lastIsDownTime;
    private void Update()
    {
        if (isDown&&Time.time - lastIsDownTime > delay)
        {
            lastIsDownTime = Time.time;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {//按下时执行
        isDown = true;
        lastIsDownTime = Time.time;

    }

    public void OnPointerUp(PointerEventData eventData)
    {//抬起时执行
        isDown = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isDown = false;
    }
}
