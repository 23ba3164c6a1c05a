// Stand-in of the Unity engine: the built-in components the game's scripts touch. Rendering, physics,
// animation and particles keep their state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
		public int sortingOrder;
		public string sortingLayerName = "Default";

		public Material sharedMaterial { get { return material; } set { material = value; } }
		/// <summary>
		/// Here materials holds only one material: the getter gives a one-element array and the
		/// setter keeps just the first entry, unlike Unity, which returns all of the renderer's
		/// materials.
		/// </summary>
		public Material[] materials { get { return new[] { material }; } set { material = value.Length > 0 ? value[0] : null; } }
		/// <summary>
		/// These bounds are centred on the position and use lossyScale as their size, unlike Unity,
		/// which gives the world box of the drawn mesh.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
		public bool flipY;

		public new Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 size = sprite == null ? Vector3.zero : sprite.bounds.size;
				return new Bounds(transform.position, new Vector3(size.x * s.x, size.y * s.y, 0f));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public float characterSize = 1f;
	}

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float depth;
		public Color backgroundColor = Color.black;
		public int cullingMask = -1;

		public static Camera main
		{
			get
			{
				// This stub returns a camera tagged MainCamera whether or not it is enabled,
				// unlike Unity, which takes the first enabled one.
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
					if (((Camera)o).gameObject.CompareTag("MainCamera"))
						return (Camera)o;
				return null;
			}
		}

		float Aspect { get { return (float)Screen.width / Screen.height; } }

		/// World point to viewport (0..1) for an orthographic camera looking along +z.
		public Vector3 WorldToViewportPoint(Vector3 world)
		{
			Vector3 c = transform.position;
			// The orthographic flag and the camera's rotation are ignored, so the mapping is
			// always that of an unrotated orthographic camera, unlike Unity, which projects in
			// perspective when orthographic is false.
			return new Vector3((world.x - c.x) / (2f * orthographicSize * Aspect) + 0.5f, (world.y - c.y) / (2f * orthographicSize) + 0.5f, world.z - c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 viewport)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (viewport.x - 0.5f) * 2f * orthographicSize * Aspect, c.y + (viewport.y - 0.5f) * 2f * orthographicSize, c.z + viewport.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			return ViewportToWorldPoint(new Vector3(screen.x / Screen.width, screen.y / Screen.height, screen.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 v = WorldToViewportPoint(world);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
		public RenderMode renderMode;
		public int sortingOrder;
		public bool overrideSorting;
		public string sortingLayerName = "Default";
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> mParameters = new Dictionary<string, object>();

		public void SetBool(string name, bool value) { mParameters[name] = value; }
		public bool GetBool(string name) { return mParameters.TryGetValue(name, out object v) && (bool)v; }
		public void SetTrigger(string name) { mParameters[name] = true; }
		public void Play(string state) { mParameters["state"] = state; }
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;

		public virtual bool OverlapPoint(Vector2 point) { return false; }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		public override bool OverlapPoint(Vector2 point)
		{
			Vector3 s = transform.lossyScale;
			Vector2 centre = (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
			return (point - centre).magnitude <= radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		public override bool OverlapPoint(Vector2 point)
		{
			Vector3 s = transform.lossyScale;
			Vector2 centre = (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
			return Math.Abs(point.x - centre.x) <= size.x * Math.Abs(s.x) / 2f && Math.Abs(point.y - centre.y) <= size.y * Math.Abs(s.y) / 2f;
		}
	}

	public class ParticleSystemRenderer : Renderer { }

	public class ParticleSystem : Component
	{
		Particle[] mParticles = new Particle[0];

		public float startSpeed = 5f;
		public float startSize = 1f;
		public float startLifetime = 5f;
		public float duration = 5f;
		public int maxParticles = 1000;
		public EmissionModule emission = new EmissionModule();
		public bool isPlaying { get; private set; }
		public int particleCount { get { return mParticles.Length; } }

		/// <summary>
		/// Play only sets isPlaying and emits no particles, unlike Unity.
		/// </summary>
		public void Play() { isPlaying = true; }

		public void Stop()
		{
			isPlaying = false;
			mParticles = new Particle[0];
		}

		public void Clear() { mParticles = new Particle[0]; }

		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, mParticles.Length);
			Array.Copy(mParticles, particles, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			mParticles = new Particle[Math.Min(size, maxParticles)];
			Array.Copy(particles, mParticles, mParticles.Length);
		}

		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float lifetime;
			public float startLifetime;
			public float remainingLifetime { get { return lifetime; } set { lifetime = value; } }
		}

		public struct MinMaxCurve
		{
			public float constant;

			public MinMaxCurve(float constant) { this.constant = constant; }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public class EmissionModule
		{
			public bool enabled = true;
			public MinMaxCurve rate = new MinMaxCurve(10f);
		}
	}

	public static class RectTransformUtility
	{
		/// A screen point in the rectangle's local space (the camera, if any, is orthographic and unmoved).
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
	}
}
