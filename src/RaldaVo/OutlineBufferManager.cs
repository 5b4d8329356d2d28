/*
 * Owns the GPU buffers of the outline renderer, made on first use and kept until ReleaseInstance.
 * Outlines upload their segments and segment links into ranges of two large buffers; every loaded
 * OutlineTag holds a slot (registerNo) in outlineTags; each frame the tags picked for drawing write
 * their common record (indexed by draw number) and reserve room for their triangles in the result
 * buffer, which the extraction pass writes and the outline pass reads. Update uploads the changed
 * CPU copies, binds the result buffer for writing and starts the next frame's reservations.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace RaldaVo
{
	public class OutlineBufferManager
	{
		private static OutlineBufferManager instance;

		/// <summary>
		/// Loaded tags by register number; null marks a free slot.
		/// </summary>
		public OutlineTag[] outlineTags = new OutlineTag[Constants.MAX_OUTLINE_TAG];

		private ComputeBufferManager<Structs.OUTLINE_SEGMENT> segmentBuffer;
		private ComputeBufferManager<int> linkBuffer;
		private ComputeBufferManager<Structs.OUTLINE_SEGMENT_COMMON> commonBuffer;
		private ComputeBuffer resultTrigonBuffer;
		private int resultTrigonTop;

		private OutlineBufferManager()
		{
			this.segmentBuffer = new ComputeBufferManager<Structs.OUTLINE_SEGMENT>(Constants.OUTLINE_SEGMENT_BUFFER_SIZE);
			this.linkBuffer = new ComputeBufferManager<int>(Constants.OUTLINE_SEGMENT_LINK_BUFFER_SIZE);
			this.commonBuffer = new ComputeBufferManager<Structs.OUTLINE_SEGMENT_COMMON>(Constants.MAX_DRAWABLE_OUTLINE_TAG);
			this.resultTrigonBuffer = new ComputeBuffer(Constants.RESULT_TRIGON_BUFFER_SIZE, Marshal.SizeOf(typeof(Structs.RESULT_TRIGON)));
		}

		public static OutlineBufferManager GetInstance()
		{
			if (instance == null)
			{
				instance = new OutlineBufferManager();
			}
			return instance;
		}

		public static OutlineBufferManager GetInstanceIfExists()
		{
			return instance;
		}

		public static void ReleaseInstance()
		{
			if (instance == null)
			{
				return;
			}
			instance.segmentBuffer.Dispose();
			instance.linkBuffer.Dispose();
			instance.commonBuffer.Dispose();
			instance.resultTrigonBuffer.Release();
			instance = null;
		}

		/// <returns>start of the range, or -1 when there is no room</returns>
		public int AllocOutlineSegmentBuffer(int count)
		{
			return this.segmentBuffer.Alloc(count);
		}

		public bool SetOutlineSegmentBuffer(int top, Structs.OUTLINE_SEGMENT[] segments)
		{
			return top >= 0 && this.segmentBuffer.CopyToCPUBuffer(top, segments);
		}

		public void ReleaseOutlineSegmentBuffer(int top)
		{
			this.segmentBuffer.Release(top);
		}

		public int AllocOutlineSegmentLinkBuffer(int count)
		{
			return this.linkBuffer.Alloc(count);
		}

		public bool SetOutlineSegmentLinkBuffer(int top, int[] links)
		{
			return top >= 0 && this.linkBuffer.CopyToCPUBuffer(top, links);
		}

		public void ReleaseOutlineSegmentLinkBuffer(int top)
		{
			this.linkBuffer.Release(top);
		}

		/// <summary>
		/// Registers a loaded tag; returns its register number, or -1 when all slots are taken.
		/// </summary>
		public int AllocOutlineSegmentCommonBuffer(OutlineTag tag)
		{
			for (int i = 0; i < this.outlineTags.Length; i++)
			{
				if (this.outlineTags[i] == null)
				{
					this.outlineTags[i] = tag;
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Writes the common record of the mesh drawn as number meshNo this frame.
		/// </summary>
		public void SetOutlineSegmentCommonBuffer(int meshNo, Structs.OUTLINE_SEGMENT_COMMON common)
		{
			this.commonBuffer.DirectCopyToCPUBuffer(meshNo, common);
		}

		public void ReleaseOutlineSegmentCommonBuffer(int registerNo)
		{
			if (0 <= registerNo && registerNo < this.outlineTags.Length)
			{
				this.outlineTags[registerNo] = null;
			}
		}

		/// <summary>
		/// Reserves room for a mesh's triangles in this frame's result buffer; -1 when it is full.
		/// </summary>
		public int AllocResultTrigonBuffer(int count)
		{
			if (count < 0 || this.resultTrigonTop + count > Constants.RESULT_TRIGON_BUFFER_SIZE)
			{
				return -1;
			}
			int top = this.resultTrigonTop;
			this.resultTrigonTop += count;
			return top;
		}

		/// <summary>
		/// Called once a frame after the reservations: uploads changes, binds the result buffer for
		/// the extraction pass and starts the next frame's reservations.
		/// </summary>
		public void Update()
		{
			this.Upload();
			Graphics.SetRandomWriteTarget(1, this.resultTrigonBuffer, true);
			this.resultTrigonTop = 0;
		}

		public void UnsetRandomWriteTarget()
		{
			Graphics.ClearRandomWriteTargets();
		}

		/// <summary>
		/// Makes the buffers visible to the outline shaders.
		/// </summary>
		public void SetGlobalBuffers()
		{
			this.Upload();
			Shader.SetGlobalBuffer(Constants.OutlineSegmentCommonBufferName, this.commonBuffer.computeBuffer);
			Shader.SetGlobalBuffer(Constants.OutlineSegmentBufferName, this.segmentBuffer.computeBuffer);
			Shader.SetGlobalBuffer(Constants.OutlineSegmentLinkBufferName, this.linkBuffer.computeBuffer);
			Shader.SetGlobalBuffer(Constants.ResultTrigonReadBufferName, this.resultTrigonBuffer);
		}

		private void Upload()
		{
			if (this.segmentBuffer.IsDirty()) { this.segmentBuffer.CopyToGPUBuffer(); }
			if (this.linkBuffer.IsDirty()) { this.linkBuffer.CopyToGPUBuffer(); }
			if (this.commonBuffer.IsDirty()) { this.commonBuffer.CopyToGPUBuffer(); }
		}
	}
}
