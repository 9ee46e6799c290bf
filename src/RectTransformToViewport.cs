using UnityEngine;
using UnityEngine.UI;

public static class RectTransformToViewport
{
    public static Rect Convert(RectTransform rectTransform, Camera camera)
    {
        // GetWorldCorners orders corners bottom-left, top-left, top-right, bottom-right.
        Vector3[] corners = new Vector3[4];//RectTransform的四个世界坐标
        rectTransform.GetWorldCorners(corners);
        Vector3 min = camera.WorldToViewportPoint(corners[0]);
        Vector3 max = camera.WorldToViewportPoint(corners[1]);
        Vector3 min2 = camera.WorldToViewportPoint(corners[2]);
        Vector3 max2 = camera.WorldToViewportPoint(corners[3]);
        float x = Mathf.Clamp01(min.x);
        float y = Mathf.Clamp01(min.y);
        // The top-right corner is clamped to 0..1 as well, so width and height cover only the
        // part of the rect inside the view.
        float width = Mathf.Clamp01(min2.x) - x;
        float height = Mathf.Clamp01(min2.y) - y;

        Rect rect = new Rect();
        rect.x = x;
        rect.y = y;
        rect.width = width;
        rect.height = height;
        return rect;
    }
}
