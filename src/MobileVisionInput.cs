/*
 * Turns touch drags into fixed-size steps on a Cinemachine FreeLook camera's X and Y axes. With
 * one touch it follows that finger; with two or more it follows only the second one, and touches
 * over UI elements are ignored. Update records the start point on Began and calls MoveVision on
 * each Moved, and the two share lastPos.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;

public class MobileVisionInput : MonoBehaviour
{
    [HideInInspector]
    public Vector2 mobileAxis;
    [HideInInspector]
    public Vector2 lastMobileAxis;

    public CinemachineFreeLook cinemachineFreeLook;

    [SerializeField] float xSpeed = 4f;
    [SerializeField] float ySpeed = 2f;

    Vector3 lastPos;

    /// <summary>
    /// Index of the touch that last began a drag; Start sets it to 1, the only index the two-finger
    /// loop checks.
    /// </summary>
    int lastHitId;

    // Start is called before the first frame update
    void Start()
    {

        lastHitId = 1;
    }

    // Update is called once per frame
    void Update()
    {
        Touch[] touchs = Input.touches;
        //一指滑动
        if (touchs.Length == 1)
        {
            if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                if (touchs[0].phase == TouchPhase.Began)
                {
                    lastPos = touchs[0].position;
                }
                else if (touchs[0].phase == TouchPhase.Moved)
                {
                    MoveVision(touchs[0].position);
                }
            }
        }
        //两指移动
        else if (touchs.Length >= 2)
        {
            // The loop covers index 1 only, so the first finger never moves the camera while a
            // second finger is down.
            for (int i = 1; i < 2; i++)
            {
                if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(i).fingerId))
                {
                    if (touchs[i].phase == TouchPhase.Began)
                    {
                        lastPos = touchs[i].position;
                        lastHitId = i;
                    }
                    else if (touchs[i].phase == TouchPhase.Moved)
                    {
                        if (lastHitId == i)
                        {
                            MoveVision(touchs[i].position);
                        }
                    }
                }

            }
        }

    }

    /// <summary>
    /// Steps the camera by the dragged touch's own position.
    /// </summary>
    void MoveVision(Vector3 touchPos)
    {
        // The camera moves only along the dominant direction, by a fixed xSpeed or ySpeed however
        // far the finger went: from (100,100) to (110,103), x wins and the X axis gains 4.
        float xVal = Mathf.Abs(touchPos.x - lastPos.x);
        float yVal = Mathf.Abs(touchPos.y - lastPos.y);
        // Equal deltas fall to the vertical branch, where zero movement changes nothing.
        if (xVal > yVal)
        {
            if (lastPos.x > touchPos.x)
            {
                //镜头向左移
                cinemachineFreeLook.m_XAxis.Value -= xSpeed;
            }
            else if (lastPos.x < touchPos.x)
            {
                //镜头向右移
                cinemachineFreeLook.m_XAxis.Value += xSpeed;
            }
        }
        else
        {
            // Vertical is inverted: a downward drag raises the Y axis value.
            if (lastPos.y > touchPos.y)
            {
                //镜头向下移
                cinemachineFreeLook.m_YAxis.Value += ySpeed;
            }
            else if (lastPos.y < touchPos.y)
            {
                //镜头向上移
                cinemachineFreeLook.m_YAxis.Value -= ySpeed;
            }
        }
        // Storing the position makes each step relative to the previous Moved event.
        lastPos = touchPos;
    }
}
