/*
 * Drives a NavMeshAgent through destinations chosen in one of two ways. Fixed mode walks a
 * waypoint list in order, turning back at the ends, or at random; random mode picks reachable
 * points sampled inside a box. Update waits until the agent has arrived or is stopped, lets a
 * timer run for the current waypoint's wait time or randomIntervalTime, then sets the next
 * destination. Most new destinations pass through CheckPathAccessibleState, whose result sets
 * `run` and the agent's stop flag. An unreachable point therefore halts the cycle until
 * ExecutionPath or ExecutionNextPath is called. SetFixedPath swaps the list and also leaves `run`
 * false.
 */
using UnityEngine;
using UnityEngine.AI;

//到达默认终点之后停止
public class NavMeshAI : MonoBehaviour
{
    [SerializeField]
    private Path[] fixedPath;
    /// <summary>
    /// With loopPath the walk turns around at either end instead of stopping there.
    /// </summary>
    public bool loopPath;//是否循环路径
    public bool randomFixed;//固定路径随机方向
    public RandomPath randomPath;
    public float randomIntervalTime;
    /// <summary>
    /// Seconds spent waiting at the current destination; reset to zero whenever a new destination
    /// is chosen.
    /// </summary>
    private float intervalTimer = 0;
    private Vector3 nextPos;

    private int indexPath = 0;
    public bool run = true;
    /// <summary>
    /// Direction through fixedPath: true walks toward higher indices, false back toward zero.
    /// </summary>
    private bool just = true;
    private bool noNextPath;
    private NavMeshAgent meshAgent;
    [System.Serializable]
    public class RandomPath
    {
        public bool use;
        /// <summary>
        /// Opposite corners of the sampling box. Only their x and z bound the chosen point; their y
        /// enters only the distance test.
        /// </summary>
        public Transform staArea;
        public Transform endArea;
        public string pathLayout;
        /// <summary>
        /// Samples within this distance of the agent are rejected, so each random move covers more
        /// than it.
        /// </summary>
        public float maxDistance;
    }
    [System.Serializable]
    public class Path
    {
        public Transform transform;
        /// <summary>
        /// Seconds to wait after arriving here before moving on.
        /// </summary>
        public float intervalTime;
    }

