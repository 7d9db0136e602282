using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Dormouse.Syrilio.Tests
{
	/// <summary>
	/// Writes one object as an XNB content file for the given reader, and loads it back through a
	/// ContentManager, as the game loads its content.
	/// </summary>
	public static class Xnb
	{
		public static T Load<T>(Game game, Type reader, Action<BinaryWriter> writeData)
		{
			string folder = Path.Combine(Path.GetTempPath(), "syrilio-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			using (var body = new MemoryStream())
			{
				using (var writer = new BinaryWriter(body, System.Text.Encoding.UTF8, true))
				{
					writer.Write7BitEncodedInt(1);
					writer.Write(reader.AssemblyQualifiedName);
					writer.Write(0);
					writer.Write7BitEncodedInt(0);
					writer.Write7BitEncodedInt(1);
					writeData(writer);
				}
				using (var file = new BinaryWriter(File.Create(Path.Combine(folder, "asset.xnb"))))
				{
					file.Write(new[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', (byte)5, (byte)0 });
					file.Write((int)body.Length + 10);
					file.Write(body.ToArray());
				}
			}
			using (var content = new ContentManager(game.Services, folder))
			{
				return content.Load<T>("asset");
			}
		}
	}
}
