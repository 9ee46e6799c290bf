/*
 * Moves the player character under one of two control modes, chosen at Start from
 * GameModeState.gameMode. In FixedUpdate the joystick axes become a world move vector, relative to
 * the body in mode 1 or to the flattened camera view otherwise. Move turns that vector into local
 * turn and forward amounts, and UpdateAnimator feeds them to the animator. Mode 1 crawls on
 * surfaces: while touching something, a grip force replaces gravity, walls ahead can rotate the
 * body and jumps are fading forces. The other mode flies with damped velocity, or clings to
 * PlayerManager's hit point while inSkin.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Set in Start to the most recently started instance; other code reaches the player through
    /// it.
    /// </summary>
    [HideInInspector]
    public static PlayerController instance;
    int gameMode;
    public Rigidbody playerRigidbody;
    public GameObject head;
    public float grip;
    Vector3 playerCameraForward;
    [HideInInspector]
    public Vector3 playerMove;
    float playerTurn;
    float playerForward;
    bool inGround;
    bool inJump;
    float nextJumpForwardF;
    float nextJumpUpF;
    [HideInInspector]
    public Animator animator;
    PlayerManager playerManager;
    Vector3 groundNormal;
    float h;
    float v;
    float fly;
    bool inFly;
    public float forwardSpeed = 1;
    public float turnSpeed = 1;
    public float jumpForwardF = 20;
    public float jumpUpF = 10;
    public float checkDis = 0.1f;
    [Header("操作模式2")]
    [SerializeField]
    float flySpeed = 1;
    bool lastInSkin;
    [HideInInspector]
    public AudioSource audioSource;

    // Use this for initialization
    void Start()
    {
        instance = this;
        // The Animator is read from the first child, not from this object.
        animator = transform.GetChild(0).gameObject.GetComponent<Animator>();
        playerManager = GetComponent<PlayerManager>();
        audioSource = GetComponent<AudioSource>();
        gameMode = GameModeState.gameMode;
    }
    public void Dead()
    {
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        // Ending the game takes at least two calls: the first starts the Dead clip, and a call
        // after its normalized time passes 1 ends the game. Destroy(this) removes only this
        // component.
        if (stateInfo.IsName("Dead") && stateInfo.normalizedTime > 1)//动画播放完成，杀死人物，游戏结束
        {
            playerRigidbody.useGravity = true;
            playerManager.enabled = false;
            Destroy(this);
            GamePlayUIManager.instance.GameLose();

        }
        else
        {
            animator.Play("Dead");

        }

    }
    public void Attack()
    {
        animator.Play("Attack");
    }
    public void Eat(float change)
    {
        // Eat accumulates as a 0 to 1 value. From 0.4 with a change of 0.2 it becomes 0.6 and the
        // sound plays; negative changes lower it, down to 0.
        animator.SetFloat("Eat", Mathf.Clamp01(animator.GetFloat("Eat") + change));
        if (animator.GetFloat("Eat") > 0.5f)
        {
            AudioManager.instance.PlayMusic(audioSource, "Eat");
        }
        
    }
    public void Smoking()
    {
        animator.SetBool("Smoking",!animator.GetBool("Smoking"));
    }
    public void InSmoking()
    {
        animator.SetBool("Smoking", true);
        AudioManager.instance.PlaySound(audioSource, "MosquitoAttack");
    }
    public void BeAttack()
    {
        // Restarts the clip from time 0 on each hit. Move ignores input while this state plays.
        animator.Play("BeAttack", 0, 0);
        GamePlayUIManager.instance.gamePlayUI.GetComponent<GamePlayUI>().hpAnima.Play("UIHpBeAttack");
        AudioManager.instance.PlaySound(audioSource, "CockroachAttack");
    }
    void FixedUpdate()
    {
        h = ETCInput.GetAxis("Horizontal");
        v = ETCInput.GetAxis("Vertical");

        if (gameMode == 1)
        {
            // Mode 1 steers relative to the body's own axes, which can be tilted on walls.
            playerMove = v * transform.forward + h * transform.right;

        }
        else
        {
            // Camera forward is flattened to the horizontal plane and renormalized, so looking up
            // or down does not slow ground movement; right is used as is.
            playerMove = v * Vector3.Scale(Camera.main.transform.forward, new Vector3(1, 0, 1)).normalized + h * Camera.main.transform.right;
        }
        Move();
        UpdateAnimator();

    }
    public void FlyUp()
    {
        // Each call closes a deltaTime share of the gap to 1. Move eases the value back to 0 once
        // FlyStop has cleared inFly.
        fly = Mathf.Lerp(fly, 1, Time.deltaTime);
        inFly = true;
        AudioManager.instance.PlaySound(audioSource, "MosquitoMove");
    }
    public void FlyDown()
    {
        fly = Mathf.Lerp(fly, -1, Time.deltaTime);
        inFly = true;
        AudioManager.instance.PlaySound(audioSource, "MosquitoMove");
    }
    public void FlyStop()
    {
        inFly = false;
    }

    void Move()
    {
        if (gameMode == 2 && !inFly)
        {
            // This runs before the BeAttack check, so lift still fades during the hit animation.
            fly = Mathf.Lerp(fly, 0, Time.deltaTime);
        }
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("BeAttack"))
        {
            return;
        }
        // Diagonal input such as (1, 1) has length 1.41 and is cut to 1, so it is no faster than
        // straight input.
        if (playerMove.magnitude > 1)
        {
            playerMove.Normalize();
        }
        playerMove = transform.InverseTransformDirection(playerMove);
        // Heading offset in radians: straight ahead gives 0, straight right pi/2 (about 1.57) and
        // straight back pi.
        playerTurn = Mathf.Atan2(playerMove.x, playerMove.z);
        playerForward = playerMove.z;
        if (gameMode == 1)
        {
            if (inJump)
            {
                // Both jump forces shrink each step, forward by 10% and up by 30%. From 20 and 10,
                // the up force drops below 0.1 after 13 steps and the forward force after 51. At
                // that point the jump ends and the velocity is cleared.
                nextJumpForwardF = Mathf.Lerp(nextJumpForwardF, 0, 0.1f);
                nextJumpUpF = Mathf.Lerp(nextJumpUpF, 0, 0.3f);
                if (nextJumpForwardF < 0.1f && nextJumpUpF < 0.1f)
                {
                    inJump = false;
                    playerRigidbody.velocity = Vector3.zero;
                }
                else
                {
                    playerRigidbody.AddForce(nextJumpForwardF * transform.forward + nextJumpUpF * transform.up);
                }

            }
            if (inGround)
            {
                playerRigidbody.useGravity = false;
                // Gravity is replaced by a push along the body's own down axis, so the character
                // stays on whatever surface it touches, walls included.
                playerRigidbody.AddForce(transform.up * grip * (-1));
                ClimbingWall();
                // This local turnSpeed hides the field. The base rate is 180 degrees per second
                // when standing or backing and 360 at full forward, then scaled by the field. With
                // input straight right and no forward, that gives about 1.57 * 180, roughly 283
                // degrees per second.
                float turnSpeed = Mathf.Lerp(180, 360, playerForward);
                transform.Rotate(0, playerTurn * turnSpeed * Time.deltaTime * this.turnSpeed, 0);
                // Mode 1 moves by setting the position directly, not through velocity.
                transform.position += playerForward * transform.forward * Time.deltaTime * forwardSpeed;


            }
            else
            {
                playerRigidbody.useGravity = true;

            }
        }
        else
        {
            if (playerManager.inSkin)
            {
                // On the first step inside the skin, velocity is cleared once so the pull below
                // starts from rest.
                if (lastInSkin != playerManager.inSkin)
                {
                    playerRigidbody.velocity = Vector3.zero;
                }
                playerMove = Vector3.zero;
                playerForward = 0;
                playerTurn = 0;
                playerRigidbody.freezeRotation = false;

                //吸附人类朝向
                transform.rotation = playerManager.hitRotate;
                // A constant-size force of grip toward hitPos, whatever the distance.
                playerRigidbody.AddForce((playerManager.hitPos - transform.position).normalized * grip);
                //停止飞行音效
                audioSource.Stop();


            }
            else
            {
                if (Mathf.Abs(playerForward) > 0)
                {
                    AudioManager.instance.PlaySound(audioSource, "MosquitoMove");
                }
                // On the step the character leaves the skin, pitch and roll are reset.
                if (lastInSkin != playerManager.inSkin)
                {
                    RestoryNormal();
                }

                playerRigidbody.freezeRotation = true;
                float turnSpeed = Mathf.Lerp(180, 360, playerForward);
                transform.Rotate(0, playerTurn * turnSpeed * Time.deltaTime * this.turnSpeed, 0);
                // Speed builds up additively and is damped below. With the default fixed step of
                // 0.02 s, each step keeps 98%, so a steady push a settles where v = 0.98 (v + a),
                // about 49 a. Full forward with forwardSpeed 1 therefore reaches about 49 units
                // per second.
                playerRigidbody.velocity += playerForward * transform.forward * forwardSpeed;
                playerRigidbody.velocity += fly * transform.up * flySpeed;
                playerRigidbody.velocity = Vector3.Lerp(playerRigidbody.velocity, Vector3.zero, Time.deltaTime);
            }
            // Kept so the next step can detect entering or leaving the skin.
            lastInSkin = playerManager.inSkin;
        }


    }
    void UpdateAnimator()
    {
        //没有按住，取消抽烟
        if (!playerManager.findHuman)
        {
            animator.SetBool("Smoking", false);

        }
        // Forward and Turn are fed only in the Move state, with 0.1 s damping; in other states
        // both ease to zero.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Move"))
        {
            if (Mathf.Abs(fly) > 0)
            {
                animator.SetFloat("Forward", playerForward, 0.1f, Time.deltaTime);
            }
            animator.SetFloat("Forward", playerForward, 0.1f, Time.deltaTime);

            animator.SetFloat("Turn", playerTurn, 0.1f, Time.deltaTime);

        }
        else
        {
            animator.SetFloat("Forward", 0, 0.1f, Time.deltaTime);
            animator.SetFloat("Turn", 0, 0.1f, Time.deltaTime);
        }
    }
    /// <summary>
    /// 在墙面移动旋转
    /// </summary>
    void ClimbingWall()
    {
        // Runs only while grounded. A wall is looked for within checkDis ahead of the body, and
        // the body rotates only while moving forward.
        if (playerManager.contactTargetInstance.lookObject && inGround)
        {
            GameObject body = playerManager.body;
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(body.transform.position, body.transform.forward.normalized, out hit, checkDis))
            {
                Debug.DrawLine(body.transform.position, hit.point, Color.red);
                Vector3 wallNormal = hit.normal;
                if (playerForward > 0)
                {
                    if (Physics.Raycast(body.transform.position, -body.transform.up.normalized, out hit, checkDis))
                    {
                        Vector3 groundNormal = hit.normal;
                        float beAngle = LMath.GetToTargetRotateAngle(groundNormal, wallNormal, transform.right.normalized);
                        Vector3 wallNormalPlane = Vector3.ProjectOnPlane(wallNormal, groundNormal);
                        float shellAngle = LMath.GetToTargetRotateAngle(-transform.forward.normalized, wallNormalPlane, transform.up);

                        Vector3 preAngle = transform.localEulerAngles;
                        // Lerp(a, a + angle, deltaTime) adds a deltaTime share of the angle per
                        // step, for example 1.8 degrees of a 90-degree difference at 0.02 s. When
                        // beAngle is under 3 degrees only yaw moves; when only shellAngle is under
                        // 3, only pitch moves; otherwise both move.
                        if (Mathf.Abs(beAngle) < 3)
                        {
                            transform.localEulerAngles = new Vector3(Mathf.Lerp(preAngle.x, preAngle.x, Time.deltaTime), Mathf.Lerp(preAngle.y, preAngle.y + shellAngle, Time.deltaTime), preAngle.z);
                        }
                        else if (Mathf.Abs(shellAngle) < 3)
                        {
                            transform.localEulerAngles = new Vector3(Mathf.Lerp(preAngle.x, preAngle.x + beAngle, Time.deltaTime), Mathf.Lerp(preAngle.y, preAngle.y, Time.deltaTime), preAngle.z);
                        }
                        else
                        {
                            transform.localEulerAngles = new Vector3(Mathf.Lerp(preAngle.x, preAngle.x + beAngle, Time.deltaTime), Mathf.Lerp(preAngle.y, preAngle.y + shellAngle, Time.deltaTime), preAngle.z);
                        }

                    }

                }
            }
        }


    }
    /// <summary>
    /// 让小蝇在物体上表面自身部位朝上
    /// </summary>
    void TurnOverAutomatically()
    {
        // When something other than the Player is found just above, any local angle between 165
        // and 195 degrees is reset to 0, turning an upside-down body back upright.
        Debug.DrawRay(transform.position, transform.up.normalized);
        RaycastHit hit1 = new RaycastHit();
        if (Physics.Raycast(transform.position, transform.up.normalized, out hit1, checkDis))
        {
            if (hit1.collider.tag != "Player")
            {
                Vector3 preAngle = transform.localEulerAngles;
                float x = Mathf.Abs(preAngle.x);
                float y = Mathf.Abs(preAngle.y);
                float z = Mathf.Abs(preAngle.z);
                transform.localEulerAngles = new Vector3(x > 165 && x < 195 ? 0 : preAngle.x,
                y > 165 && y < 195 ? 0 : preAngle.y,
                z > 165 && z < 195 ? 0 : preAngle.z);
            }
        }
    }
    /// <summary>
    /// 在墙壁移动后，恢复正常角度
    /// </summary>
    void RestoryNormal()
    {
        // The result always has zero pitch and roll and keeps yaw, because a zero angle is kept
        // only when it is already zero.
        Vector3 preAngle = transform.localEulerAngles;
        float x = Mathf.Abs(preAngle.x);
        float y = Mathf.Abs(preAngle.y);
        float z = Mathf.Abs(preAngle.z);
        transform.localEulerAngles = new Vector3(x != 0 ? 0 : preAngle.x,
        preAngle.y,
        z != 0 ? 0 : preAngle.z);
    }

    /// <summary>
    /// Any collider ending contact clears inGround. OnCollisionStay sets it again on the next
    /// physics step while another contact remains. In mode 1, leaving contact also stops the body.
    /// </summary>
    void OnCollisionExit(Collision collision)
    {
        if (gameMode == 1)
        {
            if (inGround)
            {
                playerRigidbody.velocity = Vector3.zero;
            }
            inGround = false;

        }
        else
        {
            inGround = false;

        }

    }

    void OnCollisionStay(Collision collision)
    {
        inGround = true;
    }

    /// <summary>
    /// Works only in mode 1 and only while touching something; Move then applies the fading jump
    /// forces.
    /// </summary>
    public void Jump()
    {
        if (gameMode == 1)
        {
            if (inGround)
            {
                inJump = true;
                nextJumpForwardF = jumpForwardF;
                nextJumpUpF = jumpUpF;
                AudioManager.instance.PlaySound(audioSource, "Jump");
            }
        }
    }
}
