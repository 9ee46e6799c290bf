using UnityEngine;

/// <summary>
/// A melee weapon that, while use is set, deals its attack value to any object tagged Player that
/// enters its trigger and has an IDestructibleObjects component.
/// </summary>
public class HumanWeapon : MonoBehaviour, IHumanWeapon
{
    public int attack = 1;

    /// <summary>
    /// Serialized backing field, so use can be preset in the Inspector; the property only reads and
    /// writes it.
    /// </summary>
    [SerializeField] private bool _use;
    public bool use
    {
        get
        {
            return this._use;
        }
        set
        {
            this._use = value;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.tag == "Player" && use)
        {
            var humanAttack = collider.GetComponent<IDestructibleObjects>();
            if (humanAttack != null)
            {
                humanAttack.BeAttack(attack);
            }
        }
    }
}
