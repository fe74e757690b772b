// Stand-in for UnityEngine.SceneManagement (the Unity engine's scenes): the game imports the namespace and calls nothing in it.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}
