/*
 * Singleton that casts a ray from the centre of lookCamera up to targetDis. If the hit object's
 * tag is in targetTag, it stores the object and hit and moves the optional flag marker there.
 */
using UnityEngine;

public class LookTargetByTag : MonoBehaviour
{
    [HideInInspector] public static LookTargetByTag instance;

    [SerializeField] private Camera lookCamera;

    public float targetDis = 0;

    [SerializeField] private string[] targetTag;

    [SerializeField] private GameObject flagPre;

    private GameObject flag;

    [HideInInspector] public GameObject lookObject;

    [HideInInspector] public RaycastHit hit;

    void Awake()
    {
        // The last instance to run Awake becomes the shared one.
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        if (flagPre)
        {
            flag = Instantiate(flagPre);
            flag.SetActive(false);
        }  
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void TryFindTarget()
    {
        Ray ray = lookCamera.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2));
        // A miss leaves lookObject, hit and the flag as they were.
        if (Physics.Raycast(ray, out RaycastHit hit, targetDis))
        {
            string tag = hit.collider.tag;
            // A non-matching entry clears lookObject and hides the flag, but a later match sets
            // them again and breaks. The outcome therefore reflects whether any entry matched, and
            // an empty targetTag changes nothing.
            for (int i = 0; i < targetTag.Length; i++)
            {
                if (tag == targetTag[i])
                {
                    lookObject = hit.collider.gameObject;
                    this.hit = hit;
                    if (flag)
                    {
                        flag.transform.position = hit.point;
                        flag.SetActive(true);
                    }
                    break;
                }
                else
                {
                    if (flag)
                    {
                        flag.SetActive(false);
                    }

                    lookObject = null;
                }
            }
        }
    }
}