    void Start()
    {
        intervalTimer = 0;
        meshAgent = GetComponent<NavMeshAgent>();
        // Random mode takes precedence; the fixed list is used only when it has entries.
        if (randomPath.use)
            nextPos = GetNextRandomPath();
        else if (fixedPath.Length != 0)
        {
            indexPath = 0;
            nextPos = fixedPath[indexPath].transform.position;
        }

        // In random mode the first destination is sent only when fixedPath is also non-empty.
        if (run && fixedPath.Length != 0)
        {
            meshAgent.SetDestination(nextPos);

        }
    }
    void Update()
    {
        if (run)
        {
            // A finished path (remaining distance within the stopping distance once no path is
            // pending) or a stopped agent both count as waiting, so the interval timer also runs
            // while an unreachable target has halted the agent.
            if ((!meshAgent.pathPending && meshAgent.remainingDistance <= meshAgent.stoppingDistance) || meshAgent.isStopped)
            {
                intervalTimer += Time.deltaTime;
                // The fixed branch below waits for the interval of the waypoint just reached, read
                // before indexPath changes.
                if (randomPath.use && intervalTimer >= randomIntervalTime)
                {
                    intervalTimer = 0;
                    nextPos = GetNextRandomPath();
                    meshAgent.SetDestination(nextPos);
                }
                else if (!randomPath.use && intervalTimer >= fixedPath[indexPath].intervalTime)
                {
                    intervalTimer = 0;
                    if (randomFixed)
                    {
                        // Redraws until the index differs from the current one. With a single
                        // waypoint, the loop exits after one draw, which can only be 0.
                        int last = indexPath;
                        do
                        {
                            indexPath = Random.Range(0, fixedPath.Length);
                        } while (last == indexPath && fixedPath.Length > 1);

                    }
                    else
                    {
                        NextFixedPath();
                    }
                    nextPos = fixedPath[indexPath].transform.position;
                    // An unreachable waypoint sets run to false here, so Update stops advancing
                    // until a public call resumes it.
                    CheckPathAccessibleState(nextPos);
                    meshAgent.SetDestination(nextPos);
                }
            }
        }


    }
    /// <summary>
    /// 执行移动
    /// </summary>
    public void ExecutionPath(int index)
    {
        Vector3 destPos = fixedPath[index].transform.position;
        // Resumes a cycle halted by SetFixedPath or by an unreachable point. indexPath is not
        // changed, so after arriving, Update continues from the previously current waypoint.
        run = true;
        intervalTimer = 0;
        CheckPathAccessibleState(destPos);
        meshAgent.SetDestination(destPos);
        // Mirrors the reachability result: the agent is stopped when the point cannot be reached.
        meshAgent.isStopped = !run;

    }
    /// <summary>
    /// 执行下一个移动节点
    /// </summary>
    public void ExecutionNextPath()
    {

        intervalTimer = 0;
        if (randomPath.use)
        {
            nextPos = GetNextRandomPath();

        }
        else
        {
            NextFixedPath();
            nextPos = fixedPath[indexPath].transform.position;

        }
        CheckPathAccessibleState(nextPos);
        meshAgent.SetDestination(nextPos);
    }
    /// <summary>
    /// 检查路径可到达状态
    /// </summary>
    void CheckPathAccessibleState(Vector3 pos)
    {
        // NavMesh.CalculatePath writes the route into the agent's path object and returns false
        // when no path can be built.
        if (!NavMesh.CalculatePath(transform.position, pos, NavMesh.AllAreas, meshAgent.path))
        {
            run = false;
            meshAgent.isStopped = true;

        }
        else
        {
            run = true;
            meshAgent.isStopped = false;
        }
    }
    /// <summary>
    /// 设置固定路径
    /// </summary>
    public void SetFixedPath(Path[] paths)
    {
        indexPath = 0;
        intervalTimer = 0;
        run = false;
        fixedPath = paths;
    }
    /// <summary>
    /// 获取下一个固定路径的位置
    /// </summary>
    void NextFixedPath()
    {
        // A single waypoint stays at index 0; without this return, a looping walk would step to
        // index -1.
        if (fixedPath.Length == 1)
            return;
        if (just)
        {
            // Example with four waypoints and loopPath: 0, 1, 2, 3, then the step to 4 turns
            // around to 2 and continues 1, 0. The step to -1 then turns around to 1.
            indexPath++;
            if (indexPath == fixedPath.Length)
            {
                if (loopPath)
                {
                    just = !just;
                    indexPath -= 2;
                }
                else
                {
                    // Without loopPath the index stays at the end, so each later call returns the
                    // same waypoint.
                    indexPath = fixedPath.Length - 1;
                    noNextPath = false;//已经最后一个
                    return;
                }

            }
        }
        else
        {
            indexPath--;
            if (indexPath == -1)
            {
                if (loopPath)
                {
                    just = !just;
                    indexPath += 2;
                }
                else
                {
                    indexPath = 0;
                    noNextPath = false;//已经最后一个
                    return;
                }
            }
        }
    }
    /// <summary>
    /// 返回X-Z平面的raycast世界坐标
    /// </summary>
    Vector3 RaycastPos(float x, float z)
    {
        // Casts straight down from height 9 over 10 units, so only surfaces between y 9 and y -1
        // are found; a miss returns the world origin.
        RaycastHit hit = new RaycastHit();
        Vector3 dir = new Vector3(x, 9, z);

        if (Physics.Raycast(dir, Vector3.down, out hit, 10))
        {
            Debug.Log(hit.collider.transform.position);
            return hit.point;
        }
        else
        {
            return Vector3.zero;
        }
    }
    /// <summary>
    /// 返回下一个随机路径
    /// </summary>
    Vector3 GetNextRandomPath()
    {
        Vector3 next;
        Vector3 us = transform.position;
        Vector3 min = randomPath.staArea.position;
        Vector3 max = randomPath.endArea.position;
        // Loops until a sample lies farther than maxDistance and is reachable; after 100 samples
        // without one it stays where it is.
        int tries = 0;
        while (true)
        {
            if (++tries > 100)
                return us;

            float x = Random.Range(min.x, max.x);
            float z = Random.Range(min.z, max.z);

            // The sampled y only affects this distance. The height of the returned point comes
            // from the raycast.
            float disW = (us - new Vector3(x, Random.Range(min.y, max.y), z)).magnitude;
            if (!(disW <= randomPath.maxDistance))
            {
                next = RaycastPos(x, z);
                // Reachability is checked from the agent's current position, and the route is
                // written into the agent; callers set the destination afterward.
                if (NavMesh.CalculatePath(transform.position, next, NavMesh.AllAreas, meshAgent.path))
                {
                    break;
                }
            }

        }
        return next;
    }
    public float GetCurrentPathInterval()
    {
        // Wait time of the current fixed waypoint.
        return fixedPath[indexPath].intervalTime;
    }
    /// <summary>
    /// 返回距离最远的节点
    /// </summary>
    public Path GetFarthestPath(Transform[] transforms)
    {
        Vector3 us = transform.position;
        // Linear scan: an empty array throws here, and on equal distances the earlier transform is
        // kept.
        Transform distanceFarthest = transforms[0];
        float disW = (us - distanceFarthest.position).magnitude;
        for (int i = 1; i < transforms.Length; i++)
        {
            Transform distanceTemp = transforms[i];
            float disTemp = (us - distanceTemp.position).magnitude;
            if (disTemp > disW)
            {
                disW = disTemp;
                distanceFarthest = distanceTemp;
            }
        }
        // The result has a zero wait, so a list built from it moves on as soon as the agent
        // arrives.
        Path path = new Path();
        path.transform = distanceFarthest;
        path.intervalTime = 0;
        return path;
    }
    /// <summary>
    /// 返回距离目标点最远的节点
    /// </summary>
    public Path GetFarthestPath(Transform[] transforms, Vector3 target)
    {
        // Same scan as the overload above, measured from the given point instead of from the
        // agent.
        Vector3 us = target;
        Transform distanceFarthest = transforms[0];
        float disW = (us - distanceFarthest.position).magnitude;
        for (int i = 1; i < transforms.Length; i++)
        {
            Transform distanceTemp = transforms[i];
            float disTemp = (us - distanceTemp.position).magnitude;
            if (disTemp > disW)
            {
                disW = disTemp;
                distanceFarthest = distanceTemp;
            }
        }
        Path path = new Path();
        path.transform = distanceFarthest;
        path.intervalTime = 0;
        return path;
    }
    public int GetFixedLength()
    {
        return fixedPath.Length;
    }

}
