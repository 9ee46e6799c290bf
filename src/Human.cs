/*
 * Holds the tuning values and live component references for one human NPC. Init binds it to a
 * scene GameObject whose child 0 is the awake model (Animator, LookAtIK, AimIK) and whose child 1
 * is the sleeping model. Callers then drive it each frame: FindPlayer raycasts from the eye to set
 * lookPlayer and findPlayer, Move sets speed and blend values from the NavMeshAgent, and
 * AttackPlayer chases or stops in reach. Sleep walks to the bed before ChangeToSleepFBX swaps
 * models, and GoUp reverses that swap and hands NavMeshAI a patrol path. The flags findPlayer,
 * lookPlayer, sleep and toSleep are the state these methods share.
 */
using RootMotion.Demos;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.AI;

[CreateAssetMenu(fileName = "HumanData", menuName = "Human", order = 0)]
public class Human : ScriptableObject
{
    /// <summary>
    /// Init copies this into the object's IDestructibleObjects.hp; BeAttack then lowers that copy,
    /// not this field.
    /// </summary>
    [SerializeField] private int hp = 100;

    [SerializeField] private float walkSpeed = 1;

    [SerializeField] private float runSpeed = 2;

    /// <summary>
    /// Starting length of the sight ray; Init copies it into currentFixationRange, which is the
    /// value FindPlayer uses.
    /// </summary>
    [SerializeField] private float fixationRange = 1;

    /// <summary>
    /// Amount passed to PlayerManager.BeenFind each time a warning fires, at most once per
    /// warningDelay seconds.
    /// </summary>
    [SerializeField] private float warningValue = 0.1f;

    [SerializeField] private float warningDelay = 0.5f;

    /// <summary>
    /// Bounds for the random wait SetMeshAIPath gives each waypoint; maxPathIntervalTime also sets
    /// Move's idle threshold.
    /// </summary>
    [SerializeField] private float minPathIntervalTime = 3;

    [SerializeField] private float maxPathIntervalTime = 10;

    /// <summary>
    /// Inside attackDis, AttackPlayer turns the human toward the player; inside the smaller
    /// targetDis it stops and returns true.
    /// </summary>
    [SerializeField] private float attackDis = 0.8f;

    [SerializeField] private float targetDis = 0.6f;

    [HideInInspector] public float currentFixationRange;

    [HideInInspector] public GameObject human;
    [HideInInspector] public Transform transform;
    [HideInInspector] public GameObject eye;
    [HideInInspector] public Animator animator;
    [HideInInspector] public NavMeshAgent meshAgent;
    [HideInInspector] public NavMeshAI meshAI;
    [HideInInspector] public LookAtIK lookAtIK;
    [HideInInspector] public AimIK aimIK;

    [HideInInspector] public bool sleep;

    [HideInInspector] public bool toSleep;

    [HideInInspector] public AudioSource audioSource;

    /// <summary>
    /// Time of the last warning sent to the player, used to throttle BeenFind.
    /// </summary>
    private float warningTime { get; set; }

    [HideInInspector] public bool lastFindPlayer { get; set; }

    [HideInInspector] public bool findPlayer { get; set; }

    [HideInInspector] public bool lookPlayer { get; set; }

    /// <summary>
    /// Must run before any other method, since each of them reads these references. Setting
    /// warningTime to now makes the first warning wait a full warningDelay.
    /// </summary>
    public void Init(GameObject human)
    {
        this.human = human;
        transform = human.transform;
        eye = human.GetComponent<IHuman>().eye;
        human.GetComponent<IDestructibleObjects>().hp = hp;
        animator = human.transform.GetChild(0).gameObject.GetComponent<Animator>();
        meshAgent = human.GetComponent<NavMeshAgent>();
        meshAI = human.GetComponent<NavMeshAI>();
        lookAtIK = human.transform.GetChild(0).gameObject.GetComponent<LookAtIK>();
        aimIK = human.transform.GetChild(0).gameObject.GetComponent<AimIK>();
        audioSource = human.GetComponent<AudioSource>();
        warningTime = Time.time;
        lastFindPlayer = false;
        findPlayer = false;
        lookPlayer = false;
        sleep = false;
        toSleep = false;
        currentFixationRange = fixationRange;
    }

