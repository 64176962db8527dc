// Stand-in for the Unity engine: a plain object tree with components, enough for the plugin, the game stand-in and the example to run. It renders nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		bool destroyed;

		public virtual string name { get; set; }

		public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

		/// <summary>
		/// Keeps the original's name, while Unity appends "(Clone)". Components are copied with
		/// MemberwiseClone, so fields are shared rather than deep-copied.
		/// </summary>
		public static GameObject Instantiate(GameObject original, Transform parent)
		{
			var copy = new GameObject(original.name);
			copy.SetActive(original.activeSelf);
			foreach (var component in original.components.Skip(1))
			{
				var clone = (Component)component.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			copy.transform.SetParent(parent);
			foreach (var child in original.transform.children)
				Instantiate(child.gameObject, copy.transform);
			return copy;
		}

		/// <summary>
		/// Marks the object destroyed at once and detaches a GameObject from its parent. Unity
		/// instead delays destruction until after the current frame's update.
		/// </summary>
		public static void Destroy(Object obj)
		{
			obj.destroyed = true;
			if (obj is GameObject gameObject)
				gameObject.transform.SetParent(null);
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		public GameObject()
		{
			activeSelf = true;
			components.Add(new Transform { gameObject = this });
		}

		public GameObject(string name) : this() => this.name = name;

		public Transform transform => (Transform)components[0];

		public bool activeSelf { get; private set; }

		public void SetActive(bool value) => activeSelf = value;

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !activeSelf)
				return new T[0];
			return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
		}

		public T AddComponent<T>() where T : Component
		{
			var component = (T)Activator.CreateInstance(typeof(T));
			component.gameObject = this;
			components.Add(component);
			// Calls Start immediately. Unity calls Start later, just before the component's first
			// frame update.
			typeof(T).GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get; private set; }

		public int childCount => children.Count;

		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform newParent)
		{
			parent?.children.Remove(this);
			parent = newParent;
			parent?.children.Add(this);
		}

		public Transform Find(string path)
		{
			var found = this;
			foreach (var part in path.Split('/'))
			{
				found = found?.children.FirstOrDefault(c => c.name == part);
			}
			return found;
		}
	}

	public class MonoBehaviour : Component { }

	public class Renderer : Component
	{
		public Material sharedMaterial;
		public Mesh sharedMesh;
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
	}

	public class Mesh : Object { }

	public class Material : Object { }

	public class Sprite : Object { }

	public class AnimationCurve { }

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public class AssetBundle : Object
	{
		readonly List<string[]> assets = new List<string[]>();

		/// <summary>
		/// Reads a text file of tab-separated lines, not a Unity asset bundle. Each line gives an
		/// asset path followed by child paths to build under it.
		/// </summary>
		public static AssetBundle LoadFromStream(Stream stream)
		{
			var bundle = new AssetBundle();
			using (var reader = new StreamReader(stream))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					if (line.Trim().Length > 0)
						bundle.assets.Add(line.Split('\t'));
				}
			}
			return bundle;
		}

		public T LoadAsset<T>(string name) where T : Object, new()
		{
			var asset = assets.FirstOrDefault(a => string.Equals(a[0], name, StringComparison.OrdinalIgnoreCase) || string.Equals(FileName(a[0]), name, StringComparison.OrdinalIgnoreCase));
			if (asset == null)
				return null;
			var loaded = new T { name = Path.GetFileNameWithoutExtension(FileName(asset[0])) };
			if (loaded is GameObject prefab)
			{
				foreach (var path in asset.Skip(1))
				{
					var parent = prefab.transform;
					foreach (var part in path.Split('/'))
					{
						var child = parent.Find(part);
						if (child == null)
						{
							child = new GameObject(part).transform;
							child.SetParent(parent);
						}
						parent = child;
					}
				}
			}
			return loaded;
		}

		static string FileName(string path) => path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off,
		On,
		TwoSided,
		ShadowsOnly
	}
}
