// Stand-in for the Unity engine (UnityEngine.ResourceRequest, AssetBundleRequest, AssetBundleCreateRequest):
// asynchronous loads that are complete as soon as they are made.
namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		readonly Object m_Asset;

		internal ResourceRequest(Object asset)
		{
			m_Asset = asset;
			Finish();
		}

		public Object asset { get { return m_Asset; } }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		readonly Object[] m_Assets;

		internal AssetBundleRequest(Object[] assets)
		{
			m_Assets = assets;
			Finish();
		}

		public Object asset { get { return m_Assets.Length > 0 ? m_Assets[0] : null; } }
		public Object[] allAssets { get { return m_Assets; } }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		readonly AssetBundle m_Bundle;

		internal AssetBundleCreateRequest(AssetBundle bundle)
		{
			m_Bundle = bundle;
			Finish();
		}

		public AssetBundle assetBundle { get { return m_Bundle; } }
	}
}
