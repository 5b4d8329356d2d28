/*
 * Declares a component type with no members.
 */
namespace BRIMELIN {
using UnityEngine;

public class FaceAnimation : MonoBehaviour
{
}

}
