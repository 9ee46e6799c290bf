/*
 * Connects UI buttons and reward logic to the platform ad calls made through AndroidTool.single.
 * Start hides lock icons for unlocks already saved in PlayerPrefs and hooks every assigned button
 * to the interstitial call. A rewarded request stores its type string in Type and registers
 * WatchVideoAdGetPropCallBack with AndroidTool, so the reward granted when the callback runs
 * depends on the last type requested.
 */
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;

public class AdsManager : MonoBehaviour {

    public Button[] showAdButton;
    public GameObject[] showAdOnActivation;

    private bool[] onActivation;
    private static bool init = false;


    void Start()
    {

        // The restore button flag is read only in game mode 1 and only when the gameplay UI
        // manager exists, so the same script can sit in the menu scene without touching gameplay
        // UI.
        if (GameModeState.gameMode == 1&&GamePlayUIManager.instance != null&&PlayerPrefs.GetInt("UnlockRestoyButton",0)==1)
        {
            
                GamePlayUIManager.instance.gamePlayUI.GetComponent<GamePlayUI>().lockRestoyButton.gameObject.SetActive(false);
        }
        if (MainMenuUIManager.instance != null&&PlayerPrefs.GetInt("UnlockMode2", 0) == 1)
        {
            MainMenuUIManager.instance.selectModeMenuUI.GetComponent<ModeSelectUI>().lockMode2.gameObject.SetActive(false);
        }
        //添加按钮点击事件
        foreach (Button button in showAdButton)
        {
            if(button!=null)
                button.onClick.AddListener(WatchInterstitialAd);
        }

        onActivation = new bool[showAdOnActivation.Length];

        for(int i=0;i < onActivation.Length; i++)
        {
            onActivation[i] = true;
        }
    }

    string Type;


    #region 观看视频得道具

    //显示激励广告
    public void WatchVideoAdGetProp(string type)
    {
        // Type must be set before the ad call, since the callback takes no arguments and reads it
        // to pick the reward.
        Type = type;
        AndroidTool.single.CallAdEvent(AndroidToolEnum.AllVideo, WatchVideoAdGetPropCallBack);
    }

    /// <summary>
    /// 观看激励广告的回调，成功得到道具
    /// </summary>
    public void WatchVideoAdGetPropCallBack()
    {
        if (Type == "AddHp")
        {
            var playerManager = GameManager.instance.player.GetComponent<PlayerManager>();
            playerManager.hp = playerManager.maxHp;
        }

        if (Type == "AddBlood")
        {
            PlayerManager playerManager = GameManager.instance.player.GetComponent<PlayerManager>();
            GameObject get = GamePlayUIManager.instance.upLevelUI.GetComponent<UpLevelUI>().watchAdGetPropPlane;
            GetAddBlood getAddBlood = get.GetComponent<GetAddBlood>();
            int[] addNum = new int[3];
            get.SetActive(true);
            // Each count gets a random 1 to 3, because integer Random.Range excludes the upper
            // bound. It is shown in the panel text and then added to the player, so rolls of 2, 1
            // and 3 add 2, 1 and 3.
            for (int i = 0; i < getAddBlood.texts.Length; i++)
            {
                addNum[i] = Random.Range(1, 4);
                getAddBlood.texts[i].text = addNum[i].ToString();
            }
            playerManager.smokingGirlCount += addNum[0];
            playerManager.smokingManCount += addNum[1];
            playerManager.smokingWomanCount += addNum[2];
        }
        else if(Type == "UnlockMode2")
        {
            print("2222222222");
            // The unlock is saved so that Start hides the lock again on later runs.
            PlayerPrefs.SetInt("UnlockMode2", 1);
            PlayerPrefs.Save();
            MainMenuUIManager.instance.selectModeMenuUI.GetComponent<ModeSelectUI>().lockMode2.gameObject.SetActive(false);

        }
        else if (Type == "UnlockRestoyButton")
        {
            PlayerPrefs.SetInt("UnlockRestoyButton",1);
            PlayerPrefs.Save();
            GamePlayUIManager.instance.gamePlayUI.GetComponent<GamePlayUI>().lockRestoyButton.gameObject.SetActive(false);
        }
    }
    #endregion


    //显示广告
    public void WatchInterstitialAd()
    {
        AndroidTool.single.Ad2Func();
    }
}
