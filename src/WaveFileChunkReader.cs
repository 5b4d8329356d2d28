/*
 * Reads RIFF-style chunks from a binary stream and uses them to decide whether a WAV file on disk
 * carries sampler data. Read dispatches on the four-character ID to either RiffChunk or
 * SamplerChunk, and RiffChunk reads its own sub-chunks back through Read. IsLoopWaveFile loads the
 * whole file into memory and walks that tree.
 */
using System.IO;
using System.Linq;
using System.Text;

namespace BRIMELIN
{
    public static class WaveFileChunkReader
    {
        public static IWaveFileChunk Read(BinaryReader reader)
        {
            var chunkID = Encoding.ASCII.GetString(reader.ReadBytes(4));
            // BinaryReader reads little-endian, which matches the RIFF size field. The payload is
            // consumed even for an unknown ID, so the next call starts at the following chunk.
            var chunkSize = reader.ReadInt32();
            var payload = reader.ReadBytes(chunkSize);

            switch (chunkID)
            {
                case RiffChunk.Id:
                    return new RiffChunk(payload);
                case SamplerChunk.Id:
                    return new SamplerChunk(payload);
            }
            // Any ID other than the two known ones yields null.
            return null;
        }

        public static bool IsLoopWaveFile(string fullPath)
        {
            FileInfo fileInfo = new FileInfo(fullPath);
            if (fileInfo == null)
            {
                UnityEngine.Debug.Log("fileInfo is null");
                return false;
            }

            byte[] bs;
            //FileStreamを作成
            using (FileStream fileStream = fileInfo.OpenRead())
            {
                //ファイル内容全てを、バイト型配列に読み込む
                bs = new byte[fileInfo.Length];
                fileStream.Read(bs, 0, (int)fileInfo.Length);
            }

            using (var stream = new MemoryStream(bs))
            using (var reader = new BinaryReader(stream, Encoding.UTF8))
            {
                // The file's top-level chunk must be RIFF; anything else returns false.
                RiffChunk riffChunk = Read(reader) as RiffChunk;
                if (riffChunk == null)
                {
                    return false;
                }
                var samplerChunk = riffChunk.Chunks.OfType<SamplerChunk>().FirstOrDefault();
                {
                    // True is returned only when a sampler chunk is present and its loop list
                    // holds at least one loop.
                    if (samplerChunk != null)
                    {
                        var loopChunk = samplerChunk.SampleLoops.FirstOrDefault();
                        if (loopChunk != null)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
