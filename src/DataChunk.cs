/*
 * Writes and reads self-describing chunks in a save stream. WriteChunk compresses and then
 * encrypts the payload, hashes the stored bytes and writes the header. Read walks forward from the
 * reader's current position, skipping other chunks, then verifies the hash, undoes the transforms
 * in reverse order and checks the restored length. Skipped chunks are consumed, so a chunk lying
 * before the current position is not found, and running off the end throws EndOfStreamException.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace BRIMELIN
{
	/// <summary>
	/// セーブファイルのチャンク形式
	/// 
	/// 1チャンク = ヘッダ + ハッシュ + 格納データ
	///   fourCC(4byte ASCII) / version(int) / option(int) / hashType(int)
	///   / 元データサイズ(int) / 格納データサイズ(int) / ハッシュ(MD5なら16byte) / 格納データ
	/// 格納データは元データを Compress(Deflate) → Encrypt(AES, 先頭16byteがIV) の順に変換したもの。
	/// ハッシュは格納データに対して取るので、ファイル上のどのbyteが壊れても読み込み時に検出できる。
	/// チャンクは続けて書かれ、Readは指定のfourCCが見つかるまで他のチャンクを読み飛ばす。
	/// </summary>
	public static class DataChunk
	{
		/// <summary>
		/// The flags combine: Compress | Encrypt (3) applies both, and None stores the data as is.
		/// </summary>
		[Flags]
		public enum Option
		{
			None		= 0,
			Compress	= 1 << 0,
			Encrypt		= 1 << 1,
		}

		public enum HashType
		{
			None,
			MD5,
		}

		public class ReadResult
		{
			public byte[] data;
			public int size;
			public int version;
		}

		private const int FourCCLength = 4;
		private const int MD5Length = 16;
		private const int IVLength = 16;

		// 暗号化キー(セーブデータの改変防止用)
		private static readonly byte[] EncryptKey = MD5.HashData(Encoding.ASCII.GetBytes("BRIMELIN.DataChunk.Savedata"));

		/// <summary>
		/// The fourCC is checked after compression and encryption but before the first write, so a
		/// bad tag throws without leaving a partial chunk.
		/// </summary>
		public static void WriteChunk(BinaryWriter writer, string fourCC, int version, byte[] data, Option option, HashType hashType)
		{
			byte[] stored = data;
			if ((option & Option.Compress) != 0)
			{
				stored = Compress(stored);
			}
			if ((option & Option.Encrypt) != 0)
			{
				stored = Encrypt(stored);
			}

			writer.Write(ToFourCCBytes(fourCC));
			writer.Write(version);
			writer.Write((int)option);
			writer.Write((int)hashType);
			writer.Write(data.Length);
			writer.Write(stored.Length);
			// With HashType.None this writes zero bytes, so no hash field is present.
			writer.Write(ComputeHash(hashType, stored));
			writer.Write(stored);
		}

		public static ReadResult Read(BinaryReader reader, string fourCC)
		{
			byte[] target = ToFourCCBytes(fourCC);

			while (true)
			{
				byte[] id = ReadBytes(reader, FourCCLength);
				int version = reader.ReadInt32();
				Option option = (Option)reader.ReadInt32();
				HashType hashType = (HashType)reader.ReadInt32();
				int size = reader.ReadInt32();
				int storedSize = reader.ReadInt32();
				// This is checked before any skip, because a negative size or an unknown hash type
				// would misalign or break the skip below.
				if (size < 0 || storedSize < 0 || !Enum.IsDefined(typeof(HashType), hashType))
				{
					throw new InvalidDataException("DataChunk: broken chunk header.");
				}

				if (!id.AsSpan().SequenceEqual(target))
				{
					// 別のチャンクは読み飛ばす
					ReadBytes(reader, HashLength(hashType) + storedSize);
					continue;
				}

				byte[] hash = ReadBytes(reader, HashLength(hashType));
				byte[] stored = ReadBytes(reader, storedSize);
				// The hash is verified on the stored bytes before decrypting, so corrupt data
				// fails here rather than inside AES or Deflate.
				if (!hash.AsSpan().SequenceEqual(ComputeHash(hashType, stored)))
				{
					throw new SavedataHashNotMatchException("DataChunk: hash not match. " + fourCC);
				}

				byte[] data = stored;
				// Decryption comes before decompression, the reverse of the write order.
				if ((option & Option.Encrypt) != 0)
				{
					data = Decrypt(data);
				}
				if ((option & Option.Compress) != 0)
				{
					data = Decompress(data, size);
				}
				// Without compression, the stored or decrypted bytes must already have the
				// recorded length.
				if (data.Length != size)
				{
					throw new InvalidDataException("DataChunk: size not match. " + fourCC);
				}

				ReadResult result = new ReadResult();
				result.data = data;
				result.size = size;
				result.version = version;
				return result;
			}
		}

		private static byte[] ToFourCCBytes(string fourCC)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(fourCC);
			if (bytes.Length != FourCCLength)
			{
				throw new ArgumentException("DataChunk: fourCC must be 4 characters. " + fourCC);
			}
			return bytes;
		}

		private static byte[] ReadBytes(BinaryReader reader, int count)
		{
			byte[] bytes = reader.ReadBytes(count);
			if (bytes.Length != count)
			{
				throw new EndOfStreamException("DataChunk: unexpected end of data.");
			}
			return bytes;
		}

		private static int HashLength(HashType hashType)
		{
			return (hashType == HashType.MD5) ? MD5Length : 0;
		}

		private static byte[] ComputeHash(HashType hashType, byte[] data)
		{
			if (hashType == HashType.MD5)
			{
				return MD5.HashData(data);
			}
			// An empty hash; comparing two empty arrays passes, so unhashed chunks always verify.
			return new byte[0];
		}

		private static byte[] Compress(byte[] data)
		{
			using (MemoryStream output = new MemoryStream())
			{
				// leaveOpen keeps output alive when the deflate stream is disposed; that dispose
				// flushes the last block, so ToArray must come after it.
				using (DeflateStream deflate = new DeflateStream(output, CompressionLevel.Optimal, true))
				{
					deflate.Write(data, 0, data.Length);
				}
				return output.ToArray();
			}
		}

		private static byte[] Decompress(byte[] data, int size)
		{
			using (MemoryStream input = new MemoryStream(data))
			using (DeflateStream deflate = new DeflateStream(input, CompressionMode.Decompress))
			using (MemoryStream output = new MemoryStream(size))
			{
				deflate.CopyTo(output);
				return output.ToArray();
			}
		}

		private static byte[] Encrypt(byte[] data)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = EncryptKey;
				// A fresh random IV is made on each write, so equal data encrypts differently.
				// With the default PKCS7 padding, 20 bytes become 32 bytes of cipher and 48 stored
				// bytes with the IV in front.
				aes.GenerateIV();
				byte[] cipher = aes.EncryptCbc(data, aes.IV);

				byte[] result = new byte[IVLength + cipher.Length];
				Buffer.BlockCopy(aes.IV, 0, result, 0, IVLength);
				Buffer.BlockCopy(cipher, 0, result, IVLength, cipher.Length);
				return result;
			}
		}

		private static byte[] Decrypt(byte[] data)
		{
			if (data.Length < IVLength)
			{
				throw new InvalidDataException("DataChunk: broken encrypted data.");
			}
			using (Aes aes = Aes.Create())
			{
				aes.Key = EncryptKey;
				byte[] iv = new byte[IVLength];
				Buffer.BlockCopy(data, 0, iv, 0, IVLength);
				// The first 16 bytes are the IV, and only the rest is decrypted.
				return aes.DecryptCbc(new ReadOnlySpan<byte>(data, IVLength, data.Length - IVLength), iv);
			}
		}
	}
}
