// Stand-in for the Unity engine (UnityEngine.TextAsset): text or bytes held by an asset object.
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] data;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			data = Encoding.UTF8.GetBytes(text ?? "");
		}

		/// <summary>Host side (not Unity API): an asset holding a file's bytes, named after the file.</summary>
		public static TextAsset FromFile(string path)
		{
			TextAsset asset = new TextAsset();
			asset.data = File.ReadAllBytes(path);
			asset.name = Path.GetFileNameWithoutExtension(path);
			return asset;
		}

		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}

		public byte[] bytes { get { return (byte[])data.Clone(); } }

		public override string ToString() { return text; }
	}
}
