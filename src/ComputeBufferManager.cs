/*
 * Hands out ranges of one fixed-size ComputeBuffer by keeping a list of marks (start index,
 * length, used flag) in address order, with index 0 held as a permanently used dummy. Alloc splits
 * the first free mark that is larger than the request, and Release frees a mark by its start
 * index, then ConnectBlank merges neighbouring free marks. Writes go to the CPU array and set the
 * dirty flag, and CopyToGPUBuffer uploads the whole array and clears it. Init, which the
 * constructor calls, must run before the other methods work, and Dispose returns the object to the
 * uninitialized state.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections.Generic;

/*
バッファはtop順に並んでいるものとする
一つのバッファを複数のmodelで使用している可能性に注意
    複数のmodelが使用しているバッファの開放処理は一つのmodelのみで行う（最初に処理を発動する）
*/

/// <summary>
/// GPUCompute用のバッファを管理するClass
/// </summary>
public class ComputeBufferManager<T>
{
    /// <summary>
    /// Compute Bufferが処理した数
    /// </summary>
    public int size;

    /// <summary>
    /// GPU Computeに受け渡すバッファ本体
    /// </summary>
    public ComputeBuffer computeBuffer;

    /// <summary>
    /// CPUで管理するバッファ群
    /// </summary>
    public T[] buffer;

    /// <summary>
    /// グラフィックアイテムの総数
    /// </summary>
    public int amount;

    /// <summary>
    /// マーカーの管理クラス定義
    /// </summary>
    private class MARK
    {
        public int top;
        public int size;
        /// <summary>
        /// True for an allocated range or the dummy, false for a blank one.
        /// </summary>
        public bool flg;

        /// <summary>
        /// マーカーのコンストラクタ
        /// </summary>
        /// <param name="t"></param>
        /// <param name="s"></param>
        /// <param name="f"></param>
        public MARK(int t, int s, bool f)
        {
            this.top = t;
            this.size = s;
            this.flg = f;
        }

        /// <summary>
        /// 末尾インデックスの取得
        /// </summary>
        /// <returns></returns>
        public int LastElementIdx()
        {
            // Returns one past the last index, e.g. top 1 with size 10 gives 11.
            return (this.top + this.size);
        }
    }

    /// <summary>
    /// Markの管理リスト
    /// </summary>
    private List<MARK> marks = new List<MARK>();

    /// <summary>
    /// Dirty flag
    /// </summary>
    private bool dirtyFlg;

    /// <summary>
    /// CPU側に制御用のバッファを作成するかのフラグ
    /// </summary>
    private bool needCPUBuffer;

    /// <summary>
    /// 初期化フラグ
    /// </summary>
    private bool initialized;

