/*
 * Drives one human character each frame from its health, the game mode and the in-game hour. While
 * hp is above zero, mode 2 can send it out of the house along goOutHousePath once the player is
 * level 3 or higher and within 3 units. Otherwise hours 8 to 23 run the patrol plus FindPlayer,
 * and all other hours run Sleep plus SleepFindPlayer. FindPlayer raises anger when the woman or
 * girl dies, draws or stows a weapon when detection changes, and moves state between Normal and
 * GoPlayer to chase and attack.
 */
using UnityEngine;
using RootMotion.FinalIK;
using UnityEngine.Audio;
using UnityEngine.AI;
using Cinemachine;

public class Man : MonoBehaviour, IHuman, IDestructibleObjects
{
    [HideInInspector]
    public State state;

    /// <summary>
    /// Set once the woman or the girl is dead; while the player is not found, it lets a direct look
    /// at the player turn detection on.
    /// </summary>
    private bool anger = false;
    /// <summary>
    /// Set once both are dead; from then on FindPlayer forces detection every frame and skips the
    /// death checks.
    /// </summary>
    private bool goBallistic = false;

    /// <summary>
    /// Bag slot of the drawn weapon; a negative value means the bare handWeapon. It keeps its last
    /// value when no threshold or level case matches, so the -1 default holds only until the first
    /// match.
    /// </summary>
    [SerializeField]
    private int useWeaponIndex = -1;

    [SerializeField]
    private Human _human;
    [SerializeField]
    private GameObject _eye;
    [SerializeField]
    private Transform _bedPos;
    [SerializeField]
    private Transform _sleepPos;

    public GameObject handWeapon;
    public GameObject sleepHandWeapon;

    private GameObject weapon = null;

    public Transform weaponTransform;

    private Bag bag;

    public int hp { get; set; }

    public Human human { 
        get 
        {
            return _human;
        }
        set 
        {
            _human = value;
        }
    }

    public GameObject eye 
    {
        get 
        {
            return _eye;
        }
        set 
        {
            _eye = value;
        }
    }

    public Transform bedPos
    {
        get
        {
            return _bedPos;
        }
        set
        {
            _bedPos = value;
        }
    }

    public Transform sleepPos 
    {
        get
        {
            return _sleepPos;
        }
        set
        {
            _sleepPos = value;
        }
    }

    private void Start()
    {
        human.Init(gameObject);

        human.SetMeshAIPath(GameManager.instance.manPath);

        bag = GetComponent<Bag>();
    }

    private float sleepAttackTimer;

    private bool goOutHouse;

    // Update is called once per frame
    void Update()
    {
        if (hp > 0)
        {
            if (GameModeState.gameMode == 2)
            {
                // Nothing shown clears this flag, so every later frame takes this branch and
                // returns before the day and night logic.
                if (goOutHouse)
                {
                    if (human.GoUp(new Transform[] { GameManager.instance.goOutHousePath }))
                    {
                        human.meshAI.ExecutionPath(0);
                        human.findPlayer = true;
                        human.Move();
                        // Arrival counts as no pending path and a remaining distance within the
                        // stopping distance, or a stopped agent.
                        if ((!human.meshAgent.pathPending && human.meshAgent.remainingDistance <= human.meshAgent.stoppingDistance) || human.meshAgent.isStopped)
                        {
                            // Reaching the exit deactivates the whole object, which also stops
                            // this Update.
                            gameObject.SetActive(false);
                        }
                    }
                    return;
                }
                else
                {
                    if (PlayerManager.instance.level >= 3)
                    {
                        if ((GameManager.instance.player.transform.position - transform.position).magnitude <= 3f)
                        {
                            goOutHouse = true;
                            human.SetMeshAIPath(new Transform[] { GameManager.instance.goOutHousePath });
                            // Returning here skips the patrol for this frame; the exit path is
                            // followed from the next frame.
                            return;
                        }
                    }
                }

            }

            // The day window is inclusive at both ends: hour 8 and hour 23 patrol, while 23.5 or
            // 7.9 fall to the sleep branch.
            float hour = GameManager.instance.hour;
            if (hour >= 8 && hour <= 23)
            {
                if (human.GoUp(GameManager.instance.manPath))
                {
                    human.Move();
                    FindPlayer();
                }
            }
            else
            {
                // Forcing Normal at night means the first day frame that sees the player starts a
                // fresh GoPlayer approach instead of an attack.
                state = State.Normal;
                human.Sleep();
                SleepFindPlayer();
            }
        }
    }

