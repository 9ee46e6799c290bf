/*
 * Drives a house NPC each frame through a shared state value. Update does nothing once hp is 0 or
 * below. In Revenge mode from player level 3, a player within 3 units can send her out along an
 * exit path, after which she deactivates. From hour 7 to before 22 she patrols and runs
 * FindPlayer. At other hours she sleeps and runs SleepFindPlayer. FindPlayer branches on anger:
 * angry, she arms and chases; otherwise she freezes in fear or heads for the bedroom and bed.
 * BeAttack breaks bed or fear into OutPlayer, which FillingPlayer runs as a timed flight.
 */
using UnityEngine;
using Cinemachine.PostFX;
using MEC;
using UnityEngine.AI;

public class Woman : MonoBehaviour,IHuman,IDestructibleObjects
{
    /// <summary>
    /// Normal is patrol; the others are stages of fear, bedroom, bed, chase or post-hit flight. The
    /// night branch of Update forces Normal.
    /// </summary>
    public enum State
    {
        Normal,
        InFear,
        OutFear,
        GoBedroom,
        InBedroom,
        GoBed,
        InBed,
        GoPlayer,
        OutPlayer,
        Dead
    }






    [SerializeField]
    private Human _human;
     public Human human { get => _human; set => _human = value; }
    [SerializeField]
    private GameObject _eye;
    public GameObject eye { get =>_eye; set => _eye = value; }
    [SerializeField]
    private Transform _bedPos;
     public Transform bedPos { get => _bedPos; set => _bedPos = value; }
    [SerializeField]
    private Transform _sleepPos;
    public Transform sleepPos { get => _sleepPos; set => _sleepPos = value; }
    [HideInInspector]
    public State state;
    /// <summary>
    /// Chooses the FindPlayer branch. Set true here once the girl's state is Dead, and never
    /// cleared in this class.
    /// </summary>
    public bool anger;
    
    /// <summary>
    /// Auto-property starting at 0, so Update does nothing until a positive value is assigned.
    /// </summary>
    public int hp { get; set; }


    //計時器
    float staFearTime;
    /// <summary>
    /// Time of the last hit that began OutPlayer.
    /// </summary>
    float staOutTime;
    /// <summary>
    /// False until the animator reaches Move after a hit, so rerouting waits for the hit animation
    /// to end.
    /// </summary>
    bool beforeActive;
    //武器
    public GameObject handWeapon;
    //熟睡武器
    public GameObject sleepHandWeapon;
    /// <summary>
    /// Null while unarmed; otherwise either a bag item or handWeapon.
    /// </summary>
    private GameObject weapon;
    //生氣武器
    [SerializeField]
    private int useWeaponIndex = -1;
    public Transform weaponTransform;
 
    /// <summary>
    /// Cached in Start; it supplies and takes back weapons in FindPlayer.
    /// </summary>
    private Bag bag;
    //恢復時間
    [Header("模式2")]
    [HideInInspector]
    float fearTime = 3f;
    /// <summary>
    /// Seconds of OutPlayer flight, counted from staOutTime, before patrol resumes.
    /// </summary>
    [HideInInspector]
    float outTime = 30f;

    /// <summary>
    /// Sets up the Human helper with this object and the day patrol path, and caches the bag used
    /// for weapon draws.
    /// </summary>
    void Start()
    {
        human.Init(gameObject);
        human.SetMeshAIPath(GameManager.instance.womanPath);
        bag = GetComponent<Bag>();
    }

