using UnityEngine;

public static class LMath
{
    /// <summary>
    /// 获取转向目标角度，angle范围为(-180, 180] ，角度为负 表示顺时针，为正表示逆时针
    /// </summary>
    /// <param name="forNormal"> 当前朝向 </param>
    /// <param name="toNormal"> 到达朝向 </param>
    /// <param name="rotateNormal"> 绕着哪个方向旋转 </param>
    /// <returns></returns>
    public static float GetToTargetRotateAngle(Vector3 forNormal, Vector3 toNormal, Vector3 rotateNormal)
    {
        float angle = Vector3.Angle(forNormal, toNormal);
        Vector3 cross = Vector3.Cross(forNormal, toNormal);
        // Mathf.Sign returns 1 for 0, so parallel or opposite vectors give 0 or +180, never -180.
        return angle * Mathf.Sign(Vector3.Dot(cross, rotateNormal));
    }
}
