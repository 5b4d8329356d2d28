/*
 * Gives a turn-circle center: the object's local position raised by a random height between
 * spawnRangeMinY and spawnRangeMaxY.
 */
using UnityEngine;
using BRIMELIN;

namespace BRIMELIN {

public class SpawnAreaUminekoParam : MonoBehaviour
{
	[SerializeField] private float spawnRangeMinY = 5.0f;
	[SerializeField] private float spawnRangeMaxY = 10.0f;

	public Vector3 CalcTurnCenterPos()
	{
		var pos = transform.localPosition;
		pos.y += UnityEngine.Random.Range(spawnRangeMinY,spawnRangeMaxY);

		return pos;
	}
}

} // BRIMELIN
