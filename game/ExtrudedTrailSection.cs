/*
 * Holds one trail section: a point and the transform matrix that goes with it.
 */
using System;

using UnityEngine;


[Serializable]
public class ExtrudedTrailSection
{
    public Vector3 point;
    public Matrix4x4 matrix;

    public ExtrudedTrailSection(Vector3 aPoint, Matrix4x4 aMatrix)
    {
        this.point = aPoint;
        this.matrix = aMatrix;
    }
}
