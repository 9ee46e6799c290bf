using UnityEngine;

/// <summary>
/// Turns this object's forward toward the camera found at Start.
/// </summary>
public class LookMainCamera : MonoBehaviour
{
    private Camera camera;

    // Start is called before the first frame update
    void Start()
    {
        camera = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        gameObject.transform.LookAt(camera.transform);
    }
}
