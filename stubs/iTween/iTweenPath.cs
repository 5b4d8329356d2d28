// Stand-in for the iTween path component (iTweenPath): named path nodes, kept relative to the object.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	public Vector3[] WorldPositions
	{
		get
		{
			var points = new Vector3[nodes.Count];
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = transform.TransformPoint(nodes[i]);
			}
			return points;
		}
	}
}
