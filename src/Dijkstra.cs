/*
 * Finds the cheapest route through a graph of DijkstraNode objects joined by one-way weighted
 * edges. CalculatePath keeps all of its working state on the nodes themselves. It resets done,
 * cost and prevNode on every node in the list, then repeatedly takes the unfinished node with the
 * lowest known cost, lowers its neighbours' costs through its edges and marks it done. Finally it
 * follows prevNode back from the goal to build the path. Because the state lives on the nodes,
 * each call overwrites what the previous call left there, and the returned path refers to those
 * same nodes.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace BRIMELIN
{
    /// <summary>
    /// ダイクストラ法に使用するノードクラス
    /// </summary>
    public class DijkstraNode
    {
        /// <summary>
        /// Set once a node's edges have been relaxed; the selection loop skips nodes with this
        /// flag.
        /// </summary>
        public bool done = false;           // 計算済みか
        /// <summary>
        /// Holds -1 while the node has not been reached; CalculatePath resets it before each run.
        /// </summary>
        public float cost = 0f;             // 累積コスト 
        /// <summary>
        /// Following prevNode from the goal back to the start gives the path in reverse.
        /// </summary>
        public DijkstraNode prevNode = null;// 1つ前のノード(累積コストが最も小さくなるノードを参照する)
        public int id = 0;                  // 識別用
        public Object option;      // 他の型をいれれる

        public List<Edge> edgeList = new List<Edge>();             // 隣接ノードのリスト

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DijkstraNode(int id)
        {
            this.id = id;
        }

        /// <summary>
        /// 隣接ノード追加
        /// </summary>
        /// <param name="node">隣接するノード</param>
        /// <param name="cost">隣接するノードまでのコスト</param>
        public void AddEdeg(DijkstraNode node, float cost)
        {
            // Adds a one-way edge only; a two-way link needs a call on each node, and calling
            // twice adds a second edge to the same neighbour.
            edgeList.Add( new Edge(node, cost));
        }

        /// <summary>
        /// ノードエッジクラス
        /// </summary>
        public class Edge
        {
            public DijkstraNode node;       // 別のノード
            public float cost;              // 別のノードへのコスト

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="node">別のノード</param>
            /// <param name="cost">別のノードへのコスト</param>
            public Edge(DijkstraNode node, float cost)
            {
                this.node = node;
                this.cost = cost;
            }
        }
    }

    /// <summary>
    /// ダイクストラ法の計算結果クラスの計算結果を格納する
    /// </summary>
    public class DijkstraResult
    {
        public float cost;                      // 累積コスト
        public List<DijkstraNode> path;         // 最短経路
    }

    /// <summary>
    /// ダイクストラ法
    /// </summary>
    public class Dijkstra
    {
        /// <summary>
        /// 計算経路を計算する。
        /// </summary>
        /// <param name="nodeList">全ノードのリスト</param>
        /// <param name="start">計算開始ノード</param>
        /// <param name="gole">目的ノード</param>
        /// <returns>計算結果</returns>
        public static DijkstraResult CalculatePath(List<DijkstraNode> nodeList, DijkstraNode start, DijkstraNode gole)
        {
            // Invalid input returns a result whose path is null and cost is 0, so callers must
            // check path before using it.
            if(start == null || gole == null) { Debug.LogError("start or gole is null"); return new DijkstraResult(); }
            if(start == gole) { Debug.LogError("start or gole is equal"); return new DijkstraResult(); }

            // データ初期化
            foreach(var node in nodeList)
            {
                node.done = false;
                // The -1 sentinel means not reached; it relies on accumulated costs never going
                // negative, so edge costs are expected to be zero or more.
                node.cost = -1f;
                node.prevNode = null;
            }

            // 計算開始ノードの累積コストを0に設定
            start.cost = 0;

            // 全ノードの計算が終了しているかのループ
            while(true)
            {
                // 未計算 かつ 到達できるノードをピックアップ
                DijkstraNode current = null;
                // A linear scan over all nodes picks the next node, so each round costs one pass
                // over the list. Ties keep the node that comes first in nodeList; for example,
                // with B at 5 and C at 3 both unfinished, C is picked.
                foreach(var node in nodeList)
                {
                    // 計算済みのノードと、始点から到達できないノードはスキップ
                    if(node.done || node.cost < 0) { continue; }

                    // 最初に見つかった場合は無条件に入れる
                    if(current == null)
                    {
                        current = node;
                        continue;
                    }

                    // 最初の場合を除いて、累積コストが小さいノードを選択する
                    if(node.cost < current.cost)
                    {
                        current = node;
                    }
                }
                
                // ピックアップしたノードがない場合は終了
                if(current == null) { break; }

                // ピックアップしたノードと隣接するノードの累積コストを計算する
                foreach(var link in current.edgeList)
                {
                    // 始点ノードからのコスト +　現在のノードからのコスト
                    float cost = current.cost + link.cost;

                    // 未計算 もしくは 今回の方が計算コストが少ない場合はデータを更新する
                    if(link.node.cost < 0 || cost < link.node.cost)
                    {
                        link.node.cost = cost;
                        link.node.prevNode = current;
                    }
                }

                // ピックアップしたノードの計算を終了する
                current.done = true;
            }

            // ノード探査リストを逆順にする
            DijkstraResult result = new DijkstraResult();
            result.path = new List<DijkstraNode>();
            // If the goal was never reached its cost stays -1 and its prevNode is null, so the
            // path holds only the goal.
            result.cost = gole.cost;
            int count = 0;
            DijkstraNode pathNode = gole;
            while(pathNode != null)
            {
                result.path.Add(pathNode);
                ++count;
                pathNode = pathNode.prevNode;

                // 経路が循環している場合は中断する
                if(count > nodeList.Count || pathNode == gole)
                {
                    Debug.LogError("無限ループ？ start_id =" + start.option.name + " gole_id = " + gole.option.name);
                    PrintPath(gole, nodeList.Count);
                    break;
                }
            }
            // Nodes were collected goal first; for C reached via B from A, the list [C, B, A]
            // becomes [A, B, C].
            result.path.Reverse();
            return result;
        }

        /// <summary>
        /// 経路をログに出力する
        /// </summary>
        /// <param name="gole">目的ノード</param>
        /// <param name="limit">出力する最大数</param>
        private static void PrintPath(DijkstraNode gole, int limit)
        {
            int count = 0;
            for(DijkstraNode node = gole; node != null; node = node.prevNode)
            {
                ++count;
                Debug.Log(node.option.name);
                // Stops after limit plus one entries, or when the next node would be the goal
                // again, so a looping chain is printed once.
                if(count > limit || node.prevNode == gole) { break; }
            }
        }
    }
}
