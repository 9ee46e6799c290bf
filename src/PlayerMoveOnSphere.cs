/*
 * Moves the object from axis input taken relative to the main camera. When a sphere is set, it
 * then keeps the object standing on that sphere's surface.
 */
using UnityEngine;
using Cinemachine.Utility;

public class PlayerMoveOnSphere : MonoBehaviour
{
    public float speed = 5f; // Скорость перемещения персонажа
    public SphereCollider Sphere;
    public bool rotatePlayer = true; // Вращать игрока в сторону движения
    public float rotationDamping = 0.5f; // Скорость вращения игрока

    void Update()
    {
        Vector3 move = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));

        if (move.magnitude > 0)
        {
            move = Camera.main.transform.rotation * move;
            if (move.magnitude > 0.001f)
            {
                transform.position += move * (speed * Time.deltaTime);

                if (rotatePlayer)
                {
                    // Damp gives the fraction of the remaining turn to cover this frame, so the
                    // rotation eases toward the move direction.
                    var damper = Cinemachine.Utility.Damper.Damp(1, rotationDamping, Time.deltaTime);
                    var lookRotation = Quaternion.LookRotation(move.normalized, transform.up);
                    transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, damper);
                }
            }
        }
        if (Sphere != null)
        {
            Vector3 toPlayer = transform.position - Sphere.transform.position;
            toPlayer = toPlayer.normalized;
            Vector3 fordwardTotal = transform.forward.ProjectOntoPlane(toPlayer);
            // The object is placed at the sphere center plus the outward direction times the
            // radius and half its own y scale. For radius 5 and scale 1 that is 5.5 from the
            // center. Its up becomes the outward direction.
            transform.position = Sphere.transform.position + toPlayer * (Sphere.radius + transform.localScale.y / 2);
            transform.rotation = Quaternion.LookRotation(fordwardTotal, toPlayer);
        }
    }
}
