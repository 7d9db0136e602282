using System.IO;
using Dormouse.Syrilio.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Spine;

namespace Dormouse.Syrilio.Tests
{
	/// <summary>
	/// A small skeleton written as an XNB content file for SkeletonDataReader, in the Spine
	/// stand-in's layout: a root bone and a child bone at (10, 0); slot "arm" on the child with its
	/// attachment at (2, 0) and slot "body" on the root; "walking" turns the child from 0 to 90
	/// degrees over one second, "idle" has no keys.
	/// </summary>
	internal static class SkeletonContent
	{
		/// <summary>
		/// Writes the file into a fresh folder and loads it with a ContentManager rooted there.
		/// </summary>
		public static SkeletonData Load()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			try
			{
				File.WriteAllBytes(Path.Combine(folder, "skeleton.xnb"), Xnb(Skeleton()));
				// SkeletonDataReader needs no graphics device, so a plain service container does.
				using (var content = new ContentManager(new GameServiceContainer(), folder))
				{
					return content.Load<SkeletonData>("skeleton");
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		private static byte[] Skeleton()
		{
			var stream = new MemoryStream();
			using (var w = new BinaryWriter(stream))
			{
				w.Write(2);
				Bone(w, "root", -1, 0f);
				Bone(w, "upper", 0, 10f);
				w.Write(2);
				Slot(w, "arm", 1, 2f);
				Slot(w, "body", 0, 0f);
				w.Write(2);
				w.Write("walking"); w.Write(1f);
				w.Write(1);
				w.Write(1); w.Write(2);
				w.Write(0f); w.Write(0f);
				w.Write(1f); w.Write(90f);
				w.Write("idle"); w.Write(1f);
				w.Write(0);
			}
			return stream.ToArray();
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

		private static byte[] Xnb(byte[] data)
		{
			var stream = new MemoryStream();
			using (var w = new BinaryWriter(stream))
			{
				w.Write(new[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', (byte)5, (byte)0 });
				w.Write(0);
				w.Write7BitEncodedInt(1);
				w.Write(typeof(SkeletonDataReader).FullName + ", " + typeof(SkeletonDataReader).Assembly.GetName().Name);
				w.Write(0);
				w.Write7BitEncodedInt(0);
				w.Write7BitEncodedInt(1);
				w.Write(data);
				w.Seek(6, SeekOrigin.Begin);
				w.Write((int)stream.Length);
			}
			return stream.ToArray();
		}
	}
}
