// Stand-in for the iTween animation library (not to be had here): only DrawPath, as gizmo lines.
using UnityEngine;

public static class iTween
{
    public static void DrawPath(Transform[] path)
    {
        Transform last = null;
        foreach (Transform t in path)
        {
            if (t == null) continue;
            if (last != null) Gizmos.DrawLine(last.position, t.position);
            last = t;
        }
    }
}
