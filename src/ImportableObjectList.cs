/*
 * Serialized asset list. MakeDictionary builds a new dictionary keyed by importName, skipping null
 * entries, and later duplicates win.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN
{
	public class ImportableObjectList<T> : ImportableObjectListBase where T : ImportableObjectBase
	{
		[ImportableObjectReference]
		public List<T> list = new List<T>();

		public ImportableObjectDictionary<T> MakeDictionary()
		{
			var dict = new ImportableObjectDictionary<T>();
			foreach (T element in list)
			{
				if (element == null)
				{
					continue;
				}

				dict.Add(element);
			}
			return dict;
		}
	}
}
