// Stand-in of the Unity engine (UnityEngine.Object): identity, naming, Instantiate as a deep copy
// and Destroy at the end of the frame. Written from the game's callers; draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Objects take an id from a shared counter, compare equal to null once destroyed, and are
	/// created through Cloner and removed through FrameLoop.
	/// </summary>
	public class Object
	{
		static int sNextId = 1;
		readonly int mId = sNextId++;
		string mName = "";
		internal bool mDestroyed;

		public virtual string name { get { return mName; } set { mName = value ?? ""; } }

		public int GetInstanceID() { return mId; }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public override bool Equals(object other) { return ReferenceEquals(this, other); }

		public override int GetHashCode() { return mId; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.mDestroyed;
			bool bNull = ReferenceEquals(b, null) || b.mDestroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (obj == null)
				return;
			FrameLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj == null)
				return;
			FrameLoop.DestroyNow(obj);
		}

		/// <summary>
		/// Empty here: in Unity it keeps the object alive when another scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { }

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Instantiate(original);
			GameObject go = copy as GameObject ?? (copy as Component)?.gameObject;
			if (go != null)
			{
				go.transform.position = position;
				go.transform.rotation = rotation;
			}
			return copy;
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Instantiate(original, parent, false);
		}

		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			// worldPositionStays is not used: the copy always takes the source's local position,
			// rotation and scale under parent, whereas Unity with true keeps the source's world
			// pose.
			GameObject copy = Cloner.Clone(source, parent);
			return original is GameObject ? copy : (Object)copy.GetComponent(original.GetType());
		}

		public static Object Instantiate(Object original)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject || original is Component)
				return Instantiate(original, null, true);
			return Cloner.CloneAsset(original);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in GameObject.sSceneObjects.ToArray())
			{
				if (go.mDestroyed || !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.mComponents)
					if (type.IsInstanceOfType(c) && !c.mDestroyed)
						found.Add(c);
			}
			return found.ToArray();
		}
	}

	/// Copies a GameObject hierarchy as Unity's Instantiate does: every component is made anew and
	/// its serialized fields copied; references into the copied hierarchy point at the copy.
	static class Cloner
	{
		internal static GameObject Clone(GameObject source, Transform parent)
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyObjects(source, map);
			foreach (var pair in map)
				if (pair.Key is Component src)
					CopyFields(src, (Component)pair.Value, map);
			copy.transform.SetParent(parent, false);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.localRotation = source.transform.localRotation;
			copy.name = source.name + "(Clone)";
			if (parent == null || !parent.gameObject.mIsAsset)
				copy.EnterScene();
			return copy;
		}

		internal static Object CloneAsset(Object original)
		{
			var copy = (Object)Activator.CreateInstance(original.GetType(), true);
			foreach (FieldInfo f in AllFields(original.GetType(), typeof(Object)))
				f.SetValue(copy, f.GetValue(original));
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name, true);
			copy.mActiveSelf = source.mActiveSelf;
			copy.layer = source.layer;
			copy.tag = source.tag;
			map[source] = copy;
			foreach (Component c in source.mComponents)
			{
				Component cc;
				if (c is Transform)
				{
					if (c.GetType() != copy.transform.GetType())
						copy.ReplaceTransform((Transform)Activator.CreateInstance(c.GetType(), true));
					cc = copy.transform;
				}
				else
				{
					cc = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.AttachComponent(cc);
				}
				map[c] = cc;
			}
			foreach (Transform child in source.transform.mChildren)
			{
				GameObject childCopy = CopyObjects(child.gameObject, map);
				childCopy.transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Transform st)
			{
				var dt = (Transform)dst;
				dt.localPosition = st.localPosition;
				dt.localScale = st.localScale;
				dt.localRotation = st.localRotation;
			}
			if (src is Behaviour sb)
				((Behaviour)dst).mEnabled = sb.mEnabled;
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
		}

		internal static IEnumerable<FieldInfo> AllFields(Type t, Type stop)
		{
			for (; t != null && t != stop && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		/// Fields Unity serializes: public or [SerializeField], not [NonSerialized], of a serializable type.
		internal static IEnumerable<FieldInfo> SerializedFields(Type t)
		{
			foreach (FieldInfo f in AllFields(t, typeof(Component)))
			{
				if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral)
					continue;
				bool engineOwn = (f.DeclaringType.Namespace ?? "").StartsWith("UnityEngine");
				if (!f.IsPublic && !engineOwn && f.GetCustomAttribute<SerializeField>() == null)
					continue;
				if (IsSerializable(f.FieldType))
					yield return f;
			}
		}

		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType)
				return false;
			return t.IsSerializable || (t.IsValueType && t.Namespace == "UnityEngine");
		}

		static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
		{
			if (value == null)
				return null;
			if (value is Object uo)
				return map.TryGetValue(uo, out Object mapped) ? mapped : uo;
			if (value is string || type.IsPrimitive || type.IsEnum)
				return value;
			if (value is Array array)
			{
				Type et = type.GetElementType();
				Array copy = Array.CreateInstance(et, array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), et, map), i);
				return copy;
			}
			if (value is IList list && type.IsGenericType)
			{
				Type et = type.GetGenericArguments()[0];
				var copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
					copy.Add(CopyValue(item, et, map));
				return copy;
			}
			Type vt = value.GetType();
			if (vt.IsValueType && vt.IsPrimitive)
				return value;
			object obj = vt.IsValueType ? value : Activator.CreateInstance(vt, true);
			foreach (FieldInfo f in AllFields(vt, null))
			{
				if (f.IsNotSerialized || f.IsLiteral)
					continue;
				object v = f.GetValue(value);
				f.SetValue(obj, IsSerializable(f.FieldType) || f.FieldType.IsValueType ? CopyValue(v, f.FieldType, map) : v);
			}
			return obj;
		}
	}
}
