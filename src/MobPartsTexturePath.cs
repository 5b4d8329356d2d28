/*
 * Holds a list of asset folders plus, for each of the sixteen part categories that MobPartsParam
 * keeps a texture list for, a name filter string and an integer count. MobPartsParam requires this
 * component on the same GameObject.
 */
using UnityEngine;

namespace BRIMELIN
{

	public class MobPartsTexturePath : MonoBehaviour
	{
		/// <summary>
		/// The single default entry is a path inside the project's Assets folder.
		/// </summary>
		public string[] searchInFolders = {"Assets/BRIMELIN/Characters/Models/MobTextures"};

		public string hairTextureFilter = "Mob01_Hair";
		public string beardTextureFilter = "Mob01_Beard";
		public string headOptionTextureFilter = "Mob01_HeadOption";
		/// <summary>
		/// bodyTextureFilter and faceTextureFilter share one default value; every other category
		/// has its own.
		/// </summary>
		public string bodyTextureFilter = "Mob01_Head";
		public string faceTextureFilter = "Mob01_Head";
		public string earTextureFilter = "Mob01_Ear";
		public string noseTextureFilter = "Mob01_Nose";
		public string beltTextureFilter = "Mob01_Belt";
		public string eriTextureFilter = "Mob01_Eri";
		public string eyeTextureFilter = "Mob01_Eye";
		public string mouthTextureFilter = "Mob01_Mouth";
		public string faceOtherTextureFilter = "Mob01_Other";
		public string outerTextureFilter = "Mob01_Outerwear";
		public string pantsTextureFilter = "Mob01_Pants";
		public string shoesTextureFilter = "Mob01_Shoes";
		public string wristBandTextureFilter = "Mob01_WristBand";

		public int hairTextureTypeNum = 3;
		public int beardTextureTypeNum = 4;
		public int headOptionTextureTypeNum = 8;
		public int bodyTextureTypeNum = 4;
		public int faceTextureTypeNum = 4;
		public int earTextureTypeNum = 6;
		public int noseTextureTypeNum = 7;
		/// <summary>
		/// Four categories default to -1 instead of a positive count: belt, eye, mouth and face
		/// other.
		/// </summary>
		public int beltTextureTypeNum = -1;
		public int eriTextureTypeNum = 4;
		public int eyeTextureTypeNum = -1;
		public int mouthTextureTypeNum = -1;
		public int faceOtherTextureTypeNum = -1;
		public int outerTextureTypeNum = 3;
		public int pantsTextureTypeNum = 3;
		public int shoesTextureTypeNum = 2;
		public int wristBandTextureTypeNum = 4;
	}

}
