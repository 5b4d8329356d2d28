// Stand-in for the console SDK plugin (nn, nn.fs, nn.account): the save file system on System.IO under
// Application.persistentDataPath, one folder per mount name; account calls succeed.
using System;
using System.IO;
using UnityEngine;

namespace nn
{
	public struct Result
	{
		public int innerValue;

		public Result(int value)
		{
			innerValue = value;
		}

		public bool IsSuccess()
		{
			return innerValue == 0;
		}

		public void abortUnlessSuccess()
		{
			if (innerValue != 0)
			{
				throw new InvalidOperationException("nn.Result failure " + innerValue);
			}
		}

		public static bool operator ==(Result a, Result b)
		{
			return a.innerValue == b.innerValue;
		}

		public static bool operator !=(Result a, Result b)
		{
			return a.innerValue != b.innerValue;
		}

		public override bool Equals(object obj)
		{
			return obj is Result && ((Result)obj).innerValue == innerValue;
		}

		public override int GetHashCode()
		{
			return innerValue;
		}

		public override string ToString()
		{
			return "Result(" + innerValue + ")";
		}
	}
}

namespace nn.account
{
	public struct Uid
	{
		public ulong _data0;
		public ulong _data1;
	}

	public class UserHandle
	{
	}

	public static class Account
	{
		public static void Initialize()
		{
		}

		public static bool OpenPreselectedUser(ref UserHandle handle)
		{
			if (handle == null)
			{
				handle = new UserHandle();
			}
			return true;
		}

		public static nn.Result GetUserId(ref Uid uid, UserHandle handle)
		{
			// The id is fixed at 1 and 0 whatever handle is passed; the real account call returns
			// the id of the opened user.
			uid._data0 = 1;
			uid._data1 = 0;
			return new nn.Result(0);
		}
	}
}

namespace nn.fs
{
	public enum EntryType
	{
		Directory = 0,
		File = 1,
	}

	[Flags]
	public enum OpenFileMode
	{
		Read = 1,
		Write = 2,
		AllowAppend = 4,
	}

	public enum WriteOption
	{
		None = 0,
		Flush = 1,
	}

	public struct FileHandle
	{
		internal FileStream stream;
	}

	public static class FileSystem
	{
		public static readonly nn.Result ResultPathNotFound = new nn.Result(0x202);
		public static readonly nn.Result ResultPathAlreadyExists = new nn.Result(0x402);
		internal static readonly nn.Result Success = new nn.Result(0);
		internal static readonly nn.Result Failure = new nn.Result(1);

		// "mount:/dir/file" -> <persistentDataPath>/mount/dir/file
		internal static string ToHostPath(string path)
		{
			int colon = path.IndexOf(':');
			string mount = colon < 0 ? "" : path.Substring(0, colon);
			string rest = (colon < 0 ? path : path.Substring(colon + 1)).TrimStart('/', '\\');
			return Path.Combine(Application.persistentDataPath, mount, rest);
		}

		public static nn.Result GetEntryType(ref EntryType type, string path)
		{
			string host = ToHostPath(path);
			if (Directory.Exists(host))
			{
				type = EntryType.Directory;
				return Success;
			}
			if (System.IO.File.Exists(host))
			{
				type = EntryType.File;
				return Success;
			}
			return ResultPathNotFound;
		}
	}

	public static class SaveData
	{
		public static nn.Result Mount(string mountName, nn.account.Uid user)
		{
			// The user argument is ignored here, so every user shares one folder per mount name;
			// on the real system save data is kept per user account.
			Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, mountName));
			return FileSystem.Success;
		}

		public static nn.Result Commit(string mountName)
		{
			return FileSystem.Success;
		}
	}

	public static class File
	{
		public static nn.Result Create(string path, long size)
		{
			string host = FileSystem.ToHostPath(path);
			if (System.IO.File.Exists(host))
			{
				return FileSystem.ResultPathAlreadyExists;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(host));
			using (var stream = new FileStream(host, FileMode.CreateNew))
			{
				stream.SetLength(size);
			}
			return FileSystem.Success;
		}

		public static nn.Result Delete(string path)
		{
			string host = FileSystem.ToHostPath(path);
			if (!System.IO.File.Exists(host))
			{
				return FileSystem.ResultPathNotFound;
			}
			System.IO.File.Delete(host);
			return FileSystem.Success;
		}

		public static nn.Result Open(ref FileHandle handle, string path, OpenFileMode mode)
		{
			string host = FileSystem.ToHostPath(path);
			if (!System.IO.File.Exists(host))
			{
				return FileSystem.ResultPathNotFound;
			}
			var access = (mode & OpenFileMode.Write) != 0 ? FileAccess.ReadWrite : FileAccess.Read;
			handle.stream = new FileStream(host, FileMode.Open, access);
			return FileSystem.Success;
		}

		public static void Close(FileHandle handle)
		{
			if (handle.stream != null)
			{
				handle.stream.Dispose();
			}
		}

		public static nn.Result GetSize(ref long size, FileHandle handle)
		{
			if (handle.stream == null)
			{
				return FileSystem.Failure;
			}
			size = handle.stream.Length;
			return FileSystem.Success;
		}

		public static nn.Result Read(FileHandle handle, long offset, byte[] buffer, long size)
		{
			if (handle.stream == null)
			{
				return FileSystem.Failure;
			}
			handle.stream.Position = offset;
			int total = 0;
			int count = (int)Math.Min(size, buffer.LongLength);
			while (total < count)
			{
				int read = handle.stream.Read(buffer, total, count - total);
				if (read <= 0)
				{
					break;
				}
				total += read;
			}
			return FileSystem.Success;
		}

		public static nn.Result Write(FileHandle handle, long offset, byte[] data, long size, WriteOption option)
		{
			if (handle.stream == null || !handle.stream.CanWrite)
			{
				return FileSystem.Failure;
			}
			handle.stream.Position = offset;
			handle.stream.Write(data, 0, (int)size);
			if (option == WriteOption.Flush)
			{
				handle.stream.Flush();
			}
			return FileSystem.Success;
		}
	}
}