    public enum State
    {
        Normal,GoPlayer,Dead
    }

    public void FindPlayer()
    {
        GameObject player = GameManager.instance.player;
        PlayerManager playerManager = player.GetComponent<PlayerManager>();

        //愤怒机制
        if (!goBallistic)
        {
            bool womanDaed = GameManager.instance.woman.GetComponent<Woman>().state == Woman.State.Dead;
            bool girlDaed = GameManager.instance.girl.GetComponent<Girl>().state == Girl.State.Dead;
            if (womanDaed && girlDaed)
            {
                // Rage is checked first, so if both die between two frames the anger tip is
                // skipped.
                GameEvent.PushEvent("tips", "你令人类变得狂暴起来！");
                goBallistic = true;
            }
            else if (!anger && (womanDaed || girlDaed))
            {
                GameEvent.PushEvent("tips", "你激怒了人类！");
                anger = true;
            }
        }
        else
        {
            // In rage the player is found and reported every frame, whether or not they are in
            // sight.
            human.findPlayer = true;
            playerManager.Found();
        }
        //玩家让人类发现
        if (GameModeState.gameMode == 1)
        {
            human.FindPlayer();
        }

        // Losing the PlayerManager's found flag overrides everything above, rage included.
        if (!playerManager.beFind)
        {
            human.findPlayer = false;
        }

        // Weapons change on the frame detection flips: drawn when the player is found, stowed when
        // lost; detection that anger or rage turned on after this check is armed on the next frame.
        if (human.lastFindPlayer != human.findPlayer || (human.findPlayer && weapon == null))
        {
            if (human.findPlayer && weapon == null)
            {
                if (GameModeState.gameMode == 1)
                {
                    // Mode 1 picks by maximum health, highest threshold first: maxHp 3500 fails
                    // 5000 and passes 3000, giving slot 1; below 1000 the slot stays as it was.
                    if (playerManager.maxHp >= 5000)
                    {
                        useWeaponIndex = 2;
                    }
                    else if (playerManager.maxHp >= 3000)
                    {
                        useWeaponIndex = 1;
                    }
                    else if (playerManager.maxHp >= 1000)
                    {
                        useWeaponIndex = 0;
                    }
                }
                else
                {
                    // Other modes pick by player level: 1 gives slot 0, 2 gives slot 1, 3 and 4
                    // give slot 2.
                    switch (playerManager.level)
                    {
                        case 1:
                            useWeaponIndex = 0;
                            break;
                        case 2:
                            useWeaponIndex = 1;
                            break;
                        case 3:
                        case 4:
                            useWeaponIndex = 2;
                            break;
                        default:
                            break;
                    }
                }

                if (useWeaponIndex >= 0)
                {
                    // A bag weapon is parented to the hand point and snapped to it, so it follows
                    // the hand from then on.
                    weapon = bag.GetItem(useWeaponIndex);
                    weapon.transform.parent = weaponTransform;
                    weapon.transform.position = weaponTransform.position;
                }
                else
                {
                    weapon = handWeapon;
                    weapon.GetComponent<Collider>().isTrigger = true;
                }

                // Slot 1 holds a weapon with an Insecticide component, whose spout is aimed at the
                // player.
                if(useWeaponIndex == 1)
                {
                    weapon.GetComponent<Insecticide>().spoutPos.GetComponent<LookTarget>().target = GameManager.instance.player.transform;
                }
            }
            else if (!human.findPlayer && weapon != null)
            {
                // A bag weapon goes back through SetItem; the hand weapon only gets a solid
                // collider again.
                if (useWeaponIndex >= 0)
                {
                    bag.SetItem(weapon);
                }
                else
                {
                    weapon.GetComponent<Collider>().isTrigger = false;
                }
                // Clearing use and the reference lets the next detection draw a weapon again.
                weapon.GetComponent<IHumanWeapon>().use = false;
                weapon = null;
            }
        }

        if (!human.findPlayer)
        {
            if(anger && human.lookPlayer)
            {
                human.findPlayer = true;
                playerManager.Found();
            }

            // This reset runs only on the frame detection drops, not on every unseen frame.
            if(human.findPlayer != human.lastFindPlayer)
            {
                if (GameModeState.gameMode == 2)
                {
                    human.lastFindPlayer = false;
                }

                human.SetMeshAIPath(GameManager.instance.manPath);
                // Starts at a random patrol point; Random.Range with ints excludes the max, so any
                // point may be picked, and a single-point path gives Range(0, 1), which is 0.
                human.meshAI.ExecutionPath(UnityEngine.Random.Range(0, human.meshAI.GetFixedLength()));
                state = State.Normal;
                human.lookAtIK.enabled = false;
                human.animator.SetLayerWeight(1, 0);
                playerManager.pursued = false;
            }
        }
        else
        {
            if (human.lookPlayer)
            {
                if (human.lookPlayer)
                {
                    human.lookAtIK.solver.target = player.transform;
                    human.lookAtIK.enabled = true;
                }
                else
                {
                    human.lookAtIK.enabled = false;
                }
                // Only a seen player is marked pursued; a found but unseen player keeps its
                // previous pursued value.
                playerManager.pursued = true;
                if (state == State.Normal)
                {
                    state = State.GoPlayer;
                    human.GoPlayer();
                }
                else
                {
                    // The weapon's use flag follows what AttackPlayer returns each frame; the draw
                    // block above has already set weapon whenever findPlayer is true.
                    weapon.GetComponent<IHumanWeapon>().use = human.AttackPlayer();
                }
            }
            else
            {
                // Found but unseen only starts the approach; it never attacks.
                if(state == State.Normal)
                {
                    state = State.GoPlayer;
                    human.GoPlayer();
                }
            }

        }
    }

