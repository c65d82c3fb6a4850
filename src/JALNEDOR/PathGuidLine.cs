using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR
{
    /// <summary>
    /// A guide path for things that fly along it: a Bezier curve through the local positions of
    /// this object's children (first and last are its ends), sampled into vPathPosList as
    /// `precision` points, in the space of this object's parent.
    /// </summary>
    public class PathGuidLine : MonoBehaviour
    {
        public int precision = 100;
        public List<Vector3> vPathPosList = new List<Vector3>();

        void Awake()
        {
            if (vPathPosList.Count == 0)
            {
                MakePath();
            }
        }

        public void MakePath()
        {
            List<Vector3> points = new List<Vector3>();
            for (int i = 0; i < transform.childCount; ++i)
            {
                points.Add(transform.localPosition + transform.GetChild(i).localPosition);
            }
            if (points.Count == 0)
            {
                points.Add(transform.localPosition);
            }

            vPathPosList.Clear();
            for (int i = 0; i < precision; ++i)
            {
                float t = precision > 1 ? (float)i / (precision - 1) : 0f;
                vPathPosList.Add(Bezier(points, t));
            }
        }

        static Vector3 Bezier(List<Vector3> points, float t)
        {
            Vector3[] p = points.ToArray();
            for (int n = p.Length - 1; n > 0; --n)
            {
                for (int i = 0; i < n; ++i)
                {
                    p[i] = Vector3.Lerp(p[i], p[i + 1], t);
                }
            }
            return p[0];
        }
    }
}
