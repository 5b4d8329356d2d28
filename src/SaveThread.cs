/*
 * Writes a save file on a background thread while a MonoBehaviour polls for completion. StartSave
 * turns the game state and its summary into JSON on the calling thread. DoGameSave then encodes
 * both, packs them as a SUMM chunk followed by a compressed GAME chunk, and writes the bytes.
 * Update joins the finished thread and clears InProcess.
 */
using System.Threading;
using System.Text;
using System.IO;
using UnityEngine;

namespace BRIMELIN
{
public class SaveThread : MonoBehaviour
{
	private Thread thread;
	private bool inProcess = false;
	private string gameDataJson;
	private string summaryJson;
	private string saveFilePath;
	
	public bool InProcess
	{
		get { return inProcess; }
	}

	public void StartSave(int saveFileNo)
	{
		// A request made while a save is running is dropped, not queued.
		if(inProcess)
		{
			return;
		}
		
		saveFilePath = SaveFileNoToPath(saveFileNo);
		// Both strings are built before the thread starts, so the thread works only on this
		// snapshot of the state.
		gameDataJson = Savedata.ToJson(SaveTestRoot.Instance);
		summaryJson = SaveTestRoot.Instance.MakeSummary();
		
		inProcess = true;
		thread = new Thread(DoGameSave);
		thread.Start();
	}
	
	protected void Start()
	{
	}
	
	protected void Update()
	{
		if(!inProcess)
		{
			return;
		}
		
		if(!thread.IsAlive)
		{
			// InProcess stays true until the first Update after the thread ends.
			thread.Join();
			thread = null;
			
			inProcess = false;
		}
	}
	
	private void OnDestroy()
	{
		if(thread != null)
		{
			// Blocks until a running save finishes, so destroying the component does not cut a
			// write short.
			thread.Join();
			thread = null;
		}
	}
	
	private void DoGameSave()
	{
		byte[] gameDataBinary = Encoding.UTF8.GetBytes(gameDataJson);
		byte[] summaryBinary = Encoding.UTF8.GetBytes(summaryJson);
		
		using(MemoryStream memoryStream = new MemoryStream())
		{
			using(BinaryWriter binaryWriter = new BinaryWriter(memoryStream, Encoding.UTF8))
			{
				// The summary goes first and uncompressed, because SummaryLoader reads only the
				// start of each file to find it.
				DataChunk.WriteChunk(binaryWriter, "SUMM", 0, summaryBinary, DataChunk.Option.None, DataChunk.HashType.None);
				DataChunk.WriteChunk(binaryWriter, "GAME", 0, gameDataBinary, DataChunk.Option.Compress, DataChunk.HashType.None);
			}
			
			WriteBinaryToFile(saveFilePath, memoryStream.ToArray());
		}
	}
	
	private string SaveFileNoToPath(int fileNo)
	{
		// For example, 7 gives save0007.dat in a savedata folder beside the data path.
		return Application.dataPath + string.Format("/../savedata/save{0:0000}.dat", fileNo);
	}
	
	private void WriteBinaryToFile(string path, byte[] data)
	{
		FileInfo fi = new FileInfo(path);
		using(FileStream fileStream = fi.Create())
		{
			fileStream.Write(data, 0, data.Length);
		}
	}

}

}
