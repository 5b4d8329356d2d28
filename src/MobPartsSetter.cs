/*
 * Builds a randomized mob look at Start. For each part group it keeps one child variant under the
 * group's root and destroys the rest, gives the kept mesh a texture through a material property
 * block, and finally sets a uniform scale. Choices come from the MobPartsRecipe where they are set
 * and are random where they are -1. Fixed rules tie the groups together, so the order matters:
 * colors come first, pants before shoes, nose before ear, beard and mouth, hair before beard and
 * head option, and outerwear before wrist band.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN
{
	[RequireComponent(typeof(MobPartsParam))]
	[RequireComponent(typeof(MobPartsRecipe))]
	public class MobPartsSetter : MonoBehaviour
	{
		/// <summary>
		/// These are compared with the chosen colors or child indices in Start's pairing rules, so
		/// each one follows the color enum order or the child order under its root.
		/// </summary>
		public int skinColorGreenIndex = 2;
		public int skinColorWhiteIndex = 3;
		public int nosePigIndex = 6;
		public int noseDogIndex = 0;
		public int nose02Index = 1;
		public int nose03Index = 2;
		public int earElfIndex = 2;
		public int earDogIndex = 1;
		public int earRabbitIndex = 4;
		public int headOption04Index = 2;
		public int beard02Index = 1;
		public int beard03Index = 2;
		public int beard04Index = 3;
		public int haerBerryShortIndex = 0;
		public int outerwear02Index = 1;
		public int pants01Index = 0;
		public int shoes01Index = 0;

		/// <summary>
		/// Shared by every instance. Because 0 is the unset value of a static int, only the first
		/// Awake looks up the property id.
		/// </summary>
		static int TextureNameId;

		MobPartsParam param;
		MobPartsRecipe recipe;

		void Awake()
		{
			if (TextureNameId == 0)
			{
				TextureNameId = Shader.PropertyToID("_MainTex");
			}
		}

		// Use this for initialization
		void Start()
		{
			param = GetComponent<MobPartsParam>();
			recipe = GetComponent<MobPartsRecipe>();

			var outerwearRoot = Utility.FindDeepChild(transform, param.outerwearRootName);
			var pantsRoot = Utility.FindDeepChild(transform, param.pantsRootName);
			var shoesRoot = Utility.FindDeepChild(transform, param.shoesRootName);
			var earRoot = Utility.FindDeepChild(transform, param.earRootName);
			var hairRoot = Utility.FindDeepChild(transform, param.hairRootName);
			var noseRoot = Utility.FindDeepChild(transform, param.noseRootName);
			var beardRoot = Utility.FindDeepChild(transform, param.beardRootName);
			var headOptionRoot = Utility.FindDeepChild(transform, param.headOptionRootName);

			// Each color is later passed straight through as the texture index: hair color for
			// hair, beard and head option, and skin color for nose, ear, body and face.
			var hairColor = recipe.hairColor;
			if (hairColor == -1)
			{
				// Random.Range with int arguments excludes the maximum, so this yields 0 to 3, the
				// four colors before kNum.
				hairColor = Random.Range(0, (int)MobPartsParam.HairColor.kNum);
			}

			var skinColor = recipe.skinColor;
			if (skinColor == -1)
			{
				skinColor = Random.Range(0, (int)MobPartsParam.SkinColor.kNum);
			}

			int index;
			var obj = SelectParts(outerwearRoot, recipe.outerwearIndex, out index);
			ChangeTexture(obj, param.outerTextures, index, recipe.outerType);
			// Saved because each later SelectParts call overwrites index; the wrist band rule
			// reads this value.
			int outerwearIndex = index;

			obj = SelectParts(pantsRoot, recipe.pantsIndex, out index);
			ChangeTexture(obj, param.pantsTextures, index, recipe.pantsType);
			int pantsIndex = index;

			//ザコはくつが仮なのでランダム生成
			if( recipe.shoesIndex == -1)
			{
				// Pants variant pants01Index forces shoe variant shoes01Index; any other pants
				// reroll until a different shoe comes up.
				var num = shoesRoot.childCount;
				var select = Random.Range(0, num);
				if( pantsIndex == pants01Index )
				{
					select = shoes01Index;
				}
				else
				{
					while( select == shoes01Index )
					{
						select = Random.Range(0, num);
					}
				}
				obj = SelectParts(shoesRoot, select, out index);
				ChangeTexture(obj, param.shoesTextures, index, recipe.shoesType);
			}
			else
			{
				obj = SelectParts(shoesRoot, recipe.shoesIndex, out index);
				ChangeTexture(obj, param.shoesTextures, index, recipe.shoesType);
			}

			if( recipe.noseIndex == -1)
			{
				var num = noseRoot.childCount;
				var select = Random.Range(0, num);
				// Green skin always gets the nose at nosePigIndex, and no other skin color can
				// draw it.
				if( skinColor == skinColorGreenIndex )
				{
					select = nosePigIndex;
				}
				else
				{
					while( select == nosePigIndex )
					{
						select = Random.Range(0, num);
					}
				}
				obj = SelectParts(noseRoot, select, out index);
				ChangeTexture(obj, param.noseTextures, index, skinColor);
			}
			else
			{
				obj = SelectParts(noseRoot, recipe.noseIndex, out index);
				ChangeTexture(obj, param.noseTextures, index, skinColor);
			}
			var noseIndex = index;

			//1:犬,2:エルフ,3:豚,8:リス,9:猫,4:ウサギ
			if( recipe.earIndex == -1)
			{
				var num = earRoot.childCount;
				var select = Random.Range(0, num);
				// Green or white skin forces the elf ear, and the dog nose gets dog or rabbit ears
				// at even odds. In every other case the draw repeats until none of those three
				// ears comes up.
				if( skinColor == skinColorGreenIndex || skinColor == skinColorWhiteIndex  )
				{
					select = earElfIndex;
				}
				else if( noseIndex == noseDogIndex )
				{
					select = (Random.Range(0, 2) == 0) ? earDogIndex : earRabbitIndex;
				}
				else
				{
					while( select == earElfIndex || select == earDogIndex || select == earRabbitIndex )
					{
						select = Random.Range(0, num);
					}
				}
				obj = SelectParts(earRoot, select, out index);
				ChangeTexture(obj, param.earTextures, index, skinColor);
			}
			else
			{
				obj = SelectParts(earRoot, recipe.earIndex, out index);
				ChangeTexture(obj, param.earTextures, index, skinColor);
			}

			obj = SelectParts(hairRoot, recipe.hairIndex, out index);
			ChangeTexture(obj, param.hairTextures, index, hairColor);
			int hairIndex = index;


			if( recipe.beardIndex == -1)
			{
				var num = beardRoot.childCount;
				var select = 0;
				while(true)
				{
					// Draws from -1 to num minus one, where -1 means no beard. beard02Index needs
					// the berry short hair, and beard03Index or beard04Index need nose02Index or
					// nose03Index; a draw that breaks a rule is redrawn.
					select = Random.Range(-1, num);
					if( select == beard02Index && hairIndex != haerBerryShortIndex ) continue;
					if( (select == beard03Index || select == beard04Index ) && (noseIndex != nose02Index && noseIndex != nose03Index)) continue;
					break;
				}
				// Passing -1 would make SelectParts pick at random, so no beard is passed as -2
				// instead. That destroys every child and returns null: with four beards, a draw of
				// -1 removes all four, and ChangeTexture then returns at once on the null part.
				if( select == -1 ){ select = -2; }
				obj = SelectParts(beardRoot, select, out index);
				ChangeTexture(obj, param.beardTextures, index, hairColor);
			}
			else
			{
				obj = SelectParts(beardRoot, recipe.beardIndex, out index);
				ChangeTexture(obj, param.beardTextures, index, hairColor);
			}


			if( recipe.headOptionIndex == -1 )
			{
				var num = headOptionRoot.childCount;
				var select = 0;
				while(true)
				{
					select = Random.Range(-1, num);
					// Same redraw rule as the beard: headOption04Index is allowed only with the
					// berry short hair.
					if( select == headOption04Index && hairIndex != haerBerryShortIndex ) continue;
					break;
				}
				if( select == -1 ){ select = -2; }
				obj = SelectParts(headOptionRoot, select, out index);
				ChangeTexture(obj, param.headOptionTextures, index, hairColor);
			}
			else
			{
				obj = SelectParts(headOptionRoot, recipe.headOptionIndex, out index);
				ChangeTexture(obj, param.headOptionTextures, index, hairColor);
			}


			//body
			index = 0;
			// Body, face and the single meshes below all use texture list 0; body and face take
			// the skin color as their texture index.
			obj = Utility.FindDeepChild(transform, param.bodyName);
			ChangeTexture(obj, param.bodyTextures, index, skinColor);

			obj = Utility.FindDeepChild(transform, param.faceName);
			ChangeTexture(obj, param.faceTextures, index, skinColor);

			obj = Utility.FindDeepChild(transform, param.beltName);
			if( recipe.beltType == -1 )
			{
				// A draw of -1 deletes the belt. With three belt textures there are four outcomes
				// (-1, 0, 1, 2), so each texture and no belt each come up one time in four.
				var select = Random.Range(-1, param.beltTextures[index].List.Count);
				if( select == -1 )
				{
					Destroy(obj.gameObject);
				}
				else
				{
					ChangeTexture(obj, param.beltTextures, index, select);
				}
			}
			else
			{
				ChangeTexture(obj, param.beltTextures, index, recipe.beltType);
			}

			obj = Utility.FindDeepChild(transform, param.eriName);
			if( recipe.eriType == -1 )
			{
				var select = Random.Range(-1, param.eriTextures[index].List.Count);
				if( select == -1 )
				{
					Destroy(obj.gameObject);
				}
				else
				{
					ChangeTexture(obj, param.eriTextures, index, select);
				}
			}
			else
			{
				ChangeTexture(obj, param.eriTextures, index, recipe.eriType);
			}

			obj = Utility.FindDeepChild(transform, param.eyeName);
			// An eyeType of -1 lets ChangeTexture pick any texture from list 0.
			ChangeTexture(obj, param.eyeTextures, index, recipe.eyeType);

			obj = Utility.FindDeepChild(transform, param.mouthName);
			// With the dog nose, the mouth mesh is always removed.
			if( noseIndex == noseDogIndex )
			{
				Destroy(obj.gameObject);
			}
			else
			{
				ChangeTexture(obj, param.mouthTextures, index, recipe.mouthType);
			}

			obj = Utility.FindDeepChild(transform, param.faceOtherName);
			if( recipe.faceOtherType == -1 )
			{
				var select = Random.Range(-1, param.faceOtherTextures[index].List.Count);
				if( select == -1 )
				{
					Destroy(obj.gameObject);
				}
				else
				{
					ChangeTexture(obj, param.faceOtherTextures, index, select);
				}
			}
			else
			{
				ChangeTexture(obj, param.faceOtherTextures, index, recipe.faceOtherType);
			}

			obj = Utility.FindDeepChild(transform, param.wristBandName);
			if( recipe.wristBandType == -1 )
			{
				// A random wrist band is kept only on outerwear variant outerwear02Index and only
				// when the draw is not -1; an explicit wristBandType keeps it on any outerwear.
				var select = Random.Range(-1, param.wristBandTextures[index].List.Count);
				//ザコは仮処理
				if( outerwearIndex != outerwear02Index || select == -1 )
				{
					Destroy(obj.gameObject);
				}
				else
				{
					ChangeTexture(obj, param.wristBandTextures, index, select);
				}
			}
			else
			{
				ChangeTexture(obj, param.wristBandTextures, index, recipe.wristBandType);
			}


			var scaleIndex = recipe.scaleType;
			if( recipe.scaleType == -1 )
			{
				var num = param.scales.Count;
				// Every scale entry has equal odds; an explicit scaleType indexes the list
				// directly.
				scaleIndex = Random.Range(0, num);


			}
			var s = param.scales[scaleIndex];
			transform.localScale = new Vector3(s, s, s);
		}

		/// <summary>
		/// Keeps one child of partsRoot and destroys all the others. -1 picks a random child, 0 or
		/// more keeps that child, and any value below -1 keeps none and returns null. The chosen
		/// value goes out through selectIndex for the texture lookup. Destroy only takes effect at
		/// the end of the frame, so GetChild still finds the kept child at its old index. Example:
		/// with three children and partsIdx 1, children 0 and 2 are destroyed and child 1 is
		/// returned.
		/// </summary>
		Transform SelectParts(Transform partsRoot, int partsIdx, out int selectIndex)
		{
			var num = partsRoot.childCount;
			var select = partsIdx;
			if( select == -1 )
			{
				select = Random.Range(0, num);
			}

			for (int i = 0; i < num; ++i)
			{
				if (i != select)
				{
					Destroy(partsRoot.GetChild(i).gameObject);
				}
			}
			selectIndex = select;
			if( select < 0 ) return null;
			return partsRoot.GetChild(select);
		}

		/// <summary>
		/// Sets the main texture of the part's renderer from textureList[listIndex]. A null part, a
		/// null list or a negative list index does nothing; a textureIdx below -1 destroys the
		/// part; -1 or an index past the end of the list picks at random. Example: a list of four
		/// textures with textureIdx 7 falls back to a random one of the four.
		/// </summary>
		void ChangeTexture(Transform parts, List<MobPartsParam.TextureList> textureList, int listIndex, int textureIdx )
		{
			if( parts == null) return;
			if( textureList == null || listIndex < 0 ) return;
			if( textureIdx < -1 )
			{
				Destroy( parts.gameObject );
				return;
			}
			var list = textureList[listIndex].List;
			var skinnedMeshRenderer = parts.GetComponent<Renderer>();
			var num = list.Count;

			var select = textureIdx;

			if( select == -1 || num <= select )
			{
				select = Random.Range(0, num);
			}

			// Reading the renderer's current block first keeps its other overrides. The block
			// changes only this renderer and leaves the shared material untouched.
			MaterialPropertyBlock block = new MaterialPropertyBlock();
			skinnedMeshRenderer.GetPropertyBlock(block);
			block.SetTexture(TextureNameId, list[select]);
			skinnedMeshRenderer.SetPropertyBlock(block);
		}
	}
}