    void Update()
    {
        if (hp > 0)
        {
            if(GameModeState.gameMode == GameMode.Revenge)
            {
                // Once leaving has begun, nothing else runs: she walks the exit route and
                // deactivates on arrival.
                if (goOutHouse)
                {
                    human.findPlayer = true;
                    human.Move();
                    // Arrived when the path is computed with no more than the stopping distance left
                    // to walk, or the agent is stopped.
                    if ((!human.meshAgent.pathPending && human.meshAgent.remainingDistance <= human.meshAgent.stoppingDistance) || human.meshAgent.isStopped)
                    {
                        gameObject.SetActive(false);
                    }
                    // Skips the patrol and sleep logic while leaving.
                    return;
                }
                else//判斷每次遊戲玩家在哪裡
                {
                    // Only from player level 3, and only while the player is within 3 units.
                    if (PlayerManager.instance.level >= 3)
                    {
                        if ((GameManager.instance.player.transform.position - transform.position).magnitude <= 3f)
                        {
                           
                            // She commits to leaving only when GoUp accepts the exit path.
                            if (human.GoUp(new Transform[] { GameManager.instance.goOutHousePath }))
                            {
                                
                                goOutHouse = true;
                                human.SetMeshAIPath(new Transform[] { GameManager.instance.goOutHousePath });
                                human.meshAI.ExecutionPath(0);
                            }
                            // Whenever the player is this close, the frame ends here whether or
                            // not GoUp succeeded.
                            return;
                        }
                    }
                }
            }
            //判斷現在時間是否偵查或者睡覺
            if (GameManager.instance.hour >= 7f && GameManager.instance.hour < 22f)
            {
                if (human.GoUp(GameManager.instance.womanPath))
                {
                    human.Move();
                    FindPlayer();
                }
            }
            else
            {
                // Resetting to Normal every night frame makes daytime behavior start fresh each
                // morning.
                state = State.Normal;
                human.Sleep();
                SleepFindPlayer();
            }
        }
    }

    #region="模式2和模式1:偵查睡覺下的模式"

