/*
 * Writes a save file under SavefileService's directory, only on the Windows editor and player; on
 * other platforms it logs a warning and writes nothing.
 */
using System.IO;
using UnityEngine;

namespace BRIMELIN
{
public static class SavefileWriter
{
	
	public static void NotificationWriteStart()
	{
	}
	
	public static void NotificationWriteEnd()
	{
	}
	
	
	public static void Write(string fileName, byte[] data)
	{
		string fullPath = SavefileService.GetFullPath(fileName);
		
		switch(Application.platform)
		{
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.WindowsPlayer:
			WriteSystemIO(fullPath, data);
			break;
		
		default:
			Debug.LogWarning("SavefileWriter: platform Not Support.");
			break;
		}
	}
	
	private static void WriteSystemIO(string fullPath, byte[] data)
	{
		string dirName = Path.GetDirectoryName(fullPath);
		
		if(! Directory.Exists(fullPath))
		{
			// The parent directory is created before the file; CreateDirectory does nothing if it
			// already exists.
			Directory.CreateDirectory(dirName);
		}
		
		FileInfo fi = new FileInfo(fullPath);
		// FileInfo.Create truncates and overwrites an existing file.
		using(FileStream fileStream = fi.Create())
		{
			fileStream.Write(data, 0, data.Length);
		}
	}
	
}

}
