using UnityEngine;

/// <summary>
/// The start: registers this game's prefabs and Main scene, builds the boot scene and hands over to
/// the engine's player, which runs the frames and the typed commands.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Boot();
		Player.Run(args);
	}

	public static void Boot()
	{
		MainScene.RegisterPrefabs();
		Application.RegisterScene("Main", MainScene.BuildMain);
		MainScene.BuildPreload();
	}
}
