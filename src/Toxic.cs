/*
 * Data component holding poison damage amounts and a duration.
 */
using UnityEngine;

public class Toxic : MonoBehaviour
{
    public int hpAttack = 1;
    public int maxHpAttack = 1;
    public float toxicTime = 20f;
}
