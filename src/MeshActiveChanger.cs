/*
 * Turns skinned meshes under one root on and off by GameObject name and remembers their starting
 * active states so they can be restored. SetupMeshActives has to run first, since every other
 * method reads the renderer array it fills.
 */
using UnityEngine;

namespace BRIMELIN
{

	public class MeshActiveChanger
	{
		Renderer[] meshRenderers;
		bool[] meshDefaultActives;

		public void SetupMeshActives(GameObject rootObj)
		{
			// The true argument includes renderers on inactive objects, so hidden alternatives can
			// be turned on later.
			meshRenderers = rootObj.GetComponentsInChildren<SkinnedMeshRenderer>(true);

			if(meshRenderers != null && meshRenderers.Length > 0)
			{
				meshDefaultActives = new bool[ meshRenderers.Length ];
				for(int i = 0; i < meshRenderers.Length; ++i)
				{
					meshDefaultActives[i] = meshRenderers[i].gameObject.activeSelf;
				}
			}
		}

		public void ResetMeshActives()
		{
			for(int i = 0; i < meshRenderers.Length; ++i)
			{
				// A renderer destroyed since setup compares equal to null in Unity and is skipped.
				if(meshRenderers[i] == null ) continue;
				meshRenderers[i].gameObject.SetActive( meshDefaultActives[i] );
			}
		}

		public void ChangeMesh(string meshName)
		{
			string meshTag = string.Empty;

			// Only the first renderer with this name is shown, and its tag picks the group. Every
			// other renderer with that same tag is then hidden, so meshes sharing a tag act as
			// mutually exclusive choices.
			foreach(var renderer in meshRenderers)
			{
				if(renderer.name == meshName)
				{
					renderer.gameObject.SetActive(true);
					meshTag = renderer.tag;
					break;
				}
			}
				
			foreach(var renderer in meshRenderers)
			{
				if(renderer.name != meshName)
				{
					if(renderer.tag == meshTag)
					{
						renderer.gameObject.SetActive(false);
					}
				}
			}
		}

		public void SetVisibleMesh(string meshName, bool visible)
		{
			foreach(var renderer in meshRenderers)
			{
				if(renderer.name == meshName)
				{
					renderer.gameObject.SetActive(visible);
					break;
				}
			}
		}

	}

}
