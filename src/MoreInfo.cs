using UnityEngine;
using UnityEngine.UI;

public class MoreInfo : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(WatchMoreInfo);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Calls a watchMoreInfo method on the current Android activity through JNI; this works only in
    /// an Android player whose activity defines that method.
    /// </summary>
    void WatchMoreInfo()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("watchMoreInfo");
    }
}
