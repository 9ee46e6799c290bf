/*
 * Holds the player's health, attack, detection and growth state, and picks its per-frame behavior
 * from the game mode read in Awake. In mode 1 the player feeds: FindFoods latches a food seen by
 * the head's contact checker, and EatFood consumes it bite by bite, may start poisoning, and grows
 * the body and camera when the food is finished. In the same mode, Update drains poison and hunger
 * and lets the detection value decay. Other modes use a blood-drawing loop: collisions set
 * findHuman and the contact point, AdsorbentSkin and Smoking toggle inSkin and inSmoking, and
 * InSmoking, run from Update, times each blood type, raises heart rate until the player is found,
 * and counts finished draws. BeAttack serves both loops and ends the game once hp reaches zero.
 */
using UnityEngine.UI;
using UnityEngine;
using Cinemachine;

public class PlayerManager : MonoBehaviour, IDestructibleObjects
{
    /// <summary>
    /// Copied from GameModeState.gameMode in Awake; 1 selects the feeding path and any other value
    /// the blood-drawing path in Awake and Update, while Start and BeAttack act only on 2.
    /// </summary>
    private int gameMode = 0;

    [HideInInspector]
    public static PlayerManager instance = null;

    public CinemachineFreeLook cinemachineFreeLook = null;

    public GameObject body = null;
    public GameObject head = null;

    [SerializeField]
    private int _hp = 10;
    /// <summary>
    /// Plain wrapper around the serialized _hp with no clamping, so it can fall below zero or
    /// exceed maxHp; Update and EatFood apply the maxHp cap themselves.
    /// </summary>
    public int hp
    {
        get
        {
            return this._hp;
        }
        set
        {
            this._hp = value;
        }
    }
    public int maxHp = 10;
    private int lastMaxHp;

    public int attack = 1;
    /// <summary>
    /// Time.time of the last accepted attack; with attackTime 1, an attack at 5.0 seconds blocks
    /// new ones until 6.0.
    /// </summary>
    private float staAttackTime = 0f;
    public float attackTime = 1.0f;

    public float bodySize = 1.0f;
    private float bodySizeIncrement = 0.1f;
    public float fleeTime = 3.0f;
    /// <summary>
    /// flee, fleeTimer and beFindValue form the mode 1 detection cycle: Found clears flee, the next
    /// Update sets it back and restamps fleeTimer, and once fleeTime seconds pass beFindValue eases
    /// toward zero; reaching zero clears beFind and flee.
    /// </summary>
    [HideInInspector]
    public bool flee = true;

    private CapsuleCollider playerCollider = null;

    [HideInInspector]
    public ContactTargetByTarget contactTargetInstance = null;

    [HideInInspector]
    public GameObject findFoods = null;

    private PlayerController playerController = null;
    /// <summary>
    /// EatFood sets it and the next mode 1 Update reads and clears it; any Update that finds it
    /// false calls Eat(-0.1f) instead of letting the player feed.
    /// </summary>
    private bool eat = false;

    /// <summary>
    /// Detection level kept in 0..1 by BeenFind; Found and Fill jump it straight to 1 or 0.
    /// </summary>
    [HideInInspector]
    public float beFindValue = 0f;

    [HideInInspector]
    public bool beFind = false;
    private bool lastBeFind = false;
    private float fleeTimer = 0f;

    [HideInInspector]
    public bool pursued = false;

    [SerializeField]
    private Animator attackEffectAnima = null;
    public GameObject toxicEffectPre = null;
    [SerializeField]
    private GameObject[] FBX = null;

    /// <summary>
    /// Per-second poison losses: EatFood sets them from a Toxic component, or adds to them while
    /// poison is still running. Two foods with hpAttack 1 eaten during one poisoning make each tick
    /// cost 2 hp.
    /// </summary>
    private int poisoningReduceHp = 0;
    private int poisoningReduceMaxHp = 0;
    private float poisoningTimer = 0f;
    private float poisoningTick = 0f;

    //S2
    [HideInInspector]
    public float[] staSmokingTime = null;
    [Header("操作模式2")]
    public float smokingTime = 180.0f;

