using Cinemachine.Utility;
using UnityEngine;

/// <summary>
/// Grows a fixed step per frame, so speed follows frame rate: 0.01 at 60 fps adds 0.6 scale per
/// second.
/// </summary>
public class Spray : MonoBehaviour
{
    /// <summary>
    /// 扩散速度
    /// </summary>
    public float diffusionVelocity = 0.01f;
    // Start is called before the first frame update
    private void Start()
    {
        
    }

    // Update is called once per frame
    private void Update()
    {
        Vector3 scale = transform.localScale;
        scale.x += diffusionVelocity;
        scale.y += diffusionVelocity;
        scale.z += diffusionVelocity;

        transform.localScale = scale;
    }
}
