/*
 * Sends calls from Unity to the current Android activity through AndroidJavaObject, behind a
 * lazily created singleton that survives scene loads. Awake fills a table with one callback slot
 * per AndroidToolEnum value. CallAdEvent stores a callback and requests a rewarded video, passing
 * the enum value as a string. AdSuccessCallBack parses that string back and invokes the stored
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 提供平台与 unity 交互
public class AndroidTool : MonoBehaviour
{
    public delegate void AdCallBack();

    private static AndroidTool _single;
    public static AndroidTool single
    {                                        // inherit from monobehaviour, created GameObject          
        get
        {
            // On first access this creates the GameObject and adds the component. AddComponent
            // runs Awake right away, so the table and activity are ready before the property
            // returns.
            if (_single == null)
            {
                GameObject go = new GameObject(objName);
                _single = go.AddComponent<AndroidTool>();
                DontDestroyOnLoad(go);
            }
            return _single;
        }
    }

    private AndroidJavaClass jc;
    private AndroidJavaObject jo;
    static string objName = "AndroidObj";
    static string gameVideo1 = "GameVideo1";
    static string gameVideo2 = "ChaPing";
    Dictionary<int, Delegate> actions;

    string evaluating = "EVALUATING";

    void Start()
    {
    }
    void Awake()
    {
        actions = new Dictionary<int, Delegate>();
        foreach (var item in Enum.GetValues(typeof(AndroidToolEnum)))
        {
            actions.Add((int)item, null);
        }

        jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
    }


    public void CallAdEvent(AndroidToolEnum type, AdCallBack callBack)
    {
        // Assigning replaces any callback already in the slot rather than adding to it.
        actions[(int)type] = callBack;
        Ad1Func(type);
    }

    private void Ad1Func(AndroidToolEnum i = AndroidToolEnum.None)
    {
        var t = (int)i;
        Debug.Log($"视频广告{i}");
        jo.Call(gameVideo1, new object[] { t.ToString() });
    }

    public void Ad2Func()
    {
        //调取插屏广告的方法
        jo.Call(gameVideo2);
    }

    // 客服
    public void KeFu()
    {
        Debug.Log("Kefu");
        jo.Call("KeFu");
    }

    //更多游戏
    public void MoreGame()
    {
        Debug.Log("MoreGame");
        jo.Call("MoreGame");
    }

    private void AdSuccessCallBack(string iStr = "0")
    {
        int i = int.Parse(iStr);
        // A slot with no callback throws, so a success for a type that was never requested, or
        // whose callback was removed, ends here.
        if (actions[i] == null) throw new Exception($"此委托没有数据{(AndroidToolEnum)i}");

        (actions[i] as AdCallBack).Invoke();
    }

    // 移除绑定事件
    public void RemoveEvent(AndroidToolEnum type, AdCallBack callBack)
    {
        actions[(int)type] = (actions[(int)type] as AdCallBack) - callBack;
    }
}