    /// <summary>
    /// Runs each daytime frame. It updates sighting flags, then either runs the armed chase when
    /// angry or the fear and bedroom sequence.
    /// </summary>
    public void FindPlayer()
    {
        GameObject player = GameManager.instance.player;
        PlayerManager playerManager = player.GetComponent<PlayerManager>();
        // In Escape mode the Human helper does its own detection first. In either mode, a player
        // not flagged beFind clears the sighting.
        if (GameModeState.gameMode == GameMode.Escape)
            human.FindPlayer();
        if (!playerManager.beFind)
        {
            human.findPlayer = false;
        }

        if (anger)//模式1：生氣狀態
        {
            // Weapons are equipped or stowed on the frame findPlayer changes; a sighting that turned
            // findPlayer on below is armed on the next frame.
            if (human.lastFindPlayer != human.findPlayer || (human.findPlayer && weapon == null))
            {
                if (human.findPlayer && weapon == null)
                {   

                    // Escape arms by the player's max HP. For example, 3500 gives index 1 and 6000
                    // gives index 2; below 1000 the old index stays.
                    if(GameModeState.gameMode == GameMode.Escape)
                    {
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
                        // Other modes arm by level; levels 3 and 4 share index 2, and other levels
                        // keep the old index.
                        switch (playerManager.level)
                        {
                            case 1:
                                useWeaponIndex = 0;
                                break;
                            case 2:
                                useWeaponIndex = 1;
                                break;
                            case 3:
                                useWeaponIndex = 2;
                                break;
                            case 4:
                                useWeaponIndex = 2;
                                break;
                        }
                    }
                        
                    if (useWeaponIndex >= 0)
                    {
                        // The bag item is parented to the weapon mount and moved onto it.
                        weapon = bag.GetItem(useWeaponIndex);
                        weapon.transform.parent = weaponTransform;
                        weapon.transform.position = weaponTransform.position;
                        // Index 1 is an insecticide, and its spout is aimed at the player.
                        if(useWeaponIndex == 1)
                            weapon.GetComponent<Insecticide>().spoutPos.GetComponent<LookTarget>().target = GameManager.instance.player.transform;
                    }
                    else
                    {
                        // The hand weapon's collider becomes a trigger while armed; stowing sets
                        // it back.
                        weapon = handWeapon;
                        weapon.GetComponent<Collider>().isTrigger = true;
                    }
                }
                else if (!human.findPlayer && weapon != null)
                {
                    // Stowing returns a bag item to the bag or makes the hand collider solid
                    // again. In both cases use is cleared before dropping the reference.
                    if (useWeaponIndex >= 0)
                    {
                        bag.SetItem(weapon);
                    }
                    else
                    {
                        weapon.GetComponent<Collider>().isTrigger = false;
                    }
                    weapon.GetComponent<IHumanWeapon>().use = false;
                    weapon = null;
                }
            }

            // A direct look forces findPlayer on and reports the player as found, so the sighting
            // persists while she sees them.
            if (human.lookPlayer)
            {
                human.lookAtIK.solver.target = player.transform;
                human.lookAtIK.enabled = true;

                human.findPlayer = true;
                playerManager.Found();
            }
            else
                human.lookAtIK.enabled = false;

            if (!human.findPlayer)
            {

                // Only on the frame the sighting is lost, patrol restarts from a random point;
                // Random.Range with ints excludes the upper bound.
                if (human.findPlayer != human.lastFindPlayer)
                {
                    if (GameModeState.gameMode == GameMode.Revenge)
                        human.lastFindPlayer = false;
                    human.SetMeshAIPath(GameManager.instance.womanPath);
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
                    playerManager.pursued = true;

                    // The first look starts the approach; later looks set the weapon's use flag
                    // from AttackPlayer's result.
                    if(state == State.Normal)
                    {
                        state = State.GoPlayer;
                        human.GoPlayer();
                    }
                    else
                    {
                        weapon.GetComponent<IHumanWeapon>().use = human.AttackPlayer();
                    }
                }
                else if(state == State.Normal)
                {
                    state = State.GoPlayer;
                    human.GoPlayer();
                }
            }
        }
        else//模式1:行為判斷
        {
            // The girl's death turns her angry. Bed and fear animations are cleared, and movement
            // resumes at a run; return lets the angry branch start next frame.
            if(GameManager.instance.girl.GetComponent<Girl>().state == Girl.State.Dead)
            {
                GameEvent.PushEvent("tips", "你激怒了人类！");
                anger = true;
                human.animator.SetBool("InBed", false);
                human.animator.SetBool("InFear", false);
                human.animator.speed = 1;
                human.meshAI.run = true;
                human.meshAgent.isStopped = false;
                return;
            }
            //找不到玩家時先回歸巡邏
            if (!human.findPlayer)
            {
                // On the frame the sighting is lost, she returns to the patrol path at walking
                // pace.
                if (human.findPlayer != human.lastFindPlayer)
                {
                    human.animator.SetBool("InBed", false);

                    human.SetMeshAIPath(GameManager.instance.womanPath);
                    human.meshAI.run = false;
                }
                //等待返回巡邏狀態
                if (state != State.Normal)
                {
                    // Patrol resumes only after the OutBed animation has finished, out of any fear.
                    if (!human.animator.GetCurrentAnimatorStateInfo(0).IsName("OutBed"))
                    {
                        human.animator.SetBool("InFear", false);
                        human.animator.speed = 1;
                        human.meshAgent.baseOffset = 0;
                        human.meshAgent.isStopped = false;
                        human.meshAI.run = true;
                        state = State.Normal;
                    }
                }
            }
            //找到玩家時
            else
            {
                if (human.lookPlayer)
                {
                    // Called on every frame she sees the player.
                    AudioManager.instance.PlayMusic(human.audioSource, "WomanAh");
                    if (state == State.Normal)//只有轉換行為狀態時，該敘述式才會呼叫
                    {
                        // The mask bit for WalkableChildRoom tests whether she stands within 0.8
                        // of that area. If so, she freezes in fear, stopped and lowered 0.05;
                        // otherwise she heads for the bedroom.
                        if (NavMesh.SamplePosition(human.meshAgent.transform.position, out NavMeshHit hit, 0.8f, (1 << NavMesh.GetAreaFromName("WalkableChildRoom"))))
                        {
                            human.animator.SetBool("InFear", true);
                            state = State.InFear;
                            staFearTime = Time.time;
                            human.meshAI.run = false;
                            human.meshAgent.isStopped = true;
                            human.meshAgent.baseOffset = -0.05f;
                        }
                        else
                        {
                            human.SetMeshAIPath(new Transform[] { GameManager.instance.toBedroomPath });
                            human.meshAI.ExecutionPath(0);
                            state = State.GoBedroom;
                        }
                    }
                    else if (state == State.InBedroom)
                    {
                        human.SetMeshAIPath(new Transform[] { GameManager.instance.bedroomBedPath });
                        human.meshAI.ExecutionPath(0);
                        state = State.GoBed;
                    }
                    else
                    {
                        // Every other state advances in FillingPlayer. It also runs while the
                        // sighting holds without a direct look.
                        FillingPlayer();
                    }
                }
                else
                {
                    FillingPlayer();
                }
            }
        }


    }

