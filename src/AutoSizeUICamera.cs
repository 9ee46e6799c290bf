using UnityEngine;
using Cinemachine;

public class AutoSizeUICamera : MonoBehaviour
{
    public Camera uiCamera;
    public RectTransform uiRoot;

    // Start is called before the first frame update
    void Start()
    {
        // The viewport is set once at start, and later layout changes are not followed.
        uiCamera.rect = RectTransformToViewport.Convert(uiRoot, uiCamera);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
