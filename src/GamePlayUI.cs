/*
 * Runs the in-game HUD by reading PlayerManager.instance and other singletons every frame; it
 * receives no events from them. Start binds buttons according to GameModeState.gameMode. It also
 * stores the current HP, heart rate and the three smoking counts. Update compares live values with
 * those stored copies, so hit flashes, counter pop-ups and heart-rate icons react only when a
 * value changes. Mode 2 adds fly controls, smoking progress, counters and heart rate; the other
 * mode uses a held eat button and a detection meter. Eating and smoking share one progress slider,
 * and tips are shown one queued GameEvent at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GamePlayUI : MonoBehaviour
{
    /// <summary>
    /// Copied from GameModeState in Start. Update branches on gameMode == 2, but Start and
    /// UpdateButton branch on gameMode == 1, so any other value mixes both paths.
    /// </summary>
    private int gameMode;

    public Button eatButton;
    public Button attackButton;
    public Button jumpButton;
    public Button pauseButton;
    public Button restryButton;

    public Image hpImg;

    public Text hpNumText;

    public Animator hpAnima;

    public GameObject eatSlider;

    public Image[] findValueImg;

    public GameObject pursuedPlane;

    public Animator tipsAnima;

    public Text tipsText;

    /// <summary>
    /// True while a tip animation is playing. While it is set, UpdateTips pops no further
    /// GameEvent.
    /// </summary>
    private bool showTips = false;

    /// <summary>
    /// HP from the previous frame. A value below it triggers the hit animation in UpdateHp.
    /// </summary>
    private int lastHp;

    public Button showTimerButton;

    public Animator timer;

    [Header("操作方式2")]
    public Button smokingButton;
    public Button flyUpButton;
    public Button flyDownButton;
    public Button adsorbentButton;
    public Sprite adsorbentSkinImg;
    public Sprite outSkinImg;
    public Button openeUpLevelUIButton;
    public Image[] heartRateImg;
    /// <summary>
    /// Stored heart rate. UpdateHeartRate switches the icons only when the live value differs from
    /// this.
    /// </summary>
    private int lastHeartRateValue;
    public Animator[] beckoningItme;
    /// <summary>
    /// Last displayed counts. UpdateBeckoningItme reacts only to increases, so a falling count
    /// leaves the shown number unchanged.
    /// </summary>
    private int lastSmokingWomanCount;
    private int lastSmokingManCount;
    private int lastSmokingGirlCount;
    private AudioSource audioSource;
    public Button lockRestoyButton;

    void Start()
    {
        // GamePlayUIManager sets its instance in Awake, which Unity runs before Start, so binding
        // to it here works.
        gameMode = GameModeState.gameMode;
        if (gameMode == 1)
        {
            attackButton.onClick.AddListener(PlayerManager.instance.Attack);
            jumpButton.onClick.AddListener(PlayerManager.instance.Jump);
            pauseButton.onClick.AddListener(GamePlayUIManager.instance.GamePause);
            restryButton.onClick.AddListener(PlayerManager.instance.Restry);
        }
        else
        {
            smokingButton.onClick.AddListener(PlayerManager.instance.Smoking);
            pauseButton.onClick.AddListener(GamePlayUIManager.instance.GamePause);
            adsorbentButton.onClick.AddListener(PlayerManager.instance.AdsorbentSkin);
            openeUpLevelUIButton.onClick.AddListener(GamePlayUIManager.instance.UpLevel);
            lastSmokingWomanCount = PlayerManager.instance.smokingWomanCount;
            lastSmokingManCount = PlayerManager.instance.smokingManCount;
            lastSmokingGirlCount = PlayerManager.instance.smokingGirlCount;
            // Slot 0 shows girls, 1 women and 2 men, the same mapping UpdateBeckoningItme uses.
            // Each label is the first child's Text under the Animator.
            beckoningItme[0].transform.GetChild(0).GetComponent<Text>().text = lastSmokingGirlCount.ToString();
            beckoningItme[1].transform.GetChild(0).GetComponent<Text>().text = lastSmokingWomanCount.ToString();
            beckoningItme[2].transform.GetChild(0).GetComponent<Text>().text = lastSmokingManCount.ToString();
            lastHeartRateValue = PlayerManager.instance.heartRate;
        }
        showTimerButton.onClick.AddListener(ShowTimer);
        // The tip panel stays hidden until UpdateTips has a tip to show.
        tipsAnima.gameObject.SetActive(false);
        lastHp = PlayerManager.instance.hp;
        audioSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        // The slider is hidden first each frame. UpdateEatSlider or UpdateSmokingSlider later in
        // the same frame turns it back on when eating or smoking is in progress, so it never
        // lingers.
        eatSlider.SetActive(false);
        UpdateButton();
        UpdateHp();
        UpdatePursued();
        UpdateTips();
        if (gameMode == 2)
        {
            UpdateSmokingSlider();
            UpdateBeckoningItme();
            UpdateHeartRate();
        }
        else
        {
            UpdateFindValue();
        }

    }

    void UpdateButton()
    {
        if (gameMode == 1)
        {
            // isDown reports a held button, so finding and eating food advance every frame while
            // it is pressed, not once per click.
            if (eatButton.GetComponent<OnButtonPressed>().isDown)
            {
                PlayerManager.instance.FindFoods();
                PlayerManager.instance.EatFood();
                UpdateEatSlider();
            }
        }
        else
        {
            // Fly input is ignored entirely while the PlayerController component is disabled.
            if (PlayerManager.instance.GetComponent<PlayerController>().enabled)
            {
                bool flyUp = flyUpButton.GetComponent<OnButtonPressed>().isDown;
                bool flyDown = flyDownButton.GetComponent<OnButtonPressed>().isDown;
                if (flyUp)
                {
                    PlayerController.instance.FlyUp();
                }

                if (flyDown)
                {
                    PlayerController.instance.FlyDown();
                }

                // FlyStop only when neither fly button is held.
                if (!flyUp && !flyDown)
                {
                    PlayerController.instance.FlyStop();
                }
            }
            UpdateSmokingSlider();
        }




        // normalizedTime above 1 means the timer clip on layer 0 has passed its end. The replay
        // button then appears, and it stays hidden while the clip plays.
        if (timer.GetCurrentAnimatorStateInfo(0).normalizedTime > 1)
        {
            showTimerButton.gameObject.SetActive(true);
        }
        else
        {
            showTimerButton.gameObject.SetActive(false);
        }
    }

    void UpdateHp()
    {
        PlayerManager instance = PlayerManager.instance;
        var hp = instance.hp;
        // hp is cast to float before dividing. For example, 30 of 100 gives a fill of 0.3, where
        // integer division would give 0.
        hpImg.fillAmount = (float)hp / instance.maxHp;
        hpNumText.text = hp.ToString();
        // lastHp follows hp both ways, but only a drop plays the hit animation. A heal just
        // updates the stored value.
        if (lastHp > instance.hp)
        {
            lastHp = instance.hp;
            hpAnima.Play("UIHpBeAttack");
        }
        else if (lastHp < instance.hp)
        {
            lastHp = instance.hp;
        }
        var state = hpAnima.GetCurrentAnimatorStateInfo(0);
        // The found pulse starts only when neither it nor the hit clip is current. This stops it
        // restarting every frame or cutting off the hit flash.
        if (instance.beFind == true && (!state.IsName("UIHpBeFind") && !state.IsName("UIHpBeAttack")))
        {
            hpAnima.Play("UIHpBeFind");
        }
    }

    void UpdateEatSlider()
    {
        PlayerManager instance = PlayerManager.instance;
        GameObject findFoods = instance.findFoods;
        if (findFoods)
        {
            eatSlider.SetActive(true);
            // The Foods component sits on the parent of the detected object. For example, eatTimer
            // 1.5 with eatTime 3 fills the slider half way.
            Foods foods = findFoods.transform.parent.GetComponent<Foods>();
            if (foods)
            {
                eatSlider.GetComponent<Slider>().value = foods.eatTimer / foods.eatTime;
            }
        }
    }

    void UpdateSmokingSlider()
    {
        PlayerManager instance = PlayerManager.instance;
        if (instance.inSmoking)
        {
            eatSlider.SetActive(true);
            // Elapsed smoking time is looked up by lastBloodType cast to int. Dividing it by
            // smokingTime gives a 0–1 slider value.
            float timer = instance.staSmokingTime[(int)instance.lastBloodType];
            float time = instance.smokingTime;
            eatSlider.GetComponent<Slider>().value = timer / time;
        }
        else
        {
            eatSlider.SetActive(false);
        }
    }

    void UpdateFindValue()
    {
        PlayerManager instance = PlayerManager.instance;
        // The lerp factor scales with frame time: 2.5 per second while fading in and 3 per second
        // while fading out. At 60 fps the fade-out uses about 0.05 per frame, so alpha eases
        // toward 0 without overshooting.
        var progress = Time.deltaTime * 2.5f;
        if (instance.beFindValue == 0)
        {
            progress += Time.deltaTime / 2;
            for (int i = 0; i < findValueImg.Length; i++)
            {
                var oldColor = findValueImg[i].color;
                findValueImg[i].color = new Color(oldColor.r, oldColor.g, oldColor.b, Mathf.Lerp(oldColor.a, 0, progress));
            }
        }
        else
        {
            // Only the first image's fill follows beFindValue, eased by a fixed 0.04 per frame
            // whatever the frame rate. Dividing by 1f makes the target a float.
            findValueImg[0].fillAmount = Mathf.Lerp(findValueImg[0].fillAmount, instance.beFindValue / 1f, 0.04f);
            for (int i = 0; i < findValueImg.Length; i++)
            {
                var oldColor = findValueImg[i].color;
                findValueImg[i].color = new Color(oldColor.r, oldColor.g, oldColor.b, Mathf.Lerp(oldColor.a, 1, progress));
            }
        }


    }

    void UpdatePursued()
    {
        if (PlayerManager.instance.pursued)
        {
            pursuedPlane.SetActive(true);
            // PlaySound is called on every frame the player is pursued.
            AudioManager.instance.PlaySound(audioSource, "BeFind");
        }
        else
        {
            pursuedPlane.SetActive(false);
            // Stopping on every frame without pursuit silences the alert as soon as pursuit ends.
            audioSource.Stop();

        }
    }

    void UpdateTips()
    {
        // A tip is taken only when none is showing. A null result from PopEvent is skipped and
        // tried again next frame.
        if (!showTips && GameEvent.count > 0)
        {
            GameEvent.Event status = GameEvent.PopEvent();
            if (status != null)
            {
                showTips = true;
                tipsAnima.gameObject.SetActive(true);
                // Playing from normalized time 0 restarts the clip even if that state is already
                // current.
                tipsAnima.Play("UIShowTips", 0, 0);
                tipsText.text = status.context;
            }
        }
        else if (showTips)
        {
            if (tipsAnima.GetCurrentAnimatorStateInfo(0).normalizedTime > 1)
            {
                showTips = false;
            }
        }
        // This check runs after both branches. Once the tip clip has passed its end the panel is
        // hidden, and the next queued tip can show it again.
        if (tipsAnima.GetCurrentAnimatorStateInfo(0).normalizedTime > 1)
        {
            tipsAnima.gameObject.SetActive(false);
        }
    }

    void UpdateBeckoningItme()
    {
        var smokingWomanCount = PlayerManager.instance.smokingWomanCount;
        var smokingManCount = PlayerManager.instance.smokingManCount;
        var smokingGirlCount = PlayerManager.instance.smokingGirlCount;
        // This is an else-if chain, so at most one counter updates and animates per frame, checked
        // in the order girl, woman, man. Other increases are picked up on later frames.
        if (smokingGirlCount > lastSmokingGirlCount)
        {
            lastSmokingGirlCount = smokingGirlCount;
            beckoningItme[0].transform.GetChild(0).GetComponent<Text>().text = smokingGirlCount.ToString();
            beckoningItme[0].Play("Show", 0, 0);
        }
        else if (smokingWomanCount > lastSmokingWomanCount)
        {
            lastSmokingWomanCount = smokingWomanCount;
            beckoningItme[1].transform.GetChild(0).GetComponent<Text>().text = smokingWomanCount.ToString();
            beckoningItme[1].Play("Show", 0, 0);
        }
        else if (smokingManCount > lastSmokingManCount)
        {
            lastSmokingManCount = smokingManCount;
            beckoningItme[2].transform.GetChild(0).GetComponent<Text>().text = smokingManCount.ToString();
            beckoningItme[2].Play("Show", 0, 0);
        }
    }

    void ShowTimer()
    {
        // Restarts the timer clip from its start. UpdateButton keeps this button hidden until the
        // clip finishes.
        timer.Play("UIShowTimer", 0, 0);
        showTimerButton.gameObject.SetActive(false);
    }

    void UpdateHeartRate()
    {
        var heartRate = PlayerManager.instance.heartRate;
        // Start stores the current value, so the icons keep their scene setup until the first
        // change. A rate above 1 shows icon 2, exactly 1 shows icon 1, and 0 or below shows icon
        // 0.
        if (lastHeartRateValue != heartRate)
        {
            lastHeartRateValue = heartRate;
            if (heartRate > 1)
            {
                heartRateImg[0].gameObject.SetActive(false);
                heartRateImg[1].gameObject.SetActive(false);
                heartRateImg[2].gameObject.SetActive(true);
            }
            else if (heartRate == 1)
            {
                heartRateImg[0].gameObject.SetActive(false);
                heartRateImg[1].gameObject.SetActive(true);
                heartRateImg[2].gameObject.SetActive(false);
            }
            else
            {
                heartRateImg[0].gameObject.SetActive(true);
                heartRateImg[1].gameObject.SetActive(false);
                heartRateImg[2].gameObject.SetActive(false);
            }
        }
    }
}
