// Stand-in for the Final IK package: LookAtIK and AimIK components whose solvers hold a target, and the
// FBIKBoxing demo component. Nothing bends a model here. Written from the scripts' calls; not the package's code.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    [Serializable] public class IKSolverLookAt { public Transform target; public float IKPositionWeight = 1; }
    [Serializable] public class IKSolverAim { public Transform target; public float IKPositionWeight = 1; }
    public class LookAtIK : MonoBehaviour { public IKSolverLookAt solver = new IKSolverLookAt(); }
    public class AimIK : MonoBehaviour { public IKSolverAim solver = new IKSolverAim(); }
}

namespace RootMotion.Demos
{
    public class FBIKBoxing : MonoBehaviour { public Transform target; }
}
