/*
 * Lists the save slots by reading the summary chunk of every .dat file in the savedata folder.
 * LoadStart clears old results and starts a thread that reads the first 4 KB of each file, sorted
 * by path, and records either the SUMM chunk's JSON or an error message. Once the thread has
 * ended, Update parses each JSON into a SavedataSummary, calls OnSummaryLoad with the file path,
 * fills Summaries and clears InProcess. Summaries is complete only once InProcess is false again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.IO;
using UnityEngine;

namespace BRIMELIN
{
	public class SummaryLoader : MonoBehaviour
	{
		/// <summary>
		/// Per-file result handed from the worker thread to Update; json is empty when success is
		/// false.
		/// </summary>
		private class LoadedSummary
		{
			public string fileName;
			public string json;
			public bool success;
			public string errorMessage;
		}
		
		private Thread thread;
		private bool inProcess = false;
		private string saveFileDirectory;
		
		private List<LoadedSummary> loadedSummaries = new List<LoadedSummary>();
		private List<SavedataSummary> summaries = new List<SavedataSummary>();
		
		public List<SavedataSummary> Summaries
		{
			get { return summaries; }
		}
		
		public bool InProcess
		{
			get { return inProcess; }
		}

		public void LoadStart()
		{
			if(inProcess)
			{
				return;
			}
			
			// Clearing here empties Summaries as soon as a new load starts.
			summaries.Clear();
			loadedSummaries.Clear();
			saveFileDirectory = GetSavedataDirectory();
			
			inProcess = true;
			thread = new Thread(DoLoadSummary);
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
				thread.Join();
				thread = null;
				
				foreach(LoadedSummary loadedSummary in loadedSummaries)
				{
					if(loadedSummary.success)
					{
						SavedataSummary summary = LoadSummary(loadedSummary.json);
						// A null parse result is logged, and that file is left out of Summaries.
						if(summary != null)
						{
							summary.OnSummaryLoad(loadedSummary.fileName);
							summaries.Add(summary);
						}
						else
						{
							Debug.Log("SummaryJsonError " + loadedSummary.fileName);
						}
					}
					else
					{
						Debug.Log("SummaryLoadError  " + loadedSummary.fileName + " " + loadedSummary.errorMessage);
					}
				}
				
				loadedSummaries.Clear();
				
				inProcess = false;
			}
		}
		
		private void OnDestroy()
		{
			if(thread != null)
			{
				thread.Join();
				thread = null;
			}
		}
		
		private void DoLoadSummary()
		{
			// One 4 KB buffer is reused for every file, and the SUMM chunk has to fit in it, since
			// DataChunk.Read sees only these bytes.
			byte[] readBinary = new byte[1024 * 4];
			
			string[] filePaths = Directory.GetFiles(saveFileDirectory, "*.dat");
			// Sorting puts the slots in file name order, so save0001.dat comes before
			// save0002.dat.
			Array.Sort(filePaths);
			
			foreach(string filePath in filePaths)
			{
				LoadedSummary summary = LoadSummary(readBinary, filePath);
				loadedSummaries.Add(summary);
			}
		}
		
		private LoadedSummary LoadSummary(byte[] buff, string path)
		{
			LoadedSummary ret = new LoadedSummary();
			ret.fileName = path;
			
			// Any read or chunk error is caught per file, so one bad file does not stop the rest.
			try
			{
				ReadBinaryFromFile(buff, path, buff.Length);
				using(MemoryStream memoryStream = new MemoryStream(buff))
				{
					using(BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
					{
						DataChunk.ReadResult chunk = DataChunk.Read(binaryReader, "SUMM");
						ret.json = Encoding.UTF8.GetString(chunk.data, 0, chunk.size);
						ret.success = true;
						ret.errorMessage = string.Empty;
						return ret;
					}
				}
			}
			catch(Exception e)
			{
				ret.json = string.Empty;
				ret.success = false;
				ret.errorMessage = e.Message;
				return ret;
			}
		}
		
		private SavedataSummary LoadSummary(string json)
		{
			return Savedata.FromJson<SavedataSummary>(json);
		}
		
		protected virtual string GetSavedataDirectory()
		{
			// The same folder that SaveThread writes to.
			return Path.GetFullPath(Application.dataPath + "/../savedata/");
		}
		
		private void ReadBinaryFromFile(byte[] buff, string path, int Length)
		{
			FileInfo fi = new FileInfo(path);
			using(FileStream fileStream = fi.OpenRead())
			{
				fileStream.Read(buff, 0, Length);
			}
		}
	}
	
}