    [HideInInspector]
    public GameObject findHuman = null;
    [HideInInspector]
    public BloodType lastBloodType = BloodType.Woman;
    [HideInInspector]
    public int smokingWomanCount = 0;
    [HideInInspector]
    public int smokingManCount = 0;
    [HideInInspector]
    public int smokingGirlCount = 0;
    [HideInInspector]
    public int smokingExpertCount = 0;
    [SerializeField]
    private GameObject smokingBumpsPre = null;
    [HideInInspector]
    public bool inSkin = false;
    [HideInInspector]
    public bool inSmoking = false;
    [HideInInspector]
    public Quaternion hitRotate;
    [HideInInspector]
    public Vector3 hitPos;
    [HideInInspector]
    public int heartRate = 0;
    /// <summary>
    /// Random wait of 0 to 10 seconds; each time it elapses while drawing, heartRate rises by one.
    /// </summary>
    private float changeHeartTime = 0.0f;
    private float changeHeartTimer = 0.0f;
    [HideInInspector]
    public int level = 0;
    /// <summary>
    /// Latched by BeAttack at zero hp, so later hits return early and GameLose is reached only once
    /// from there.
    /// </summary>
    private bool die = false;
    /// <summary>
    /// Mode 2 regeneration: Update adds addHp every addHpTime seconds, capped at maxHp.
    /// </summary>
    [SerializeField]
    private int addHp = 1;
    [SerializeField]
    private float addHpTime = 1.0f;
    private float addHpTimer = 0.0f;

    //S2 end

    void Awake()
    {
        instance = this;

        gameMode = GameModeState.gameMode;

        if (gameMode == 1)
        {
            playerCollider = GetComponent<CapsuleCollider>();
            // Only mode 1 caches the head's contact checker, which Attack, FindFoods and EatFood
            // read.
            contactTargetInstance = head.GetComponent<ContactTargetByTarget>();
        }
        else
        {
            playerCollider = GetComponent<CapsuleCollider>();
            level = 0;
            addHpTimer = 0.0f;

            smokingWomanCount = 0;
            smokingManCount = 0;
            smokingGirlCount = 0;
            smokingExpertCount = 0;
        }

        Transform[] components = transform.GetComponentsInChildren<Transform>();
    }

    void Start()
    {
        // Starts the free-look camera at the bottom of its vertical range.
        cinemachineFreeLook.m_YAxis.Value = 0.0f;

        lastMaxHp = maxHp;

        staAttackTime = Time.time;

        // Applied once here; EatFood later multiplies by the ratio of new to old bodySize, so the
        // scale stays proportional to bodySize.
        transform.localScale *= bodySize;

        // Update dereferences this first, so the PlayerController must sit on the same object.
        playerController = GetComponent<PlayerController>();

        if (gameMode == 2)
        {
            // Slots are indexed Girl=0, Woman=1, Man=2, Expert=3 by InSmoking, in BloodType order.
            staSmokingTime = new float[4] {0f,0f,0f,0f};

            heartRate = 0;
            changeHeartTimer = 0.0f;

            inSmoking = false;
            inSkin = false;
        }
    }

