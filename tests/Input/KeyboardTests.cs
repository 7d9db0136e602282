/*
 * Feeds key states into Keyboard's private list of held keys and checks a four-key stick and a
 * button across three updates.
 */
using System.Collections.Generic;
using System.Reflection;
using Dormouse.Syrilio.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Dormouse.Syrilio.Tests.Input
{
	public class KeyboardTests
	{
		[Fact]
		public void KeysActAsAStickAndAsAButton()
		{
			Gpu.Run(game =>
			{
				// The keys held down, as the window's key events leave them.
				var held = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
				var stick = new KeyboardStick(Keys.Left, Keys.Right, Keys.Up, Keys.Down);
				var button = new KeyboardButton(Keys.Space);
				var time = new GameTime();
				try
				{
					held.Add(Keys.Left);
					held.Add(Keys.Up);
					held.Add(Keys.Space);
					stick.Update(time);
					button.Update(time);
					// Left and Up give (-1, 1), normalised to about (-0.7071, 0.7071).
					Assert.Equal(-0.7071f, stick.Direction.X, 3);
					Assert.Equal(0.7071f, stick.Direction.Y, 3);
					Assert.True(button.IsPressed && !button.WasPressed);

					held.Add(Keys.Right);
					stick.InvertedY = true;
					stick.Update(time);
					button.Update(time);
					// Left and Right cancel out, and InvertedY turns Up into -Y.
					Assert.Equal(-Vector2.UnitY, stick.Direction);
					Assert.True(button.IsPressed && button.WasPressed);

					held.Clear();
					stick.Update(time);
					button.Update(time);
					Assert.Equal(Vector2.Zero, stick.Direction);
					// WasPressed reports the previous update, so it stays true on the frame of
					// release.
					Assert.True(!button.IsPressed && button.WasPressed);
				}
				finally
				{
					// The list is static, so the held keys are cleared even when an assertion
					// fails, which keeps them out of later tests.
					held.Clear();
				}
			});
		}
	}
}
