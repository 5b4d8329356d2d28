using UnityEngine;

namespace BRIMELIN
{
	public class ImportableObjectReferenceAttribute : PropertyAttribute
	{
	}
}