    void Update()
    {
        // Nothing runs while the controller is disabled, not even death handling or the spotted
        // tip.
        if (!playerController.enabled)
        {
            return;
        }
        else if (hp <= 0)
        {
            // At or below zero hp, Dead is called every frame and no mode logic runs.
            playerController.Dead();
        }
        else if (gameMode == 1)
        {
            if (poisoningTimer > 0.0f)
            {
                toxicEffectPre.SetActive(true);

                poisoningTimer -= Time.deltaTime;
                poisoningTick += Time.deltaTime;
                // poisoningTick counts seconds, and each full second applies one tick, so a
                // toxicTime of 3 gives about three ticks.
                if (poisoningTick >= 1.0f)
                {
                    poisoningTick = 0.0f;
                    hp -= poisoningReduceHp;
                    maxHp -= poisoningReduceMaxHp;
                }
            }
            else
            {
                toxicEffectPre.SetActive(false);
            }

            if (!eat)
            {
                playerController.Eat(-0.1f);
            }
            eat = false;

            if (flee)
            {

                // Decay waits fleeTime seconds after fleeTimer. Lerp by Time.deltaTime removes a
                // fraction of what is left each frame, so the value only approaches zero, and the
                // 0.01 floor snaps it to exactly zero.
                if (Time.time - fleeTimer >= fleeTime)
                {
                    beFindValue = Mathf.Lerp(beFindValue, 0.0f, Time.deltaTime);
                    if (beFindValue <= 0.01f)
                    {
                        beFindValue = 0.0f;
                    }
                }

            }
            else
            {
                flee = true;
                fleeTimer = Time.time;
            }

            // An exact comparison works because the decay snap, Fill and the clamp in BeenFind all
            // produce exactly 0.0f.
            if (beFindValue == 0.0f)
            {
                beFind = false;
                flee = false;
            }
        }
        else
        {
            addHpTimer += Time.deltaTime;
            if (addHpTimer >= addHpTime)
            {
                addHpTimer = 0.0f;
                hp += addHp;
                if (hp > maxHp)
                {
                    hp = maxHp;
                }
            }
            
            // Runs every frame in this branch, even when not drawing, because its else branch
            // resets state once no human is touched.
            InSmoking();
        }

        // lastBeFind makes the tip fire only on the frame beFind turns true, in either mode.
        if (lastBeFind != beFind)
        {
            lastBeFind = beFind;
            if (beFind)
            {
                GameEvent.PushEvent("tips", "你被发现了！躲起来！");
            }
        }
    }

    /// <summary>
    /// Shows only the chosen model and takes the animator from the child at the same index, so the
    /// FBX order must match this transform's child order.
    /// </summary>
    public void ChangeFBX(int fbxIndex)
    {
        level = fbxIndex;

        for (int a = 0; a < FBX.Length; a++)
        {
            FBX[a].SetActive(false);
        }
        FBX[fbxIndex].SetActive(true);
        playerController.animator = transform.GetChild(fbxIndex).gameObject.GetComponent<Animator>();
    }

    public void Jump()
    {
        playerController.Jump();
    }

    public void Attack()
    {
        float time = Time.time;
        // An attack is accepted only while standing still and after the cooldown.
        if (playerController.playerMove != Vector3.zero || time - staAttackTime < attackTime)
        {
            return;
        }

        staAttackTime = time;

        playerController.Attack();

        contactTargetInstance.Check();
        GameObject lookObject = contactTargetInstance.lookObject;
        if (!lookObject)
        {
            return;
        }

        if (lookObject.tag != "Human" && lookObject.tag != "FoodsPack" && lookObject.tag != "Biology")
        {
            return;
        }

        AudioManager.instance.PlaySound(playerController.audioSource, "CockroachAttack");

        attackEffectAnima.Play("AttackEffect", 0, 0.0f);

        // A FoodsPack carries the interface on the hit object itself; for Human and Biology hits
        // it is looked up on the root, so their colliders may sit on child parts.
        if (lookObject.tag == "FoodsPack")
        {
            lookObject.GetComponent<IDestructibleObjects>().BeAttack(attack);
        }
        else
        {
            lookObject.transform.root.GetComponent<IDestructibleObjects>().BeAttack(attack);
        }
    }

    public void BeAttack(int attack)
    {
        if (die)
        {
            return;
        }

        hp -= attack;

        playerController.BeAttack();

        // In mode 2 a hit also resets detection and heart rate and marks the human whose blood
        // type was drawn last as having lost the player. It also detaches the player from skin and
        // restores the adsorb button image.
        if (gameMode == 2)
        {
            beFind = false;
            beFindValue = 0.0f;

            heartRate = 0;
            changeHeartTimer = 0.0f;

            Human human = null;

            if (lastBloodType == BloodType.Woman)
            {
                human = GameManager.instance.woman.GetComponent<Woman>().human;
            }
            else if (lastBloodType == BloodType.Man)
            {
                human = GameManager.instance.man.GetComponent<Man>().human;
            }
            else if (lastBloodType == BloodType.Girl)
            {
                human = GameManager.instance.girl.GetComponent<Girl>().human;
            }
            else if (lastBloodType == BloodType.Expert)
            {
                human = GameManager.instance.expert.GetComponent<Expert>().human;
            }

            human.lastFindPlayer = true;
            human.findPlayer = false;
            human.lookPlayer = false;

            if (inSmoking || inSkin)
            {
                if (inSmoking)
                {
                    playerController.Smoking();
                }
                inSmoking = false;
                inSkin = false;
                
                GamePlayUI gamePlayUI = GamePlayUIManager.instance.gamePlayUI.GetComponent<GamePlayUI>();
                gamePlayUI.adsorbentButton.image.sprite = gamePlayUI.adsorbentSkinImg;
            }
        }

        if (hp <= 0)
        {
            die = true;

            GamePlayUIManager.instance.GameLose();
        }
    }

