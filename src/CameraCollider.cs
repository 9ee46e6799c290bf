/*
 * Keeps the camera from passing through geometry by casting a ray from the player toward the
 * camera each LateUpdate.
 */
using UnityEngine;

//摄像机挂这个脚本，player给target
public class CameraCollider : MonoBehaviour
{

    public Transform player;

    private RaycastHit hit;
    private Vector3 lastPos;
    private float maxDis;
    void Start()
    {
        hit = new RaycastHit();
        lastPos = transform.localPosition;
        //相机到player的距离
        maxDis = (transform.position - player.position).magnitude;
    }

    private void LateUpdate()
    {
        Debug.DrawLine(transform.position, player.transform.position);
        // If something lies within the start-up distance, the camera moves onto the hit point;
        // otherwise it returns to its starting local position.
        if (Physics.Raycast(player.position, (transform.position - player.position).normalized, out hit, maxDis))
        {
            transform.position = hit.point;
            return;
        }
        transform.localPosition = lastPos;
    }
}
