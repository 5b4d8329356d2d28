/*
 * Moves any object tagged "Player" that enters this trigger to exitPoint's position, leaving its
 * rotation unchanged.
 */
using UnityEngine;

namespace BRIMELIN {
/// <summary>
/// ポータル
/// </summary>
public class Portal : MonoBehaviour
{
	[SerializeField]
	Transform exitPoint;

	void OnTriggerEnter(Collider other)
	{
		var obj = other.gameObject;
		if (obj.tag == "Player")
		{
			obj.transform.position = exitPoint.position;
		}
	}
}
}
