namespace FiskalClif {
	#if WINDOWS || LINUX
	/// <summary>
	/// The main class.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main(string[] args)
		{
			using (var game = new Game1())
				game.Run();
		}
	}
	#endif
}
