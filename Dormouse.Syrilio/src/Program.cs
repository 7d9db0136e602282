/*
 * Creates the game, runs its loop until it exits, then disposes it.
 */
namespace Dormouse.Syrilio
{
	public static class Program
	{
		public static void Main()
		{
			using (var game = new SyrilioGame())
			{
				game.Run();
			}
		}
	}
}