    /// <summary>
    /// s is the element count of both buffers; with cpu false no CPU array exists, and every copy,
    /// upload, readback and GetCopy call does nothing.
    /// </summary>
    public ComputeBufferManager(int s, bool cpu=true)
    {
        this.needCPUBuffer = cpu;   //CPUのバッファの確保を使用する場合true（通常true）
        this.initialized = false;
        this.Init(s);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="s"></param>
    public void Init(int s)
    {
        // A second Init keeps the existing marks and buffers; Dispose must run first before a new
        // size can be set.
        if (this.initialized)
        {
            return;
        }
        this.size = s;

        // CPUで管理するバッファ作成
        if (this.needCPUBuffer)
        {
            this.buffer = new T[this.size];
        }

        // GPU 描画用バッファを作る
        try
        {
            // The stride is the marshalled byte size of T, e.g. 16 for a struct of four floats.
            computeBuffer = new ComputeBuffer(this.size, Marshal.SizeOf(typeof(T)));
        }
        catch (Exception)
        {
        }

        // Index 0 is marked used for good, so Alloc never returns 0; everything after it starts as
        // one blank of size-1 elements.
        this.marks.Add(new MARK(0, 1, true));           // index 0 is dummy
        this.marks.Add(new MARK(1, this.size - 1, false)); // blank
        this.dirtyFlg = false;
        this.initialized = true;
        this.amount = 0;

        this.CopyToGPUBuffer();
    }

    /// <summary>
    /// バッファの初期化
    /// </summary>
    public void UnRegist()
    {
        // Drops every allocation at once without clearing the array contents, and sets the dirty
        // flag.
        this.marks.Clear();
        this.marks.Add(new MARK(0, 1, true));            // index 0 is dummy
        this.marks.Add(new MARK(1, this.size - 1, false));  // blank
        this.dirtyFlg = true;
        this.amount = 0;
    }

    /// <summary>
    /// 開放処理
    /// </summary>
    public void Dispose()
    {
        if (this.computeBuffer != null)
        {
            this.computeBuffer.Release();
            this.computeBuffer = null;
        }

        this.marks.Clear();

        this.initialized = false;
    }

    /// <summary>
    /// バッファの割り当て
    /// </summary>
    /// <param name="s">バッファサイズ</param>
    /// <returns></returns>
    public int Alloc(int s)
    {
        // -1 means either not initialized or no blank large enough.
        if (!this.initialized)
        {
            return -1;
        }
        
        // cnt is mark's list position, so the leftover can be inserted right after it and address
        // order is kept.
        int cnt = 0;
        foreach (MARK mark in this.marks)
        {
            if (!mark.flg)
            {
                // Only a blank strictly larger than s is used, so a blank always remains after the
                // new block. With size 100, Alloc(10) turns [0,1,used][1,99,blank] into
                // [0,1,used][1,10,used][11,89,blank] and returns 1.
                if (s < mark.size)
                {
                    MARK newMark = new MARK(mark.top + s, mark.size - s, false);
                    // The list changes inside the foreach, so the method must return before the
                    // loop goes on.
                    this.marks.Insert(cnt + 1, newMark);
                    mark.size = s;
                    mark.flg = true;
                    this.amount += s;
                    return mark.top;
                }
            }
            cnt++;
        }

        return -1;
    }

    /// <summary>
    /// バッファの解放
    /// </summary>
    /// <param name="t">開始番地</param>
    public void Release(int t)
    {
        if (!this.initialized)
        {
            return;
        }

        // The dummy at index 0 can never be freed.
        if (t == 0)
        {
            // dummy element
            return;
        }

        bool isRelease = false;
        foreach (MARK mark in this.marks)
        {
            // Only a used mark that starts exactly at t matches; any other address is just logged.
            if (mark.flg && (mark.top == t))
            {
                mark.flg = false;
                isRelease = true;
                this.amount -= mark.size;
                break;
            }
        }

        if (isRelease)
        {
            // Freeing [1,10] in the example above gives two adjacent blanks, which merge back into
            // [1,99].
            this.ConnectBlank();
        }
        else
        {
            Debug.Log("mark not found " + t);
        }
    }

    /// <summary>
    /// CPUバッファに書き込み
    /// </summary>
    /// <param name="top">開始アドレス</param>
    /// <param name="src">書き込みたい値</param>
    /// <returns></returns>
    public bool CopyToCPUBuffer(int top, T src)
    {
        if( !this.initialized )
        {
            return false;
        }
        if (!this.needCPUBuffer)
        {
            return false;
        }

        // Writes one element, and only if top is the start of some mark, whether used or blank.
        foreach (MARK mark in this.marks)
        {
            if (mark.top == top)
            {
                this.buffer[top] = src;
                this.dirtyFlg = true;
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// CPUバッファに書き込み
    /// </summary>
    /// <param name="top">開始アドレス</param>
    /// <param name="src">書き込みたいデータ</param>
    /// <returns></returns>
    public bool CopyToCPUBuffer(int top, T[] src)
    {
        if (!this.initialized)
        {
            return false;
        }
        if (!this.needCPUBuffer)
        {
            return false;
        }

        foreach (MARK mark in this.marks)
        {
            // The array must fit the mark, so a 10-element mark accepts 1 to 10 elements.
            if (mark.top == top && src.Length <= mark.size)
            {
                System.Array.Copy(src, 0, this.buffer, top, src.Length);
                this.dirtyFlg = true;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// top番地に強制的に配列を書き込む
    /// </summary>
    /// <param name="top"></param>
    /// <param name="src"></param>
    /// <returns></returns>
    public bool DirectCopyToCPUBuffer(int top, T src)
    {
        if (!this.initialized)
        {
            return false;
        }
        if (!this.needCPUBuffer)
        {
            return false;
        }
        // Skips the mark table, so any index from 0 to size-1 is accepted, including blanks and
        // the dummy.
        if (top < 0 || top >= size)
        {
            return false;
        }

        this.buffer[top] = src;
        this.dirtyFlg = true;
        return true;
    }

    /// <summary>
    /// 描画バッファへ書き込み
    /// </summary>
    public void CopyToGPUBuffer()
    {
        if (!this.initialized)
        {
            return;
        }
        if (!this.needCPUBuffer)
        {
            return;
        }
        // Uploads the entire CPU array, not just the changed ranges.
        this.computeBuffer.SetData(this.buffer);
        this.dirtyFlg = false;
    }

    /// <summary>
    /// 描画バッファから読み込み
    /// </summary>
    public void CopyFromGPUToCPUBuffer()
    {
        if (!this.initialized)
        {
            return;
        }
        if (!this.needCPUBuffer)
        {
            return;
        }
        // Overwrites the whole CPU array with the GPU contents and leaves the dirty flag
        // unchanged.
        this.computeBuffer.GetData(this.buffer);
    }

    /// <summary>
    /// 指定位置のTの値をコピーする
    /// </summary>
    /// <param name="top">開始アドレス</param>
    /// <returns></returns>
    public T[] GetCopy(int top)
    {
        if (!this.initialized)
        {
            return null;
        }
        if (!this.needCPUBuffer)
        {
            return null;
        }

        foreach (MARK mark in this.marks)
        {
            if (mark.top == top)
            {
                // Copies the mark's full length, even if fewer elements were written.
                T[] copy = new T[mark.size];
                System.Array.Copy(this.buffer, top, copy, 0, mark.size);
                return copy;
            }
        }
        Debug.Log("top not found " + top);
        return null;
    }

    /// <summary>
    /// Dirty flag
    /// バッファの更新をチェックする
    /// </summary>
    /// <returns></returns>
    public bool IsDirty()
    {
        return this.dirtyFlg;
    }

    /// <summary>
    /// 確保済メモリの最終アドレスを取得
    /// </summary>
    /// <returns></returns>
    public int GetLastElementIdx()
    {
        // Marks are in address order, so the last used mark gives the end. Right after Init the
        // dummy alone gives 1, and after Dispose the empty list gives 0.
        int end=0;

        foreach (MARK mark in this.marks)
        {
            if (mark.flg)
            {
                end = mark.LastElementIdx();
            }
        }
        return end;
    }

    /// <summary>
    /// サイズを表示する
    /// </summary>
    public void DebugPrint()
    {
        int cnt = 0;
        int usedSize = this.GetUsedSize();
        // The percentage uses integer division, so 11 used of 100 prints 11.
        Debug.LogFormat(" ({0} / {1})  {2}% used in total", usedSize, this.size, 100 * usedSize / this.size );
        foreach (MARK mark in this.marks)
        {
            Debug.LogFormat(" frame {0}: top {1}: size {2}: flg {3}: ", cnt++, mark.top, mark.size, mark.flg);
        }
    }

    /// <summary>
    /// バッファ容量の取得
    /// </summary>
    /// <returns></returns>
    public int GetUsedSize()
    {
        int totalSize = 0;

        foreach (MARK mark in this.marks)
        {
            // The dummy counts as used, so this returns 1 right after Init.
            if (mark.flg)
            {
                totalSize += mark.size;
            }
        }
        return totalSize;
    }

    /// <summary>
    /// マーカーのリンクを繋げる
    /// </summary>
    private void ConnectBlank()
    {
        // Each merge removes an element and shifts the indices, so the scan restarts; the loop
        // ends after a full pass finds no two adjacent blanks.
        while(true)
        {
            bool seniorLink = true;

            for (int i = 1; seniorLink && (i < this.marks.Count); i++)
            {
                if (!this.marks[i].flg && !this.marks[i - 1].flg)
                {
                    // The left blank absorbs the right one, e.g. [1,10] and [11,89] become [1,99].
                    this.marks[i - 1].size += this.marks[i].size;
                    this.marks.Remove(this.marks[i]);
                    seniorLink = false;
                }
            }

            if (seniorLink)
            {
                break;      // end of while(true)
            }
        }

        return;
    }
}
