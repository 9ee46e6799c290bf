using UnityEngine;

public class FoodsPack : MonoBehaviour
{
    public GameObject[] food;
    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < food.Length; i++)
        {
            food[i].tag = "InPackFoods";
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// When the pack is destroyed its foods get physics and the normal "Foods" tag, so they drop
    /// and can be eaten.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < food.Length; i++)
        {
            food[i].AddComponent<Rigidbody>();
            food[i].tag = "Foods";
        }
    }
}
