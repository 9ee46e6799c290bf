/*
 * Draws a guide line along the navmesh route from this object to `target` and hides itself once
 * within minShowDis. The agent is stopped at Start, so it never moves; it only recomputes the path
 * each frame. Update then copies the path's corners into the LineRenderer.
 */
using UnityEngine;
using UnityEngine.AI;

public class NewPlayerTips : MonoBehaviour
{
    NavMeshAgent meshAgent;
    LineRenderer lineRenderer;
    public Transform target;
    public float minShowDis = 0.1f;
    void Start()
    {
        meshAgent = GetComponent<NavMeshAgent>();
        lineRenderer = GetComponent<LineRenderer>();
        meshAgent.isStopped = true;
    }
    void Update()
    {
        meshAgent.SetDestination(target.position);
        if (!meshAgent.pathPending && meshAgent.remainingDistance < minShowDis)
        {
            lineRenderer.positionCount = 0;
            // Deactivating stops Update, so the line stays hidden until the object is activated
            // again.
            gameObject.SetActive(false);
        }
        else
        {
            Vector3[] corners = meshAgent.path.corners; //取得路径拐点
            lineRenderer.positionCount = corners.Length; 
            for (int i = 0; i < corners.Length; i++)
            {
                lineRenderer.SetPosition(i, corners[i]);
            }
        }



    }
}
