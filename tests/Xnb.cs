using System;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace Dormouse.Syrilio.Tests
{
	/// <summary>
	/// Writes one object as an XNB content file for the given reader, and loads it back through a
	/// ContentManager, as the game loads its content.
	/// </summary>
	public static class Xnb
	{
		public static T Load<T>(IServiceProvider services, Type reader, Action<BinaryWriter> writeData)
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			try
			{
				using (var file = new BinaryWriter(File.Create(Path.Combine(folder, "asset.xnb"))))
				{
					file.Write(new[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', (byte)5, (byte)0 });
					file.Write(0);
					file.Write7BitEncodedInt(1);
					file.Write(reader.AssemblyQualifiedName);
					file.Write(0);
					file.Write7BitEncodedInt(0);
					file.Write7BitEncodedInt(1);
					writeData(file);
					file.Seek(6, SeekOrigin.Begin);
					file.Write((int)file.BaseStream.Length);
				}
				using (var content = new ContentManager(services, folder))
				{
					return content.Load<T>("asset");
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
