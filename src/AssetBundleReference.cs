/*
 * Handle that forwards each query to the repository under its key and turns each into null, false
 * or a no-op after Dispose, which gives back exactly one count.
 */
using System;
using System.Collections;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// AssetBundleRepositoryが管理するアセットバンドルへの参照
	/// 使い終わったらDisposeする(参照カウントが減る)。Dispose後はAssetBundleがnullになる。
	/// </summary>
	public class AssetBundleReference : IDisposable
	{
		private AssetBundleRepository repository;
		private string key;
		private bool disposed = false;

		public AssetBundleReference(AssetBundleRepository repository, string key)
		{
			this.repository = repository;
			this.key = key;
		}

		/// <summary>
		/// 読み込み済みのバンドル。読み込み中やDispose後はnull。
		/// </summary>
		public AssetBundle AssetBundle
		{
			get { return this.disposed ? null : this.repository.GetAssetBundle(this.key); }
		}

		public bool Loaded
		{
			get { return !this.disposed && this.repository.IsLoaded(this.key); }
		}

		/// <summary>
		/// 常駐(参照が無くなってもCleanupAllで解放しない)
		/// </summary>
		public bool Resident
		{
			get { return !this.disposed && this.repository.IsResident(this.key); }
			set
			{
				if (!this.disposed)
				{
					this.repository.SetResident(this.key, value);
				}
			}
		}

		/// <summary>
		/// 読み込みが終わるまで待つ(コルーチンで使う)
		/// </summary>
		public IEnumerator LoadWait()
		{
			// Also ends when the handle is disposed, because Loaded is then false and would
			// otherwise keep the loop running.
			while (!this.disposed && !Loaded)
			{
				yield return null;
			}
		}

		/// <summary>
		/// 非同期読み込みをすぐに終わらせる
		/// </summary>
		public void CompleteLoad()
		{
			if (!this.disposed)
			{
				this.repository.CompleteLoad(this.key);
			}
		}

		public void Dispose()
		{
			if (this.disposed)
			{
				return;
			}
			// Marked first, so a repeated Dispose returns above and cannot release the same count
			// twice.
			this.disposed = true;
			this.repository.Release(this.key);
		}
	}
}
