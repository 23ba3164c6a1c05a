// Stand-in of the Unity engine: Component, Behaviour, MonoBehaviour, Transform and RectTransform.
// Transforms keep the hierarchy and positions (a child's world position is its parent's position
// plus its scaled local position; rotation is kept but turns nothing).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;
		internal bool mAwoken;
		internal bool mEnableCalled;
		internal bool mStarted;

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject?.transform; } }
		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }

		public override string name
		{
			get { return mGameObject != null ? mGameObject.name : base.name; }
			set { if (mGameObject != null) mGameObject.name = value; else base.name = value; }
		}

		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
		public bool CompareTag(string t) { return mGameObject.CompareTag(t); }
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value)
					return;
				mEnabled = value;
				if (mGameObject != null)
					FrameLoop.Sync(this);
			}
		}

		public bool isActiveAndEnabled { get { return mEnabled && mGameObject != null && mGameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new ArgumentNullException(nameof(routine));
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return FrameLoop.StartCoroutine(this, routine);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)Messages.Invoke(this, methodName));
		}

		public void StopCoroutine(Coroutine routine) { FrameLoop.StopCoroutine(routine); }

		public void StopCoroutine(IEnumerator routine) { FrameLoop.StopCoroutine(this, routine); }

		public void StopAllCoroutines() { FrameLoop.StopAllCoroutines(this); }

		public void Invoke(string methodName, float time)
		{
			// Unity schedules Invoke apart from coroutines, so StopAllCoroutines leaves it pending
			// there; here it runs as a coroutine, so StopAllCoroutines cancels a pending Invoke.
			StartCoroutine(InvokeLater(methodName, time));
		}

		IEnumerator InvokeLater(string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			Messages.Invoke(this, methodName);
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform mParent;
		[NonSerialized] internal readonly List<Transform> mChildren = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return mParent; }
			set { SetParent(value, true); }
		}

		public Transform root { get { return mParent == null ? this : mParent.root; } }
		public int childCount { get { return mChildren.Count; } }

		public Transform GetChild(int index) { return mChildren[index]; }

		public IEnumerator GetEnumerator() { return mChildren.ToList().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == mParent)
				return;
			Vector3 world = position;
			Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			mParent?.mChildren.Remove(this);
			mParent = p;
			p?.mChildren.Add(this);
			if (worldPositionStays)
			{
				position = world;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (p != null && !p.gameObject.mIsAsset && gameObject.mIsAsset)
				gameObject.EnterScene();
			else if (wasActive != gameObject.activeInHierarchy)
				FrameLoop.Activate(gameObject);
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Vector3 lossyScale
		{
			get
			{
				Vector3 ps = mParent == null ? Vector3.one : mParent.lossyScale;
				return new Vector3(ps.x * localScale.x, ps.y * localScale.y, ps.z * localScale.z);
			}
		}

		public Vector3 position
		{
			get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
			set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
			set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 TransformPoint(Vector3 local)
		{
			Vector3 s = lossyScale;
			return position + new Vector3(local.x * s.x, local.y * s.y, local.z * s.z);
		}

		public Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 s = lossyScale;
			Vector3 d = world - position;
			return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
		}

		/// <summary>
		/// Unity's Translate moves along the object's own rotated axes in world units, but this
		/// stub adds the vector to localPosition, so under a parent scaled by 2 a move of 1 goes 2
		/// in the world.
		/// </summary>
		public void Translate(Vector3 by) { localPosition += by; }

		public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }

		/// Finds a child by name, or by a path of names ("A/B"), active or not.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0)
					continue;
				t = t.mChildren.FirstOrDefault(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.mParent)
				if (t == p)
					return true;
			return false;
		}

		/// <summary>
		/// Unity gives a root object its place among the scene's roots and lets SetSiblingIndex
		/// move it; in this stub a root is always at 0 and SetSiblingIndex leaves it where it is.
		/// </summary>
		public int GetSiblingIndex() { return mParent == null ? 0 : mParent.mChildren.IndexOf(this); }

		public void SetSiblingIndex(int index)
		{
			if (mParent == null)
				return;
			mParent.mChildren.Remove(this);
			mParent.mChildren.Insert(Math.Max(0, Math.Min(index, mParent.mChildren.Count)), this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void DetachChildren()
		{
			foreach (Transform c in mChildren.ToArray())
				c.SetParent(null);
		}
	}

	/// A UI transform. The anchored position is kept as the local position (anchors at the parent's pivot).
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector3 anchoredPosition3D
		{
			get { return localPosition; }
			set { localPosition = value; }
		}

		Vector2 ParentSize
		{
			get
			{
				var p = mParent as RectTransform;
				return p == null ? new Vector2(Screen.width, Screen.height) : p.rect.size;
			}
		}

		public Rect rect
		{
			get
			{
				Vector2 ps = ParentSize;
				var size = new Vector2(sizeDelta.x + ps.x * (anchorMax.x - anchorMin.x), sizeDelta.y + ps.y * (anchorMax.y - anchorMin.y));
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y); }
			set
			{
				Vector2 d = value - offsetMin;
				sizeDelta -= d;
				anchoredPosition += new Vector2(d.x * (1 - pivot.x), d.y * (1 - pivot.y));
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + new Vector2(sizeDelta.x * (1 - pivot.x), sizeDelta.y * (1 - pivot.y)); }
			set
			{
				Vector2 d = value - offsetMax;
				sizeDelta += d;
				anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y);
			}
		}

		public void SetSizeWithCurrentAnchors(RectTransform.Axis axis, float size)
		{
			if (axis == Axis.Horizontal)
				sizeDelta = new Vector2(size - ParentSize.x * (anchorMax.x - anchorMin.x), sizeDelta.y);
			else
				sizeDelta = new Vector2(sizeDelta.x, size - ParentSize.y * (anchorMax.y - anchorMin.y));
		}

		public enum Axis { Horizontal, Vertical }
	}
}
