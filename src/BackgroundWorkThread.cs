/*
 * Runs queued callbacks one at a time on a single worker thread. AddTask appends to a list on the
 * main thread, and Update hands the oldest entry to BackgroundThread once the previous task has
 * finished. BackgroundThread wakes its loop with an AutoResetEvent, runs the callback and clears
 * InProcess. OnDestroy sets the exit flag, signals the loop and joins the thread.
 */
namespace BRIMELIN {

using UnityEngine;
using System.Threading;
using System.Collections.Generic;

public class BackgroundWorkThread : SingletonMonoBehaviour<BackgroundWorkThread>
{
	BackgroundThread thread;
	List<BackgroundThread.TaskInfo>	m_taskQueue = new List<BackgroundThread.TaskInfo>();
	public bool InProcess
	{
		// Reports busy until Start has created the thread.
		get{ if( thread == null ){ return true; } return thread.InProcess; }
	}

	/// <summary>
	/// バックグラウンドスレッドにタスクを渡す。
	/// 前回のタスクが終了してなければ スレッド終了後に新たにタスクを起動する。
	/// </summary>
	public void AddTask( WaitCallback callback, object arg )
	{
		var	task	= new BackgroundThread.TaskInfo();
		task.callback	= callback;
		task.args		= arg;
		m_taskQueue.Add( task );
	}
	
	void Start()
	{
		thread = new BackgroundThread();
		thread.Initialize();
	}

	void Update()
	{
		if( thread.InProcess )
		{
			return;
		}
		if( m_taskQueue.Count <= 0 )
		{
			return;
		}
		// First in, first out: removes the oldest task.
		var	task = m_taskQueue[0];
		m_taskQueue.RemoveAt( 0 );
		thread.StartTask( task.callback, task.args );
	}

	void OnDestroy()
	{
		if( thread != null )
		{
			thread.Destroy();
		}
	}
}


public class BackgroundThread
{
	public struct TaskInfo
	{
		public WaitCallback	callback;
		public object		args;
	};

	public bool InProcess{ get; private set; }
	AutoResetEvent	threadEvent;
	bool			destroy;	// スレッド終了フラグ．
	Thread			thread;
	TaskInfo		task = new TaskInfo();

	public void Initialize()
	{
		// Created signalled, so the first WaitOne returns at once; with no callback set, that pass
		// only clears InProcess.
		threadEvent	= new AutoResetEvent( true );
		this.task	= new TaskInfo();
		this.thread	= new Thread( new ThreadStart( DoThread ) );
		this.thread.Start();
	}

	public bool StartTask( WaitCallback callback, object args )
	{
		if( this.InProcess )
		{
			return false;
		}
		// Set before signalling, so Update cannot dispatch a second task while this one is
		// pending.
		this.InProcess		= true;
		this.task.callback	= callback;
		this.task.args		= args;

		//	スレッドにタスクの開始を通知する．
		this.threadEvent.Set();
		return true;
	}

	public void Destroy()
	{
		if( this.thread	!= null )
		{
			// Set before signalling so the woken loop exits; Join waits for any running callback
			// to finish.
			this.destroy	= true;
			this.threadEvent.Set();
			this.thread.Join();
			this.thread		= null;
		}
	}

	void DoThread()
	{
		while( true )
		{
			//-- Set()がこられるまで待つ．
			this.threadEvent.WaitOne();
			if( this.destroy )
			{
				break;
			}

			if( this.task.callback != null )
			{
				try
				{
					// Exceptions are logged so the loop survives and InProcess is still cleared.
					this.task.callback( this.task.args );
				}
				catch( System.Exception e )
				{
					Debug.LogException( e );
				}
			}
			this.task.args		= null;
			this.task.callback	= null;

			// 処理終了．
			this.InProcess		= false;
		}
	}
}

}
