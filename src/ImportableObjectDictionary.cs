/*
 * Maps importName to asset. Add skips null or unnamed assets, and a later asset with the same name
 * replaces the earlier one. Find returns null for unknown names.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN
{
	public class ImportableObjectDictionary<T> where T : ImportableObjectBase
	{
		Dictionary<string, T> dictionary = new Dictionary<string, T>();

		public void Add(T importableObject)
		{
			if (importableObject == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(importableObject.importName))
			{
				return;
			}

			dictionary[importableObject.importName] = importableObject;
		}

		public T Find(string importName)
		{
			T element = null;
			dictionary.TryGetValue(importName, out element);

			return element;
		}
	}
}
