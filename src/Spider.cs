/*
 * Runs a physics-driven enemy that notices, chases and bites the player. While hp is above zero,
 * Update calls Move first and then FindPlayer each frame. Move sets gravity or a grip force and
 * the velocity from the animator state. FindPlayer raycasts from the eye toward the player to set
 * the sight flags, which switch state from Normal to GoPlayer and call ToPlayer or AttackPlayer.
 * BeAttack is called from outside: it lowers hp, makes the spider notice the player, and on death
 * plays Dead, rewards the player and schedules destruction. The collision callbacks keep inGround,
 * which selects grip or gravity.
 */
using Cinemachine.Utility;
using RootMotion.FinalIK;
using UnityEngine;

public class Spider : MonoBehaviour,IDestructibleObjects
{
    public enum State
    {
        Normal,
        GoPlayer,
        Dead
    }

    /// <summary>
    /// Starts as Normal, the enum's default value, and only BeAttack sets Dead.
    /// </summary>
    private State state;
    [SerializeField]
    private int _hp = 5;
    public int hp { get => _hp; set => _hp = value; }
    [SerializeField]
    private float walkSpeed = 0.1f;

    [SerializeField]
    private float runSpeed = 0.2f;
    private float speed;
    private bool inMove;

    [SerializeField]
    private float fixationRange = 0.25f;

    /// <summary>
    /// Memory of the player: set to 1 on sight or on being hit, then decayed while unseen. Lerp
    /// toward 0 by deltaTime multiplies it by (1 - dt) each frame. At 60 fps that is 59/60 per
    /// frame, so it falls below 0.1 after about 137 frames (about 2.3 s).
    /// </summary>
    private float lookPlayerVal;

    [SerializeField]
    private float minPathIntervalTime = 10f;
    [SerializeField]
    private float maxPathIntervalTime = 20f;

    [SerializeField]
    private float attackDis = 0.05f;

    [SerializeField]
    private float targetDis = 0.025f;

    [SerializeField]
    private int attack = 1;
    /// <summary>
    /// Set to Time.time in Start, so the first bite can begin only attackTime seconds after
    /// spawning.
    /// </summary>
    private float staAttackTime;
    [SerializeField]
    private float attackTime = 1f;
    private bool inAttack;

    [SerializeField]
    private int playerAttackReward = 5;

    /// <summary>
    /// Seconds between death and the object being destroyed.
    /// </summary>
    private float toDesObjDeadTime = 10f;

    [SerializeField]
    private GameObject eye;

    private Animator animator;

    private LookAtIK lookAtIK;
    private Rigidbody rig;
    [SerializeField]
    private float grip = 1f;
    [SerializeField]
    private float checkDis = 0.2f;

    private bool lastFindPlayer;
    private bool findPlayer;
    private bool lookPlayer;
    private Collision collision;
    private bool inGround;
    /// <summary>
    /// Cached once in Start; mode 1 aims the sight ray at the player's head instead of the player's
    /// root.
    /// </summary>
    private int gameMode;

    private AudioSource audioSource;

    private void Start()
    {
        gameMode = GameModeState.gameMode;

        animator = GetComponent<Animator>();
        lookAtIK = GetComponent<LookAtIK>();
        rig = GetComponent<Rigidbody>();
        audioSource = GetComponent<AudioSource>();

        staAttackTime = Time.time;
    }
    private void Update()
    {
        AnimatorStateInfo animatorState = animator.GetCurrentAnimatorStateInfo(0);
        if (hp > 0)
        {
            Move();
            FindPlayer();
        }
        else
        {
            // Move stops running once hp is zero, so a spider that died on a surface keeps gravity
            // off. It only falls after the Dead clip has played through once.
            if (animatorState.IsName("Dead")&&animatorState.normalizedTime >= 1f)
            {
                rig.useGravity = true;
            }
        }
    }

    /// <summary>
    /// Hits are ignored once Dead. A hit sets findPlayer and a full memory even when the spider
    /// cannot see the player, so the next FindPlayer moves it from Normal to GoPlayer. Example:
    /// with 5 hp and hits of 2, the hp goes 3, 1, -1; the third hit kills.
    /// </summary>
    public void BeAttack(int attackVal)
    {
        if (state != State.Dead)
        {
            findPlayer = true;
            lookPlayerVal = 1f;
            hp -= attackVal;

            if (hp <= 0)
            {
                state = State.Dead;
                lookAtIK.enabled = false;
                animator.Play("Dead");
                Destroy(gameObject, toDesObjDeadTime);
                GameManager.instance.player.GetComponent<PlayerManager>().attack += playerAttackReward;

                AudioManager.instance.PlaySound(audioSource, "Spider");
            }
            else
            {
                // Restarts the flinch clip from time 0 even if it is already playing. Move holds
                // velocity at zero while this clip runs.
                animator.Play("BeAttack", 0, 0);
            }
        }       
    }