    public void FindFoods()
    {
        // Keeps the first food found until EatFood releases it.
        if (findFoods)
        {
            return;
        }

        if (gameMode == 1)
        {
            GameObject lookObject = contactTargetInstance.lookObject;
            if (!lookObject)
            {
                return;
            }

            if (lookObject.tag == "Foods")
            {
                findFoods = lookObject;
            }
        }
    }

    public void BeenFind(float change)
    {
        // For example, 0.8 plus 0.3 clamps to 1 and sets beFind; negative changes lower the value
        // but never clear beFind here.
        this.beFindValue = Mathf.Clamp01(this.beFindValue + change);

        if (this.beFindValue == 1.0f)
        {
            this.beFind = true;
        }
    }

    /// <summary>
    /// Forces full detection; clearing flee makes the next mode 1 Update restart the fleeTime wait
    /// from that frame.
    /// </summary>
    public void Found()
    {
        this.beFind = true;
        this.beFindValue = 1.0f;
        this.flee = false;
        this.fleeTimer = Time.time;
    }

    /// <summary>
    /// Clears detection at once; because beFindValue is now zero, the next mode 1 Update also
    /// clears flee again.
    /// </summary>
    public void Fill()
    {
        this.beFind = false;
        this.beFindValue = 0.0f;
        this.flee = true;
    }

    public void EatFood()
    {
        if (!findFoods)
        {
            return;
        }

        // If the head has turned away from food, the latched target is dropped and nothing is
        // eaten.
        if (contactTargetInstance.lookObject?.tag != "Foods")
        {
            findFoods = null;

            return;
        }

        eat = true;

        playerController.Eat(0.1f);

        Foods foodsInstance = findFoods.transform.parent.GetComponent<Foods>();

        foodsInstance.EatMark(contactTargetInstance.transform);
        // BeenEat's result is both the hp change and the gate for poison: a zero return skips the
        // Toxic check.
        int hp = foodsInstance.BeenEat();
        if(hp != 0)
        {
            Toxic toxic = foodsInstance.GetComponent<Toxic>();
            if (toxic)
            {
                GameEvent.PushEvent("tips", "食物有毒！你中毒了！");
                // poisoningTimer is read before it is reset, which decides whether damage stacks
                // or replaces; the duration always restarts at toxicTime.
                bool poisoned = poisoningTimer > 0.0f;
                poisoningTimer = toxic.toxicTime;
                poisoningTick = 0.0f;

                if (poisoned)
                {
                    poisoningReduceHp += toxic.hpAttack;
                    poisoningReduceMaxHp += toxic.maxHpAttack;
                }
                else
                {
                    poisoningReduceHp = toxic.hpAttack;
                    poisoningReduceMaxHp = toxic.maxHpAttack;
                }
            }
        }

        this.hp += hp;
        // While the food lasts, hp is capped at maxHp. On the finishing bite the cap applies only
        // after maxHp grows: with hp 9, maxHp 10, a last bite of +3 and addHpUpperLimit 2, maxHp
        // and hp both become 12.
        if (foodsInstance.foodState != FoodState.Finish && this.hp > maxHp)
        {
            this.hp = maxHp;
        }

        if (foodsInstance.foodState == FoodState.Finish)
        {
            maxHp += foodsInstance.addHpUpperLimit;
            if (maxHp < this.hp)
            {
                this.hp = maxHp;
            }

            // Growth stops once local scale reaches 0.275. The scale follows bodySize, which each
            // finished food raises by 0.01 (about 1%), and camera orbit radii follow.
            if (transform.localScale.x < 0.275f)
            {
                float lastBodySize = bodySize;
                this.bodySize += 0.01f;
                // Going from bodySize 1.00 to 1.01 multiplies the scale and all three orbit radii
                // by 1.01.
                this.transform.localScale *= bodySize / lastBodySize;

                for (int i = 0; i < 3; i++)
                {
                    cinemachineFreeLook.m_Orbits[i].m_Radius *= bodySize / lastBodySize;
                }
            }

            findFoods = null;

            // Destroys the Foods component, not its GameObject.
            Destroy(foodsInstance);
        }
    }

