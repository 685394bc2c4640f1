// Stand-in for the Unity engine's scene management: a load is carried out by StandIn at the end
// of the frame. Not Unity's code.
namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public struct Scene
	{
		public int buildIndex;
		public string name;
	}

	public static class SceneManager
	{
		internal static int active = -1;
		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static void LoadScene(int sceneBuildIndex) { StandIn.RequestScene(sceneBuildIndex); }
		public static void LoadScene(string sceneName) { StandIn.RequestScene(StandIn.SceneIndex(sceneName)); }
		public static Scene GetActiveScene() { return new Scene { buildIndex = active, name = StandIn.SceneName(active) }; }
		internal static void RaiseLoaded() { sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single); }
	}
}
