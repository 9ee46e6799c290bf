/*
 * Spawns a bump prefab at a given pose and parents it to this transform so it moves along.
 */
using UnityEngine;

public class HumanSkin : MonoBehaviour
{
    public BloodType bloodType;

    public void AddBumps(GameObject bumps, Vector3 pos, Quaternion rotate)
    {
        GameObject bump;
        bump = Instantiate(bumps, pos, rotate);
        bump.transform.parent = this.transform;
    }
}
