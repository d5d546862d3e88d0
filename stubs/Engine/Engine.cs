// Stand-in for the Unity engine's scene core (UnityEngine): objects, components, their lifecycle,
// coroutines, frames and scenes, as the game's scripts use them. No rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		// Clones a GameObject with its children and components (or a component's GameObject, returning the
		// matching component); references that point inside the cloned hierarchy are pointed at the clones.
		public static Object Instantiate(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject root = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			Application.held++;
			GameObject clone = Copy(root, null, map);
			// Every field is copied here, private or unserialized ones too, whereas Unity's
			// Instantiate copies only serialized fields.
			foreach (Component component in map.Keys.OfType<Component>().Where(c => !(c is Transform)).ToList())
				for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object value = field.GetValue(component);
						field.SetValue(map[component], value is Object o && map.TryGetValue(o, out Object inside) ? inside : value);
					}
			Application.held--;
			clone.name = root.name + "(Clone)";
			Application.Activate(clone);
			return map[original];
		}

		static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name);
			copy.active = original.active;
			copy.transform.localScale = original.transform.localScale;
			if (parent != null) copy.transform.parent = parent;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (Component component in original.components) map[component] = copy.AddComponent(component.GetType());
			foreach (Transform child in original.transform) Copy(child.gameObject, copy.transform, map);
			return copy;
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj)
		{
			// Only GameObjects can be destroyed here, since a component fails the cast, whereas
			// Unity would remove just that component.
			Application.destroyed.Add((GameObject)obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Transform transform = (target as GameObject)?.transform ?? ((Component)target).transform;
			while (transform.parent != null) transform = transform.parent;
			Application.kept.Add(transform.gameObject);
		}
	}

	public class GameObject : Object
	{
		internal bool active = true;
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			Application.roots.Add(this);
			foreach (Type type in components) AddComponent(type);
		}

		public Transform transform { get; }

		public bool activeSelf => active;

		public bool activeInHierarchy => active && (transform.parent == null ? Application.roots.Contains(this) : transform.parent.gameObject.activeInHierarchy);

		public static GameObject Find(string name)
		{
			// Matches the bare name only, whereas Unity also reads a name containing slashes as a
			// path.
			return Application.All().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}

		public Component AddComponent(Type componentType)
		{
			Component component = (Component)Activator.CreateInstance(componentType);
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour behaviour) Application.Wake(behaviour);
			return component;
		}

		public T GetComponent<T>() where T : class
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			if (value)
			{
				active = true;
				Application.Activate(this);
			}
			else
			{
				Application.Deactivate(this);
				active = false;
			}
		}

		// Calls that method, public or private, on each MonoBehaviour of the object.
		public void SendMessage(string methodName)
		{
			// A method name with no receiver is silently ignored here, whereas Unity's SendMessage
			// logs an error by default.
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList()) behaviour.Send(methodName);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

		public Renderer renderer => GetComponent<Renderer>();
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get => parentTransform;
			set
			{
				if (parentTransform != null) parentTransform.children.Remove(this);
				else Application.roots.Remove(gameObject);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				else Application.roots.Add(gameObject);
			}
		}

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, isOn, started;

		// Runs to its first yield at once; yield 0 or null resumes next frame, a WWW when it is done.
		public void StartCoroutine(IEnumerator routine)
		{
			// Returns nothing here, whereas Unity's StartCoroutine returns the Coroutine that
			// StopCoroutine takes.
			var coroutine = new Coroutine { owner = this, routine = routine };
			Application.coroutines.Add(coroutine);
			coroutine.Step();
		}

		internal void Send(string methodName, params object[] args)
		{
			MethodInfo method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
			try
			{
				method?.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.Log(e.InnerException);
			}
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		int frame;

		internal bool Ready => frame < Time.frameCount && !(routine.Current is WWW www && !www.isDone);

		internal void Step()
		{
			frame = Time.frameCount;
			try
			{
				if (!routine.MoveNext()) done = true;
			}
			catch (Exception e)
			{
				Debug.Log(e);
				done = true;
			}
		}
	}
}
