/*
 * Parses the loop list of a WAV sampler chunk once, in the constructor, keeping only each loop's
 * start and end.
 */
using System.Collections.Generic;
using System.IO;

namespace BRIMELIN
{
	/// <summary>
	/// WAVファイルのサンプラーチャンク(「smpl」、ループ情報を持つ)
	/// 9つの32bit値(最後から2番目がループ数)に続いてループが24byteずつ並ぶ。
	/// </summary>
	public class SamplerChunk : IWaveFileChunk
	{
		public const string Id = "smpl";
		string IWaveFileChunk.Id { get { return Id; } }

		public class SampleLoop
		{
			public int Start { get; private set; }	// ループ開始(サンプル位置)
			public int End { get; private set; }	// ループ終了(サンプル位置)

			public SampleLoop(int start, int end)
			{
				Start = start;
				End = end;
			}
		}

		private List<SampleLoop> sampleLoops = new List<SampleLoop>();

		public SamplerChunk(byte[] payload)
		{
			// PayloadSize is the whole payload, including any bytes after the listed loops.
			PayloadSize = payload.Length;

			using (var stream = new MemoryStream(payload))
			using (var reader = new BinaryReader(stream))
			{
				// Manufacturer, Product, SamplePeriod, MIDIUnityNote, MIDIPitchFraction, SMPTEFormat, SMPTEOffset
				reader.ReadBytes(4 * 7);
				// The count is taken from the data: a 60-byte payload holds the 36 header bytes
				// and one loop. A count above what the bytes hold makes ReadInt32 throw
				// EndOfStreamException out of the constructor.
				int loopCount = reader.ReadInt32();
				reader.ReadInt32();	// SamplerData(サイズ)

				for (int i = 0; i < loopCount; ++i)
				{
					reader.ReadInt32();	// CuePointID
					reader.ReadInt32();	// Type
					int start = reader.ReadInt32();
					int end = reader.ReadInt32();
					reader.ReadInt32();	// Fraction
					reader.ReadInt32();	// PlayCount
					sampleLoops.Add(new SampleLoop(start, end));
				}
			}
		}

		public int PayloadSize { get; private set; }

		public IEnumerable<SampleLoop> SampleLoops
		{
			get { return sampleLoops; }
		}
	}
}
