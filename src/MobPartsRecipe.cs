/*
 * Holds the per-mob choices MobPartsSetter reads at Start. Every value defaults to -1, which makes
 * MobPartsSetter pick at random; any other value fixes a part, a texture or a color. MobSpawner
 * copies this component onto the mob it spawns.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class MobPartsRecipe : MonoBehaviour
	{
		/// <summary>
		/// In the Index fields, a negative value other than -1, such as -2, keeps none of that
		/// part's variants. In the texture Type fields and the two color fields, a value below -1
		/// removes the textured mesh.
		/// </summary>
		public int outerwearIndex = -1;
		public int pantsIndex = -1;
		public int shoesIndex = -1;
		public int earIndex = -1;
		public int hairIndex = -1;
		public int noseIndex = -1;
		public int beardIndex = -1;
		public int headOptionIndex = -1;
		public int hairColor = -1;
		public int skinColor = -1;
		public int beltType = -1;
		public int eriType = -1;
		public int eyeType = -1;
		public int mouthType = -1;
		public int faceOtherType = -1;
		public int outerType = -1;
		public int pantsType = -1;
		public int shoesType = -1;
		public int wristBandType = -1;
		public int scaleType = -1;
	}
}
