// Stand-in of the Unity engine: GameObject with its components, activation and the scene list.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> sSceneObjects = new List<GameObject>();

		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mIsAsset;
		Transform mTransform;

		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false)
		{
			EnterScene();
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		/// An object built off the scene (a prefab asset or a copy being made); EnterScene brings it in.
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			mIsAsset = true;
			mTransform = new Transform();
			AttachComponent(mTransform);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return mActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (mDestroyed || mIsAsset || !mActiveSelf)
					return false;
				Transform p = mTransform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public bool isStatic { get; set; }

		internal void AttachComponent(Component c)
		{
			c.mGameObject = this;
			mComponents.Add(c);
		}

		internal void ReplaceTransform(Transform t)
		{
			Transform old = mTransform;
			t.mGameObject = this;
			t.mParent = old.mParent;
			t.mChildren.AddRange(old.mChildren);
			foreach (Transform child in t.mChildren)
				child.mParent = t;
			if (old.mParent != null)
				old.mParent.mChildren[old.mParent.mChildren.IndexOf(old)] = t;
			t.localPosition = old.localPosition;
			t.localScale = old.localScale;
			t.localRotation = old.localRotation;
			mComponents[mComponents.IndexOf(old)] = t;
			mTransform = t;
			old.mDestroyed = true;
		}

		/// Registers this hierarchy in the scene and wakes what is active.
		internal void EnterScene()
		{
			foreach (GameObject go in SelfAndDescendants())
			{
				go.mIsAsset = false;
				if (!sSceneObjects.Contains(go))
					sSceneObjects.Add(go);
			}
			FrameLoop.Activate(this);
		}

		internal IEnumerable<GameObject> SelfAndDescendants()
		{
			yield return this;
			foreach (Transform child in mTransform.mChildren.ToArray())
				foreach (GameObject go in child.gameObject.SelfAndDescendants())
					yield return go;
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value)
				return;
			if (value)
			{
				mActiveSelf = true;
				FrameLoop.Activate(this);
			}
			else
			{
				FrameLoop.Deactivate(this);
				mActiveSelf = false;
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
				foreach (Type t in req.Types)
					if (t != null && GetComponent(t) == null)
						AddComponent(t);
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (!type.IsInstanceOfType(mTransform))
					ReplaceTransform((Transform)Activator.CreateInstance(type, true));
				return mTransform;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			AttachComponent(c);
			if (activeInHierarchy)
				FrameLoop.Wake(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
				if (type.IsInstanceOfType(c) && !c.mDestroyed)
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			return mComponents.FirstOrDefault(c => c.GetType().Name == type && !c.mDestroyed);
		}

		public T[] GetComponents<T>()
		{
			return mComponents.Where(c => c is T && !c.mDestroyed).Cast<T>().ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			Collect(found, includeInactive, true);
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive, bool self)
		{
			if (!includeInactive && !mActiveSelf)
				return;
			found.AddRange(GetComponents<T>());
			foreach (Transform child in mTransform.mChildren)
				child.gameObject.Collect(found, includeInactive, false);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = mTransform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default(T);
		}

		public bool CompareTag(string t) { return tag == t; }

		/// Finds an active object in the scene by name, or by a path from a root ("Root/Child").
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			string path = name.TrimStart('/');
			if (path.Contains("/"))
			{
				string root = path.Substring(0, path.IndexOf('/'));
				foreach (GameObject go in sSceneObjects)
				{
					if (go.mTransform.parent != null || go.name != root || !go.activeInHierarchy)
						continue;
					Transform t = go.mTransform.Find(path.Substring(root.Length + 1));
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
				return null;
			}
			return sSceneObjects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return sSceneObjects.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}
	}
}
