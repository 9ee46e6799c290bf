/*
 * Drives a small mouse enemy that patrols its room, chases and bites the player, and runs from
 * nearby living humans. Start picks a patrol path from the NavMesh area the mouse stands on. Each
 * frame while hp is above zero, Move sets speed and animation and then FindPlayer updates sight,
 * fleeing and chasing. Sight is a raycast from the eye, and a lost player is forgotten only after
 * lookPlayerVal decays. The state and detection flags, plus the path held by the NavMeshAI
 * component, carry these decisions between frames.
 */
using UnityEngine.AI;
using RootMotion.FinalIK;
using UnityEngine.Audio;
using UnityEngine;

public class Mouse : MonoBehaviour, IDestructibleObjects
{
    /// <summary>
    /// FillHuman marks fleeing from humans; during it the sight check is skipped until the escape
    /// ends.
    /// </summary>
    private enum State
    {
        Normal,
        GoPlayer,
        FillHuman,
        Dead
    }

    [SerializeField]
    private int _hp = 20;

    private State state = State.Normal;

    [SerializeField]
    private GameObject eye;
    private Animator animator;
    private NavMeshAgent meshAgent;
    private NavMeshAI meshAI;
    private LookAtIK lookAtIK;

    /// <summary>
    /// Previous frame's findPlayer, used to act only when detection changes.
    /// </summary>
    private bool lastFindPlayer;
    private bool findPlayer;
    private bool lookPlayer;

    /// <summary>
    /// Memory of the last sighting: 1 when seen or hit, then decaying toward 0 while unseen.
    /// </summary>
    private float lookPlayerVal;

    /// <summary>
    /// Patrol path chosen at spawn and reused after each escape.
    /// </summary>
    private Transform[] rebirthPointPath;
    /// <summary>
    /// Time the current escape began, compared against findHumanTime.
    /// </summary>
    private float staFindHumanTime;

    [SerializeField]
    private float walkSpeed = 0.2f;
    [SerializeField]
    private float runSpeed = 0.4f;

    [SerializeField]
    private float fixationRange = 0.5f;
    [SerializeField]
    private float fixationRangeToHuman = 3f;

    [SerializeField]
    private float minPathIntervalTime = 1f;
    [SerializeField]
    private float maxPathIntervalTime = 6f;

    /// <summary>
    /// Within attackDis the mouse turns toward the player; within the smaller targetDis it stops
    /// and bites.
    /// </summary>
    [SerializeField]
    private float attackDis = 0.05f;
    [SerializeField]
    private float targetDis = 0.025f;

    [SerializeField]
    private int attack = 5;
    [SerializeField]
    private float attackTime = 1f;

    [SerializeField]
    private int playerAttackReward = 5;

    private float toDesObjDeadTime = 10f;

    [SerializeField]
    private float findHumanTime = 30f;

    private Woman woman;
    private Man man;
    private Girl girl;

    private int gameMode;

    private AudioSource audioSource;

