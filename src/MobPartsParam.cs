/*
 * Holds the data MobPartsSetter reads to dress a mob: a texture list for each part category, the
 * body scale choices, and the names of the transforms that hold each part or mesh.
 * RequireComponent keeps a MobPartsTexturePath on the same GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN
{
	[RequireComponent(typeof(MobPartsTexturePath))]
	public class MobPartsParam : MonoBehaviour
	{
	
		[System.Serializable]
		public class TextureList
		{		
			public List<Texture> List = new List<Texture>();

			public TextureList( List<Texture> list)
			{
				List = list;
			}
		}

		/// <summary>
		/// MobPartsSetter draws a value from 0 to kNum minus one and uses it directly as a texture
		/// index, so kNormal picks element 0 of a texture list and kWhite picks element 3.
		/// </summary>
		public enum SkinColor
		{
			kNormal = 0,
			kBlack,
			kGreen,
			kWhite,
			kNum
		}
		public enum HairColor
		{
			kNormal = 0,
			kBlack,
			kBright,
			kWhite,
			kNum
		}

		/// <summary>
		/// The outer list is indexed by the chosen part variant (the child index SelectParts
		/// returns, or 0 for single meshes such as body and face). The inner list is indexed by
		/// texture.
		/// </summary>
		public List<TextureList> hairTextures;
		public List<TextureList> beardTextures;
		public List<TextureList> headOptionTextures;
		public List<TextureList> bodyTextures;
		public List<TextureList> faceTextures;
		public List<TextureList> earTextures;
		public List<TextureList> noseTextures;
		public List<TextureList> beltTextures;
		public List<TextureList> eriTextures;
		public List<TextureList> eyeTextures;
		public List<TextureList> mouthTextures;
		public List<TextureList> faceOtherTextures;
		public List<TextureList> outerTextures;
		public List<TextureList> pantsTextures;
		public List<TextureList> shoesTextures;
		public List<TextureList> wristBandTextures;

		/// <summary>
		/// One entry is used as a uniform local scale; with these defaults, a pick of 1 gives 1.3
		/// on all three axes.
		/// </summary>
		public List<float> scales = new List<float> { 1.15f, 1.3f, 1.45f };

		/// <summary>
		/// Names ending in RootName point at transforms whose children are the variants of one
		/// part; the other names point at single meshes.
		/// </summary>
		public string outerwearRootName = "Outerwear";
		public string pantsRootName = "Pants";
		public string shoesRootName = "Shoes";
		public string earRootName = "Ear";
		public string hairRootName = "Hair";
		public string noseRootName = "Nose";
		public string beardRootName = "Beard";
		public string headOptionRootName = "HeadOption";
		public string bodyName = "Skin";
		public string faceName = "Face";
		public string eyeName = "Eye";
		public string faceOtherName = "Face_Other";
		public string mouthName = "Mouth";
		public string beltName = "Belt";
		public string wristBandName = "WristBand";
		public string eriName = "Eri";

	}

}
