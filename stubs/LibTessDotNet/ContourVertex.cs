// Stand-in for LibTessDotNet's contour types (ContourVertex, Vec3 and the option enums), holding
// only what Dormouse.Syrilio.Bubblegum's MeshBuilder uses. The work itself is handed on to Clipper2
// in Tess.cs.

namespace LibTessDotNet
{
    /// <summary>
    /// A point whose coordinates are fields, so a caller can set them in place inside an array.
    /// </summary>
    public struct Vec3
    {
        public float X;
        public float Y;
        public float Z;
    }

    /// <summary>
    /// One point of a contour given to, or produced by, the tessellator. Only X and Y are read; Z
    /// is zero on output.
    /// </summary>
    public struct ContourVertex
    {
        public Vec3 Position;
    }

    /// <summary>
    /// How a contour is turned before the winding rule is applied.
    /// </summary>
    public enum ContourOrientation
    {
        /// <summary>
        /// Each contour is made counter-clockwise (x right, y up), so under NonZero every contour
        /// adds to the winding number and an inner contour does not cut a hole.
        /// </summary>
        CounterClockwise
    }

    /// <summary>
    /// Which regions of the overlapping contours are filled.
    /// </summary>
    public enum WindingRule
    {
        EvenOdd,
        NonZero
    }

    /// <summary>
    /// The shape of the output elements. Polygons with a polygon size of 3 are triangles.
    /// </summary>
    public enum ElementType
    {
        Polygons
    }
}