    /// <summary>
    /// Night counterpart of FindPlayer that uses the fixed sleepHandWeapon and the PlayerManager's
    /// found flag instead of sight.
    /// </summary>
    public void SleepFindPlayer()
    {
        // A local: the weapon drawn by day is not the sleeping hand, so the next day draws from the bag again.
        var weapon = sleepHandWeapon;

        if(GameManager.instance.player.GetComponent<PlayerManager>().beFind)
        {
            // The timer is compared before it grows, so Fill first runs on the frame after more
            // than 5 seconds have built up, then every frame while found.
            if (sleepAttackTimer > 5)
            {
                GameManager.instance.player.GetComponent<PlayerManager>().Fill();
            }
            sleepAttackTimer += Time.deltaTime;
            weapon.GetComponent<Collider>().isTrigger = true;
            weapon.GetComponent<IHumanWeapon>().use = true;
            human.animator.SetLayerWeight(1, 1);
        }
        else
        {
            // Losing the player resets the timer, so each new discovery waits the full 5 seconds
            // again.
            sleepAttackTimer = 0;
            weapon.GetComponent<Collider>().isTrigger = false;
            weapon.GetComponent<IHumanWeapon>().use = false;
            // All detection flags are cleared so the day logic starts undetected.
            human.findPlayer = false;
            human.lastFindPlayer = false;
            human.lookPlayer = false;
            human.animator.SetLayerWeight(1, 0);
        }
    }

    public void BeAttack(int attack)
    {
        // Damage counts only while not Dead, so the knock-down tip fires once.
        if(state != State.Dead)
        {
            human.BeAttack(attack);
            // hp is read after human.BeAttack, so this check sees whatever that call changed.
            if(hp <= 0)
            {
                GameEvent.PushEvent("tips","你击倒了人类");
                state = State.Dead;
            }
        }
    }
}
