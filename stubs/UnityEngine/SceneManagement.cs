// Plain stand-in for the Unity engine: UnityEngine.SceneManagement (the scripts only import the namespace).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
	}
}
