using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Represents a triangulator for vertex meshes.
/// </summary>
public class Triangulator {

    #region Private Variables

    private List<Vector2> m_points = new List<Vector2>();

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a triangulator for the given polygon points.
    /// </summary>
    public Triangulator(Vector2[] points) {
        m_points = new List<Vector2>(points);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Calculates an array of vertices that represents a triangle, representing the triangulation results of an array of vertices.
    /// </summary>
    /// <returns>
    /// The triangulated mesh indices.
    /// </returns>
    public int[] Triangulate() {
        List<int> indices = new List<int>();

        int n = m_points.Count;
        if (n < 3)
            return indices.ToArray();

        int[] V = new int[n];
        if (Area() > 0) {
            for (int v = 0; v < n; v++)
                V[v] = v;
        }
        else {
            for (int v = 0; v < n; v++)
                V[v] = (n - 1) - v;
        }

        int nv = n;

        int count = 2 * nv;
        for (int v1 = nv - 1; nv > 2; ) {
            // if we loop, it is probably a non-simple polygon
            if ((count--) <= 0) {
                //** Triangulate: ERROR - probable bad polygon!
                return indices.ToArray();
            }

            // three consecutive vertices in current polygon, <u,v,w>
            int v = v1;
            if (nv <= v) v = 0; // previous
            v1 = v + 1;
            if (nv <= v1) v1 = 0; // new v1
            int v2 = v1 + 1;
            if (nv <= v2) v2 = 0; // next

            if (Snip(v, v1, v2, nv, V)) {

                // true names of the vertices
                int a = V[v];
                int b = V[v1];
                int c = V[v2];

                // output Triangle
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);

                // Remove v from remaining polygon
                for (int st = v1, w = v1 + 1; w < nv; st++, w++)
                    V[st] = V[w]; nv--;

                // resest error detection counter
                count = 2 * nv;
            }
        }

        indices.Reverse();
        return indices.ToArray();
    }

    #endregion

    #region Private Methods

    // calculate area of the contour defined by m_points
    private float Area() {
        int n = m_points.Count;
        float A = 0.0f;
        for (int p = n - 1, q = 0; q < n; p = q++) {
            Vector2 pval = m_points[p];
            Vector2 qval = m_points[q];
            A += pval.x * qval.y - qval.x * pval.y;
        }

        return (A * 0.5f);
    }

    // Determines whether or not a given triangle is an "ear".
    // There are 3 conditions that must be met:
    // 1. The area of the triangle must be greater than zero. (no lines)
    // 2. No other points may exist in the triangle.
    // 3. The ear must be formed from either two edges or one edge.
    private bool Snip(int u, int v, int w, int n, int[] V) {
        int p;
        Vector2 A = m_points[V[u]];
        Vector2 B = m_points[V[v]];
        Vector2 C = m_points[V[w]];

        if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
            return false;
        for (p = 0; p < n; p++) {
            if ((p == u) || (p == v) || (p == w))
                continue;
            Vector2 P = m_points[V[p]];
            if (InsideTriangle(A, B, C, P))
                return false;
        }

        return true;
    }

    // Determines if a point exists inside a triangle.
    private bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P) {
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;

        ax = C.x - B.x;
        ay = C.y - B.y;
        bx = A.x - C.x;
        by = A.y - C.y;
        cx = B.x - A.x;
        cy = B.y - A.y;
        apx = P.x - A.x;
        apy = P.y - A.y;
        bpx = P.x - B.x;
        bpy = P.y - B.y;
        cpx = P.x - C.x;
        cpy = P.y - C.y;

        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;

        return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
    }

    #endregion
}