    public void BeAttack(int attack)
    {
        // Any hit reveals the player and sets findPlayer, whether or not the human survives.
        PlayerManager player = GameManager.instance.player.GetComponent<PlayerManager>();
        player.Found();
        findPlayer = true;
        IDestructibleObjects either = human.GetComponent<IDestructibleObjects>();
        either.hp -= attack;
        // Death stops navigation and IK, ends the chase, drops attack layer 1, and then plays
        // "Dead"; for a sleeper this happens on child 1's Animator.
        if (either.hp <= 0)
        {
            meshAI.run = false;
            meshAgent.enabled = false;
            lookAtIK.enabled = false;
            lookPlayer = false;
            player.pursued = false;
            animator.SetLayerWeight(1, 0);
            if (sleep)
            {
                transform.GetChild(0).gameObject.SetActive(false);
                transform.GetChild(1).gameObject.SetActive(true);
                animator = transform.GetChild(1).gameObject.GetComponent<Animator>();
            }
            
            animator.Play("Dead");
        }
        else
        {
            if (!sleep)
            {
                Vector3 from = transform.forward;
                Vector3 to = (GameManager.instance.player.transform.position - this.transform.position);
                // The signed angle is positive when the player is to the right. Forward (0,0,1)
                // and direction (1,0,0) give cross (0,1,0), whose dot with up is +1, so the angle
                // is +90 and "BeAttackRight" plays; a player on the left gives -90. A sleeper that
                // survives plays no reaction.
                float angle = LMath.GetToTargetRotateAngle(from, to, transform.up);

                if (angle > 0 && angle <= 180)
                {
                    animator.Play("BeAttackRight");
                }
                else
                {
                    animator.Play("BeAttackLeft");
                }
            }
        }
    }

