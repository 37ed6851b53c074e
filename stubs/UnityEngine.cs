// Stand-in for the UnityEngine game engine (not the engine): the classes and members that the
// game's scripts call, written for this project. Engine, at the end, is the part a host drives:
// the frame loop, the input of a frame and the messages the engine itself sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
  public class Object
  {
    string _name = string.Empty;
    internal bool _destroyed;

    public virtual string name
    {
      get { return _name; }
      set { _name = value; }
    }

    public static bool operator ==(Object a, Object b)
    {
      bool aNull = ReferenceEquals(a, null) || a._destroyed;
      bool bNull = ReferenceEquals(b, null) || b._destroyed;
      if (aNull || bNull)
        return aNull && bNull;
      return ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b)
    {
      return !(a == b);
    }

    public override bool Equals(object other)
    {
      return other is Object && this == (Object)other;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public override string ToString()
    {
      return name + " (" + GetType().Name + ")";
    }

    /// <summary>
    /// Clones a GameObject's whole hierarchy, each component with its fields; references to
    /// objects inside the hierarchy point at their clones. The clone is a live scene object.
    /// </summary>
    public static Object Instantiate(Object original)
    {
      Component component = original as Component;
      GameObject source = component != null ? component.gameObject : (GameObject)original;
      Dictionary<Object, Object> map = new Dictionary<Object, Object>();
      GameObject clone = CloneHierarchy(source, null, map);
      clone.name = source.name + "(Clone)";
      foreach (Object copy in map.Values)
      {
        if (copy is Component)
          RemapFields(copy, map);
      }
      return component != null ? map[component] : clone;
    }

    static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
    {
      GameObject clone = new GameObject(source.name);
      clone._activeSelf = source._activeSelf;
      map[source] = clone;
      map[source.transform] = clone.transform;
      clone.transform.CopyLocal(source.transform);
      if (parent != null)
        clone.transform.Attach(parent);
      foreach (Component c in source._components)
      {
        if (c is Transform)
          continue;
        // MemberwiseClone copies every field, private and unserialized ones too, and leaves lists
        // and arrays shared with the original. Unity copies only serialized fields, giving
        // serialized arrays their own copies, and other fields start from their initial values.
        Component copy = (Component)c.MemberwiseClone();
        copy.ResetClone();
        clone.Attach(copy);
        map[c] = copy;
      }
      foreach (Transform child in source.transform._children)
        CloneHierarchy(child.gameObject, clone.transform, map);
      return clone;
    }

    static void RemapFields(Object copy, Dictionary<Object, Object> map)
    {
      for (Type t = copy.GetType(); t != typeof(Component); t = t.BaseType)
      {
        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
          Object value = f.GetValue(copy) as Object;
          Object mapped;
          if (!ReferenceEquals(value, null) && map.TryGetValue(value, out mapped))
            f.SetValue(copy, mapped);
        }
      }
    }

    /// <summary>
    /// Takes effect at the end of the frame: the object stays usable until then.
    /// </summary>
    public static void Destroy(Object obj)
    {
      if (!ReferenceEquals(obj, null))
        Engine._destroyQueue.Add(obj);
    }

    /// <summary>
    /// The first component of that type on an active scene object, as the engine finds it.
    /// </summary>
    public static Object FindObjectOfType(Type type)
    {
      Object[] found = FindObjectsOfType(type);
      return found.Length > 0 ? found[0] : null;
    }

    public static Object[] FindObjectsOfType(Type type)
    {
      List<Object> found = new List<Object>();
      foreach (GameObject go in Engine._objects.ToArray())
      {
        // GetComponent returns one component per object, so an object with two scripts of the type
        // counts once here; Unity's FindObjectsOfType returns both.
        Component c = go.activeInHierarchy ? go.GetComponent(type) : null;
        if (c != null)
          found.Add(c);
      }
      return found.ToArray();
    }
  }

  public class GameObject : Object
  {
    internal bool _activeSelf = true;
    internal bool _prefab;
    internal List<Component> _components = new List<Component>();
    readonly Transform _transform;

    public GameObject() : this("New Game Object")
    {
    }

    public GameObject(string name)
    {
      this.name = name;
      _transform = new Transform();
      Attach(_transform);
      Engine._objects.Add(this);
    }

    public Transform transform
    {
      get { return _transform; }
    }

    /// <summary>
    /// Reads as active in the hierarchy: false while this object or a parent is switched off, and
    /// always for a prefab. Setting it switches this object alone.
    /// </summary>
    public bool active
    {
      get { return activeInHierarchy; }
      set { _activeSelf = value; }
    }

    public bool activeInHierarchy
    {
      get
      {
        for (Transform t = _transform; t != null; t = t.parent)
        {
          if (!t.gameObject._activeSelf || t.gameObject._prefab || t.gameObject._destroyed)
            return false;
        }
        return true;
      }
    }

    internal void Attach(Component component)
    {
      component._gameObject = this;
      _components.Add(component);
      if (component is MonoBehaviour)
        Engine._behaviours.Add((MonoBehaviour)component);
    }

    public Component GetComponent(Type type)
    {
      foreach (Component c in _components)
      {
        if (type.IsInstanceOfType(c) && !c._destroyed)
          return c;
      }
      return null;
    }

    public T GetComponent<T>() where T : Component
    {
      return GetComponent(typeof(T)) as T;
    }

    public T AddComponent<T>() where T : Component, new()
    {
      T component = new T();
      Attach(component);
      return component;
    }

    /// <summary>
    /// Calls the named method, public or not, on every script of an active object, with the value
    /// where the method takes one.
    /// </summary>
    public void SendMessage(string methodName, object value = null)
    {
      if (!activeInHierarchy)
        return;
      // A method name that no script on the object defines is skipped silently here. Unity's
      // SendMessage, with its default options, logs an error when nothing receives the message.
      foreach (Component c in _components.ToArray())
      {
        MonoBehaviour behaviour = c as MonoBehaviour;
        if (behaviour != null)
          behaviour.Call(methodName, value);
      }
    }
  }

  public class Component : Object
  {
    internal GameObject _gameObject;

    public GameObject gameObject
    {
      get { return _gameObject; }
    }

    public Transform transform
    {
      get { return _gameObject.transform; }
    }

    public override string name
    {
      get { return _gameObject.name; }
      set { _gameObject.name = value; }
    }

    public Component GetComponent(Type type)
    {
      return _gameObject.GetComponent(type);
    }

    public T GetComponent<T>() where T : Component
    {
      return _gameObject.GetComponent<T>();
    }

    internal virtual void ResetClone()
    {
      _gameObject = null;
      _destroyed = false;
    }
  }

  public class Behaviour : Component
  {
  }

  public class MonoBehaviour : Behaviour
  {
    internal bool _started;
    static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

    internal override void ResetClone()
    {
      base.ResetClone();
      _started = false;
    }

    internal bool IsRunning
    {
      get { return !_destroyed && _gameObject != null && _gameObject.activeInHierarchy; }
    }

    internal void Call(string methodName, object value = null)
    {
      MethodInfo method = Find(GetType(), methodName);
      if (method == null)
        return;
      object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
      try
      {
        method.Invoke(this, args);
      }
      catch (TargetInvocationException e)
      {
        // An exception from a script leaves Frame, SendMessage or SendToAll here and skips the
        // rest of that pass; Unity logs it and goes on with the other scripts.
        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
      }
    }

    static MethodInfo Find(Type type, string methodName)
    {
      string key = type.FullName + "." + methodName;
      MethodInfo method;
      if (_methods.TryGetValue(key, out method))
        return method;
      for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
      {
        foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
          if (m.Name == methodName && m.GetParameters().Length <= 1)
          {
            method = m;
            break;
          }
        }
      }
      _methods[key] = method;
      return method;
    }
  }

  public class Transform : Component
  {
    Vector3 _localPosition;
    Quaternion _localRotation = Quaternion.identity;
    Vector3 _localScale = new Vector3(1, 1, 1);
    Transform _parent;
    internal List<Transform> _children = new List<Transform>();

    public Vector3 localPosition
    {
      get { return _localPosition; }
      set { _localPosition = value; }
    }

    public Quaternion localRotation
    {
      get { return _localRotation; }
      set { _localRotation = value; }
    }

    public Vector3 localScale
    {
      get { return _localScale; }
      set { _localScale = value; }
    }

    public Vector3 lossyScale
    {
      get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
    }

    /// <summary>
    /// World position; rotations are not applied to positions here.
    /// </summary>
    public Vector3 position
    {
      get { return _parent == null ? _localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, _localPosition); }
      set
      {
        if (_parent == null)
        {
          _localPosition = value;
          return;
        }
        Vector3 scale = _parent.lossyScale;
        Vector3 offset = value - _parent.position;
        _localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
      }
    }

    /// <summary>
    /// Setting the parent keeps the world position, as the engine does.
    /// </summary>
    public Transform parent
    {
      get { return _parent; }
      set
      {
        Vector3 world = position;
        Attach(value);
        position = world;
      }
    }

    internal void Attach(Transform newParent)
    {
      if (_parent != null)
        _parent._children.Remove(this);
      _parent = newParent;
      if (_parent != null)
        _parent._children.Add(this);
    }

    internal void CopyLocal(Transform source)
    {
      _localPosition = source._localPosition;
      _localRotation = source._localRotation;
      _localScale = source._localScale;
    }

    public int childCount
    {
      get { return _children.Count; }
    }

    public Transform GetChild(int index)
    {
      return _children[index];
    }

    /// <summary>
    /// A child by name, or a path of names separated by '/'.
    /// </summary>
    public Transform FindChild(string path)
    {
      Transform current = this;
      foreach (string part in path.Split('/'))
      {
        Transform next = null;
        foreach (Transform child in current._children)
        {
          if (child.name == part && !child._destroyed)
          {
            next = child;
            break;
          }
        }
        if (next == null)
          return null;
        current = next;
      }
      return current;
    }

    public void Rotate(Vector3 axis, float angle)
    {
      _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
    }
  }

  public class Camera : Behaviour
  {
    public static Camera main
    {
      // The first active Camera is returned whatever its tag; Unity's Camera.main is the first
      // enabled camera tagged MainCamera.
      get { return Object.FindObjectOfType(typeof(Camera)) as Camera; }
    }
  }

  public class AudioListener : Behaviour
  {
  }

  public class AudioClip : Object
  {
    /// <summary>
    /// Every clip lasts one second unless a test sets length; in Unity, length is read-only and
    /// comes from the audio data.
    /// </summary>
    public float length = 1f;
  }

  /// <summary>
  /// Keeps what it plays: the clip, its volume and whether it still sounds, by the frame clock.
  /// A delay is a count of samples at 44.1 kHz.
  /// </summary>
  public class AudioSource : Behaviour
  {
    public AudioClip clip;
    public float volume = 1f;
    public float pitch = 1f;
    public bool loop;
    float _endTime = -1f;

    public void Play()
    {
      Play(0);
    }

    public void Play(ulong delay)
    {
      // pitch does not move the end time here, though in Unity a higher pitch plays the clip
      // faster. Example: a 1 s clip played at time 2 with a delay of 44100 ends at 2 + 1 + 1 = 4.
      _endTime = clip == null ? -1f : Time.time + delay / 44100f + clip.length;
    }

    public void Stop()
    {
      _endTime = -1f;
    }

    public bool isPlaying
    {
      get { return _endTime >= 0 && (loop || Time.time < _endTime); }
    }
  }

  public class TextAsset : Object
  {
    public string text;
  }

  public struct Vector2
  {
    public float x;
    public float y;

    public Vector2(float x, float y)
    {
      this.x = x;
      this.y = y;
    }

    public static implicit operator Vector3(Vector2 v)
    {
      return new Vector3(v.x, v.y, 0);
    }

    public static implicit operator Vector2(Vector3 v)
    {
      return new Vector2(v.x, v.y);
    }
  }

  public struct Vector3
  {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 Scale(Vector3 a, Vector3 b)
    {
      return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
      // t is not clamped here, while Unity's Vector3.Lerp clamps it to 0..1. A t of 2 gives a +
      // 2(b − a) here and b in Unity.
      return a + (b - a) * t;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b)
    {
      return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static Vector3 operator -(Vector3 a, Vector3 b)
    {
      return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static Vector3 operator *(Vector3 a, float d)
    {
      return new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public override string ToString()
    {
      return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")";
    }
  }

  public struct Quaternion
  {
    public float x;
    public float y;
    public float z;
    public float w;

    public Quaternion(float x, float y, float z, float w)
    {
      this.x = x;
      this.y = y;
      this.z = z;
      this.w = w;
    }

    public static Quaternion identity
    {
      get { return new Quaternion(0, 0, 0, 1); }
    }

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
      float length = Mathf.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
      float half = angle * (float)Math.PI / 360f;
      float s = (float)Math.Sin(half) / length;
      return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b)
    {
      return new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }
  }

  public struct Color
  {
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a)
    {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }
  }

  public static class Mathf
  {
    public static float Abs(float f)
    {
      return Math.Abs(f);
    }

    public static int Abs(int value)
    {
      return Math.Abs(value);
    }

    public static float Floor(float f)
    {
      return (float)Math.Floor(f);
    }

    public static float Min(float a, float b)
    {
      return Math.Min(a, b);
    }

    public static float Sqrt(float f)
    {
      return (float)Math.Sqrt(f);
    }
  }

  public static class Random
  {
    static readonly System.Random _random = new System.Random();

    /// <summary>
    /// min included, max excluded.
    /// </summary>
    public static int Range(int min, int max)
    {
      return max <= min ? min : _random.Next(min, max);
    }

    /// <summary>
    /// Both ends included.
    /// </summary>
    public static float Range(float min, float max)
    {
      // NextDouble stays below 1, so max itself never comes out here; Unity's float Range can
      // return it.
      return min + (float)_random.NextDouble() * (max - min);
    }
  }

  public static class Time
  {
    public static float deltaTime
    {
      // Every frame lasts 1/60 s whatever Application.targetFrameRate holds, so time is frameCount
      // / 60 and frame 120 reads as 2 s. Unity measures real frame time.
      get { return 1f / 60f; }
    }

    public static float time
    {
      get { return Engine.frameCount * deltaTime; }
    }
  }

  public static class Debug
  {
    public static void Log(object message)
    {
      // Messages go to Engine.log, which drops them unless the host sets a writer; Unity writes
      // them to its console.
      Engine.log.WriteLine(message);
    }
  }

  public static class Application
  {
    public static int targetFrameRate;
  }

  public enum KeyCode
  {
    None,
    Escape
  }

  public enum TouchPhase
  {
    Began,
    Moved,
    Stationary,
    Ended,
    Canceled
  }

  public struct Touch
  {
    public Vector2 position;
    public TouchPhase phase;
  }

  /// <summary>
  /// The input of the current frame, as the host sets it through Engine.
  /// </summary>
  public static class Input
  {
    internal static List<Touch> _touches = new List<Touch>();
    internal static List<KeyCode> _keysDown = new List<KeyCode>();
    internal static List<KeyCode> _keysUp = new List<KeyCode>();

    public static int touchCount
    {
      get { return _touches.Count; }
    }

    public static Touch GetTouch(int index)
    {
      return _touches[index];
    }

    public static bool GetKeyDown(KeyCode key)
    {
      return _keysDown.Contains(key);
    }

    public static bool GetKeyUp(KeyCode key)
    {
      return _keysUp.Contains(key);
    }
  }

  /// <summary>
  /// Loads the game's data files from the Resources folder beside the program.
  /// </summary>
  public static class Resources
  {
    public static Object Load(string path)
    {
      // Only a .txt file is read, and always as a TextAsset; Unity's Resources.Load loads assets
      // of any type from the built Resources folders.
      string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
      if (!File.Exists(file))
        return null;
      TextAsset asset = new TextAsset();
      asset.name = path;
      asset.text = File.ReadAllText(file);
      return asset;
    }
  }

  /// <summary>
  /// What the engine does and a host drives: the frame loop (Start once before an object's first
  /// Update, then Update and OnGUI on active objects, then the frame's destroys), the input of a
  /// frame, prefabs that never run, and the messages sent to every script.
  /// </summary>
  public static class Engine
  {
    internal static List<GameObject> _objects = new List<GameObject>();
    internal static List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
    internal static List<Object> _destroyQueue = new List<Object>();

    public static int frameCount;
    public static TextWriter log = TextWriter.Null;

    /// <summary>
    /// Runs one frame. beforeUpdate stands for the interface kit's event pass, which runs in the
    /// frame's updates before the scripts.
    /// </summary>
    public static void Frame(Action beforeUpdate = null)
    {
      frameCount++;
      MonoBehaviour[] list = _behaviours.ToArray();
      foreach (MonoBehaviour b in list)
      {
        // Start is the first message a script gets here. Awake, OnEnable, OnDisable, LateUpdate
        // and FixedUpdate are never sent, and neither is OnDestroy, here or in Reset, unlike
        // Unity.
        if (!b._started && b.IsRunning)
        {
          b._started = true;
          b.Call("Start");
        }
      }
      if (beforeUpdate != null)
        beforeUpdate();
      foreach (MonoBehaviour b in list)
      {
        if (b._started && b.IsRunning)
          b.Call("Update");
      }
      foreach (MonoBehaviour b in list)
      {
        // OnGUI runs once a frame here; Unity calls it once per GUI event, for layout and repaint
        // and for each input event.
        if (b._started && b.IsRunning)
          b.Call("OnGUI");
      }
      DestroyQueued();
      // Input lasts one frame, so a touch the host sets is gone in the next frame; Unity keeps a
      // held touch with the phase Moved or Stationary.
      Input._touches.Clear();
      Input._keysDown.Clear();
      Input._keysUp.Clear();
    }

    public static void SetTouch(Vector2 position, TouchPhase phase)
    {
      Touch touch = new Touch();
      touch.position = position;
      touch.phase = phase;
      Input._touches.Add(touch);
    }

    public static void SetKeyDown(KeyCode key)
    {
      Input._keysDown.Add(key);
    }

    public static void SetKeyUp(KeyCode key)
    {
      Input._keysUp.Add(key);
    }

    /// <summary>
    /// Sends a message to every running script, as the engine does with OnApplicationPause.
    /// </summary>
    public static void SendToAll(string methodName, object value)
    {
      foreach (MonoBehaviour b in _behaviours.ToArray())
      {
        if (b.IsRunning)
          b.Call(methodName, value);
      }
    }

    /// <summary>
    /// Makes a hierarchy a prefab: it never runs and is found by nothing, only cloned.
    /// </summary>
    public static GameObject MakePrefab(GameObject root)
    {
      root._prefab = true;
      return root;
    }

    /// <summary>
    /// Unloads the scene: every object is destroyed at once and the clock starts again.
    /// </summary>
    public static void Reset()
    {
      foreach (GameObject go in _objects.ToArray())
        MarkDestroyed(go);
      _objects.Clear();
      _behaviours.Clear();
      _destroyQueue.Clear();
      Input._touches.Clear();
      Input._keysDown.Clear();
      Input._keysUp.Clear();
      frameCount = 0;
    }

    static void DestroyQueued()
    {
      while (_destroyQueue.Count > 0)
      {
        Object[] queue = _destroyQueue.ToArray();
        _destroyQueue.Clear();
        foreach (Object obj in queue)
        {
          if (obj._destroyed)
            continue;
          GameObject go = obj as GameObject;
          Component component = obj as Component;
          if (go != null)
          {
            go.transform.Attach(null);
            MarkDestroyed(go);
          }
          else if (component != null)
          {
            component._destroyed = true;
            component.gameObject._components.Remove(component);
            if (component is MonoBehaviour)
              _behaviours.Remove((MonoBehaviour)component);
          }
        }
      }
    }

    static void MarkDestroyed(GameObject go)
    {
      go._destroyed = true;
      _objects.Remove(go);
      foreach (Component c in go._components)
      {
        c._destroyed = true;
        if (c is MonoBehaviour)
          _behaviours.Remove((MonoBehaviour)c);
      }
      foreach (Transform child in go.transform._children.ToArray())
        MarkDestroyed(child.gameObject);
    }
  }
}
