/*
 * Turns a camera rig by one-finger drags: horizontal drags change the yaw of `target`, and
 * vertical drags change this object's own pitch within `angleRange`. Touches that begin over UI
 * are ignored. Each LateUpdate, AroundByMobileInput picks which finger to read and lets
 * GetTargetAngles fold that finger's drag into `targetAngles`. It then eases both transforms
 * toward those angles. AroundByMouseInput applies the same easing, driven by a held mouse button
 * and the mouse axes. `targetAngles` is the shared state: Start seeds it, the input paths change
 * it and the easing reads it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CameraSlider : MonoBehaviour
{
    /// <summary>
    /// A pointerSensitivity of 6 caps a touch drag at 6 degrees per frame, because the drag
    /// distance is clamped to 1 before it is scaled.
    /// </summary>
    public MouseSettings mouseSettings = new MouseSettings(0, 6f, 10f);
    public Range angleRange = new Range(-15f, 15f);
    /// <summary>
    /// The attribute is written in full because the Range struct declared below would otherwise be
    /// found first. Damper is the share of the remaining rotation closed per second: with 10 and a
    /// 0.016 s frame, each frame covers 16% of the gap. Once damper * deltaTime reaches 1 the
    /// rotation snaps in one frame, since Quaternion.Lerp clamps its factor.
    /// </summary>
    [UnityEngine.Range(0f, 10f)]
    public float damper = 10f;
    [Header("摄像机围绕目标")]
    public Transform target;

    /// <summary>
    /// Desired pitch in x and yaw in y, in degrees; z is not read.
    /// </summary>
    protected Vector3 targetAngles;

    /// <summary>
    /// True while waiting for a new press, so a Began phase records the drag origin only once per
    /// press.
    /// </summary>
    bool startPosFlag = true;
    Vector2 startFingerPos;
    Vector2 nowFingerPos;
    float xMoveDistance;
    float yMoveDistance;
    void Start()
    {
        // The initial yaw is read from this object, but the easing later writes it to the target's
        // yaw.
        targetAngles = transform.eulerAngles;
        // Pitch as -180..180, so an upward tilt (345..360) is clamped near its own angle.
        if (targetAngles.x > 180f) targetAngles.x -= 360f;
    }

    void LateUpdate()
    {

        AroundByMobileInput();
    }

    private void GetTargetAngles(int index)
    {
        // Began sets both points to where the finger landed, so the first Moved frame measures
        // from there.
        if (Input.GetTouch(index).phase == TouchPhase.Began && startPosFlag)//第一次点击手指屏幕
        {
            startFingerPos = Input.GetTouch(index).position;
            nowFingerPos = Input.GetTouch(index).position;
            startPosFlag = false;

        }
        if (Input.GetTouch(index).phase == TouchPhase.Ended)
        {
            startPosFlag = true;
        }
        // A finger that pauses restarts the measurement from where it rests.
        if (Input.GetTouch(index).phase == TouchPhase.Stationary)
        {
            startFingerPos = Input.GetTouch(index).position;
            nowFingerPos = Input.GetTouch(index).position;
        }
        if (Input.GetTouch(index).phase == TouchPhase.Moved)//手指在屏幕上移动
        {
            nowFingerPos = Input.GetTouch(index).position;
            // The distance runs from the press or the last pause, not from the previous frame, so
            // a steady drag keeps it growing. The larger axis wins and the other is ignored: a
            // drag of (30, 10) pixels changes only yaw.
            xMoveDistance = Mathf.Abs(nowFingerPos.x - startFingerPos.x);
            yMoveDistance = Mathf.Abs(nowFingerPos.y - startFingerPos.y);

            //x轴移动
            if (xMoveDistance >= yMoveDistance)
            {
                //限制最大移动距离
                xMoveDistance = Mathf.Clamp(xMoveDistance, -1f, 1f);
                // The distance was clamped to 1 just above, so a drag of a pixel or more turns by
                // exactly pointerSensitivity degrees per Moved frame; with 6, yaw changes by 6.
                if (nowFingerPos.x-startFingerPos.x>=0)
                {
                    targetAngles.y += xMoveDistance * mouseSettings.pointerSensitivity;

                }
                else
                {
                    targetAngles.y -= xMoveDistance * mouseSettings.pointerSensitivity;

                }
                Debug.Log("zzzX轴方向旋转"+ targetAngles.y);
            }
            //y轴移动
            else
            {
                //限制最大移动距离
                yMoveDistance = Mathf.Clamp(yMoveDistance, -1f, 1f);

                if (nowFingerPos.y- startFingerPos.y>=0)
                {
                    // An upward drag lowers the pitch value, and the clamp below keeps it inside
                    // angleRange, -15 to 15 by default.
                    targetAngles.x -= yMoveDistance * mouseSettings.pointerSensitivity;

                }
                else
                {
                    targetAngles.x += yMoveDistance * mouseSettings.pointerSensitivity;

                }
                targetAngles.x = Mathf.Clamp(targetAngles.x, angleRange.min, angleRange.max);
                Debug.Log("zzzY轴方向旋转" + targetAngles.x);
            }


        }
    }
    /// <summary>
    /// Only one finger drives the angles per frame. With two or more touches, the second finger is
    /// read only when the first is over UI. The easing at the end runs every frame, even without
    /// touches.
    /// </summary>
    void AroundByMobileInput()
    {
        if (Input.touchCount < 1)
        {
            // No touch: the camera still eases toward the target angles below.
        }
        else if (Input.touchCount == 1)
        {
            if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                GetTargetAngles(0);
            }
        }
        else if (Input.touchCount > 1)
        {
            if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                //手指1在UI上时，手指2不在UI上才可以滑动改变角度
                if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(1).fingerId))
                {
                    GetTargetAngles(1);

                }
            }
            else
            {
                if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                {
                    //手指1不会到UI上才可以滑动改变角度
                    GetTargetAngles(0);
                }
            }

        }
        // The target keeps its own pitch and roll and takes only the yaw. The camera below keeps
        // its own yaw and roll and takes only the pitch, so the two axes are split between the two
        // transforms.
        Vector3 ta = new Vector3(target.rotation.eulerAngles.x, targetAngles.y, target.rotation.eulerAngles.z);
        Vector3 tb = new Vector3(targetAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);

        // Each frame moves a damper * deltaTime share of the remaining rotation, an exponential
        // ease that slows as the angles close.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(tb), damper * Time.deltaTime);
        target.rotation = Quaternion.Lerp(target.rotation, Quaternion.Euler(ta), damper * Time.deltaTime);
    }
    /// <summary>
    /// Mouse variant: while the button is held, the mouse axes change the angles directly each
    /// frame, and the same split easing follows.
    /// </summary>
    protected void AroundByMouseInput()
    {
        if(Input.GetMouseButton(mouseSettings.mouseButtonID))
        {
            targetAngles.y+= Input.GetAxis("Mouse X") * mouseSettings.pointerSensitivity;
            targetAngles.x-= Input.GetAxis("Mouse Y") * mouseSettings.pointerSensitivity;

            targetAngles.x = Mathf.Clamp(targetAngles.x, angleRange.min, angleRange.max);
        }
        Vector3 ta = new Vector3(target.rotation.eulerAngles.x, targetAngles.y, target.rotation.eulerAngles.z);
        Vector3 tb = new Vector3(targetAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);

        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(tb), damper * Time.deltaTime);
        target.rotation = Quaternion.Lerp(target.rotation, Quaternion.Euler(ta), damper * Time.deltaTime);
    }
}

/// <summary>
/// Serializable so the inspector shows the button index and sensitivities on the camera component.
/// </summary>
[System.Serializable]
public struct MouseSettings
{
    public int mouseButtonID;
    public float pointerSensitivity;
    public float wheelSensitivity;

    public MouseSettings(int mouseButtonID, float pointerSensitivity, float wheelSensitivity)
    {
        this.mouseButtonID = mouseButtonID;
        this.pointerSensitivity = pointerSensitivity;
        this.wheelSensitivity = wheelSensitivity;
    }
}
/// <summary>
/// Pitch limits in degrees, passed to Mathf.Clamp as the lower and upper bound.
/// </summary>
[System.Serializable]
public struct Range
{
    public float min;
    public float max;

    public Range(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}
