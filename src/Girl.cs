/*
 * Controls a girl NPC through a shared Human helper: while alive she patrols
 * GameManager.instance.girlPath from hour 6 to before 20, and sleeps otherwise. Awake initialises
 * Human before Start assigns the patrol path. FindPlayer moves her between patrolling, approaching
 * and attacking using the State field, and updates PlayerManager.pursued. At night,
 * SleepFindPlayer arms a hand weapon while the player is detected. In mode 2, at player level 3 or
 * above and within 3 units, she walks an exit path and deactivates herself when she arrives.
 */
using UnityEngine;

public class Girl : MonoBehaviour, IHuman, IDestructibleObjects
{
    public int hp { get; set; }

    [HideInInspector]
    public State state;

    [SerializeField]
    Human _human;
    public Human human
    {
        get
        {
            return _human;
        }
        set
        {
            _human = value;
        }
    }

    [SerializeField]
    private GameObject _eye;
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

    [SerializeField]
    private Transform _bedPos;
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
    [SerializeField]
    private Transform _sleepPos;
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

    [SerializeField]
    public GameObject sleepHandWeapon;
    /// <summary>
    /// Seconds the player has stayed detected while she sleeps. It resets to 0 as soon as detection
    /// ends.
    /// </summary>
    private float sleepAttackTimer;
    /// <summary>
    /// Set once the exit path starts. From then on Update only walks that path.
    /// </summary>
    private bool goOutHouse;

    private void Awake()
    {
        human.Init(gameObject);
    }

    void Start()
    {
        human.SetMeshAIPath(GameManager.instance.girlPath);
    }

    void Update()
    {
        // With hp at 0 or below, nothing in Update runs.
        if (hp > 0)
        {
            var nowHour = GameManager.instance.hour;
            if (GameModeState.gameMode == 2)
            {

                if (goOutHouse)
                {
                    human.findPlayer = true;
                    human.Move();
                    // Arrival means the path is computed and within stopping distance, or the
                    // agent has stopped. The pathPending check keeps an uncomputed path from
                    // reading as arrived.
                    if ((!human.meshAgent.pathPending && human.meshAgent.remainingDistance <= human.meshAgent.stoppingDistance) || human.meshAgent.isStopped)
                    {
                        gameObject.SetActive(false);
                    }
                    return;
                }
                if (PlayerManager.instance.level >= 3)
                {
                    var distance = (GameManager.instance.player.transform.position - transform.position).magnitude;
                    // Straight-line distance; for example, a level 3 player 2.5 units away
                    // triggers the exit.
                    if (distance <= 3)
                    {
                        // The method returns whether or not GoUp succeeds, so she does nothing
                        // else while the player is this close.
                        if (human.GoUp(new Transform[] { GameManager.instance.goOutHousePath }))
                        {
                            goOutHouse = true;
                            human.SetMeshAIPath(new Transform[] { GameManager.instance.goOutHousePath });
                            human.meshAI.ExecutionPath(0);
                        }
                        return;
                    }
                }
            }
            // Hours 6 through 19 count as day; anything else counts as night.
            if ((nowHour >= 6 && nowHour < 20))
            {
                if (human.GoUp(GameManager.instance.girlPath))
                {
                    human.Move();
                    FindPlayer();
                }
                else
                {
                    // If GoUp fails, the patrol path is assigned again and the check repeats next
                    // frame.
                    human.SetMeshAIPath(GameManager.instance.girlPath);
                }
            }
            else
            {
                // Resetting to Normal at night makes the next daytime sighting start with GoPlayer
                // instead of attacking.
                state = State.Normal;
                human.Sleep();
                SleepFindPlayer();
            }
        }
    }

    public void FindPlayer()
    {
        var player = GameManager.instance.player;
        var playerManager = player.GetComponent<PlayerManager>();
        // Only mode 1 calls Human.FindPlayer. In mode 2, findPlayer keeps whatever other code set,
        // such as true while leaving the house.
        if (GameModeState.gameMode == 1)
        {
            human.FindPlayer();
        }
        // PlayerManager.beFind takes priority: if the player is not marked found, the chase flag
        // is cleared.
        if (!playerManager.beFind)
        {
            human.findPlayer = false;
        }
        if (!human.findPlayer)
        {
            // The reset runs only when findPlayer differs from lastFindPlayer. In mode 2, clearing
            // lastFindPlayer here limits it to one run per loss of the player.
            if (human.findPlayer != human.lastFindPlayer)
            {
                if (GameModeState.gameMode == 2)
                {
                    human.lastFindPlayer = false;
                }
                human.SetMeshAIPath(GameManager.instance.girlPath);
                // Restarts the patrol at a random path index; Random.Range with ints excludes the
                // upper bound, so any index may be chosen.
                human.meshAI.ExecutionPath(Random.Range(0, human.meshAI.GetFixedLength()));
                state = State.Normal;
                human.lookAtIK.enabled = false;
                // Drops Animator layer 1 to weight 0, the same layer SleepFindPlayer raises while
                // attacking.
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
                playerManager.pursued = true;
                // On the first frame she sees the player she moves from Normal to GoPlayer. On
                // later frames, while she can still see the player, she attacks.
                if (state == State.Normal)
                {
                    state = State.GoPlayer;
                    human.GoPlayer();
                }
                else
                {
                    human.AttackPlayer();
                }
            }
            else
            {
                // When she has found the player but cannot see them, she only starts approaching
                // from Normal and never attacks.
                if (state == State.Normal)
                {
                    state = State.GoPlayer;
                    human.GoPlayer();
                }
            }

        }
    }

    public void SleepFindPlayer()
    {
        if (GameManager.instance.player.GetComponent<PlayerManager>().beFind)
        {
            // The timer is checked before it is incremented. Once detection has lasted over 5
            // seconds, Fill is called on every frame that follows.
            if (sleepAttackTimer > 5)
            {
                GameManager.instance.player.GetComponent<PlayerManager>().Fill();
            }
            sleepAttackTimer += Time.deltaTime;
            // Setting the collider as a trigger and the use flag arms the weapon. The else branch
            // clears both.
            sleepHandWeapon.GetComponent<Collider>().isTrigger = true;
            sleepHandWeapon.GetComponent<IHumanWeapon>().use = true;
            human.animator.SetLayerWeight(1, 1);
        }
        else
        {
            sleepAttackTimer = 0;
            sleepHandWeapon.GetComponent<Collider>().isTrigger = false;
            sleepHandWeapon.GetComponent<IHumanWeapon>().use = false;
            human.findPlayer = false;
            human.lastFindPlayer = false;
            human.lookPlayer = false;
            human.animator.SetLayerWeight(1, 0);
        }
    }

    public void BeAttack(int attack)
    {
        // Hits on a dead girl are ignored, so the tip and death sound happen only once.
        if (state != State.Dead)
        {
            human.BeAttack(attack);
            // hp is read after Human.BeAttack has handled the damage.
            if (hp <= 0)
            {
                GameEvent.PushEvent("tips", "击倒一名人类");
                state = State.Dead;
                human.audioSource.loop = true;
                AudioManager.instance.PlayMusic(human.audioSource, "GirlDead");
            }
        }
    }

    public enum State
    {
        Normal,
        GoPlayer,
        Dead
    }
}
