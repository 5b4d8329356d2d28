/*
 * In debug builds, shows a text overlay with memory usage, the FPS from the CalculateFPS component
 * on this object, and the build information. Outside debug builds it destroys its parent object at
 * once. The text is rebuilt every frame while it is visible, and the debug toggle shows or hides
 * it.
 */
namespace BRIMELIN {

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;

using System.Text;

public class BuildInformationDrawer : MonoBehaviour
{
	[SerializeField]
	Text	text;

	void Awake()
	{
		if( !Debug.isDebugBuild )
		{
			// Destroys the parent, not just this component, so the drawer must sit under its own
			// container.
			Destroy( this.transform.parent.gameObject );
			return;
		}
	}

	void Start()
	{
		this.text.enabled		= true;

		this.buildInformation	= BuildInformation.Instance;
		if( this.buildInformation	!= null )
		{
			this.buildInfoText	= string.Format(
									"{0} {1} {2} {3}",
									this.buildInformation.date,
									this.buildInformation.buildNumber,
									this.buildInformation.branchName,
									this.buildInformation.revision
									);
		}
		else
		{
			this.buildInfoText	= "BuildInformation not find";
		}

		this.calculateFPS	= this.GetComponent<CalculateFPS>();
		this.UpdateText();
		return;
	}

	void Update()
	{
		if( DebugInputHelper.ToggleDebugText() )
		{
			this.text.enabled	= !this.text.enabled;
		}
		this.UpdateText();
	}

	void UpdateText()
	{
		if( !this.text.enabled )
		{
			return;
		}

		// Clears the reused builder instead of allocating a new string each frame.
		this.stringBuilder.Length	= 0;
		if( Debug.isDebugBuild )
		{
			var	monoUsed	= (float)Profiler.GetMonoUsedSize();
			var	monoheap	= (float)Profiler.GetMonoHeapSize();
			var	totalUsed	= (float)Profiler.GetTotalAllocatedMemory();
			var	totalheap	= (float)Profiler.GetTotalReservedMemory();
			// Example: 50 MB of mono memory used out of a 100 MB heap prints "50.0 / 100.0 MB
			// (50.0%)".
			this.stringBuilder.AppendFormat(
								"mono: {0:f1} / {1:f1} MB ({2:f1}%)\ntotal: {3:f1} / {4:f1} MB ({5:f1}%)\n",
								monoUsed / (1024*1024),
								monoheap / (1024*1024),
								monoUsed / monoheap * 100,
								totalUsed / (1024*1024),
								totalheap / (1024*1024),
								totalUsed / totalheap * 100 );
		}

		// Needs a CalculateFPS component on the same GameObject, fetched in Start.
		this.stringBuilder.AppendFormat( "{0} FPS\n", this.calculateFPS.Current );
		this.stringBuilder.Append( this.buildInfoText  );
		this.text.text			= this.stringBuilder.ToString();
	}

	BuildInformation	buildInformation;
	CalculateFPS		calculateFPS;
	string				buildInfoText = string.Empty;
	StringBuilder		stringBuilder = new StringBuilder();
}

}
