/*
 * Static rotation helpers for Unity Matrix4x4 and Quaternion, with angles in radians and every
 * product written out by component. An Euler vector's z, y and x components drive the roll, pitch
 * and sy/cy terms. Matrices built here fill only the upper 3x4 block and leave the bottom row
 * zero. R_ConcatTransforms composes such transforms, and QuaternionFromMatrix and QuaternionMatrix
 * convert between forms. QuaternionSlerp blends two quaternions along the shorter arc.
 */
using UnityEngine;


public static class MathLib
{
    /// <summary>
    /// get the product of two transform matrices
    /// </summary>
    public static Matrix4x4 R_ConcatTransforms(Matrix4x4 in1, Matrix4x4 in2)
    {
        // Both inputs are read as 3x4 transforms: the rotations multiply, and in1's translation is
        // added after in1 rotates in2's translation. For example, with in1 translating by (1,0,0)
        // and in2 translating by (0,2,0), both without rotation, m03 = 1 and m13 = 2.
        Matrix4x4 matrix = new Matrix4x4();
        matrix.m00 = in1.m00*in2.m00 + in1.m01*in2.m10 + in1.m02*in2.m20;
        matrix.m01 = in1.m00*in2.m01 + in1.m01*in2.m11 + in1.m02*in2.m21;
        matrix.m02 = in1.m00*in2.m02 + in1.m01*in2.m12 + in1.m02*in2.m22;
        matrix.m03 = in1.m00*in2.m03 + in1.m01*in2.m13 + in1.m02*in2.m23 + in1.m03;
        matrix.m10 = in1.m10*in2.m00 + in1.m11*in2.m10 + in1.m12*in2.m20;
        matrix.m11 = in1.m10*in2.m01 + in1.m11*in2.m11 + in1.m12*in2.m21;
        matrix.m12 = in1.m10*in2.m02 + in1.m11*in2.m12 + in1.m12*in2.m22;
        matrix.m13 = in1.m10*in2.m03 + in1.m11*in2.m13 + in1.m12*in2.m23 + in1.m13;
        matrix.m20 = in1.m20*in2.m00 + in1.m21*in2.m10 + in1.m22*in2.m20;
        matrix.m21 = in1.m20*in2.m01 + in1.m21*in2.m11 + in1.m22*in2.m21;
        matrix.m22 = in1.m20*in2.m02 + in1.m21*in2.m12 + in1.m22*in2.m22;
        matrix.m23 = in1.m20*in2.m03 + in1.m21*in2.m13 + in1.m22*in2.m23 + in1.m23;
        return matrix;
    }

    /// <summary>
    /// turn a euler angle rotation into an equivalent quaternion
    /// </summary>
    public static Quaternion ToQuaternion(Vector3 euler)
    {
        // The components match AngleQuaternion except that w is negated. For unit input,
        // (x,y,z,-w) is the negated conjugate, which is the inverse of AngleQuaternion's rotation.
        float cy = Mathf.Cos(euler.x*0.5f);
        float cp = Mathf.Cos(euler.y*0.5f);
        float cr = Mathf.Cos(euler.z*0.5f);
        float sy = Mathf.Sin(euler.x*0.5f);
        float sp = Mathf.Sin(euler.y*0.5f);
        float sr = Mathf.Sin(euler.z*0.5f);
        float x = cr*cp*sy - sr*sp*cy;
        float y = cy*sp*cr + sy*cp*sr;
        float z = sr*cp*cy - cr*sp*sy;
        float w = cy*cp*cr + sy*sp*sr;
        return new Quaternion(x, y, z, -w);
    }