    private void FindPlayer()
    {
        GameObject player = GameManager.instance.player;
        PlayerManager playerManager = player.GetComponent<PlayerManager>();
        // Snapshot taken before any update, so a first sighting and a forgetting each trigger
        // their one-time actions on a single frame only.
        lastFindPlayer = findPlayer;

        Vector3 eyePos = eye.transform.position;
        Vector3 targetPos;

        if (gameMode == 1) {
            targetPos = playerManager.head.transform.position;
        }
        else {
            targetPos = playerManager.transform.position;
        }
        Vector3 dir = (targetPos - eyePos).normalized;

        RaycastHit hit = new RaycastHit();
        // Sight counts only if the first collider within fixationRange is tagged Player, so
        // anything in between blocks it.
        if (Physics.Raycast(eyePos, dir, out hit, fixationRange))
        {
            if (hit.collider.gameObject.tag == "Player")
            {
                findPlayer = true;
                lookPlayer = true;
                lookPlayerVal = 1f;

                // Fires only on a false-to-true change. If BeAttack already set findPlayer, no tip
                // or sound follows.
                if (lastFindPlayer != findPlayer)
                {
                    GameEvent.PushEvent("tips", "有什么东西正盯着你");
                    AudioManager.instance.PlaySound(audioSource, "Spider");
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

        if (lookPlayer == false && findPlayer == true)
        {
            // Decays only while the player is remembered but not in view.
            lookPlayerVal = Mathf.Lerp(lookPlayerVal, 0f, Time.deltaTime);

            if (lookPlayerVal < 0.1f)
            {
                lookPlayerVal = 0f;
                findPlayer = false;
            }
        }
        if (findPlayer == false)
        {
            // On the frame the spider forgets the player, it reverts to Normal and stops. Move
            // then eases Forward toward 0.
            if (lastFindPlayer != findPlayer)
            {
                state = State.Normal;
                inMove = false;
            }
        }
        else
        {
            if (lookPlayer == true)
            {
                if (state == State.Normal)
                {
                    state = State.GoPlayer;

                    GoPlayer();
                }
                else
                {
                    // Once the spider is in GoPlayer and sees the player, AttackPlayer runs every
                    // frame and decides between closing in and biting.
                    AttackPlayer();
                }
            }
            else
            {
                // When the player is remembered but unseen, only the switch out of Normal aims the
                // spider. Later frames do not re-aim it.
                if (state == State.Normal)
                {
                    state = State.GoPlayer;

                    GoPlayer();
                }
            }
        }

    }

    private void GoPlayer()
    {
        ToPlayer();
    }

    /// <summary>
    /// LookAt faces the player's position and can pitch the body too. speed is whatever Move last
    /// chose, and Move overwrites this velocity on the next frame.
    /// </summary>
    private void ToPlayer()
    {
        inMove = true;
        Vector3 targetPos = GameManager.instance.player.transform.position;
        transform.LookAt(targetPos);

        rig.velocity = transform.forward * speed;

        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Move"))
        {
            animator.Play("Move");
        }
    }

    /// <summary>
    /// Runs before FindPlayer each frame. While the Attack or BeAttack clip plays, the spider is
    /// halted and inMove is cleared, so it must be started again by ToPlayer.
    /// </summary>
    private void Move()
    {
        if (inGround) {
            rig.useGravity = false;
            rig.AddForce(transform.up * grip * -1);
        }
        else {
            rig.useGravity = true;
        }


        AnimatorStateInfo animatorState = animator.GetCurrentAnimatorStateInfo(0);
        if (animatorState.IsName("BeAttack") || animatorState.IsName("Attack"))
        {
            rig.velocity = Vector3.zero;
            inMove = false;
        }
        else if (inMove == false)
        {
            // Eases the Forward parameter to 0 at four times the rate used for walking or running.
            animator.SetFloat("Forward", Mathf.Lerp(animator.GetFloat("Forward"), 0f, Time.deltaTime * 4));
        }
        else
        {
            if (!animatorState.IsName("Move"))
            {
                animator.Play("Move");
            }

            if (findPlayer)
            {
                speed = runSpeed;
                // When chasing, speed is runSpeed and Forward heads toward 1. When wandering,
                // speed is walkSpeed and Forward heads toward 0.4.
                animator.SetFloat("Forward", Mathf.Lerp(animator.GetFloat("Forward"), 1, Time.deltaTime));
            }
            else
            {
                speed = walkSpeed;
                animator.SetFloat("Forward", Mathf.Lerp(animator.GetFloat("Forward"), 0.4f, Time.deltaTime));
            }
            // Keeps going along its heading at that speed, seen or not.
            rig.velocity = transform.forward * speed;
        }


        
    }

    /// <summary>
    /// Works in three distance bands. Beyond attackDis the spider walks in with ToPlayer. Within
    /// attackDis it turns to face the player. Within targetDis it stops and bites. Example: at
    /// distance 0.04 it only turns, and Move keeps its velocity because inMove is still set.
    /// </summary>
    private void AttackPlayer()
    {
        GameObject player = GameManager.instance.player;
        PlayerManager playerManager = player.GetComponent<PlayerManager>();

        float distance = (player.transform.position - transform.position).magnitude;

        if (distance <= attackDis)
        {

            Vector3 from = transform.forward;
            Vector3 to = player.transform.position - this.transform.position;
            float toTargetAngle = LMath.GetToTargetRotateAngle(from, to, transform.up);

            Vector3 euler = transform.localEulerAngles;
            // There is a 10 degree dead zone. Outside it, yaw moves 10% of the remaining angle per
            // frame: a 40 degree error turns 4 degrees this frame.
            if (Mathf.Abs(toTargetAngle) > 10f)
            {
                transform.localEulerAngles = new Vector3(euler.x, Mathf.Lerp(euler.y, toTargetAngle + euler.y, 0.1f), euler.z);
            }

            if (distance <= targetDis)
            {
                inMove = false;

                if (lookPlayer)
                {
                    AnimatorStateInfo animatorState = animator.GetCurrentAnimatorStateInfo(0);

                    float staTime = Time.time;

                    if (animatorState.IsName("Attack"))
                    {
                        // Damage lands once per Attack clip, at or after its halfway point,
                        // because inAttack is cleared right after the hit.
                        if (animatorState.normalizedTime >= 0.5f)
                        {
                            if (inAttack)
                            {
                                playerManager.BeAttack(attack);
                            }
                            inAttack = false;
                            return;

                        }
                    }
                    else
                    {
                        // The cooldown counts from the start of the previous Attack. With
                        // attackTime 1, a bite at t=3 allows the next one at t=4 at the earliest.
                        if (staTime - staAttackTime >= attackTime)
                        {
                            inAttack = true;
                            staAttackTime = staTime;
                            animator.Play("Attack");
                            return;
                        }
                    }

                }
            }

        }
        else
        {
            ToPlayer();
        }

    }

    private void OnCollisionStay(Collision collision)
    {
        

        string tag = collision.gameObject.tag;
        
        // Any touching collider not tagged Player or Biology counts as ground.
        if (tag == "Player" || tag == "Biology")
        {

        }
        else
        {
            this.inGround = true;
        }
        
    }

    private void OnCollisionExit(Collision collision)
    {
        // Zeroing velocity when a grounded spider leaves a contact drops the speed it had before
        // gravity takes over. Any exit clears inGround until the next OnCollisionStay sets it
        // again.
        if (inGround) {
            rig.velocity = Vector3.zero;
        }

        inGround = false;
    }

    /// <summary>
    /// If grounded and a surface lies ahead within checkDis, it casts downward too. It then tilts
    /// pitch and yaw by 10% toward the surface ahead, using the two hit normals.
    /// </summary>
    private void ClimbingWall()
    {
        if (collision != null && collision.gameObject && inGround)
        {
            RaycastHit hit = new RaycastHit();

            if (Physics.Raycast(transform.position, transform.forward.normalized, out hit, checkDis))
            {
                Debug.DrawLine(transform.position, hit.point, Color.red);

                Vector3 normal2 = hit.normal;

                if (inMove) 
                {

                    if (Physics.Raycast(transform.position, -transform.up.normalized, out hit, checkDis))
                    {
                        Vector3 normal1 = hit.normal;

                        float toTargetAngleX = LMath.GetToTargetRotateAngle(normal1, normal2, transform.right.normalized);
                        Vector3 from = Vector3.ProjectOnPlane(normal2, normal1);
                        float toTargetAngleY = LMath.GetToTargetRotateAngle(-transform.forward.normalized, from, transform.up);
                        Vector3 euler = transform.localEulerAngles;

                        transform.localEulerAngles = new Vector3(Mathf.Lerp(euler.x, euler.x + toTargetAngleX, 0.1f), Mathf.Lerp(euler.y, euler.y + toTargetAngleY, 0.1f), euler.z);
                    }
                }



            }
        }
    }
}
