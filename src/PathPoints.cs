/*
 * Draws the path through the assigned transforms in the editor, with a red sphere on each non-null
 * point.
 */
using UnityEngine;

public class PathPoints : MonoBehaviour
{
	public Transform[] path;

	private void OnDrawGizmos()
	{
		if (path != null && path.Length > 0)
		{
			iTween.DrawPath(path);
			Gizmos.color = Color.red;
			for (int i = 0; i < path.Length; i++)
			{
				if (path[i] != null)
				{
					Gizmos.DrawSphere(path[i].position, 0.2f);
				}
			}
		}
	}
}
