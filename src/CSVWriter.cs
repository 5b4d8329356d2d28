/*
 * Writes the lines under Application.dataPath, adding .csv when the name has no extension and
 * creating missing folders; UTF8Encoding(false) writes no byte-order mark.
 */
using System.IO;
using System.Text;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// CSVファイルの書き出し(データ作成ツール用、Assetsフォルダに書く)
	/// </summary>
	public static class CSVWriter
	{
		public static void WriteCSV(string fileName, string[] lines)
		{
			if (string.IsNullOrEmpty(Path.GetExtension(fileName)))
			{
				fileName += ".csv";
			}
			string path = Path.Combine(Application.dataPath, fileName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, lines, new UTF8Encoding(false));
			Debug.Log("CSVWriter: " + path);
		}
	}
}
