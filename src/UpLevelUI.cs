/*
 * Runs the evolution panel. Four item buttons spend the player's item counts to raise three
 * category tiers; each tier costs 20, 40, then 60 uses. Each frame, Update shows the counts and
 * the remaining costs, and offers the upgrade button when all three categories reach a tier above
 * the current level. UpLevel then applies that level's model and stats to PlayerManager and
 * PlayerController. The expert item sets a flag that greys the categories and lets UpLevel jump
 * straight to level 4.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpLevelUI : MonoBehaviour
{
    public Button closeButton;

    public Button upLevelButton;

    public Button[] itmeButton;
    public Text[] itmes;

    public Image[] localLevelImg;
    public Text[] upLocalLevelTipsText;
    public Animator upLevelTipsAnima;

    /// <summary>
    /// Each entry runs from 0 to 3. It is used both as the tier reached and as the column into
    /// levelUps.
    /// </summary>
    private int[] localLevel = new int[3];//0 女人，1男人，2老年

    public GameObject watchAdGetPropPlane;

    

    private Animator animator;
    private PlayerManager playerManager;
    int level;
    int nextLevel;
    /// <summary>
    /// Uses still needed for each category and tier. Values are decremented in place as items are
    /// spent.
    /// </summary>
    int[,] levelUps;

    bool toSuperLevel;
    bool superLevel;
    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        playerManager = GameManager.instance.player.GetComponent<PlayerManager>();

        animator.speed = 0;
        animator.StartPlayback();

        // Closing calls the same GamePlayUIManager method that UpLevel calls after applying stats.
        closeButton.onClick.AddListener(GamePlayUIManager.instance.UpLevel);

        levelUps = new int[3,3];
        levelUps[0, 0] = 20;
        levelUps[0, 1] = 40;
        levelUps[0, 2] = 60;
        levelUps[1, 0] = 20;
        levelUps[1, 1] = 40;
        levelUps[1, 2] = 60;
        levelUps[2, 0] = 20;
        levelUps[2, 1] = 40;
        levelUps[2, 2] = 60;

        // Buttons 0, 1 and 2 feed categories 2, 0 and 1. An item is spent even when its category
        // is already at tier 3, in which case UpLocalLevel changes nothing.
        itmeButton[0].onClick.AddListener(() => {
            if(playerManager.smokingGirlCount > 0)
            {
                UpLocalLevel(2);
                playerManager.smokingGirlCount -= 1;
            }        
        });

        itmeButton[1].onClick.AddListener(() => {
            if (playerManager.smokingWomanCount > 0)
            {
                UpLocalLevel(0);
                playerManager.smokingWomanCount -= 1;
            }
        });

        itmeButton[2].onClick.AddListener(() => {
            if (playerManager.smokingManCount > 0)
            {
                UpLocalLevel(1);
                playerManager.smokingManCount -= 1;
            }
        });

        //特殊拥有
        itmeButton[3].onClick.AddListener(() =>
        {
            if (playerManager.smokingExpertCount > 0)
            {
                // The flag must be set before the call: it makes UpLocalLevel return before it
                // indexes localLevel with -1.
                toSuperLevel = true;
                UpLocalLevel(-1);
                playerManager.smokingExpertCount -= 1;
            }

        });

        upLevelButton.onClick.AddListener(UpLevel);
    }

    // Update is called once per frame
    void Update()
    {
        itmes[0].text = playerManager.smokingGirlCount.ToString();
        itmes[1].text = playerManager.smokingWomanCount.ToString();
        itmes[2].text = playerManager.smokingManCount.ToString();
        itmes[3].text = playerManager.smokingExpertCount.ToString();

        // In super mode, the button shows until the upgrade is applied and all cost texts read
        // ???.
        if (toSuperLevel)
        {
            if (superLevel)
            {
                upLevelButton.gameObject.SetActive(false);
            }
            else
            {
                upLevelButton.gameObject.SetActive(true);
            }

            upLocalLevelTipsText[0].text = "???";
            upLocalLevelTipsText[1].text = "???";
            upLocalLevelTipsText[2].text = "???";
        }
        else
        {
            if(localLevel[2] <= 2 )
            {
                // Text slots run in the same order as buttons 0 to 2. Each shows the remaining
                // uses for the category's current tier, or ??? once tier 3 has no column left.
                upLocalLevelTipsText[0].text = levelUps[2, localLevel[2]].ToString();
            }
            else
            {
                upLocalLevelTipsText[0].text = "???";
            }
            
            if (localLevel[1] <= 2)
            {
                upLocalLevelTipsText[1].text = levelUps[1, localLevel[1]].ToString();
            }
            else
            {
                upLocalLevelTipsText[1].text = "???";
            }            

            if (localLevel[0] <= 2)
            {
                upLocalLevelTipsText[2].text = levelUps[0, localLevel[0]].ToString();
            }
            else
            {
                upLocalLevelTipsText[2].text = "???";
            }

            // The highest common tier is checked first. Example: tiers {3,2,3} at level 1 pass
            // only the level-2 test, so nextLevel becomes 2. The button hides once level reaches
            // the lowest tier.
            if (level < 3 && localLevel[0] >= 3 && localLevel[1] >= 3 && localLevel[2] >= 3)
            {
                upLevelButton.gameObject.SetActive(true);
                nextLevel = 3;
            }
            else if (level < 2 && localLevel[0] >= 2 && localLevel[1] >= 2 && localLevel[2] >= 2)
            {
                upLevelButton.gameObject.SetActive(true);
                nextLevel = 2;
            }
            else if (level < 1 && localLevel[0] >= 1 && localLevel[1] >= 1 && localLevel[2] >= 1)
            {
                upLevelButton.gameObject.SetActive(true);
                nextLevel = 1;
            }
            else
            {
                upLevelButton.gameObject.SetActive(false);
            }
        }

        

        // Hides the ad plane once its current animator state has played past one full cycle.
        if (watchAdGetPropPlane.activeInHierarchy)
        {
            if (watchAdGetPropPlane.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime > 1f)
            {
                watchAdGetPropPlane.SetActive(false);
            }
        }
    }

    private void UpLevel()
    {
        // The super path wins regardless of nextLevel. In both paths hp is set equal to maxHp.
        if (toSuperLevel)
        {
            superLevel = true;
            level = 4;

            playerManager.ChangeFBX(4);
            playerManager.hp = 1200;
            playerManager.maxHp = 1200;
            playerManager.smokingTime = 15f;
            PlayerController.instance.forwardSpeed = 0.08f;

            GameEvent.PushEvent("tips", "你已经是特殊体！");
            GameEvent.PushEvent("tips", "去赶走所有人类！");
        }
        else
        {
            level = nextLevel;
            // Each tier doubles hp (200, 400, 800), adds 0.02 to forward speed and cuts
            // smokingTime by 5. Level 4 uses 1200 hp, 15 s and 0.08.
            switch (level)
            {
                case 1:
                    playerManager.ChangeFBX(1);
                    playerManager.hp = 200;
                    playerManager.maxHp = 200;
                    playerManager.smokingTime = 20f;
                    PlayerController.instance.forwardSpeed = 0.02f;

                    GameEvent.PushEvent("tips", "进化成功！能力大幅提升！");
                    break;
                case 2:
                    playerManager.ChangeFBX(2);
                    playerManager.hp = 400;
                    playerManager.maxHp = 400;
                    playerManager.smokingTime = 15f;
                    PlayerController.instance.forwardSpeed = 0.04f;

                    GameEvent.PushEvent("tips", "进化成功！能力大幅提升！");
                    break;
                case 3:
                    playerManager.ChangeFBX(3);
                    playerManager.hp = 800;
                    playerManager.maxHp = 800;
                    playerManager.smokingTime = 10f;
                    PlayerController.instance.forwardSpeed = 0.06f;

                    GameEvent.PushEvent("tips", "你已经是完全体！");
                    GameEvent.PushEvent("tips", "去赶走所有人类！");
                    break;
            }
        }
        
        GamePlayUIManager.instance.UpLevel();
        AudioManager.instance.PlaySound(GamePlayUIManager.instance.audioSource, "LevelUp");
    }

    /// <summary>
    /// The default of -1 is only valid in super mode. Otherwise each call takes one from the
    /// current tier's cost, and at zero the tier rises and the tint changes. Example: a category
    /// needs 20 calls for tier 1, then 40 more and 60 more, 120 in all.
    /// </summary>
    private void UpLocalLevel(int local = -1)
    {
        if(toSuperLevel == true)
        {
            for (int i = 0; i < 3; ++i)
            {
                // Every expert item used re-greys all three images and replays the tip; there is
                // no count.
                localLevelImg[i].color = new Color(32 / 255f, 32 / 255f, 32 / 255f);
            }
            upLevelTipsAnima.Play("UIShowUpLevelTips", 0, 0);
            AudioManager.instance.PlaySound(GamePlayUIManager.instance.audioSource, "LevelUp");
            return;
        }


        // Keeps the tier within levelUps' three columns.
        if (localLevel[local] < 3)
        {
            levelUps[local, localLevel[local]] -= 1;
            if (levelUps[local, localLevel[local]] == 0)
            {
                localLevel[local] += 1;
                switch (localLevel[local])
                {
                    case 1:
                        //装备UI添加绿色
                        localLevelImg[local].color = new Color(132 / 255f, 255 / 255f, 129 / 255f);
                        break;
                    case 2:
                        //装备UI添加金色
                        localLevelImg[local].color = new Color(255 / 255f, 226 / 255f, 129 / 255f);
                        
                        break;
                    case 3:
                        //装备UI添加红色
                        localLevelImg[local].color = new Color(225 / 255f, 59 / 255f, 61 / 255f);
                        
                        break;
                }
                
                upLevelTipsAnima.Play("UIShowUpLevelTips", 0, 0);
                AudioManager.instance.PlaySound(GamePlayUIManager.instance.audioSource, "LevelUp");
            }
        }
    }
}