    public void FindPlayer()
    {
        GameObject player = GameManager.instance.player;
        PlayerManager playerManager = player.GetComponent<PlayerManager>();
        // Keeps the value from before this check, so callers can compare the two to spot the
        // moment the player was first found.
        lastFindPlayer = findPlayer;
        Vector3 origin = eye.transform.position;
        Vector3 dir = (player.GetComponent<PlayerManager>().transform.position - origin).normalized;
        // Any collider on the ray blocks sight. When nothing is hit within currentFixationRange,
        // hit.collider stays null and lookPlayer is cleared below.
        Physics.Raycast(origin, dir, out RaycastHit hit, currentFixationRange);

        if (hit.collider != null)
        {
            if (hit.collider.gameObject.tag == "Player")
            {
                float time = Time.time;
                // This throttles warnings: with warningDelay 0.5, a player in view for 2 s
                // triggers BeenFind about four times.
                if (time - warningTime >= warningDelay)
                {
                    warningTime = time;
                    playerManager.BeenFind(warningValue);
                }
                lookPlayer = true;
                // findPlayer turns on only once PlayerManager reports beFind; FindPlayer never
                // clears it, but Sleep does.
                if (playerManager.beFind)
                {
                    findPlayer = true;
                }
                playerManager.flee = false;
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
    }

    public void GoPlayer()
    {
        ToPlayer();
        GameManager.instance.player.GetComponent<PlayerManager>().pursued = true;
    }

    private void ToPlayer()
    {
        // Builds a one-waypoint path to the player's child 0 with a 0.5 interval, rebuilt on every
        // call so the target tracks the player.
        NavMeshAI.Path[] path = new NavMeshAI.Path[1];
        path[0] = new NavMeshAI.Path();
        path[0].intervalTime = 0.5f;
        path[0].transform = GameManager.instance.player.transform.GetChild(0);
        meshAI.SetFixedPath(path);
        meshAI.ExecutionPath(0);
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idel2"))
        {
            animator.Play("Move");
        }
    }

    public void Move()
    {
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        // A hit reaction halts the agent, while "Fear" leaves everything unchanged for this frame.
        if (stateInfo.IsName("BeAttackLeft") || stateInfo.IsName("BeAttackRight"))
        {
            meshAI.run = false;
            meshAgent.isStopped = true;
            return;
        }
        else if (stateInfo.IsName("Fear"))
        {
            return;
        }

        if (meshAgent.remainingDistance > meshAgent.stoppingDistance && !stateInfo.IsName("Move"))
        {
            animator.Play("Move");
        }

        // When the agent has arrived or is stopped, Forward eases to 0 four times faster than the
        // rise rates below.
        if ((!meshAgent.pathPending && meshAgent.remainingDistance <= meshAgent.stoppingDistance) || meshAgent.isStopped)
        {
            animator.SetFloat("Forward", Mathf.Lerp(animator.GetFloat("Forward"), 0, Time.deltaTime * 4));

            // In game mode 1, a human that is not chasing and is still in "Move" switches to
            // "Idel2" once GetCurrentPathInterval reaches maxPathIntervalTime / 2 + 1 (6 with the
            // default 10).
            if (GameModeState.gameMode == 1 && !findPlayer)
            {
                if (animator.GetCurrentAnimatorStateInfo(0).IsName("Move") && 
                    meshAI.GetCurrentPathInterval() >= maxPathIntervalTime / 2 + 1)
                {
                    if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Idel2"))
                    {
                        animator.Play("Idel2");
                    }
                }
            }
        }
        else
        {
            // While still travelling, a chase runs toward Forward 1 at runSpeed; otherwise the
            // human walks toward 0.4 at walkSpeed, each with its own footstep sound.
            if (findPlayer)
            {
                AudioManager.instance.PlayMusic(audioSource, "HumanRun");
                meshAgent.speed = runSpeed;
                animator.SetFloat("Forward", Mathf.Lerp(animator.GetFloat("Forward"), 1, Time.deltaTime));
            }
            else
            {
                AudioManager.instance.PlayMusic(audioSource, "HumanWalk");
                meshAgent.speed = walkSpeed;
                animator.SetFloat("Forward", Mathf.Lerp(animator.GetFloat("Forward"), 0.4f, Time.deltaTime));
            }
        }
    }

    public bool AttackPlayer()
    {
        GameObject player = GameManager.instance.player;
        Transform playerTransform = player.transform;

        float dis;
       
        // Distance is measured on the horizontal plane, so height differences are ignored.
        dis = Vector3.ProjectOnPlane(playerTransform.position - transform.position, Vector3.up).magnitude;

        if (dis <= attackDis || (lookPlayer && Vector3.ProjectOnPlane(playerTransform.position - transform.position, Vector3.up).magnitude <= attackDis))
        {
            Vector3 from = transform.forward;
            Vector3 to = (player.transform.position - this.transform.position);
            float angle = LMath.GetToTargetRotateAngle(from, to, transform.up);

            Vector3 localEulerAngles = transform.localEulerAngles;

            // The human turns only when more than 15 degrees off, by a deltaTime fraction of the
            // gap. At 60 degrees and deltaTime 0.02, the yaw moves 1.2 degrees this frame.
            if (Mathf.Abs(angle) > 15)
            {
                transform.localEulerAngles = new Vector3(localEulerAngles.x, Mathf.Lerp(localEulerAngles.y, angle + localEulerAngles.y, Time.deltaTime), localEulerAngles.z);
            }

            // Between targetDis and attackDis (0.6 to 0.8 by default), the human only turns and
            // the method returns false. Closer than that, it stops and raises layer 1 to full
            // weight.
            if (dis <= targetDis)
            {
                meshAI.run = false;
                meshAgent.isStopped = true;
                animator.SetLayerWeight(1, 1);
                return true;
            }
        }
        else
        {
            // Out of reach, the human re-targets the player, resumes the agent and drops layer 1.
            ToPlayer();
            meshAgent.isStopped = false;
            animator.SetLayerWeight(1, 0);
        }
        return false;
    }

    /// <summary>
    /// Runs once per frame. The first call while awake sets toSleep and sends the agent to bedPos,
    /// later calls walk until arrival and then call ChangeToSleepFBX, and once asleep it only
    /// toggles the lying side.
    /// </summary>
    public void Sleep()
    {
        findPlayer = false;
        lookPlayer = false;

        if (!sleep)
        {
            if (!toSleep)
            {
                toSleep = true;
                NavMeshAI.Path[] path = new NavMeshAI.Path[]
                {
                    new NavMeshAI.Path
                    {
                        transform = human.GetComponent<IHuman>().bedPos,
                        intervalTime = 0,
                    }

                };
                meshAI.SetFixedPath(path);
                meshAI.ExecutionPath(0);
                
                // FBIKBoxing on the awake model and attack layer 1 are off during the walk; GoUp
                // re-enables FBIKBoxing.
                transform.GetChild(0).GetComponent<FBIKBoxing>().enabled = false;
                animator.SetLayerWeight(1, 0);
            }
            
            if ((!meshAgent.pathPending && meshAgent.remainingDistance <= meshAgent.stoppingDistance) || meshAgent.isStopped)
            {
                ChangeToSleepFBX();
            }
            else
            {
                if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Move"))
                {
                    animator.Play("Move");
                }

                meshAgent.speed = walkSpeed;
                animator.SetFloat("Forward", Mathf.Lerp(animator.GetFloat("Forward"), 0.4f, Time.deltaTime));
            }

            return;
        }

        // Random.Range with ints excludes the upper bound, giving 0 to 1000, so only 1000 passes.
        // That is a 1 in 1001 chance per call to flip ToLeftSleep.
        if (!animator.GetBool("ToLeftSleep") && Random.Range(0, 1001) > 999)
        {
            animator.SetBool("ToLeftSleep", true);
        }
        else if(animator.GetBool("ToLeftSleep") && Random.Range(0, 1001) > 999)
        {
            animator.SetBool("ToLeftSleep", false);
        }
    }

    /// <summary>
    /// Swaps to the sleeping model at sleepPos and disables navigation. From then on, animator
    /// points at child 1, which BeAttack and Sleep use.
    /// </summary>
    public void ChangeToSleepFBX()
    {
        Transform bedPos = human.GetComponent<IHuman>().sleepPos;
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(true);
        meshAgent.enabled = false;
        meshAI.enabled = false;
        meshAI.run = false;
        sleep = true;
        toSleep = false;
        animator = transform.GetChild(1).gameObject.GetComponent<Animator>();
        transform.SetPositionAndRotation(bedPos.position, bedPos.rotation);
    }

    /// <summary>
    /// Wakes a sleeping or bed-bound human: it reactivates child 0, moves a sleeper back to bedPos,
    /// re-enables FBIKBoxing and navigation, and installs the given patrol path.
    /// </summary>
    public bool GoUp(Transform[] goupPath)
    {
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        if (sleep || toSleep)
        {
            GameObject upHuman = human.transform.GetChild(0).gameObject;
            human.transform.GetChild(1).gameObject.SetActive(false);
            upHuman.SetActive(true);
            animator = upHuman.GetComponent<Animator>();
            animator.SetFloat("Forward", 0);

            if (sleep)
            {
                Transform bedPos = human.GetComponent<IHuman>().bedPos;
                transform.SetPositionAndRotation(bedPos.position, bedPos.rotation);
            }

            upHuman.GetComponent<FBIKBoxing>().enabled = true;
            meshAgent.enabled = true;
            meshAI.enabled = true;
            SetMeshAIPath(goupPath);
            sleep = false;
            toSleep = false;
        }

        return !sleep;
    }

    public void SetMeshAIPath(Transform[] path)
    {
        // Each waypoint gets its own random wait between minPathIntervalTime and
        // maxPathIntervalTime (3 to 10 s by default), and then meshAI.run is set. An empty array
        // yields an empty path.
        NavMeshAI.Path[] meshAIPaths = new NavMeshAI.Path[path.Length];

        for (int i = 0; i < path.Length; i++)
        {
            meshAIPaths[i] = new NavMeshAI.Path();
            meshAIPaths[i].intervalTime = Random.Range(minPathIntervalTime, maxPathIntervalTime);
            meshAIPaths[i].transform = path[i];
        }

        meshAI.SetFixedPath(meshAIPaths);
        meshAI.run = true;
    }
}
