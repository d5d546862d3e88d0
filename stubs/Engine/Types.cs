// Stand-in for the Unity engine's value types, device facts, assets and the audio and particle
// components (UnityEngine): they keep their values; nothing sounds or draws.
using System;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 one => new Vector3(1f, 1f, 1f);

		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	}

	public struct Color
	{
		public float r, g, b, a;

		public static Color black => new Color { a = 1f };
	}

	public struct Touch { }

	public enum TextAnchor { LowerCenter }

	public static class Mathf
	{
		public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

		public static float Min(float a, float b) => Math.Min(a, b);
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();

		public static float value => (float)random.NextDouble();

		public static float Range(float min, float max) => min + value * (max - min);
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 480 in this stub, where Unity gives the current screen's width in pixels.
		/// </summary>
		public static int width => 480;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// The machine name in this stub, where Unity gives an identifier of the device.
		/// </summary>
		public static string deviceUniqueIdentifier => Environment.MachineName;
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class AudioClip : Object { }

	public class AudioListener : Component { }

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;

		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = true;

		public void Stop() => isPlaying = false;
	}

	public class ParticleSystem : Component
	{
		public float startSize = 1f, startSpeed = 1f, startRotation;
	}

	public class Renderer : Component
	{
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}
}
