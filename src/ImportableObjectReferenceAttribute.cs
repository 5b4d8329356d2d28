/*
 * Property attribute for asset reference fields. It may carry a type, which is null when the
 * parameterless constructor is used.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class ImportableObjectReferenceAttribute : PropertyAttribute
	{
		public readonly System.Type type;
		public ImportableObjectReferenceAttribute() { }
		public ImportableObjectReferenceAttribute(System.Type type) { this.type = type; }
	}
}
