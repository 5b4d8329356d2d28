/*
 * Turns a triangle list into a list of unique edges and then chains those edges together by shared
 * endpoints. GenList keeps a vertexCount-by-vertexCount flag matrix so that each unordered vertex
 * pair becomes at most one Edge, owned by the first triangle (in list order) that reaches it. It
 * then compares every edge with every other edge and records links as indices into the same list.
 * CountEdgeLink and DebugPrint read those link lists afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVo
{
    [System.Serializable]
    public class Edge
    {
        static readonly float epsilon = 0.00001f;

        /// <summary>
        /// Set to edgs.Count at creation in GenList, so it always equals the edge's position in the
        /// returned list.
        /// </summary>
        public int no = -1;

        /// <summary>
        /// pnts are mesh vertex indices in the winding order of the owning triangle tris[0];
        /// tris[1] is the triangle on the other side of the edge.
        /// </summary>
        public int[] pnts = new int[]{-1, -1};
        public int[] tris = new int[]{-1, -1};
        /// <summary>
        /// The first two entries are the edge's corner positions (0 to 2) inside tris[0]; the last
        /// two are the same vertices' local positions inside tris[1], found with GetLocalIdx.
        /// </summary>
        public int[] iPnts = new int[]{-1, -1, -1, -1};

        /// <summary>
        /// Both lists hold indices into the list GenList returns, not Edge references.
        /// </summary>
        public List<int> nexts = new List<int>();
        public List<int> prevs = new List<int>();

        public Edge(int n, int p0, int p1, int t0, int t1, int ip0, int ip1, int ip2, int ip3)
        {
            no = n;
            pnts [0] = p0;
            pnts [1] = p1;
            tris [0] = t0;
            tris [1] = t1;
            iPnts [0] = ip0;
            iPnts [1] = ip1;
            iPnts [2] = ip2;
            iPnts [3] = ip3;
        }

        /// <summary>
        /// Each link is counted from both sides: if edge 0 ends where edge 1 starts, edge 0's nexts
        /// holds 1 and edge 1's prevs holds 0, giving 2.
        /// </summary>
        public static int CountEdgeLink(List<Edge> edgs)
        {
            int countAll = 0;
            foreach(var edg in edgs)
            {
                countAll += edg.nexts.Count;
                countAll += edg.prevs.Count;
            }
            return countAll;
        }

        public static bool IsSame(Vector3 p0, Vector3 p1)
        {
            return Vector3.Distance(p0, p1) < epsilon && false;
        }

        private static void Swap<T>(ref T lhs, ref T rhs)
        {
            T temp;
            temp = lhs;
            lhs = rhs;
            rhs = temp;
        }
        private static bool SetFlg(byte[,] flgs, int i0, int i1)
        {
            if(i0 > i1) { Swap(ref i0, ref i1); }
            if(flgs [i0, i1] == 0)
            {
                flgs [i0, i1] = 1;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sorting the pair makes (7,3) and (3,7) share cell [3,7], so the second triangle to reach
        /// a shared edge gets false. A degenerate pair such as (5,5) is always rejected.
        /// </summary>
        private static bool TrySet(int idx0, int idx1, ref byte[,] flgs)
        {
            if(idx0 == idx1) { return false; }
            int i0 = idx0;
            int i1 = idx1;
            if(i0 > i1) { Swap(ref i0, ref i1); }
            if(flgs [i0, i1] == 1)
            {
                return false;
            }
            flgs [i0, i1] = 1;
            return true;
        }

        public static List<Edge> GenList(List<Triangle> tris, int vertexCount)
        {
            // Every index in tri.idcs must be below vertexCount, or the matrix access throws;
            // memory grows as vertexCount squared.
            byte[,] flgs = new byte[vertexCount, vertexCount];
            System.Array.Clear(flgs, 0, flgs.Length);

            List<Edge> edgs = new List<Edge>();
            for(int i = 0;  i < tris.Count; i++)
            {
                var tri = tris [i];
                if(tri.IsAllDone())
                {
                    bool ret;
                    int i0;
                    int i1;
                    // adjTris[k] is taken as the neighbour across the edge from corner k to corner
                    // k+1. It is read before TrySet, so it must be a valid index even when the
                    // edge was already emitted.
                    Triangle adj = tris [tri.adjTris [0]];
                    ret = TrySet(tri.idcs [0], tri.idcs [1], ref flgs);
                    if(ret)
                    {
                        i0 = adj.GetLocalIdx(tri.idcs [0]);
                        i1 = adj.GetLocalIdx(tri.idcs [1]);
                        edgs.Add(new Edge(edgs.Count,
                                          tri.idcs [0], tri.idcs [1],
                                          tri.no, tri.adjTris [0],
                                          0, 1, i0, i1));
                    }
                    adj = tris [tri.adjTris [1]];
                    ret = TrySet(tri.idcs [1], tri.idcs [2], ref flgs);
                    if(ret)
                    {
                        i0 = adj.GetLocalIdx(tri.idcs [1]);
                        i1 = adj.GetLocalIdx(tri.idcs [2]);
                        edgs.Add(new Edge(edgs.Count,
                                          tri.idcs [1], tri.idcs [2],
                                          tri.no, tri.adjTris [1],
                                          1, 2, i0, i1));
                    }
                    adj = tris [tri.adjTris [2]];
                    ret = TrySet(tri.idcs [2], tri.idcs [0], ref flgs);
                    if(ret)
                    {
                        i0 = adj.GetLocalIdx(tri.idcs [2]);
                        i1 = adj.GetLocalIdx(tri.idcs [0]);
                        edgs.Add(new Edge(edgs.Count,
                                          tri.idcs [2], tri.idcs [0],
                                          tri.no, tri.adjTris [2],
                                          2, 0, i0, i1));
                    }
                }
            }

            if(edgs.Count == 0) { return edgs; }
            
            // Every pair of edges is compared, so this pass costs edgs.Count squared.
            for(int i = 0;  i < edgs.Count; i++)
            {
                Edge p0 = edgs [i];
                int pnt0 = p0.pnts [0];
                int pnt1 = p0.pnts [1];
                // Positions come from the owning triangle's vtcs via its local corners, not from
                // the mesh vertex indices.
                Vector3 p00 = tris [p0.tris [0]].vtcs [p0.iPnts [0]];
                Vector3 p01 = tris [p0.tris [0]].vtcs [p0.iPnts [1]];
                for(int j = 0; j < edgs.Count; j++)
                {
                    if(i == j) { continue; }
                    Edge p1 = edgs [j];
                    // An edge enters prevs when it ends at this edge's start. For example, A with
                    // pnts (4,9) and B with pnts (2,4) give A.prevs = {B} and B.nexts = {A}.
                    if(pnt0 == p1.pnts [1])
                    {
                        p0.prevs.Add(j);
                    }
                    else if(IsSame(p00, tris [p1.tris [0]].vtcs [p1.iPnts [1]]))
                    {
                        p0.prevs.Add(j);
                    }
                    if(pnt1 == p1.pnts [0])
                    {
                        p0.nexts.Add(j);
                    }
                    else if(IsSame(p01, tris [p1.tris [0]].vtcs [p1.iPnts [0]]))
                    {
                        p0.nexts.Add(j);
                    }
                }
            }
            
            return edgs;
        }

        /// <summary>
        /// Each number is followed by one space, so the result keeps a trailing space; an empty
        /// list yields an empty string.
        /// </summary>
        public static string GetList(List<int> l)
        {
            string str = string.Empty;
            foreach (var i in l)
            {
                str = str + i;
                str += " ";
            }
            return str;
        }
        /// <summary>
        /// Prints a header line, then one line per edge with its link counts and link indices.
        /// </summary>
        public static void DebugPrint(List<Edge> edgs)
        {
            Debug.Log("edges --------------");
            foreach (var edg in edgs)
            {
                
                var ns = GetList(edg.nexts);
                var ps = GetList(edg.prevs);
                Debug.LogFormat("no {0}: tris {1} {2}: pnts {3} {4}: prev[ {5} ]=({6}) next[ {7} ]=({8})",
                       edg.no, edg.tris[0], edg.tris[1],
                       edg.iPnts[0], edg.iPnts[1],
                       edg.prevs.Count, ps,
                       edg.nexts.Count, ns);
            }
        }
    }
}
