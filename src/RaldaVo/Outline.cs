/*
 * Holds one mesh's outline data (segments, links between them and triangle indices) in a
 * serializable form, and uploads the segment and link arrays into slots of the shared
 * OutlineBufferManager. segmentPtr and linkPtr stay -1 until a successful LoadToGPU, which is what
 * isLoadedToGPU tests. References are counted only while the data is loaded, and the last Unref,
 * or OnDictionaryDestroy, frees both slots.
 */
using UnityEngine;
using System;

namespace RaldaVo
{
	[System.Serializable]
	public class Outline
	{
		//for json
		public Structs.OUTLINE_SEGMENT[] segments = null;
		public int segmentCount = 0;

		public int[] links = null;
		public int linkCount = 0;

		public int[] trigons = null;
		public int trigonCount = 0;

		public string timeStamp = "";

		/// <summary>
		/// Counts only Ref calls made while the data is loaded; reaching zero in Unref frees the
		/// GPU slots.
		/// </summary>
		int refCount = 0; // resolver or lips data

		int segmentPtr = -1;
		int linkPtr = -1;

		public Outline(Mesh m, int t, Structs.OUTLINE_SEGMENT[] s, int[] l, string ts)
		{
			trigons = m.triangles;
			// trigonCount comes from t, not from the length of the mesh's triangle array.
			trigonCount = t;
			timeStamp = ts;

			segments = s;
			links = l;
			segmentCount = segments.Length;
			linkCount = links.Length;
		}

		public bool isLoadedToGPU
		{
			get {
				return segmentPtr != -1 || linkPtr != -1;
			}
		}
		public int segmentBufferTop
		{
			get {
				return segmentPtr;
			}
		}
		public int linkBufferTop
		{
			get {
				return linkPtr;
			}
		}
		public void UnloadFromCPU()
		{
			// Clears an array only when its stored count still matches its length.
			if (links != null && linkCount == links.Length)
			{
				Array.Clear(links, 0, linkCount);
				links = null;
			}

			if (segments != null && segmentCount == segments.Length)
			{
				Array.Clear(segments, 0, segmentCount);
				segments = null;
			}
		}
		public void IndexCopied()
		{
		}
		
		public void LoadToGPU()
		{
			// リソースデータから読み込んだ場合は無効
			if (segments == null || links == null)
			{
				// After UnloadFromCPU the arrays are null, so loading is skipped.
				return;
			}

			OutlineBufferManager obm = OutlineBufferManager.GetInstance();
			int b = obm.AllocOutlineSegmentBuffer(segmentCount);
			int c = obm.AllocOutlineSegmentLinkBuffer(linkCount);

			bool suceeded = obm.SetOutlineSegmentBuffer(b, segments);
			bool suceeded2 =obm.SetOutlineSegmentLinkBuffer(c, links);
			// If either upload fails, both slots are released and the pointers stay -1, so the
			// outline still reads as not loaded.
			if (!suceeded || !suceeded2)
			{
				obm.ReleaseOutlineSegmentBuffer(b);
				obm.ReleaseOutlineSegmentLinkBuffer(c);
				return;
			}
			
			segmentPtr = b;
			linkPtr = c;
		}

		protected void UnloadFromGPU()
		{
			if (!isLoadedToGPU)
				return;

			OutlineBufferManager obm = OutlineBufferManager.GetInstanceIfExists();
			// If the manager no longer exists, the pointers are left unchanged.
			if(obm != null) {
				obm.ReleaseOutlineSegmentBuffer(segmentPtr);
				obm.ReleaseOutlineSegmentLinkBuffer(linkPtr);

				segmentPtr = -1;
				linkPtr = -1;
			}
		}

		/// <summary>
		/// Frees the slots regardless of refCount.
		/// </summary>
		public void OnDictionaryDestroy()
		{
			if (!isLoadedToGPU) {
				return;
			}

			OutlineBufferManager obm = OutlineBufferManager.GetInstanceIfExists();
			if (obm != null) {
				obm.ReleaseOutlineSegmentBuffer(segmentPtr);
				obm.ReleaseOutlineSegmentLinkBuffer(linkPtr);

				segmentPtr = -1;
				linkPtr = -1;
			}
		}

		public bool NeedReset(string ts)
		{
			// A different timestamp means the stored outline data must be rebuilt.
			return timeStamp != ts;
		}

		public void DebugPrint()
		{
			Debug.LogFormat("segments:{0}  links:{1}  trigons:{2}", segmentCount, linkCount, trigonCount);
		}

		public void Ref()
		{
			if (isLoadedToGPU)
			{
				refCount++;
			}
		}

		public void Unref()
		{
			if(isLoadedToGPU && refCount > 0)
			{
				refCount--;
				if(refCount == 0)
				{
					UnloadFromGPU();
				}
			}
		}
	}
}
