/*
 * ImportExcelPath returns the serialized path, or the asset's own name when that path is null or
 * empty.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class ImportableObjectListBase : SaveableReferenceScriptableObject
	{
		public LocalizedTextPath textPath;

		[SerializeField]
		private string importExcelPath;
		public string ImportExcelPath
		{
			get
			{
				if (!string.IsNullOrEmpty(importExcelPath))
				{
					return importExcelPath;
				}

				return name;
			}
		}
	}
}
