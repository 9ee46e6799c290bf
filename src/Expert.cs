/*
 * Drives the expert character by choosing a behaviour each frame from game mode, player level and
 * hour of day, and hands movement, sensing and attacks to the Human component while reading
 * routes, time and the player from GameManager. Between hours 12 and 15 it hunts the player
 * through FindPlayer. Outside that window OutHouse walks it to the exit, moves pathSelectIndex on
 * to the next patrol route and deactivates it. In mode 2, a level 3 player within 3 units can send
 * it out early through goOutHouse. Once hp reaches 0 Update does nothing, and BeAttack marks it
 * Dead.
 */
using UnityEngine;
using UnityEngine.AI;

public class Expert : MonoBehaviour,IHuman,IDestructibleObjects
{
    [HideInInspector]
    public State state;
    [SerializeField]
    private Human _human;
    public int hp { get; set; }
    [SerializeField]
    private GameObject _eye;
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
    public Transform bedPos { get; set; }
    public Transform sleepPos { get; set; }

    private bool outHouse;//出房子
    private bool inOutHouse;//在出房子
    /// <summary>
    /// Index into GameManager.expertPath, cycled through 0, 1 and 2 by OutHouse.
    /// </summary>
    private int pathSelectIndex;//外出路径下标
    public GameObject weapon;
    /// <summary>
    /// Once true, every mode 2 Update only walks toward the exit and deactivates the expert on
    /// arrival.
    /// </summary>
    private bool goOutHouse;

    public enum State
    {
        Normal,
        GoPlayer,
        Dead
    }
    void Awake()
    {
        // Human is bound to this GameObject here so that it is ready when Start hands it a path.
        human.Init(gameObject);

    }
    void Start()
    {
        human.SetMeshAIPath(GameManager.instance.expertPath[pathSelectIndex]);
    }

    // Update is called once per frame
    void Update()
    {
        if (hp<=0)
        {
            return;
        }
        if (GameModeState.gameMode == 2)
        {
            if (goOutHouse)
            {
                human.findPlayer = true;
                human.Move();
                // Arrival is taken as either a finished path with no more than the stopping distance
                // left or an agent that has been stopped.
                if ((!human.meshAgent.pathPending && human.meshAgent.remainingDistance <= human.meshAgent.stoppingDistance)||human.meshAgent.isStopped)
                {
                    gameObject.SetActive(false);
                }
                return;
            }
            else
            {
                if (PlayerManager.instance.level >= 3)
                {
                    // While the player stays within 3 units, the rest of Update is skipped even
                    // when GoUp refuses, so the expert neither patrols nor hunts.
                    if ((GameManager.instance.player.transform.position - transform.position).magnitude <= 3f)
                    {
                        if(human.GoUp(new Transform[] { GameManager.instance.goOutHousePath }))
                        {
                            goOutHouse = true;
                            human.SetMeshAIPath(new Transform[] { GameManager.instance.goOutHousePath });
                            human.meshAI.ExecutionPath(0);
                        }                       
                        return;
                    }
                }

            }
        }


        float nowTime = GameManager.instance.hour;
        // This window matches the hours in which GameManager activates the expert in mode 2, so it
        // hunts while it is present.
        if (nowTime >= 12 && nowTime < 15)
        {
            gameObject.SetActive(true);            
            human.Move();
            FindPlayer();
        }
        else
        {
            state = State.Normal;
            human.Move();
            OutHouse();          
        }
    }

    //逃离
    void OutHouse()
    {
        var agent = human.meshAgent;
        if (!inOutHouse)
        {
            // OutHouse works in two phases: the first call only starts the exit path, and later
            // calls check each frame for arrival.
            inOutHouse = true;
            human.meshAI.SetFixedPath(new NavMeshAI.Path[] { new NavMeshAI.Path() { transform = GameManager.instance.goOutHousePath,intervalTime = 0f } });
            human.meshAI.ExecutionPath(0);
            return;
        }

        if ((!agent.pathPending && agent.remainingDistance <= agent.stoppingDistance) || agent.isStopped)
        {
            inOutHouse = false;
            outHouse = true;
            //下标递增
            pathSelectIndex++;
            //超上限从新开始
            if (pathSelectIndex == 3)
            {
                pathSelectIndex = 0;
            }
            // The indices run 0, 1, 2, 0 and so on; because GameManager fills slot 2 with slot 0's
            // route, the first route is walked twice in every cycle of three.
            human.SetMeshAIPath(GameManager.instance.expertPath[pathSelectIndex]);
            // Deactivating stops Update calls until GameManager sets the expert active again.
            gameObject.SetActive(false);
        }
    }
    //发现玩家去攻击
    public void FindPlayer()
    {
        GameObject player = GameManager.instance.player;
        PlayerManager pm = player.GetComponent<PlayerManager>();
        // Only mode 1 lets Human scan for the player here; in mode 2 findPlayer keeps its current
        // value apart from the clearing below.
        if (GameModeState.gameMode == 1)
        {
            human.FindPlayer();
        }
        if (!pm.beFind)
        {
            human.findPlayer = false;
        }
        if (!human.findPlayer)
        {
            // The reset runs only on the frame findPlayer differs from lastFindPlayer, that is,
            // just after the player has been lost.
            if (human.findPlayer != human.lastFindPlayer)
            {
                //游戏模式二防止重新查找路线
                if (GameModeState.gameMode == 2)
                {
                    human.lastFindPlayer = false;
                }
                human.SetMeshAIPath(GameManager.instance.expertPath[pathSelectIndex]);
                // Random.Range with ints excludes its upper bound, so any fixed point may be chosen
                // as the start.
                human.meshAI.ExecutionPath(Random.Range(0, human.meshAI.GetFixedLength()));
                state = State.Normal;
                // Disabling IK, zeroing animator layer 1 and switching the weapon off undo the
                // pursuit pose and the attack.
                human.lookAtIK.enabled = false;             
                human.animator.SetLayerWeight(1, 0f);
                pm.pursued = false;
                weapon.GetComponent<IHumanWeapon>().use = false;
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

                pm.pursued = true;
                // On the first frame of a chase only GoPlayer is started; on later frames the
                // weapon is switched on or off by the result of AttackPlayer.
                if (state == State.Normal)
                {
                    state = State.GoPlayer;
                    human.GoPlayer();
                }
                else
                {
                    weapon.GetComponent<IHumanWeapon>().use = human.AttackPlayer();
                }
            }
            else
            {
                // When the expert can't see the player, it starts a chase but sets no IK target
                // and makes no attack.
                if (state == State.Normal)
                {
                    state = State.GoPlayer;
                    human.GoPlayer();
                }
            }
        }
    }

    public void BeAttack(int attack)
    {
        // The Dead guard makes sure the knockdown tip is pushed once; hp is checked after
        // human.BeAttack has run.
        if (state != State.Dead)
        {
            human.BeAttack(attack);
            if (hp <= 0)
            {
                GameEvent.PushEvent("tips", "击倒一名人类");
                state = State.Dead;
            }
        }
    }
}
