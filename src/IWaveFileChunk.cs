namespace BRIMELIN
{
	/// <summary>
	/// WAVファイル(RIFF)のチャンク
	/// </summary>
	public interface IWaveFileChunk
	{
		string Id { get; }
		int PayloadSize { get; }
	}
}