    //S2

    public void Smoking()
    {
        // Toggles drawing only while a human is touched. InSmoking also calls it to end a session,
        // which flips inSmoking off and replays the controller toggle.
        if (findHuman)
        {
            inSmoking = !inSmoking;
            playerController.Smoking();
        }
        else
        {
            GameEvent.PushEvent("tips", "你需要吸附在人身上才能吸血");
        }
    }

    private void InSmoking()
    {
        float time = Time.time;

        // No contact at all lands in the else branch, which resets drawing state and findHuman.
        if (findHuman && findHuman.tag == "Human")
        {
            if (inSmoking)
            {
                HumanSkin humanSkin = findHuman.GetComponent<HumanSkin>();

                if (humanSkin)
                {
                    // Drawing advances only while attached to skin; drawing started off-skin is
                    // toggled back off with a tip.
                    if (inSkin)
                    {
                        playerController.InSmoking();

                        lastBloodType = humanSkin.bloodType;

                        // A new wait is drawn only when the timer is zero, that is at the start
                        // and after each heartbeat; BeAttack and the else branch also zero it.
                        if (changeHeartTimer == 0.0f)
                        {
                            changeHeartTime = UnityEngine.Random.Range(0f, 10f);
                        }
                        changeHeartTimer += Time.deltaTime;
                        if (changeHeartTimer >= changeHeartTime)
                        {
                            heartRate++;
                            changeHeartTimer = 0.0f;

                            // The second heartbeat reports the player as found and sets the
                            // matching human to see and pursue the player; with waits of 4 and 7
                            // seconds this happens 11 seconds into drawing.
                            if (heartRate >= 2)
                            {
                                AudioManager.instance.PlayMusic(GamePlayUIManager.instance.audioSource, "BeFind");
                                Found();

                                Human human = null;

                                if (humanSkin.bloodType == BloodType.Woman)
                                {
                                    human = GameManager.instance.woman.GetComponent<Woman>().human;
                                }
                                else if (humanSkin.bloodType == BloodType.Man)
                                {
                                    human = GameManager.instance.man.GetComponent<Man>().human;
                                }
                                else if (humanSkin.bloodType == BloodType.Girl)
                                {
                                    human = GameManager.instance.girl.GetComponent<Girl>().human;
                                }
                                else if (humanSkin.bloodType == BloodType.Expert)
                                {
                                    human = GameManager.instance.expert.GetComponent<Expert>().human;
                                }

                                human.lastFindPlayer = false;
                                human.findPlayer = true;
                                human.lookPlayer = true;
                            }
                        }
                        // Each blood type fills its own slot. Passing smokingTime ends the session
                        // through Smoking, counts one draw, adds bumps at the last contact point,
                        // clears findHuman and restarts the slot from zero.
                        if (humanSkin.bloodType == BloodType.Woman)
                        {
                            staSmokingTime[1] += Time.deltaTime;

                            if (staSmokingTime[1] > smokingTime)
                            {
                                staSmokingTime[1] = 0.0f;
                                Smoking();
                                smokingWomanCount++;
                                GameEvent.PushEvent("tips", "获得A型血液");

                                humanSkin.AddBumps(smokingBumpsPre, hitPos, hitRotate);

                                findHuman = null;

                                AudioManager.instance.PlayMusic(GamePlayUIManager.instance.audioSource, "LevelUp");
                            }
                        }
                        else if (humanSkin.bloodType == BloodType.Man)
                        {
                            staSmokingTime[2] += Time.deltaTime;

                            if (staSmokingTime[2] > smokingTime)
                            {
                                staSmokingTime[2] = 0.0f;
                                Smoking();
                                smokingManCount++;
                                GameEvent.PushEvent("tips", "获得B型血液");

                                humanSkin.AddBumps(smokingBumpsPre, hitPos, hitRotate);

                                findHuman = null;

                                AudioManager.instance.PlayMusic(GamePlayUIManager.instance.audioSource, "LevelUp");
                            }
                        }
                        else if (humanSkin.bloodType == BloodType.Girl)
                        {
                            staSmokingTime[0] += Time.deltaTime;

                            if (staSmokingTime[0] > smokingTime)
                            {
                                staSmokingTime[0] = 0.0f;
                                Smoking();
                                smokingGirlCount++;
                                GameEvent.PushEvent("tips", "获得AB型血液");

                                humanSkin.AddBumps(smokingBumpsPre, hitPos, hitRotate);

                                findHuman = null;

                                AudioManager.instance.PlayMusic(GamePlayUIManager.instance.audioSource, "LevelUp");
                            }
                        }
                        else if (humanSkin.bloodType == BloodType.Expert)
                        {
                            staSmokingTime[3] += Time.deltaTime;

                            if (staSmokingTime[3] > smokingTime)
                            {
                                staSmokingTime[3] = 0.0f;
                                Smoking();
                                smokingExpertCount++;
                                GameEvent.PushEvent("tips", "获得特殊血液!");

                                humanSkin.AddBumps(smokingBumpsPre, hitPos, hitRotate);

                                findHuman = null;

                                AudioManager.instance.PlayMusic(GamePlayUIManager.instance.audioSource, "LevelUp");
                            }
                        }
                    } 
                    else
                    {
                        Smoking();
                        GameEvent.PushEvent("tips", "你需要吸附在人身上才能吸血");
                    }
                }
                else
                {
                    Smoking();
                    GameEvent.PushEvent("tips", "这里没有皮肤");
                }
            }
        }
        else
        {
            // Losing the human ends any attachment or drawing and clears heart rate and pursuit;
            // the controller toggle is replayed only if drawing was on.
            heartRate = 0;
            changeHeartTimer = 0.0f;
            
            pursued = false;

            if (inSmoking || inSkin)
            {
                if (inSmoking)
                {
                    playerController.Smoking();
                }
                inSmoking = false;
                inSkin = false;

                GamePlayUI gamePlayUI = GamePlayUIManager.instance.gamePlayUI.GetComponent<GamePlayUI>();
                gamePlayUI.adsorbentButton.image.sprite = gamePlayUI.adsorbentSkinImg;
            }
            findHuman = null;
        }
    }

