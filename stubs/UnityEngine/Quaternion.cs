// Stand-in for the engine's Quaternion: a rotation; Euler angles in degrees, applied z, then x, then y.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A rotation held as the unit quaternion x, y, z, w: products compose rotations or turn a
    /// vector, Inverse negates the vector part (the inverse of a unit quaternion), and eulerAngles
    /// reads degrees back out.
    /// </summary>
    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        // v + w t + u x t, with u the vector part and t = 2 u x v.
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = Cross(u, v) * 2f;
            return v + t * q.w + Cross(u, t);
        }

        static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion Euler(float x, float y, float z)
        {
            double h = Math.PI / 360.0;
            return new Quaternion(0f, (float)Math.Sin(y * h), 0f, (float)Math.Cos(y * h))
                * new Quaternion((float)Math.Sin(x * h), 0f, 0f, (float)Math.Cos(x * h))
                * new Quaternion(0f, 0f, (float)Math.Sin(z * h), (float)Math.Cos(z * h));
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        // Angles in 0..360; at x = +-90 the z turn is folded into y.
        public Vector3 eulerAngles
        {
            get
            {
                double s = Math.Max(-1.0, Math.Min(1.0, 2.0 * (w * x - y * z)));
                bool locked = Math.Abs(s) > 0.99999;
                double ey = locked ? Math.Atan2(2.0 * (w * y - x * z), 1.0 - 2.0 * (y * y + z * z)) : Math.Atan2(2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y));
                double ez = locked ? 0.0 : Math.Atan2(2.0 * (x * y + w * z), 1.0 - 2.0 * (x * x + z * z));
                return new Vector3(Deg(Math.Asin(s)), Deg(ey), Deg(ez));
            }
        }

        static float Deg(double r) => (float)((r * 180.0 / Math.PI % 360.0 + 360.0) % 360.0);
    }
}
