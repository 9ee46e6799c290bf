/*
 * Creates inactive copies of the placement prefabs at start, grouped under a new empty object
 * named after the root, and hands them out by their index in placements.
 */
using System.Collections.Generic;
using UnityEngine;

//背包
//给attack用
public class Bag : MonoBehaviour
{
    //放置物体的位置
    //默认先放杯子和炸弹
    [SerializeField]
    private GameObject[] placements;

    [HideInInspector]
    public List<GameObject> obj;

    void Start()
    {
        GameObject empty = new GameObject(transform.root.name + "Bag");//生成空物体放置生成出来的物体
        obj = new List<GameObject>();
        foreach (GameObject g in placements)
        {
            GameObject o = Instantiate(g);
            o.transform.parent = empty.transform;
            o.SetActive(false);         //使用时打开 
            obj.Add(o);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }


    public GameObject GetItem(int index)
    {
        // The item stays in obj, so the same index returns the same object each time.
        GameObject temp = obj[index];
        temp.SetActive(true);
        return temp;
    }

    public void SetItem(GameObject obj)
    {
        // This reparents the object to the bag and hides it but doesn't add it to obj.
        obj.transform.parent = transform;
        obj.SetActive(false);
    }
}
