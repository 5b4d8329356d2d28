/*
 * Holds build metadata as an asset that is loaded lazily from Resources through Instance and
 * cached in a static field.
 */
namespace BRIMELIN {

using UnityEngine;

public class BuildInformation : ScriptableObject
{
	public static readonly string	resourcePath = "BRIMELIN/BuildInformation";
	/// <summary>
	/// Path of the same asset in the project; resourcePath is its part relative to the Resources
	/// folder, without the extension.
	/// </summary>
	public static readonly string	assetPath	 = "Assets/BRIMELIN/Resources/BRIMELIN/BuildInformation.asset";

	public static BuildInformation instance;
	public static BuildInformation Instance
	{
		get
		{
			if( instance == null )
			{
				// Resources.Load returns null when the asset is missing, so the load is retried on
				// each access.
				instance = Resources.Load<BuildInformation>( resourcePath );
			}
			return instance;
		}
	}

	public enum PublishRegion
	{
		None = 0,
		US,
		Europe,
		Japan,
		Asia
	}

	public string			branchName;
	public string			revision;
	public string			date;
	public string			buildNumber;
	public string			jobName;
	public PublishRegion	publishRegion = PublishRegion.US;
}

}