    public void Restry()
    {
        // Resets to the identity rotation.
        transform.rotation = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);
    }

    public void AdsorbentSkin()
    {
        if (findHuman)
        {
            GamePlayUI gamePlayUI = GamePlayUIManager.instance.gamePlayUI.GetComponent<GamePlayUI>();
            inSkin = !inSkin;
            if (inSkin)
            {
                gamePlayUI.adsorbentButton.image.sprite = gamePlayUI.outSkinImg;
            }
            else
            {
                gamePlayUI.adsorbentButton.image.sprite = gamePlayUI.adsorbentSkinImg;
            }
        }
        else
        {
            GameEvent.PushEvent("tips", "周围没有人类可吸附");
        }
    }

    void OnCollisionExit(Collision collision)
    {
        // Any exit clears findHuman, even from an unrelated collider, until the next
        // OnCollisionStay sets it again.
        if (gameMode == 2 && findHuman)
        {
            findHuman = null;
        }
    }

    void OnCollisionStay(Collision collision)
    {
        if (gameMode == 2)
        {
            if (collision.gameObject.tag == "Human")
            {
                findHuman = collision.gameObject;
            }

            // hitPos and hitRotate come from the first contact of any collision, not only with
            // humans. The rotation turns up onto the surface normal, and AddBumps uses both to
            // place bumps.
            ContactPoint contactPoint = collision.contacts[0];

            hitRotate = Quaternion.FromToRotation(Vector3.up, contactPoint.normal);
            hitPos = contactPoint.point;
        }
    }
}