    public int hp { 
        get 
        {
            return _hp;
        } 
        set 
        {
            _hp = value;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        gameMode = GameModeState.gameMode;

        animator = GetComponent<Animator>();
        meshAgent = GetComponent<NavMeshAgent>();
        meshAI = GetComponent<NavMeshAI>();
        lookAtIK = GetComponent<LookAtIK>();
        audioSource = GetComponent<AudioSource>();

        woman = GameManager.instance.woman.GetComponent<Woman>();
        man = GameManager.instance.man.GetComponent<Man>();
        girl = GameManager.instance.girl.GetComponent<Girl>();

        // Area 0 (no match) and area 3 (kitchen) both map to the kitchen path.
        switch(GetCurrentArea())
        {
            case 0:
                rebirthPointPath = GameManager.instance.mouseInKitchenRoomPath;break;
            case 1:
                rebirthPointPath = GameManager.instance.mouseInBedRoomPath;break;
            case 2:
                rebirthPointPath = GameManager.instance.mouseInChildRoomPath;break;
            case 3:
                rebirthPointPath = GameManager.instance.mouseInKitchenRoomPath;break;

        }

        SetMeshAIPath(rebirthPointPath);
        // Starting the attack clock at spawn delays the first bite by attackTime.
        staAttackTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if(hp > 0)
        {
            Move();
            FindPlayer();
        }
    }

    public void BeAttack(int attackVal)
    {
        if(state != State.Dead)
        {
            // Any hit starts a chase with full memory, even if the mouse never saw the player.
            findPlayer = true;
            lookPlayerVal = 1;
            hp -= attackVal;
            if (hp <= 0)
            {
                state = State.Dead;

                // On death the AI, agent and look IK stop, the body is destroyed after
                // toDesObjDeadTime, and the player's attack grows by playerAttackReward.
                meshAI.run = false;

                meshAgent.enabled = false;
                lookAtIK.enabled = false;

                animator.Play("Dead");
                Object.Destroy(gameObject, toDesObjDeadTime);
                GameManager.instance.player.GetComponent<PlayerManager>().attack += playerAttackReward;
                AudioManager.instance.PlaySound(audioSource, "Mouse");
            }
            else
            {
                // Restarting BeAttack from time 0 replays it on every hit, and Move halts the
                // agent while it plays.
                animator.Play("BeAttack", 0, 0);
            }
        }
    }

    private void FindPlayer()
    {
        // While fleeing there are three cases. After findHumanTime seconds with a human still
        // near, a new escape is chosen. On arrival or a stopped agent, patrol resumes on the spawn
        // path. Otherwise the method returns and skips sight for this frame. An escape started at
        // time 100 with findHumanTime 30 can be re-picked from time 130.
        if (state == State.FillHuman)
        {
            float staTime = Time.time;
            if (staTime - staFindHumanTime >= findHumanTime && FindHuman())
            {
                AudioManager.instance.PlaySound(audioSource, "Mouse");
                staFindHumanTime = staTime;
                // Each entry is the point of a room path farthest from that room's human: kitchen
                // from the woman, child room from the man, bedroom from the girl.
                meshAI.SetFixedPath(
                    new NavMeshAI.Path[]
                    {
                            meshAI.GetFarthestPath(GameManager.instance.mouseInKitchenRoomPath,woman.transform.position),
                            meshAI.GetFarthestPath(GameManager.instance.mouseInChildRoomPath,man.transform.position),
                            meshAI.GetFarthestPath(GameManager.instance.mouseInBedRoomPath,girl.transform.position),
                    }
                );
                // The int Range excludes its max, so any of the three escape paths may be chosen.
                meshAI.ExecutionPath(UnityEngine.Random.Range(0, meshAI.GetFixedLength()));
            }
            else if ((!meshAgent.pathPending && meshAgent.remainingDistance <= meshAgent.stoppingDistance) || meshAgent.isStopped)
            {
                state = State.Normal;
                SetMeshAIPath(rebirthPointPath);
                meshAI.ExecutionPath(0);
                meshAI.run = true;
            }
            else
            {
                return;
            }
        }
        GameObject player = GameManager.instance.player;
        PlayerManager playerManager = player.GetComponent<PlayerManager>();

        // Snapshot taken before this frame's sight check, so changes can be detected below.
        lastFindPlayer = findPlayer;

        Vector3 eyePos = eye.transform.position;
        Vector3 playerHeadPos;
        // Mode 1 aims at the player's head object; other modes aim at the player's root.
        if (gameMode == 1)
        {
            playerHeadPos = playerManager.head.transform.position;
        }
        else
        {
            playerHeadPos = playerManager.transform.position;
        }
        //发射射线
        RaycastHit hit = new RaycastHit();
        // Only the first collider hit within fixationRange counts, so anything between eye and
        // player blocks sight.
        if (Physics.Raycast(eyePos, (playerHeadPos - eyePos).normalized, out hit, fixationRange))
        {
            if (hit.collider.gameObject.tag == "Player")
            {
                findPlayer = true;
                lookPlayer = true;
                state = State.GoPlayer;
                lookPlayerVal = 1;
                if(!lastFindPlayer)
                {
                    GameEvent.PushEvent("tips", "有什么东西正盯着你");
                    AudioManager.instance.PlaySound(audioSource, "Mouse");
                }
            }
            else
            {
                lookPlayer = false;
            }
        }
        else
        {
            lookPlayer = false;
        }

        if (lookPlayer)
        {
            lookAtIK.solver.target = player.transform;
            lookAtIK.enabled = true;
        }
        else
        {
            lookAtIK.enabled = false;
        }

        if (!lookPlayer && findPlayer)
        {
            // A Lerp with t equal to deltaTime shrinks the value by that fraction each frame: at
            // 0.02 s per frame, 1 falls below 0.1 after about 114 frames, roughly 2.3 seconds.
            lookPlayerVal = Mathf.Lerp(lookPlayerVal, 0, Time.deltaTime);
            if (lookPlayerVal < 0.1f)
            {
                lookPlayerVal = 0f;
                findPlayer = false;
            }
        }

        // Nearby living humans take priority over the player: detection is wiped and an escape
        // path starts with meshAI.run off.
        if (FindHuman())
        {
            AudioManager.instance.PlaySound(audioSource, "Mouse");
            state = State.FillHuman;
            findPlayer = false;
            lookPlayer = false;
            lookPlayerVal = 0;
            staFindHumanTime = Time.time;
            meshAI.SetFixedPath(
                new NavMeshAI.Path[]
                {
                        meshAI.GetFarthestPath(GameManager.instance.mouseInKitchenRoomPath,woman.transform.position),
                        meshAI.GetFarthestPath(GameManager.instance.mouseInChildRoomPath,man.transform.position),
                        meshAI.GetFarthestPath(GameManager.instance.mouseInBedRoomPath,girl.transform.position),
                }
            );
            meshAI.ExecutionPath(UnityEngine.Random.Range(0, meshAI.GetFixedLength()));
            meshAI.run = false;
        }

        if (!findPlayer)
        {
            // The patrol reset runs once, on the frame the player is lost, and uses the area the
            // mouse is in now.
            if (lastFindPlayer != findPlayer)
            {
                state = State.Normal;
                SetMeshAIPath(GetCurrentAreaPath());
                meshAI.ExecutionPath(0);
            }
        }
        else
        {
            if (lookPlayer)
            {
                // Sight has already set state to GoPlayer, so a seen player goes straight to
                // AttackPlayer, which re-targets the player when out of range.
                if (state != State.GoPlayer)
                {
                    state = State.GoPlayer;
                    GoPlayer();
                }
                else
                {
                    AttackPlayer();
                }
            }
            else
            {
                if (state != State.GoPlayer)
                {
                    state = State.GoPlayer;
                    GoPlayer();
                }
            }
        }
    }

    private bool FindHuman()
    {
        // Distances are measured flat, ignoring height: a human 2 units away and 5 units above
        // still falls within the 3-unit range.
        if ((woman.state != Woman.State.Dead && Vector3.ProjectOnPlane(woman.transform.position - transform.position, Vector3.up).magnitude <= fixationRangeToHuman)||
            (man.state != Man.State.Dead && Vector3.ProjectOnPlane(man.transform.position - transform.position, Vector3.up).magnitude <= fixationRangeToHuman)||
            (girl.state != Girl.State.Dead && Vector3.ProjectOnPlane(girl.transform.position - transform.position, Vector3.up).magnitude <= fixationRangeToHuman))
        {
            return true;
        }
        return false;
    }

    private void GoPlayer()
    {
        ToPlayer();
    }

    private void ToPlayer()
    {
        // A one-point path targets the player's own transform with a 0.5-second interval.
        NavMeshAI.Path[] paths = new NavMeshAI.Path[1];
        paths[0] = new NavMeshAI.Path();
        paths[0].intervalTime = 0.5f;
        paths[0].transform = GameManager.instance.player.transform;

        meshAI.SetFixedPath(paths);
        meshAI.ExecutionPath(0);
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Move"))
        {
            animator.Play("Move");
        }
    }

    private void Move()
    {
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        // While the mouse is hit or attacking, the agent is halted and the rest of movement is
        // skipped.
        if (stateInfo.IsName("BeAttack") || stateInfo.IsName("Attack"))
        {
            meshAI.run = false;
            meshAgent.isStopped = true;
            return;
        }

        if (meshAgent.remainingDistance > meshAgent.stoppingDistance && !stateInfo.IsName("Move"))
        {
            animator.Play("Move");
        }

        // When arrived or stopped, Forward blends toward 0 four times faster than it blends up.
        if ((!meshAgent.pathPending && meshAgent.remainingDistance <= meshAgent.stoppingDistance) || meshAgent.isStopped)
        {
            animator.SetFloat("Forward", Mathf.Lerp(animator.GetFloat("Forward"), 0, Time.deltaTime * 4f));
        }
        else
        {
            // Chasing or fleeing blends toward a Forward of 1 at runSpeed; otherwise toward 0.4 at
            // walkSpeed.
            if (findPlayer || state == State.FillHuman)
            {
                meshAgent.speed = runSpeed;
                animator.SetFloat("Forward", Mathf.Lerp(animator.GetFloat("Forward"), 1f, Time.deltaTime));
            }
            else
            {
                meshAgent.speed = walkSpeed;
                animator.SetFloat("Forward", Mathf.Lerp(animator.GetFloat("Forward"), 0.4f, Time.deltaTime));
            }
        }
    }

    /// <summary>
    /// staAttackTime is when the last bite animation started; inAttack marks a bite not yet
    /// delivered.
    /// </summary>
    private float staAttackTime;
    private bool inAttack;

    private void AttackPlayer()
    {
        GameObject player = GameManager.instance.player;
        PlayerManager playerManager = player.GetComponent<PlayerManager>();

        float playerVal = (player.transform.position - transform.position).magnitude;
        if (playerVal <= attackDis)
        {
            Vector3 nowDir = transform.forward;
            Vector3 toPlayer = player.transform.position - transform.position;

            // The angle is treated as degrees about transform.up; beyond 10 degrees, each frame
            // turns 10% of the way.
            float angle = LMath.GetToTargetRotateAngle(nowDir, toPlayer, transform.up);
            Vector3 localRot = transform.localEulerAngles;
            if (Mathf.Abs(angle) > 10)
            {
                transform.localEulerAngles = new Vector3(localRot.x, Mathf.Lerp(localRot.y, angle + localRot.y, 0.1f), localRot.z);
            }

            // Between targetDis and attackDis the mouse only turns and keeps moving.
            if(playerVal <= targetDis)
            {
                meshAI.run = false;
                meshAgent.isStopped = true;

                if (lookPlayer)
                {
                    AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
                    float atTime = Time.time;
                    if (stateInfo.IsName("Attack"))
                    {
                        // Damage lands once per swing: the first frame at or past half the
                        // animation hits and clears inAttack.
                        if (stateInfo.normalizedTime >= 0.5f)
                        {
                            if (inAttack)
                            {
                                playerManager.BeAttack(attack);
                            }
                            inAttack = false;
                        }
                    }
                    else
                    {
                        // A new swing starts only after attackTime seconds have passed since the
                        // last one began.
                        if (atTime - staAttackTime >= attackTime)
                        {
                            inAttack = true;
                            staAttackTime = atTime;
                            animator.Play("Attack");
                        }
                    }
                }
            }
        }
        else
        {
            // Out of range, the chase path is rebuilt and the agent resumed, which undoes the stop
            // set by Move or by the bite.
            ToPlayer();
            meshAI.run = true;
            meshAgent.isStopped = false;
        }
    }

    private void SetMeshAIPath(Transform[] path)
    {
        NavMeshAI.Path[] paths = new NavMeshAI.Path[path.Length];
        for (int i = 0; i < path.Length; i++)
        {
            paths[i] = new NavMeshAI.Path();
            // Each point gets its own random pause between the minimum and maximum interval
            // seconds.
            paths[i].intervalTime = UnityEngine.Random.Range(minPathIntervalTime, maxPathIntervalTime);
            paths[i].transform = path[i];
        }
        meshAI.SetFixedPath(paths);
        meshAI.run = true;
    }

    /// <summary>
    /// 碰撞检测当前在那个区域里
    /// </summary>
    /// <returns>NavMesh.AllAreas,walkableBedRoom,walkableChildRoom,walkableKitchenRoom</returns>
    private int GetCurrentArea()
    {
        NavMeshHit hit;
        // SamplePosition searches within 0.8 units on that named area's bit only; the order of
        // checks means bedroom wins over child room and kitchen when several are near.
        if (NavMesh.SamplePosition(meshAgent.transform.position, out hit, 0.8f, 1 << NavMesh.GetAreaFromName("WalkableBedRoom")))
        {
            return 1;
        }
        else if (NavMesh.SamplePosition(meshAgent.transform.position, out hit, 0.8f, 1 << NavMesh.GetAreaFromName("WalkableChildRoom")))
        {
            return 2;
        }
        else if (NavMesh.SamplePosition(meshAgent.transform.position, out hit, 0.8f, 1 << NavMesh.GetAreaFromName("WalkableKitchenRoom")))
        {
            return 3;
        }
        else
        {
            return 0;
        }
    }

    private Transform[] GetCurrentAreaPath()
    {
        Transform[] paths = null;
        // GetCurrentArea only returns 0 to 3, so one of the cases always sets the array.
        switch (GetCurrentArea())
        {
            case 0:
                paths = GameManager.instance.mouseInKitchenRoomPath;break;
            case 1:
                paths = GameManager.instance.mouseInBedRoomPath;break;
            case 2:
                paths = GameManager.instance.mouseInChildRoomPath;break;
            case 3:
                paths = GameManager.instance.mouseInKitchenRoomPath;break;
            default:
                break;
        }
        return paths;
    }

    private void FillHuman()
    {
        SetMeshAIPath(rebirthPointPath);
    }
}