    /// <summary>
    /// create a new matrix by rotating via the euler angles
    /// </summary>
    public static Matrix4x4 AngleMatrix(Vector3 angles)
    {
        Matrix4x4 matrix = new Matrix4x4();
        // The existing comment's order gives R = Rz(angles[2])·Ry(angles[1])·Rx(angles[0]), filled
        // in by column. For angles (0,0,π/2): m00 = 0, m10 = 1, m01 = -1 and m11 = 0, a quarter
        // turn about z.
        float angle = angles[2];
        float sr = Mathf.Sin(angle);
        float cr = Mathf.Cos(angle);
        angle = angles[1];
        float sp = Mathf.Sin(angle);
        float cp = Mathf.Cos(angle);
        angle = angles[0];
        float sy = Mathf.Sin(angle);
        float cy = Mathf.Cos(angle);
        // matrix = (z * y) * x
        matrix.m00 = cp*cr;
        matrix.m10 = cp*sr;
        matrix.m20 = -sp;
        matrix.m01 = sy*sp*cr + cy*-sr;
        matrix.m11 = sy*sp*sr + cy*cr;
        matrix.m21 = sy*cp;
        matrix.m02 = (cy*sp*cr + -sy*-sr);
        matrix.m12 = (cy*sp*sr + -sy*cr);
        matrix.m22 = cy*cp;
        matrix.m03 = 0.0f;
        matrix.m13 = 0.0f;
        matrix.m23 = 0.0f;
        return matrix;
    }

    /// <summary>
    /// extract the quaternion from a rotation matrix
    /// </summary>
    public static Quaternion QuaternionFromMatrix(Matrix4x4 m)
    {
        Quaternion q = new Quaternion();
        // Each magnitude comes from the diagonal, and Max(0, …) keeps rounding from giving Sqrt a
        // negative argument. x, y and z then take the sign of the matching off-diagonal
        // difference, and w stays non-negative. For the identity, w = 1 and x = y = z = 0.
        q.w = Mathf.Sqrt(Mathf.Max(0, 1 + m[0, 0] + m[1, 1] + m[2, 2]))/2;
        q.x = Mathf.Sqrt(Mathf.Max(0, 1 + m[0, 0] - m[1, 1] - m[2, 2]))/2;
        q.y = Mathf.Sqrt(Mathf.Max(0, 1 - m[0, 0] + m[1, 1] - m[2, 2]))/2;
        q.z = Mathf.Sqrt(Mathf.Max(0, 1 - m[0, 0] - m[1, 1] + m[2, 2]))/2;
        q.x *= Mathf.Sign(q.x*(m[2, 1] - m[1, 2]));
        q.y *= Mathf.Sign(q.y*(m[0, 2] - m[2, 0]));
        q.z *= Mathf.Sign(q.z*(m[1, 0] - m[0, 1]));
        return q;
    }

    /// <summary>
    /// convert an euler angle into a quaternion
    /// </summary>
    public static Quaternion AngleQuaternion(Vector3 angles)
    {
        // Half angles are used because a quaternion stores the sine and cosine of half the
        // rotation. For angles (0,0,π): z = 1 and x = y = w = 0, a half turn about z.
        Quaternion quaternion = new Quaternion();
        float angle = angles[2]*0.5f;
        float sr = Mathf.Sin(angle);
        float cr = Mathf.Cos(angle);
        angle = angles[1]*0.5f;
        float sp = Mathf.Sin(angle);
        float cp = Mathf.Cos(angle);
        angle = angles[0]*0.5f;
        float sy = Mathf.Sin(angle);
        float cy = Mathf.Cos(angle);
        quaternion.x = sy*cp*cr - cy*sp*sr;
        quaternion.y = cy*sp*cr + sy*cp*sr;
        quaternion.z = cy*cp*sr - sy*sp*cr;
        quaternion.w = cy*cp*cr + sy*sp*sr;
        return quaternion;
    }

