// Stand-in of the Unity engine (UnityEngine): rotations and matrices. Written from what src/ calls; not Unity's code.
using System;

namespace UnityEngine
{
    // Unit quaternion, left-handed axes (+X right, +Y up, +Z forward); angles in degrees.
    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            float h = angle * Mathf.Deg2Rad * 0.5f, s = MathF.Sin(h);
            return new Quaternion(n.x * s, n.y * s, n.z * s, MathF.Cos(h));
        }

        // Applied Z first, then X, then Y.
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

        // Inverse of Euler, each angle in 0..360.
        public Vector3 eulerAngles
        {
            get
            {
                double qx = x, qy = y, qz = z, qw = w, s = 2 / (qx * qx + qy * qy + qz * qz + qw * qw);
                double m12 = s * (qy * qz - qw * qx), m02 = s * (qx * qz + qw * qy), m22 = 1 - s * (qx * qx + qy * qy);
                double m10 = s * (qx * qy + qw * qz), m11 = 1 - s * (qx * qx + qz * qz);
                double m00 = 1 - s * (qy * qy + qz * qz), m01 = s * (qx * qy - qw * qz);
                double sx = Math.Clamp(-m12, -1, 1), ex = Math.Asin(sx), ey, ez;
                if (Math.Abs(sx) < 1 - 1e-6) { ey = Math.Atan2(m02, m22); ez = Math.Atan2(m10, m11); }
                else { ey = Math.Atan2(sx * m01, m00); ez = 0; }
                return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
            }
        }

        static float Wrap(double rad)
        {
            float d = (float)(rad * (180 / Math.PI) % 360);
            if (d < 0) d += 360;
            return d >= 360 ? 0 : d + 0f;
        }

        // Rotation whose +Z is forward and whose +Y lies toward upwards.
        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            // A zero forward returns identity silently here, whereas Unity also logs a "Look
            // rotation viewing vector is zero" message.
            if (f.sqrMagnitude == 0) return identity;
            Vector3 r = Vector3.Cross(upwards, f);
            if (r.sqrMagnitude < 1e-12f)
                r = Vector3.Cross(Mathf.Abs(f.y) > 0.9f ? new Vector3(0, 0, -f.y) : Vector3.up, f);
            r = r.normalized;
            return FromAxes(r, Vector3.Cross(f, r), f);
        }

        // Quaternion of the rotation matrix whose columns are the axes a, b, c.
        static Quaternion FromAxes(Vector3 a, Vector3 b, Vector3 c)
        {
            float t = a.x + b.y + c.z, s;
            if (t > 0) { s = MathF.Sqrt(t + 1) * 2; return new Quaternion((b.z - c.y) / s, (c.x - a.z) / s, (a.y - b.x) / s, s / 4); }
            if (a.x > b.y && a.x > c.z) { s = MathF.Sqrt(1 + a.x - b.y - c.z) * 2; return new Quaternion(s / 4, (b.x + a.y) / s, (c.x + a.z) / s, (b.z - c.y) / s); }
            if (b.y > c.z) { s = MathF.Sqrt(1 + b.y - a.x - c.z) * 2; return new Quaternion((b.x + a.y) / s, s / 4, (c.y + b.z) / s, (c.x - a.z) / s); }
            s = MathF.Sqrt(1 + c.z - a.x - b.y) * 2;
            return new Quaternion((c.x + a.z) / s, (c.y + b.z) / s, s / 4, (a.y - b.x) / s);
        }

        // Componentwise blend along the shorter way, t clamped to 0..1, normalized.
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float k = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -t : t;
            Quaternion q = new Quaternion(a.x * (1 - t) + b.x * k, a.y * (1 - t) + b.y * k, a.z * (1 - t) + b.z * k, a.w * (1 - t) + b.w * k);
            float m = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return m < 1e-9f ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        // a * b rotates by b first, then by a.
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2 * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
    }

    // 4x4 matrix acting on column vectors; this[row, column].
    public struct Matrix4x4
    {
        System.Numerics.Matrix4x4 m;

        public float this[int row, int column] { get => m[row, column]; set => m[row, column] = value; }

        public static Matrix4x4 identity => new Matrix4x4 { m = System.Numerics.Matrix4x4.Identity };

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 a = q * new Vector3(s.x, 0, 0), b = q * new Vector3(0, s.y, 0), c = q * new Vector3(0, 0, s.z);
            return new Matrix4x4 { m = new System.Numerics.Matrix4x4(a.x, b.x, c.x, pos.x, a.y, b.y, c.y, pos.y, a.z, b.z, c.z, pos.z, 0, 0, 0, 1) };
        }

        public Matrix4x4 inverse
        {
            get { System.Numerics.Matrix4x4.Invert(m, out System.Numerics.Matrix4x4 r); return new Matrix4x4 { m = r }; }
        }
        public Matrix4x4 transpose => new Matrix4x4 { m = System.Numerics.Matrix4x4.Transpose(m) };

        public Vector4 GetColumn(int i) => new Vector4(m[0, i], m[1, i], m[2, i], m[3, i]);

        public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
            m.M11 * p.x + m.M12 * p.y + m.M13 * p.z + m.M14,
            m.M21 * p.x + m.M22 * p.y + m.M23 * p.z + m.M24,
            m.M31 * p.x + m.M32 * p.y + m.M33 * p.z + m.M34);
        public Vector3 MultiplyPoint(Vector3 p) => MultiplyPoint3x4(p) / (m.M41 * p.x + m.M42 * p.y + m.M43 * p.z + m.M44);
        public Vector3 MultiplyVector(Vector3 v) => new Vector3(
            m.M11 * v.x + m.M12 * v.y + m.M13 * v.z,
            m.M21 * v.x + m.M22 * v.y + m.M23 * v.z,
            m.M31 * v.x + m.M32 * v.y + m.M33 * v.z);

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4 { m = a.m * b.m };
        public static Vector4 operator *(Matrix4x4 a, Vector4 v) => new Vector4(
            a.m.M11 * v.x + a.m.M12 * v.y + a.m.M13 * v.z + a.m.M14 * v.w,
            a.m.M21 * v.x + a.m.M22 * v.y + a.m.M23 * v.z + a.m.M24 * v.w,
            a.m.M31 * v.x + a.m.M32 * v.y + a.m.M33 * v.z + a.m.M34 * v.w,
            a.m.M41 * v.x + a.m.M42 * v.y + a.m.M43 * v.z + a.m.M44 * v.w);
    }
}
