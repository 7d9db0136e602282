using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Dormouse.Syrilio.Terrain
{
    /// <summary>
    /// The points of a generated path in order, each with its flag.
    /// </summary>
    public class TerrainBuilderPath
    {
        private List<Vector2> mPoints = new List<Vector2>();
        private List<bool> mFlags = new List<bool>();

        public int Count { get { return mPoints.Count; } }

        public Vector2 this[int index] { get { return mPoints[index]; } }

        public bool GetFlag(int index)
        {
            return mFlags[index];
        }

        public void Add(Vector2 point, bool flag)
        {
            mPoints.Add(point);
            mFlags.Add(flag);
        }
    }
}
