/*
 * Parses a RIFF chunk payload. The first four bytes are a form type, read and discarded, and
 * sub-chunks are then read through WaveFileChunkReader until the payload is used up.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
namespace BRIMELIN
{
    public class RiffChunk : IWaveFileChunk
    {

        public const string Id = "RIFF";
        string IWaveFileChunk.Id { get { return Id; } }

        public RiffChunk(byte[] payload)
        {
            this.Chunks = new List<IWaveFileChunk>();

            using (var stream = new MemoryStream(payload))
            using (var reader = new BinaryReader(stream))
            {
                var type = Encoding.ASCII.GetString(reader.ReadBytes(4));
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    Chunks.Add(WaveFileChunkReader.Read(reader));
                }
            }
        }

        /// <summary>
        /// Size is rebuilt from the children: 4 type bytes plus an 8-byte header for each child.
        /// For example, children of 16 and 100 bytes give 4 + 24 + 108 = 136.
        /// </summary>
        public int PayloadSize { get { return 4 + Chunks.Select(c => 8 + c.PayloadSize).Sum(); } }
        public List<IWaveFileChunk> Chunks { get; private set; }
    }
}
