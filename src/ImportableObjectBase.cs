/*
 * Asset with an import key and a localized name, which GetLocalizedName looks up on every call.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class ImportableObjectBase : SaveableReferenceScriptableObject
	{
		public LocalizedTextReference localizedName;
		public string importName;

		public string GetLocalizedName()
		{
			return LocalizedTextRepository.Find(localizedName);
		}
	}
}
