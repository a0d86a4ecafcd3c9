using UnityEngine;

/// <summary>
/// Marks drawn at world points (seen only in the editor's scene view).
/// </summary>
public static class DebugUtils
{
    public static void DrawPlus(Vector3 p, Color color, float size)
    {
        float h = size / 2f;
        Debug.DrawLine(p + Vector3.left * h, p + Vector3.right * h, color);
        Debug.DrawLine(p + Vector3.down * h, p + Vector3.up * h, color);
    }

    public static void DrawX(Vector3 p, Color color, float size)
    {
        float h = size / 2f;
        Debug.DrawLine(p + new Vector3(-h, -h), p + new Vector3(h, h), color);
        Debug.DrawLine(p + new Vector3(-h, h), p + new Vector3(h, -h), color);
    }
}
