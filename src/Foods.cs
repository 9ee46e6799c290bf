/*
 * Models food that is eaten over time. An eater calls BeenEat once per frame; it adds frame time
 * to eatTimer, swaps to the half-eaten model at half of eatTime and to the finished model at
 * eatTime, and returns the reward earned on that frame. Start lets food be placed already half
 * eaten or finished, and EatMark plays an optional particle effect at the eating point.
 */
using UnityEngine;

public class Foods : MonoBehaviour
{
    public FoodState foodState;
    public float eatTime;
    [HideInInspector]
    public float eatTimer;
    public int responseVal;
    public int addHpUpperLimit;

    private GameObject nowFBX;
    public GameObject beenEatenPre;
    public GameObject finishPre;
    public GameObject eatEffect;

    private void Awake()
    {
        // The first child is the current model, which each state change replaces.
        nowFBX = transform.GetChild(0).gameObject;
    }

    // Start is called before the first frame update
    void Start()
    {
        switch (foodState)
        {
            default:
                break;
            case FoodState.BeenEaten:
                BecomeBeenEaten();
                // Food that starts half eaten gets eatTime = 1 and half the reward, never below 1,
                // e.g. 5 -> 2.5 -> 2 and 1 -> 0.5 -> 1; with a half-eaten model the reward stays
                // whole here, since the finish pays half of it.
                eatTime /= eatTime;
                float bb_val = beenEatenPre ? responseVal : responseVal/2f;
                if (bb_val<1)
                {
                    bb_val = 1f;
                }
                responseVal = (int)bb_val;
                break;
            case FoodState.Finish:
                BecomeFinish();
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// 成为被吃过的状态
    /// </summary>
    private void BecomeBeenEaten()
    {
        foodState = FoodState.BeenEaten;
        if (beenEatenPre)
        {
            var tempTransform = nowFBX.transform;
            // Destroy takes effect at the end of the frame, so the old model's position and
            // rotation can still be read for the replacement.
            Destroy(nowFBX);
            nowFBX = Instantiate(beenEatenPre, tempTransform.position, tempTransform.rotation);

            nowFBX.transform.parent = transform;
        }
    }
    /// <summary>
    /// 成为被吃完的状态
    /// </summary>
    private void BecomeFinish()
    {
        foodState = FoodState.Finish;
        if (finishPre)
        {
            Destroy(nowFBX);
            nowFBX = Instantiate(finishPre, transform.position, transform.rotation);

            nowFBX.transform.parent = transform;
        }
        else
        {
            // When there is no finished prefab, the whole food object is removed.
            Destroy(gameObject);
        }
    }

    public int BeenEat()
    {
        if (foodState == FoodState.Finish)
        {
            return 0;
        }
        // eatTimer keeps counting across calls and is never reset here, so eating progress
        // survives pauses.
        eatTimer += Time.deltaTime;

        // Example with eatTime 4 and responseVal 10: with a half-eaten prefab, the call that
        // crosses 2 s returns 5 and the one that crosses 4 s returns 5; without one they return 0
        // and then 10.
        if (foodState != FoodState.BeenEaten && eatTimer >= eatTime / 2f)
        {
            BecomeBeenEaten();
            if (beenEatenPre)
            {
                return responseVal / 2;
            }
            return 0;
        }
        else if (eatTimer>=eatTime)
        {
            BecomeFinish();
            if (beenEatenPre)
            {
                return responseVal / 2;
            }
            else
            {
                return responseVal;
            }

        }
        else
        {
            return 0;
        }
    }

    public void EatMark(Transform pos)
    {
        if (eatEffect)
        {
            eatEffect.transform.SetPositionAndRotation(pos.position, pos.rotation);
            ParticleSystem ps = eatEffect.GetComponent<ParticleSystem>();
            // Checking isPlaying keeps the effect from restarting on every frame while eating
            // continues.
            if (!ps.isPlaying)
            {
                ps.Play();
            }
        }
    }
}
