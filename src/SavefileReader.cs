/*
 * Reads save files from the directory given by SavefileService, only on the Windows editor and
 * player; other platforms log a warning and get null or false. Paths come from GetFullPath, so
 * SavefileService.Initialize has to run first, or the bare fileName is used as the path.
 */
using System.IO;
using UnityEngine;

namespace BRIMELIN
{
public static class SavefileReader
{
	public static byte[] Read(string fileName)
	{
		string fullPath = SavefileService.GetFullPath(fileName);
		
		switch(Application.platform)
		{
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.WindowsPlayer:
			return ReadSystemIO(fullPath);
		
		default:
			Debug.LogWarning("SavefileReader: platform Not Support.");
			break;
		}
		
		return null;
	}
	
	public static bool Read(byte[] buff, string fileName, int size)
	{
		string fullPath = SavefileService.GetFullPath(fileName);
		
		switch(Application.platform)
		{
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.WindowsPlayer:
			return ReadSystemIO(buff, fullPath, size);
		
		default:
			Debug.LogWarning("SavefileReader: platform Not Support.");
			break;
		}
		
		return false;
	}


	private static bool ReadSystemIO(byte[] buff, string fullPath, int size)
	{
		FileInfo fi = new FileInfo(fullPath);
		
		// The read size is the smaller of size and the file length: size 4096 on a 100-byte file
		// reads 100 bytes.
		long readSize = size;
		if(fi.Length < readSize)
		{
			readSize = fi.Length;
		}
		
		using(FileStream fileStream = fi.OpenRead())
		{
			fileStream.Read(buff, 0, (int)readSize);
		}
		
		return true;
	}
	
	private static byte[] ReadSystemIO(string fullPath)
	{
		byte[] result;
		
		FileInfo fi = new FileInfo(fullPath);
		using(FileStream fileStream = fi.OpenRead())
		{
			// The whole file is read into a buffer of exactly its length.
			result = new byte[ fi.Length ];
			fileStream.Read(result, 0, (int)fi.Length);
		}
		
		return result;
	}
}

}
