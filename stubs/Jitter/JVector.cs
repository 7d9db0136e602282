// Stand-in for the Jitter physics library (v1): its vector type, holding only what
// Dormouse.Syrilio's CollisionManager calls. The stand-in hands the geometry on to Jitter2, so the
// vector converts to and from Jitter2's own.

namespace Jitter.LinearMath
{
    /// <summary>
    /// A 3D vector of floats.
    /// </summary>
    public struct JVector
    {
        public float X;
        public float Y;
        public float Z;

        public JVector(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static JVector operator *(JVector value, float scale)
        {
            return new JVector(value.X * scale, value.Y * scale, value.Z * scale);
        }

        internal Jitter2.LinearMath.JVector ToJitter2()
        {
            return new Jitter2.LinearMath.JVector(X, Y, Z);
        }

        internal static JVector FromJitter2(Jitter2.LinearMath.JVector value)
        {
            return new JVector(value.X, value.Y, value.Z);
        }
    }
}
