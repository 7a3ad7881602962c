// Stand-in for the MegaShapes package's MegaShape, MegaSpline and MegaKnot: Bezier splines of knots with in/out handles, and their lengths.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MegaShape : MonoBehaviour
{
    public List<MegaSpline> splines = new List<MegaSpline> { new MegaSpline() };

    public void ReCalcLength()
    {
        foreach (var spline in splines) spline.CalcLength();
    }
}

[Serializable]
public class MegaSpline
{
    const int StepsPerSegment = 20;

    public List<MegaKnot> knots = new List<MegaKnot>();
    internal float m_Length;

    // Sums the chords of each cubic segment, knot[i].p -> outvec -> knot[i+1].invec -> knot[i+1].p.
    internal void CalcLength()
    {
        float length = 0f;
        for (int i = 0; i + 1 < knots.Count; i++)
        {
            Vector3 prev = knots[i].p;
            for (int s = 1; s <= StepsPerSegment; s++)
            {
                Vector3 point = Bezier(knots[i].p, knots[i].outvec, knots[i + 1].invec, knots[i + 1].p, (float)s / StepsPerSegment);
                length += Vector3.Distance(prev, point);
                prev = point;
            }
        }
        m_Length = length;
    }

    static Vector3 Bezier(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float t)
    {
        float u = 1f - t;
        return u * u * u * a + 3f * u * u * t * b + 3f * u * t * t * c + t * t * t * d;
    }
}

[Serializable]
public class MegaKnot
{
    public Vector3 p;
    public Vector3 invec;
    public Vector3 outvec;
}
