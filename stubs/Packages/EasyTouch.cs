// Stand-in for Easy Touch's on-screen joystick: ETCInput.GetAxis hands on to the engine stand-in's Input axes,
// which the host feeds. Not the package's code.
public static class ETCInput
{
    public static float GetAxis(string axisName) => UnityEngine.Input.GetAxis(axisName);
}
