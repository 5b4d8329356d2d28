/*
 * Data asset for a mouthfeel that lists its adjacent mouthfeels. IsAdjacentMouthfeel checks
 * membership by equality.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(menuName = "BRIMELIN/Data/Mouthfeel")]
	public class Mouthfeel : ImportableObjectBase
	{
			public List<Mouthfeel> adjacentMouthfeels;

			public bool IsAdjacentMouthfeel(Mouthfeel mouthfeel)
			{
				return adjacentMouthfeels.Exists(x => x == mouthfeel);
			}
	}
}
