/*
 * Runs a play session. Awake registers the static instance, collects the waypoint routes the
 * characters walk from named scene objects, and counts plays per mode in PlayerPrefs; on a first
 * play it also queues tutorial tips and locks the player controller. Update applies a pending
 * load, ends the tutorial, respawns food, mouse and spider objects after their delays, and
 * advances the game clock. It also sets lights, music and skybox by hour, and in mode 2 brings in
 * the expert every third day. FixedUpdate checks the win condition for the current mode.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    //静态
    [HideInInspector]
    public static GameManager instance;
    [System.Serializable]
    public class FoodsPos
    {
        /// <summary>
        /// Marks whether this slot's respawn countdown has started; staTime holds when it started
        /// and time holds the delay in seconds.
        /// </summary>
        [HideInInspector]
        public bool inRebirth;
        public Transform transform;
        public GameObject foodsPre;
        /// <summary>
        /// The live instance; Unity's overloaded null check treats a destroyed object as missing,
        /// which starts a respawn.
        /// </summary>
        public GameObject foods;
        [HideInInspector]
        public float staTime;
        public float time;
    }

    [System.Serializable]
    public class FoodRebirth
    {
        public string name;
        public FoodsPos[] foodsPos;
    }

    [HeaderAttribute("游戏角色")]
    public GameObject player;
    public GameObject woman;
    public GameObject man;
    public GameObject girl;
    public GameObject expert;

    [HeaderAttribute("时间")]
    public int day = 1;
    public int hour = 6;
    public float minute;
    public Light sunLight;
    public Light[] houseLight;
    [HeaderAttribute("天空")]
    public Texture sunSkybox;
    public Texture duskSkybox;
    public Texture nightSkybox;

    [HeaderAttribute("男人路径")]
    public Transform[] manPath;

    [HeaderAttribute("女人路径")]
    public Transform[] womanPath;

    [HeaderAttribute("小孩路径")]
    public Transform[] girlPath;

    /// <summary>
    /// Unity does not serialize jagged arrays, so this field is built in Awake instead.
    /// </summary>
    [HeaderAttribute("专家路径")]
    public Transform[][] expertPath;

    [HeaderAttribute("去卧室的路径")]
    public Transform toBedroomPath;
    [HeaderAttribute("在卧室的路径")]
    public Transform[] inBedroomPath;
    [HeaderAttribute("卧室-床路径")]
    public Transform bedroomBedPath;

    [HeaderAttribute("逃离-路径")]
    public Transform goOutHousePath;
    [HeaderAttribute("卧室-老鼠路径")]
    public Transform[] mouseInBedRoomPath;
    [HeaderAttribute("小孩卧室-老鼠路径")]
    public Transform[] mouseInChildRoomPath;
    [HeaderAttribute("厨房-老鼠路径")]
    public Transform[] mouseInKitchenRoomPath;

    [HeaderAttribute("食物-重生点")]
    public FoodRebirth[] foodRebirths;
    [HeaderAttribute("老鼠-重生点")]
    public FoodRebirth[] mouseRebirths;
    [HeaderAttribute("蜘蛛-重生点")]
    public FoodRebirth[] spiderRebirths;

    /// <summary>
    /// Starts at 0, so the first Update sees a changed hour and refreshes the skybox.
    /// </summary>
    private int lastHour;
    public GameObject newPlayerTip;
    private bool newPlayerTips;
    private int gamePlayerCount;
    private void Awake()
    {
        instance = this;

        // Each route is the children of a named root in GetComponentsInChildren order, with the
        // root itself removed by RemoveParent.
        manPath = RemoveParent(GameObject.Find("ManPath").GetComponentsInChildren<Transform>());
        womanPath = RemoveParent(GameObject.Find("WomanPath").GetComponentsInChildren<Transform>());
        girlPath = RemoveParent(GameObject.Find("GirlPath").GetComponentsInChildren<Transform>());
        expertPath = new Transform[3][];
        expertPath[0] = RemoveParent(GameObject.Find("ExpertPath1").GetComponentsInChildren<Transform>());
        expertPath[1] = RemoveParent(GameObject.Find("ExpertPath2").GetComponentsInChildren<Transform>());
        // The third route slot reuses the first, so Expert's three-step cycle walks route 1 twice.
        expertPath[2] = expertPath[0];
        // The null-conditional leaves these fields null when no object has the tag.
        toBedroomPath = GameObject.FindGameObjectWithTag("ToBedroomPath")?.transform;
        inBedroomPath = RemoveParent(GameObject.Find("BedroomPath").GetComponentsInChildren<Transform>());
        bedroomBedPath = GameObject.FindGameObjectWithTag("BedroomBed")?.transform;
        //卧室老鼠路线
        mouseInBedRoomPath = RemoveParent(GameObject.Find("MouseBedroomPath").GetComponentsInChildren<Transform>());
        mouseInChildRoomPath = RemoveParent(GameObject.Find("MouseChildroomPath").GetComponentsInChildren<Transform>());
        mouseInKitchenRoomPath = RemoveParent(GameObject.Find("MouseKitchenroomPath").GetComponentsInChildren<Transform>());
        SetCurrentTimeSkyBox();

        // The play counter is kept per mode, for example key GamePlayCount2 for mode 2, and it is
        // incremented before it is read back, so the first session sees 1.
        PlayerPrefs.SetInt("GamePlayCount" + GameModeState.gameMode, PlayerPrefs.GetInt("GamePlayCount" + GameModeState.gameMode, 0)+1);
        gamePlayerCount = PlayerPrefs.GetInt("GamePlayCount" + GameModeState.gameMode);
        PlayerPrefs.Save();
        if (GameModeState.gameMode == 2)
        {
            if (gamePlayerCount ==1)
            {
                GameEvent.PushEvent("tips", "你是一只蚊子。");
                GameEvent.PushEvent("tips", "吸血可使你进化。");
                GameEvent.PushEvent("tips", "点击右侧按钮可打开进化面板");
                GameEvent.PushEvent("tips", "进化到最顶级可赶走人类");
                GameEvent.PushEvent("tips", "靠近皮肤或较薄衣物可吸血。");
                GameEvent.PushEvent("tips", "去找个人类给他叮个大包吧！");
                GameEvent.PushEvent("tips", "根据屏幕标记找到卧室");
                newPlayerTip.SetActive(true);
                // The controller stays disabled until Update finds the tip queue empty.
                player.GetComponent<PlayerController>().enabled = false;
            }
            else
            {
                newPlayerTip.SetActive(false);
            }
        }
        else
        {
            if (gamePlayerCount == 1)
            {
                newPlayerTip.SetActive(true);
                GameEvent.PushEvent("tips", "你是一只蟑螂。");
                GameEvent.PushEvent("tips", "你需要击败所有的人类。");
                GameEvent.PushEvent("tips", "你很饿，先去找点吃的吧。");
                GameEvent.PushEvent("tips", "跟随红线移动");
                player.GetComponent<PlayerController>().enabled = false;
            }
            else
            {
                newPlayerTip.SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (GameLoad.loadGame)
        {
            GameLoad.loadGame = false;
            SaveGame.GameLoad(GameModeState.gameMode);
        }

        // Runs only on a first play, until newPlayerTips flips; the flip queues the follow-up tips
        // once.
        if (!newPlayerTips&&gamePlayerCount == 1)
        {
            if (GameEvent.count == 0)
            {
                // Turned back on every frame the queue is empty, so the player can move once all
                // tips have been popped.
                player.GetComponent<PlayerController>().enabled = true;
            }
            if (GameModeState.gameMode == 1)
            {
                // Mode 1 ends the tutorial once the tip panel has been closed; mode 2 ends it when
                // the player comes within 3 units of the woman, man or girl.
                if (!newPlayerTip.activeInHierarchy)
                {
                    newPlayerTips = true;
                    GameEvent.PushEvent("tips", "桌上好像有水果可以吃");
                    GameEvent.PushEvent("tips", "爬上去看看");
                }
            }else if(GameModeState.gameMode == 2)
            {
                if ((player.transform.position - woman.transform.position).magnitude <= 3f||
                    (player.transform.position - man.transform.position).magnitude <= 3f||
                    (player.transform.position - girl.transform.position).magnitude <= 3f)
                {
                    newPlayerTips = true;
                    newPlayerTip.SetActive(false);
                    GameEvent.PushEvent("tips", "靠近皮肤或轻薄衣物");
                    GameEvent.PushEvent("tips", "点击最右下角的皮肤开始吸血");
                }
            }
        }
        float DetlatTime = Time.deltaTime;


        //食物重生
        foreach (var foodRebirths in mouseRebirths)
        {
            foreach (var item in foodRebirths.foodsPos)
            {
                // For each slot the countdown starts on the first frame the object is missing, and
                // the prefab is instantiated again once time seconds have passed; for example,
                // time 30 and removal at 100 s give a respawn on the first frame at or after 130
                // s.
                if (!item.foods)
                {
                    if (!item.inRebirth)
                    {
                        item.inRebirth = true;
                        item.staTime = Time.time;
                    }
                    if (Time.time - item.staTime >= item.time)
                    {
                        item.foods = Instantiate(item.foodsPre, item.transform.position, item.transform.rotation);
                    }
                }
                else
                {
                    // Clearing the flag lets the next removal start a fresh countdown.
                    item.inRebirth = false;
                }
            }
        }
        //食物重生
        foreach (var foodRebirths in spiderRebirths)
        {
            foreach (var item in foodRebirths.foodsPos)
            {
                if (!item.foods)
                {
                    if (!item.inRebirth)
                    {
                        item.inRebirth = true;
                        item.staTime = Time.time;
                    }
                    if (Time.time - item.staTime >= item.time)
                    {
                        item.foods = Instantiate(item.foodsPre, item.transform.position, item.transform.rotation);
                    }
                }
                else
                {
                    item.inRebirth = false;
                }
            }
        }
        //食物重生
        foreach (var foodRebirths in foodRebirths)
        {
            foreach (var item in foodRebirths.foodsPos)
            {
                if (!item.foods)
                {
                    if (!item.inRebirth)
                    {
                        item.inRebirth = true;
                        item.staTime = Time.time;
                    }
                    if (Time.time - item.staTime >= item.time)
                    {
                        item.foods = Instantiate(item.foodsPre, item.transform.position, item.transform.rotation);
                    }
                }
                else
                {
                    item.inRebirth = false;
                }
            }
        }

        // One second of scaled frame time counts as one game minute, so a game hour lasts 60
        // seconds.
        minute += DetlatTime;

        if (minute >= 60f)
        {
            // The fraction left over past 60 is dropped rather than carried into the next hour.
            minute = 0f;
            hour++;
            if (hour ==6)
            {
                AudioManager.instance.PlayMusic(GamePlayUIManager.instance.audioSource, "ToDay");
            }
            if (GameModeState.gameMode == 2)
            {
                // This is checked only on the frame the hour changes, so on days 3, 6, 9 and so on
                // the expert is activated when the hour turns 12, 13 or 14; day 3 also queues a
                // tip and a sound.
                if (day% 3 == 0 && (hour>=12&&hour<15))
                {
                    expert.SetActive(true);
                    if (day == 3)
                    {
                        GameEvent.PushEvent("tips", "拥有特殊血型的人出现了");
                        AudioManager.instance.PlayMusic(GamePlayUIManager.instance.audioSource, "LevelUp");
                    }

                }
            }

        }
        // Hour 24 wraps to 0 on the same frame, so the lighting checks below never see 24.
        if (hour >= 24)
        {
            hour = 0;
            day++;            
        }
        // The sun is off from hour 18 until hour 6.
        if ((hour >= 18 && hour <= 24)||(hour>=0&&hour < 6))
        {
            sunLight.enabled = false;
        }
        else
        {
            sunLight.enabled = true;
        }
        // House lights are on for hours 18 to 21, and NightBGM is requested on every frame in that
        // span.
        if (hour >= 18 && hour < 22)
        {
            AudioManager.instance.PlayMusic(GamePlayUIManager.instance.audioSource, "NightBGM");
            foreach (var item in houseLight)
            {
                item.enabled = true;
            }
        }
        else
        {
            foreach (var item in houseLight)
            {
                item.enabled = false;
            }
        }

        

        // Skybox textures change only when the hour differs from the one last applied.
        if (lastHour != hour)
        {
            lastHour = hour;
            SetCurrentTimeSkyBox();
        }
    }

    private void FixedUpdate()
    {
        if (GameModeState.gameMode == 1)
        {
            // Mode 1 is won when the woman, girl and man are all in their Dead state; other modes
            // are won when all four humans are inactive, such as the expert after it has walked
            // out.
            if (woman.GetComponent<Woman>().state == Woman.State.Dead && girl.GetComponent<Girl>().state == Girl.State.Dead && man.GetComponent<Man>().state == Man.State.Dead)
            {
                GamePlayUIManager.instance.GameWin();
            }
        }
        else
        {
            if (!girl.activeInHierarchy && !woman.activeInHierarchy && !man.activeInHierarchy && !expert.activeInHierarchy)
            {
                GamePlayUIManager.instance.GameWin();
            }
        }
    }

    /// <summary>
    /// 去除父路径
    /// </summary>
    /// <param name="transforms"></param>
    /// <returns></returns>
    private Transform[] RemoveParent(Transform[] transforms)
    {
        // GetComponentsInChildren lists the root's own Transform along with its children; skipping
        // the first entry drops it, so a root with 4 waypoints gives 5 entries and a 4-entry
        // route.
        Transform[] temp = new Transform[transforms.Length - 1];
        for (int i = 1; i < transforms.Length; i++)
        {
            temp[i - 1] = transforms[i];
        }
        return temp;
    }

    /// <summary>
    /// 游戏时间则换天空盒
    /// </summary>
    private void SetCurrentTimeSkyBox()
    {
        // Hours 6 to 16 get the day sky and hours 18 to 23 and 0 to 5 get the night sky, which
        // leaves only hour 17 for dusk.
        if (hour >= 6 && hour <= 16)
        {
            RenderSettings.skybox.SetTexture("_Tex", sunSkybox);
        }
        else if ((hour >= 18 && hour <= 24) || (hour >= 0 && hour < 6))
        {
            RenderSettings.skybox.SetTexture("_Tex", nightSkybox);
        }
        else
        {
            RenderSettings.skybox.SetTexture("_Tex", duskSkybox);
        }
    }
}
