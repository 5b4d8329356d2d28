/*
 * Points the inherited summary loading at SavefileService's save folder. It calls Initialize
 * before reading savedataDirectory, and creates that folder when it does not exist yet.
 */
using System.IO;

namespace BRIMELIN
{
	/// <summary>
	/// セーブ一覧用の概要(SUMMチャンク)を読み込むスレッド
	/// 処理はSummaryLoaderのもので、読み込む場所だけゲームのセーブフォルダ(SavefileService)にする。
	/// </summary>
	public class GameSummaryLoadThread : SummaryLoader
	{
		protected override string GetSavedataDirectory()
		{
			SavefileService.Initialize();

			// まだ一度もセーブしていなければフォルダが無いので作っておく(空の一覧になる)
			string directory = SavefileService.savedataDirectory;
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
			return directory;
		}
	}
}
