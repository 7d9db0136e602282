using System.IO;
using Dormouse.Syrilio.Graphics;
using Microsoft.Xna.Framework;
using Spine;

namespace Dormouse.Syrilio.Tests.Graphics
{
	/// <summary>
	/// A small skeleton written as content for SkeletonDataReader, in the Spine
	/// stand-in's layout: a root bone and a child bone at (10, 0); slot "arm" on the child with its
	/// attachment at (2, 0) and slot "body" on the root; "walking" turns the child from 0 to 180
	/// degrees over two seconds, "idle" has no keys.
	/// </summary>
	internal static class SkeletonContent
	{
		/// <summary>
		/// Loads it through a ContentManager; SkeletonDataReader needs no graphics device.
		/// </summary>
		public static SkeletonData Load()
		{
			return Xnb.Load<SkeletonData>(new GameServiceContainer(), typeof(SkeletonDataReader), Skeleton);
		}

		private static void Skeleton(BinaryWriter w)
		{
			w.Write(2);
			Bone(w, "root", -1, 0f);
			Bone(w, "upper", 0, 10f);
			w.Write(2);
			Slot(w, "arm", 1, 2f);
			Slot(w, "body", 0, 0f);
			w.Write(2);
			w.Write("walking"); w.Write(2f);
			w.Write(1);
			w.Write(1); w.Write(2);
			w.Write(0f); w.Write(0f);
			w.Write(2f); w.Write(180f);
			w.Write("idle"); w.Write(1f);
			w.Write(0);
		}

		private static void Bone(BinaryWriter w, string name, int parent, float x)
		{
			w.Write(name); w.Write(parent);
			w.Write(x); w.Write(0f); w.Write(0f); w.Write(1f); w.Write(1f);
		}

		private static void Slot(BinaryWriter w, string name, int bone, float x)
		{
			w.Write(name); w.Write(bone); w.Write(true);
			w.Write(name); w.Write(x); w.Write(0f); w.Write(0f); w.Write(1f); w.Write(1f);
		}
	}
}
