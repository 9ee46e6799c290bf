using UnityEngine;

/// <summary>
/// One real second advances one game minute. Child 0 must be the minute hand, child 1 the hour
/// hand.
/// </summary>
public class Timer : MonoBehaviour
{
    //时钟分针和时针
    private RectTransform[] rectTransforms;

    //当前时刻
    public float hour;
    public float minute;

    // Start is called before the first frame update
    void Start()
    {
        hour = GameManager.instance.hour;

        minute = GameManager.instance.minute;

        rectTransforms = new RectTransform[2];
        rectTransforms[0] = transform.GetChild(0).GetComponent<RectTransform>();
        rectTransforms[1] = transform.GetChild(1).GetComponent<RectTransform>();

        rectTransforms[0].localEulerAngles = new Vector3(0, 0, -6 * minute);//按当前分钟设置分针角度
        // Negative z turns clockwise; hour 3 gives -90 degrees.
        rectTransforms[1].localEulerAngles = new Vector3(0, 0, -30 * hour);//按当前小时设置时针角度


    }

    // Update is called once per frame
    void Update()
    {
        //每次更新时,分针和时针旋转的角度
        float delta = Time.deltaTime;
        rectTransforms[0].Rotate(Vector3.back * delta * 6); //分针每秒转动6度
        rectTransforms[1].Rotate(Vector3.back * delta * 1 / 2); //时针每秒转动0.5度
    }
}
