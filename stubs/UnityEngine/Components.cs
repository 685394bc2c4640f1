// Stand-in for the Unity engine's assets and plain components (materials, renderers, text meshes,
// camera, animator, audio, particles) and its static services (Time, Screen, Debug, Application).
// Nothing is drawn or played; each keeps the state the scripts set and read. Not Unity's code.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Material : Object
	{
		public Vector2 mainTextureOffset;
		public Material(string name) { this.name = name; }
	}

	public class Font : Object
	{
		public Material material;
		public Font(string name) { this.name = name; material = new Material(name); }
	}

	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		public Material material { get { return shared.FirstOrDefault(); } set { materials = new[] { value }.Concat(shared.Skip(1)).ToArray(); } }
		/// <summary>A copy of the array, as on the engine: changing it changes nothing until it is set back.</summary>
		public Material[] materials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public Font font;
	}

	public class Camera : Behaviour
	{
		/// <summary>The first active camera.</summary>
		public static Camera main { get { return StandIn.all.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c); } }
	}

	public class Animator : Behaviour
	{
		public string state = "";
		public void Play(string stateName) { state = stateName; }
		public void CrossFade(string stateName, float transitionDuration) { state = stateName; }
	}

	public class AudioSource : Behaviour
	{
		public float pitch = 1, volume = 1;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		public void Play() { }
	}

	public static class Time
	{
		public static float deltaTime, time;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
		public static int sleepTimeout;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine("[log] " + message); }
		public static void LogWarning(object message) { Console.WriteLine("[warning] " + message); }
	}

	public static class Application
	{
		public static void OpenURL(string url) { Console.WriteLine("[open url] " + url); }
	}
}
