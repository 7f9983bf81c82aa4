// Stand-in of the Unity engine (cameras, renderers, textures, lights, sound, animation): only the members the
// game's scripts and the example host call. No renderer: a camera with a target texture only clears it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }
	public enum TextureFormat { RGB24 = 3 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public int cullingMask = -1;
		public Color backgroundColor;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float h = (float)Math.Tan(fieldOfView * Math.PI / 360);
			var d = new Vector3((pos.x / Screen.width * 2 - 1) * h * Screen.width / Screen.height, (pos.y / Screen.height * 2 - 1) * h, 1);
			return new Ray(transform.position, transform.rotation * d);
		}
		/// <summary>
		/// Only fills the target texture with backgroundColor, whatever clearFlags is, and draws
		/// nothing; with no target texture it does nothing at all.
		/// </summary>
		public void Render()
		{
			if (!targetTexture) return;
			var px = targetTexture.pixels;
			for (int i = 0; i < px.Length; i += 4) { px[i] = (byte)(backgroundColor.r * 255); px[i + 1] = (byte)(backgroundColor.g * 255); px[i + 2] = (byte)(backgroundColor.b * 255); px[i + 3] = 255; }
		}
	}

	public class Texture : Object { public int width, height; internal byte[] pixels; }

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; pixels = new byte[width * height * 4]; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new byte[width * height * 4]; }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
		public bool LoadImage(byte[] data)
		{
			try
			{
				var img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				(width, height, pixels) = (img.Width, img.Height, img.Data);
				return true;
			}
			catch (Exception) { return false; }
		}
		public byte[] EncodeToJPG()
		{
			var s = new MemoryStream();
			new ImageWriter().WriteJpg(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s, 75);
			return s.ToArray();
		}
		public void ReadPixels(Rect source, int destX, int destY)
		{
			var src = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
				Array.Copy(src.pixels, (((int)source.y + y) * src.width + (int)source.x) * 4, pixels, ((destY + y) * width + destX) * 4, (int)source.width * 4);
		}
		/// <summary>
		/// ReadPixels already writes into the pixel array, so there is nothing to do; in Unity,
		/// Apply uploads changes made on the CPU to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public int renderQueue = 2000;
		public Texture mainTexture;
		public Material() => name = "";
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] materials = new Material[1];
		public Material material { get => materials[0]; set => materials = new[] { value }; }
	}
	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public List<Vector3> points = new List<Vector3>();
		public float startWidth, endWidth;
		public int positionCount
		{
			get => points.Count;
			set { while (points.Count < value) points.Add(Vector3.zero); points.RemoveRange(Math.Max(value, 0), points.Count - Math.Max(value, 0)); }
		}
		public void SetVertexCount(int count) => positionCount = count;
		public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < points.Count) points[index] = position; }
		public void SetPositions(Vector3[] positions) { for (int i = 0; i < positions.Length && i < points.Count; i++) points[i] = positions[i]; }
		public Vector3 GetPosition(int index) => points[index];
		public void SetWidth(float start, float end) => (startWidth, endWidth) = (start, end);
	}

	public class Light : Behaviour { }
	public class TextMesh : Component { public string text = ""; }
	public class GUITexture : Behaviour { public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f); }
	public class CanvasGroup : Component { public float alpha = 1; public bool interactable = true; }
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1, volume = 1;
		public bool isPlaying;
		/// <summary>
		/// isPlaying stays true until Pause; in Unity it turns false by itself when the clip ends.
		/// </summary>
		public void Play() => isPlaying = true;
		public void Pause() => isPlaying = false;
		public void UnPause() => isPlaying = true;
	}

	public class Animator : Behaviour
	{
		[NonSerialized] public Dictionary<string, float> floats = new Dictionary<string, float>();
		public float[] layerWeights = new float[8];
		public string state;
		public Vector3 lookAtPosition;
		public float lookAtWeight;
		public void SetFloat(string name, float value) => floats[name] = value;
		public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;
		/// <summary>
		/// Switches the state at once and ignores the duration; Unity blends into the new state
		/// over transitionDuration.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration) => state = stateName;
		public void SetLookAtPosition(Vector3 lookAtPosition) => this.lookAtPosition = lookAtPosition;
		public void SetLookAtWeight(float weight) => lookAtWeight = weight;
	}
}