    /// <summary>
    /// Spherical interpolation in which t=0 gives p and t=1 gives q; the result is written to qt.
    /// </summary>
    public static void QuaternionSlerp(Quaternion p, Quaternion q, float t, ref Quaternion qt)
    {
        int i;
        float quatDifference = 0;
        float quatDifferenceNegative = 0;
        // decide if one of the quaternions is backwards
        i = 0;
        // q is a copy, so negating it affects only this call. Comparing |p−q|² with |p+q|² picks
        // whichever of q or −q is nearer p, which keeps the blend on the shorter arc.
        for (; i < 4; i++)
        {
            quatDifference += (p[i] - q[i])*(p[i] - q[i]);
            quatDifferenceNegative += (p[i] + q[i])*(p[i] + q[i]);
        }
        if (quatDifference > quatDifferenceNegative)
        {
            i = 0;
            for (; i < 4; i++)
            {
                q[i] = -q[i];
            }
        }
        float cosom = p[0]*q[0] + p[1]*q[1] + p[2]*q[2] + p[3]*q[3];
        float sclp;
        float sclq;
        float omega;
        float sinom;
        // The 1e-8 margins keep the code from dividing by a sine near zero. When cosom is near 1,
        // a linear blend is used instead; for example, t = 0.25 gives 0.75·p + 0.25·q.
        if ((1.0 + cosom) > 0.00000001f)
        {
            if ((1.0 - cosom) > 0.00000001f)
            {
                omega = Mathf.Acos(cosom);
                sinom = Mathf.Sin(omega);
                sclp = Mathf.Sin((1.0f - t)*omega)/sinom;
                sclq = Mathf.Sin(t*omega)/sinom;
            }
            else
            {
                sclp = 1.0f - t;
                sclq = t;
            }
            i = 0;
            for (; i < 4; i++)
            {
                qt[i] = sclp*p[i] + sclq*q[i];
            }
        }
        else
        {
            // When p and q are nearly opposite, qt is first set to a quaternion perpendicular to
            // p. x, y and z are then blended with sine weights over a quarter turn, and qt[3]
            // keeps the value p[2] from the perpendicular step.
            qt[0] = -p[1];
            qt[1] = p[0];
            qt[2] = -p[3];
            qt[3] = p[2];
            sclp = Mathf.Sin((1.0f - t)*0.5f*Mathf.PI);
            sclq = Mathf.Sin(t*0.5f*Mathf.PI);
            i = 0;
            for (; i < 3; i++)
            {
                qt[i] = sclp*p[i] + sclq*qt[i];
            }
        }
    }

    /// <summary>
    /// Indices 0 to 3 are x, y, z and w. A unit quaternion is expected, since the diagonal uses 1 −
    /// 2(…) without dividing by the norm. Translation and the bottom row stay zero.
    /// </summary>
    public static Matrix4x4 QuaternionMatrix(Quaternion quaternion)
    {
        Matrix4x4 matrix = new Matrix4x4();
        matrix.m00 = 1.0f - 2.0f*quaternion[1]*quaternion[1] - 2.0f*quaternion[2]*quaternion[2];
        matrix.m10 = 2.0f*quaternion[0]*quaternion[1] + 2.0f*quaternion[3]*quaternion[2];
        matrix.m20 = 2.0f*quaternion[0]*quaternion[2] - 2.0f*quaternion[3]*quaternion[1];
        matrix.m01 = 2.0f*quaternion[0]*quaternion[1] - 2.0f*quaternion[3]*quaternion[2];
        matrix.m11 = 1.0f - 2.0f*quaternion[0]*quaternion[0] - 2.0f*quaternion[2]*quaternion[2];
        matrix.m21 = 2.0f*quaternion[1]*quaternion[2] + 2.0f*quaternion[3]*quaternion[0];
        matrix.m02 = (2.0f*quaternion[0]*quaternion[2] + 2.0f*quaternion[3]*quaternion[1]);
        matrix.m12 = 2.0f*quaternion[1]*quaternion[2] - 2.0f*quaternion[3]*quaternion[0];
        matrix.m22 = (1.0f - 2.0f*quaternion[0]*quaternion[0] - 2.0f*quaternion[1]*quaternion[1]);
        return matrix;
    }
}
