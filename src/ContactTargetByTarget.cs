/*
 * Finds the nearest collider among those touching this trigger. OnTriggerStay gathers colliders,
 * filtered by checkTag when tags are set. Every checkTime seconds FixedUpdate runs Check, which
 * sets lookObject to the closest one and empties the list for the next period.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContactTargetByTarget : MonoBehaviour
{
    public float checkTime = 1f;

    [HideInInspector]
    public GameObject lookObject;
    public string[] checkTag;

    private float staCheckTime;
    private float staGetTime;
    private List<Collider> colliderList;


    void Start()
    {
        colliderList = new List<Collider>();
        staCheckTime = Time.time;
        staGetTime = staCheckTime;
    }

    void FixedUpdate()
    {
        float time = Time.time;

        if (time - staCheckTime >= checkTime)
        {
            staCheckTime = time;
            Check();
        }

    }

    public void CleanTemp()
    {
        colliderList.Clear();
    }

    public void Check()
    {
        // lookObject is cleared first, so it stays null when nothing was gathered in the period.
        lookObject = null;
        // Destroyed colliders compare equal to null in Unity, so they are removed. Walking
        // backward keeps the remaining indices valid.
        for (int i = colliderList.Count - 1; i >= 0; i--)
        {
            if (colliderList[i] == null)
                colliderList.RemoveAt(i);
        }

        if (colliderList.Count > 0)
        {
            Collider temp = colliderList[0];
            if (temp == null)
                return;
            float distance = (transform.position - temp.transform.position).magnitude;//先转存一个，便于比较距离

            lookObject = temp.gameObject;
            Debug.Log(lookObject.tag);
            for (int i = 1; i < colliderList.Count; i++)
            {
                temp = colliderList[i];

                float nowDistance = (transform.position - temp.transform.position).magnitude;
                // The strict comparison keeps the earlier entry on a tie. A collider added on
                // several physics steps appears more than once, but each copy gives the same
                // distance.
                if (distance > nowDistance)
                {
                    distance = nowDistance;
                    lookObject = temp.gameObject;
                }
            }
            colliderList.Clear();
        }
    }


    private void OnTriggerStay(Collider collider)
    {
        float now = Time.time;
        staGetTime = now;
        //获得所有checkTime时间内的碰撞
        //在用户指定检查类型的情况下
        if (checkTag != null && checkTag.Length > 0)
        {
            // With tags set, only matching colliders are kept; a null or empty array keeps every collider.
            for (int i = 0; i < checkTag.Length; i++)
            {
                if (checkTag[i] == collider.tag)
                {
                    colliderList.Add(collider);
                    return;
                }
            }
        }
        else
        {
            colliderList.Add(collider);
        }
    }
}
