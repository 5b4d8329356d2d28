/*
 * Reads and writes whole files in a mounted save-data area through the nn.fs API, mounting it on
 * first use for the preselected user account. Every public method calls Mount first, and the
 * static mounted, accountInitialized and userId fields make the account lookup and the mount
 * happen once per process. Write replaces a file by deleting, creating, opening, writing, closing
 * and committing it. The Read overloads and Exists treat path-not-found as a normal answer and
 * pass any other failing Result to abortUnlessSuccess rather than returning it.
 */
using UnityEngine;
using nn;
using nn.account;
using nn.fs;

namespace BRIMELIN
{
public static class FsSavedata
{
	private static readonly string mountName = "save";

	/// <summary>
	/// Yields "save:", the mount name followed by a colon.
	/// </summary>
	public static string dataPath { get { return string.Format("{0}:", mountName); } }
	
	private static bool mounted = false;
	private static bool accountInitialized = false;
	private static Uid userId;
	
	/// <summary>
	/// The account is set up only on the first call and userId stays cached for later mounts; once
	/// mounted is set, repeat calls return at once.
	/// </summary>
	public static void Mount()
	{
		if(mounted)
		{
			return;
		}
		
		if(!accountInitialized)
		{
			nn.account.Account.Initialize();
			UserHandle userHandle = new UserHandle();
			nn.account.Account.OpenPreselectedUser(ref userHandle);
			nn.account.Account.GetUserId(ref userId, userHandle);
			
			accountInitialized = true;
		}
		
		SaveData.Mount(mountName, userId).abortUnlessSuccess();
		mounted = true;
	}
	
	public static void Write(string filePath, byte[] data)
	{
		{
			Mount();
			
			int writeSize = data.Length;
			FileHandle handle = new FileHandle();
			
			// A missing file is not an error here, so the first save to a new path goes straight
			// on to Create.
			Result result = File.Delete(filePath);
			if(result != FileSystem.ResultPathNotFound)
			{
				result.abortUnlessSuccess();
			}
			
			// The file is created at exactly data.Length bytes before the single write at offset 0
			// fills it.
			result = File.Create(filePath, writeSize);
			result.abortUnlessSuccess();
			
			result = File.Open(ref handle, filePath, OpenFileMode.Write);
			result.abortUnlessSuccess();
			
			result = File.Write(handle, 0, data, data.LongLength, WriteOption.Flush);
			result.abortUnlessSuccess();
			
			File.Close(handle);
			
			// The commit comes after the handle is closed, as the last step of every write.
			result = SaveData.Commit(mountName);
			result.abortUnlessSuccess();
		}
	}
	
	public static byte[] Read(string filePath)
	{
		{
			Mount();
			
			// GetEntryType serves only as an existence check; the entry type it fills in is not
			// examined afterwards.
			EntryType entry = EntryType.Directory;
			Result result = FileSystem.GetEntryType(ref entry, filePath);
			if(result == FileSystem.ResultPathNotFound)
			{
				// Null means the file does not exist; other failures never come back as a return
				// value.
				return null;
			}
			result.abortUnlessSuccess();
			
			FileHandle handle = new FileHandle();
			result = File.Open(ref handle, filePath, OpenFileMode.Read);
			result.abortUnlessSuccess();
			
			long size = 0;
			result = File.GetSize(ref size, handle);
			result.abortUnlessSuccess();
			
			byte[] result_data = new byte[size];
			result = File.Read(handle, 0, result_data, size);
			result.abortUnlessSuccess();
			
			File.Close(handle);
			
			return result_data;
		}
	}
	
	public static bool Read(byte[] buff, string filePath, int size)
	{
		{
			Mount();
			
			EntryType entry = EntryType.Directory;
			Result result = FileSystem.GetEntryType(ref entry, filePath);
			if(result == FileSystem.ResultPathNotFound)
			{
				return false;
			}
			result.abortUnlessSuccess();
			
			FileHandle handle = new FileHandle();
			result = File.Open(ref handle, filePath, OpenFileMode.Read);
			result.abortUnlessSuccess();
			
			long fileSize = 0;
			result = File.GetSize(ref fileSize, handle);
			result.abortUnlessSuccess();
			
			// At most size bytes are read: for example, size 4096 and a 1000-byte file reads 1000
			// bytes, leaves the rest of buff untouched and still returns true.
			long readSize = size;
			if(fileSize < readSize)
			{
				readSize = fileSize;
			}
			
			result = File.Read(handle, 0, buff, readSize);
			result.abortUnlessSuccess();
			
			File.Close(handle);
			
			return true;
		}
	}
	
	public static bool Exists(string path)
	{
		{
			Mount();
			
			EntryType entry = EntryType.Directory;
			Result result = FileSystem.GetEntryType(ref entry, path);
			if(result == FileSystem.ResultPathNotFound)
			{
				return false;
			}
			result.abortUnlessSuccess();
			
			return true;
		}
	}
}

}
