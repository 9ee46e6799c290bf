/*
 * While use is set, fires a spray prefab from the spout every attackTime seconds with a sound.
 * Each spray gets forward velocity, has its own IHumanWeapon marked in use, and is destroyed after
 * desTime.
 */
using UnityEngine;

public class Insecticide : MonoBehaviour, IHumanWeapon
{
    public GameObject sprayPre;

    public Transform spoutPos;

    public float spraySpeed = 1f;

    public float attackTime = 1f;

    public float desTime = 3f;

    private AudioSource audioSource;

    private float staAttackTime;
    public bool use { get; set; }

    // Start is called before the first frame update
    void Start()
    {
        // Starting the timer here makes the first spray wait a full attackTime, which is 1 s with
        // the defaults.
        staAttackTime = Time.time;
        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (use)
        {
            float currentTime = Time.time;
            if (currentTime - staAttackTime >= attackTime)
            {
                AudioManager.instance.PlaySound(audioSource, "InsecticideAttack");
                staAttackTime = currentTime;
                GameObject spray;
                spray = Instantiate(sprayPre, spoutPos.position, spoutPos.rotation);
                // The spray prefab needs both a Rigidbody and an IHumanWeapon component for these
                // calls.
                spray.GetComponent<Rigidbody>().velocity = spoutPos.transform.forward * spraySpeed;
                spray.GetComponent<IHumanWeapon>().use = true;
                Destroy(spray, desTime);
            }
        }
    }
}
