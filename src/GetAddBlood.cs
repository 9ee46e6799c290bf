using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds references to text fields only; it has no behaviour of its own.
/// </summary>
public class GetAddBlood : MonoBehaviour
{
    public Text[] texts;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
