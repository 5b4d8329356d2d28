/*
 * Small helpers for arrays, lists and components: null-or-empty checks, taking the head of a list,
 * and copying field values between components by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// 拡張メソッド
	/// </summary>
	public static class Extensions
	{
		public static bool IsNullOrEmpty<T>(this T[] array)
		{
			return array == null || array.Length == 0;
		}

		public static bool IsNullOrEmpty<T>(this IList<T> list)
		{
			return list == null || list.Count == 0;
		}

		/// <summary>
		/// 先頭の要素を取り除いて返す
		/// </summary>
		public static T Dequeue<T>(this List<T> list)
		{
			// An empty list throws ArgumentOutOfRangeException here, and RemoveAt(0) shifts every
			// remaining element.
			T first = list[0];
			list.RemoveAt(0);
			return first;
		}

		/// <summary>
		/// originalのインスペクタの値(public、SerializeFieldのフィールド)をtargetに写す
		/// includeNonSerializedならシリアライズされないフィールドも写す。
		/// </summary>
		public static T CopyComponent<T>(this T target, T original, bool includeNonSerialized = false)
			where T : Component
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

			// Walks from original's runtime type up its base types, stopping before MonoBehaviour
			// or Component, so engine-side fields are not copied.
			for (Type type = original.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
			{
				// Levels that target does not share are skipped, so target may be a base type of
				// original.
				if (!type.IsInstanceOfType(target))
				{
					continue;
				}
				foreach (FieldInfo field in type.GetFields(flags))
				{
					// Public fields without NonSerialized, or any field marked SerializeField,
					// count as inspector values.
					bool serialized = (field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute), false)) || field.IsDefined(typeof(SerializeField), true);
					if (serialized || includeNonSerialized)
					{
						field.SetValue(target, field.GetValue(original));
					}
				}
			}
			return target;
		}

	}
}
