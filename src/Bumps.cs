/*
 * Grows the object uniformly by step each frame, starting from minLocalScale, until the x scale
 * reaches maxLocalScale, and then stops for good. With the defaults this takes about 29 frames.
 * The growth is per frame and is not scaled by frame time.
 */
using UnityEngine;

public class Bumps : MonoBehaviour
{
    public float maxLocalScale = 0.00003f;
    public float minLocalScale = 0.000001f;
    public float step = 0.000001f;



    private Vector3 currentLocalScale;



    private bool stopChange = false;
    void Awake()
    {
        transform.localScale = new Vector3(minLocalScale, minLocalScale, minLocalScale);
        currentLocalScale = transform.localScale;     //给默认大小
    }

    void Update()
    {
        if (!stopChange)
        {
            currentLocalScale.x += step;
            currentLocalScale.y += step;
            currentLocalScale.z += step;
            transform.localScale = currentLocalScale;
            if (currentLocalScale.x >= maxLocalScale)
            {
                stopChange = true;
            }
        }
    }
}
