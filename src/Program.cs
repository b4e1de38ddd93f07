/*
 * Entry point: creates the ZeroGame instance, runs its game loop, and disposes of it when Run
 * returns.
 */
namespace ZeroGame
{
    /// <summary>
    /// The main class.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main(string[] args)
        {
            using (ZeroGame game = new ZeroGame())
            {
                game.Run();
            }
        }
    }
}
