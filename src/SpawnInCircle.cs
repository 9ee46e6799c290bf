/*
 * Spawns Amount copies of Prefab at random points in a flat disc around this object while DoIt is
 * set, then clears DoIt so it runs once.
 */
using UnityEngine;

public class SpawnInCircle : MonoBehaviour
{
    public float Radius = 1000;
    public float Amount = 10000;
    public GameObject Prefab;
    public bool DoIt;
    void Update()
    {
        if (DoIt)
        {
            if (Prefab != null)
            {
                Vector3 spawnPos = transform.position;
                Quaternion spawnRot = transform.rotation;
                for (int i = 0; i < Amount; i++)
                {
                    var r = Random.Range(0f, 360f) * Mathf.Deg2Rad;
                    var unitPos = new Vector3(Mathf.Cos(r), 0, Mathf.Sin(r));//单位圆坐标
                    // The square root spreads points evenly by area: a roll of 0.25 gives 0.5, so
                    // 500 units with Radius 1000.
                    unitPos = spawnPos + unitPos * Mathf.Sqrt(Random.Range(0f, 1f)) * Radius;
                    Instantiate(Prefab, unitPos, spawnRot, transform.parent);
                }
            }
        }
        DoIt = false;
    }
}
