/*
 * Declares an empty component marked to run in edit mode; it has no fields or logic.
 */
using UnityEngine;
using RaldaVo;

[ExecuteInEditMode]
public class LocalShaderController2 : MonoBehaviour {

}