    /// <summary>
    /// Advances the post-sighting states. It is only reached while findPlayer is true, so losing
    /// the player pauses these steps.
    /// </summary>
    private void FillingPlayer()
    {
        NavMeshAgent m_NavMesh = human.meshAgent;
        float time = Time.time;
        // Entering within 0.8 of the WalkableBedRoom area ends the bedroom trip and starts the
        // in-bedroom path.
        if (state == State.GoBedroom && NavMesh.SamplePosition(m_NavMesh.transform.position, out NavMeshHit hit, 0.8f, (1 << NavMesh.GetAreaFromName("WalkableBedRoom"))))
        {
            state = State.InBedroom;
            human.SetMeshAIPath(GameManager.instance.inBedroomPath);
            human.meshAI.ExecutionPath(0);
        }
        else if (state == State.GoBed)
        {
            // Arrival, the same test used when leaving the house, puts her in bed facing world
            // forward with the bed animation.
            if ((!m_NavMesh.pathPending && m_NavMesh.remainingDistance <= m_NavMesh.stoppingDistance) || m_NavMesh.isStopped)
            {
                state = State.InBed;
                transform.rotation = new Quaternion(0, 0, 0, 1);
                human.meshAI.run = false;
                human.animator.SetBool("InBed", true);
            }
        }
        else if (state == State.InFear || state == State.OutFear)
        {
            // Fear is checked once per fearTime, which is 3 s. For example, fear starting at t=10
            // is first checked at 13; if she still sees the player, the interval restarts.
            if (time - staFearTime >= fearTime)
            {
                staFearTime = time;
                //時間後，如果沒看到玩家的話解除怕光的狀態
                if (!human.lookPlayer)
                {
                    Animator animator = human.animator;
                    if (state == State.InFear)
                    {
                        // First unseen check: the animator freezes at the end of the Fear clip.
                        state = State.OutFear;
                        animator.speed = 0;
                        animator.Play("Fear", 0, 1 - 0);
                    }
                    else
                    {
                        // Next unseen check: the clip plays at 0.3 speed. Normal returns only on a
                        // later check that finds normalizedTime past 1.
                        animator.SetBool("InFear", false);
                        animator.speed = 0.3f;
                        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1)
                        {
                            human.meshAgent.baseOffset = 0;
                            animator.speed = 1;
                            state = State.Normal;
                            human.meshAI.run = true;
                            human.meshAgent.isStopped = false;
                        }
                    }
                }
            }
        }
        else if (state == State.OutPlayer)
        {
            if (!beforeActive)
            {
                if (human.animator.GetCurrentAnimatorStateInfo(0).IsName("Move"))
                {
                    beforeActive = true;
                }
            }
            NavMeshAI m_NavMeshAI = human.meshAI;
            if (beforeActive)
            {
                // After each arrival she heads for the patrol point farthest from the player's
                // current position.
                if ((!m_NavMesh.pathPending && m_NavMesh.remainingDistance <= m_NavMesh.stoppingDistance) || m_NavMesh.isStopped)
                {
                    human.meshAgent.isStopped = false;
                    m_NavMeshAI.SetFixedPath(new NavMeshAI.Path[] { human.meshAI.GetFarthestPath(GameManager.instance.womanPath, GameManager.instance.player.transform.position) });
                    m_NavMeshAI.ExecutionPath(0);
                }
            }
            // After outTime, which is 30 s from the hit, she returns to normal patrol.
            if (Time.time - staOutTime >= outTime)
            {
                state = State.Normal;
                human.SetMeshAIPath(GameManager.instance.womanPath);
            }
        }

    }
    #endregion
    

    #region="一些基礎函式"
    /// <summary>
    /// 被攻擊
    /// </summary>
    /// <param name="attack">攻擊值</param>
    public void BeAttack(int attack)
    {
        #region="模式2:被攻擊時的函式"

        // Hits on a dead woman are ignored.
        if (state != State.Dead)
        {
            Animator animator = human.animator;

            // A hit in bed wakes her, reports the player, takes damage and starts the OutPlayer
            // flight timer.
            if (animator.GetBool("InBed"))
            {
                GameManager.instance.player.GetComponent<PlayerManager>().Found();
                human.findPlayer = true;
                hp -= attack;
                animator.Play("BeAttackBed", 0, 0);
                animator.SetBool("InBed", false);
                human.meshAI.run = true;
                human.meshAgent.isStopped = false;
                state = State.OutPlayer;
                beforeActive = false;
                staOutTime = Time.time;
            }
            //女人怕光時
            else if (animator.GetBool("InFear"))
            {
                GameManager.instance.player.GetComponent<PlayerManager>().Found();
                human.findPlayer = true;
                hp -= attack;
                animator.SetBool("InFear", false);
                animator.speed = 1;
                human.meshAgent.baseOffset = 0;
                state = State.OutPlayer;
                beforeActive = false;
                staOutTime = Time.time;
            }
            else
            {
                // In other states the damage goes to the Human helper instead of this hp.
                human.BeAttack(attack);
            }
            // hp at or below 0 marks her Dead, and Update then stops acting.
            if (hp <= 0)
            {
                GameEvent.PushEvent("tips", "你击倒了人类");
                state = State.Dead;
            }
        }

        #endregion




    }


    /// <summary>
    /// Runs each night frame. While the player is flagged beFind, the sleeping weapon is armed and
    /// the second animator layer is shown; otherwise everything is disarmed and the sighting flags
    /// are cleared.
    /// </summary>
    public void SleepFindPlayer()
    {
        // A local: the weapon drawn by day is not the sleeping hand, so the next day draws from the bag again.
        var weapon = sleepHandWeapon;
        if(GameManager.instance.player.GetComponent<PlayerManager>().beFind == true)
        {
            // Fill is called every frame once more than 5 s of continuous detection has built up.
            if (sleepAttackTimer > 5f)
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
            // Losing detection restarts the 5 s count from 0.
            sleepAttackTimer = 0;
            weapon.GetComponent<Collider>().isTrigger = false;
            weapon.GetComponent<IHumanWeapon>().use = false;
            human.findPlayer = false;
            human.lastFindPlayer = false;
            human.lookPlayer = false;
            human.animator.SetLayerWeight(1, 0);
        }
        
    }

    /// <summary>
    /// Seconds of continuous night detection; read and reset only by SleepFindPlayer.
    /// </summary>
    float sleepAttackTimer;
    #endregion

    #region="模式2用的怪物NPC"
    /// <summary>
    /// Set once the exit path is accepted and never cleared in this class; from then on Update only
    /// walks out.
    /// </summary>
    bool goOutHouse = false;
    #endregion
}
