using UnityEngine;

/// <summary>
/// Copies only the target's position each frame, not its rotation.
/// </summary>
public class Follow : MonoBehaviour
{
    public GameObject targrt;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        transform.position = targrt.transform.position;
    }
}
