// Stand-in for the Unity engine's scene and frame loop (UnityEngine): not the engine, only the
// parts that the game's scripts call. One scene of GameObjects with names, tags, active flags and
// parents, played in fixed frames of 1/60 s with no rendering: Awake, Start and Update, Invoke,
// coroutines and 2D trigger contacts. The host builds the scene and drives it through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SocialPlatforms;

#pragma warning disable 660, 661

namespace UnityEngine {

  public class Object {
    internal bool destroyed;

    // As in the engine, a destroyed object equals null and tests false.
    public static implicit operator bool(Object o){
      return !ReferenceEquals(o, null) && !o.destroyed;
    }

    public static bool operator ==(Object a, Object b){
      if(!a || !b)
        return !a && !b;
      return ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b){
      return !(a == b);
    }

    /// <summary>
    /// Instantiate casts to GameObject, so cloning a component throws InvalidCastException in this
    /// stub, where Unity copies the component's whole object and returns the copy of that
    /// component.
    /// </summary>
    public static Object Instantiate(Object original){
      return Engine.Copy((GameObject)original, null);
    }

    public static T FindObjectOfType<T>() where T : Component {
      return Engine.Active().SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    internal Object Clone(){
      return (Object)MemberwiseClone();
    }
  }

  public sealed class GameObject : Object {
    public string name;
    public string tag = "Untagged";
    internal bool active = true;
    internal bool inScene;
    internal List<Component> components = new List<Component>();

    // Of the component types, only RectTransform is taken here: it replaces the Transform.
    public GameObject(string name, params Type[] components){
      this.name = name;
      Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
      Engine.Add(this);
    }

    public Transform transform { get; private set; }

    public bool activeSelf {
      get { return active; }
    }

    public bool activeInHierarchy {
      get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value){
      active = value;
      Engine.Awaken(this);
    }

    public T AddComponent<T>() where T : Component, new() {
      T component = new T();
      Attach(component);
      Engine.Awaken(this);
      return component;
    }

    public T GetComponent<T>() where T : Component {
      return components.OfType<T>().FirstOrDefault();
    }

    /// <summary>
    /// Only an exact name matches in this stub; Unity's Find also takes a path such as
    /// "Parent/Child".
    /// </summary>
    public static GameObject Find(string name){
      return Engine.Active().FirstOrDefault(g => g.name == name);
    }

    /// <summary>
    /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag){
      return Engine.Active().Where(g => g.tag == tag).ToArray();
    }

    internal void Attach(Component component){
      component.gameObject = this;
      if(component is Transform)
        transform = (Transform)component;
      components.Add(component);
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }

    public Transform transform {
      get { return gameObject.transform; }
    }

    public string tag {
      get { return gameObject.tag; }
    }

    public T GetComponent<T>() where T : Component {
      return gameObject.GetComponent<T>();
    }
  }

  public class MonoBehaviour : Component {
    internal bool awoken;
    internal bool started;

    public void Invoke(string methodName, float time){
      Engine.Schedule(this, methodName, time, 0);
    }

    public void InvokeRepeating(string methodName, float time, float repeatRate){
      Engine.Schedule(this, methodName, time, repeatRate);
    }

    /// <summary>
    /// The steps up to the first yield run at once even on an inactive object, where Unity logs an
    /// error and starts nothing; the frame loop then drops the routine.
    /// </summary>
    public void StartCoroutine(IEnumerator routine){
      Engine.Run(new Engine.Routine { owner = this, steps = routine });
    }

    public static void print(object message){
      Debug.Log(message);
    }
  }

  public class WaitForSeconds {
    internal float seconds;

    public WaitForSeconds(float seconds){
      this.seconds = seconds;
    }
  }

  public enum Space { World }

  // Transforms in 2D: a position, and Euler angles of which only z turns the children.
  public class Transform : Component {
    Transform parentTransform;
    internal List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    Vector3 localAngles;

    // Setting the parent keeps the world position and turn, as in the engine.
    public Transform parent {
      get { return parentTransform; }
      set {
        Vector3 worldPosition = position;
        Quaternion worldRotation = rotation;
        if(parentTransform != null)
          parentTransform.children.Remove(this);
        parentTransform = value;
        if(value != null)
          value.children.Add(this);
        rotation = worldRotation;
        position = worldPosition;
      }
    }

    float ParentAngle {
      get { return parentTransform == null ? 0 : parentTransform.rotation.eulerAngles.z; }
    }

    public Vector3 position {
      get {
        if(parentTransform == null)
          return localPosition;
        Vector3 offset = Turn(localPosition, ParentAngle);
        Vector3 origin = parentTransform.position;
        return new Vector3(origin.x + offset.x, origin.y + offset.y, origin.z + offset.z);
      }
      set {
        Vector3 origin = parentTransform == null ? new Vector3(0, 0, 0) : parentTransform.position;
        localPosition = Turn(new Vector3(value.x - origin.x, value.y - origin.y, value.z - origin.z), -ParentAngle);
      }
    }

    public Quaternion rotation {
      get { return Quaternion.Euler(localAngles.x, localAngles.y, localAngles.z + ParentAngle); }
      set {
        Vector3 angles = value.eulerAngles;
        localAngles = Quaternion.Euler(angles.x, angles.y, angles.z - ParentAngle).eulerAngles;
      }
    }

    public void Rotate(float xAngle, float yAngle, float zAngle){
      localAngles = Quaternion.Euler(localAngles.x + xAngle, localAngles.y + yAngle, localAngles.z + zAngle).eulerAngles;
    }

    public void Rotate(Vector3 eulers){
      Rotate(eulers.x, eulers.y, eulers.z);
    }

    public void Translate(float x, float y, float z, Space relativeTo){
      Vector3 from = position;
      position = new Vector3(from.x + x, from.y + y, from.z + z);
    }

    /// <summary>
    /// Only a direct child with this exact name is found in this stub; Unity's lookup also follows
    /// paths.
    /// </summary>
    public Transform FindChild(string name){
      return children.FirstOrDefault(c => c.gameObject.name == name);
    }

    public int childCount {
      get { return children.Count; }
    }

    public Transform GetChild(int index){
      return children[index];
    }

    internal static Vector3 Turn(Vector3 v, float degrees){
      double a = degrees * Math.PI / 180;
      return new Vector3((float)(Math.Cos(a) * v.x - Math.Sin(a) * v.y), (float)(Math.Sin(a) * v.x + Math.Cos(a) * v.y), v.z);
    }
  }

  public class RectTransform : Transform {
  }

  /// <summary>
  /// The host's side of the engine: loads the scene and plays its frames.
  /// </summary>
  public static class Engine {
    const double Epsilon = 1e-6;

    static List<GameObject> scene = new List<GameObject>();
    static List<Invocation> invokes = new List<Invocation>();
    static List<Routine> routines = new List<Routine>();
    static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
    static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    static bool loading;
    static int frame;
    internal static Touch[] touches = new Touch[0];

    internal static double Now {
      get { return frame / 60.0; }
    }

    /// <summary>
    /// Starts the game afresh: the old scene is destroyed, the clock, sign-in and pending calls
    /// are reset, build makes the new scene's objects, and each active one is awoken.
    /// </summary>
    public static void Load(Action build){
      foreach(GameObject go in scene){
        go.destroyed = true;
        foreach(Component c in go.components)
          c.destroyed = true;
      }
      scene.Clear();
      invokes.Clear();
      routines.Clear();
      contacts.Clear();
      frame = 0;
      touches = new Touch[0];
      Social.localUser = new LocalUser();
      loading = true;
      build();
      loading = false;
      foreach(GameObject go in scene.ToArray())
        Awaken(go);
    }

    /// <summary>
    /// An object outside the scene, for Instantiate to copy.
    /// </summary>
    public static GameObject Prefab(string name){
      GameObject prefab = new GameObject(name);
      scene.Remove(prefab);
      prefab.inScene = false;
      return prefab;
    }

    /// <summary>
    /// One frame with these touches on the screen: Start where due, Update, the Invokes and
    /// coroutines whose time has come, then the trigger contacts that began.
    /// </summary>
    public static void Frame(params Touch[] frameTouches){
      frame++;
      touches = frameTouches;
      List<MonoBehaviour> live = Active().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
      foreach(MonoBehaviour b in live){
        if(!b.started && b.gameObject.activeInHierarchy){
          b.started = true;
          Call(b, "Start");
        }
      }
      foreach(MonoBehaviour b in live){
        if(b.started && b.gameObject.activeInHierarchy)
          Call(b, "Update");
      }
      foreach(Invocation i in invokes.ToArray()){
        if(Now < i.due - Epsilon)
          continue;
        if(i.repeat > 0)
          i.due += i.repeat;
        else
          invokes.Remove(i);
        Call(i.target, i.method);
      }
      foreach(Routine r in routines.ToArray()){
        if(!r.owner.gameObject.activeInHierarchy)
          routines.Remove(r);
        else if(Now >= r.due - Epsilon)
          Run(r);
      }
      // Trigger enters come after Update, Invokes and coroutines in this stub, while Unity sends
      // them in its physics step, before Update.
      Contacts();
    }

    internal static void Add(GameObject go){
      go.inScene = true;
      scene.Add(go);
    }

    internal static IEnumerable<GameObject> Active(){
      return scene.Where(g => g.activeInHierarchy);
    }

    // Awake, once, for each behaviour of an object that is in the scene and active in it.
    internal static void Awaken(GameObject go){
      if(loading || !go.inScene || !go.activeInHierarchy)
        return;
      foreach(MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray()){
        if(!b.awoken){
          b.awoken = true;
          Call(b, "Awake");
        }
      }
      foreach(Transform child in go.transform.children.ToArray())
        Awaken(child.gameObject);
    }

    internal static GameObject Copy(GameObject original, Transform parent){
      // The copy keeps the original's name, where Unity adds "(Clone)".
      GameObject copy = new GameObject(original.name);
      copy.tag = original.tag;
      copy.active = original.active;
      copy.transform.parent = parent;
      copy.transform.localPosition = original.transform.localPosition;
      copy.transform.rotation = original.transform.rotation;
      foreach(Component c in original.components.Where(c => !(c is Transform))){
        // MemberwiseClone shares reference fields between original and copy, and references to
        // objects inside the copied hierarchy still point at the originals, where Unity remaps
        // such references to the copies.
        Component component = (Component)c.Clone();
        if(component is MonoBehaviour)
          ((MonoBehaviour)component).awoken = ((MonoBehaviour)component).started = false;
        copy.Attach(component);
      }
      foreach(Transform child in original.transform.children)
        Copy(child.gameObject, copy.transform);
      if(parent == null)
        Awaken(copy);
      return copy;
    }

    internal class Invocation {
      public MonoBehaviour target;
      public string method;
      public double due;
      public float repeat;
    }

    internal static void Schedule(MonoBehaviour target, string method, float time, float repeat){
      invokes.Add(new Invocation { target = target, method = method, due = Now + time, repeat = repeat });
    }

    internal class Routine {
      public MonoBehaviour owner;
      public IEnumerator steps;
      public double due;
    }

    // Runs a coroutine to its next yield: null waits a frame, WaitForSeconds its seconds.
    internal static void Run(Routine r){
      routines.Remove(r);
      try {
        if(!r.steps.MoveNext())
          return;
      } catch(Exception e){
        Debug.Log(e);
        return;
      }
      WaitForSeconds wait = r.steps.Current as WaitForSeconds;
      r.due = Now + (wait != null ? wait.seconds : Time.deltaTime);
      routines.Add(r);
    }

    // As in the engine, an exception in a script is logged and the frame goes on.
    static void Call(MonoBehaviour target, string name, params object[] args){
      MethodInfo method;
      if(!methods.TryGetValue((target.GetType(), name), out method))
        methods[(target.GetType(), name)] = method = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      if(method == null)
        return;
      try {
        method.Invoke(target, args);
      } catch(TargetInvocationException e){
        Debug.Log(e.InnerException);
      }
    }

    static void Contacts(){
      // Any two overlapping colliders count as a contact in this stub; Unity reports trigger
      // contacts only when a collider is a trigger and one of the objects has a Rigidbody2D.
      List<Collider2D> colliders = Active().SelectMany(g => g.components).OfType<Collider2D>().ToList();
      HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
      for(int i = 0; i < colliders.Count; i++)
        for(int j = i + 1; j < colliders.Count; j++)
          if(Overlap(colliders[i], colliders[j]))
            touching.Add((colliders[i], colliders[j]));
      HashSet<(Collider2D, Collider2D)> began = new HashSet<(Collider2D, Collider2D)>(touching.Except(contacts));
      contacts = touching;
      foreach((Collider2D a, Collider2D b) in began){
        Enter(a, b);
        Enter(b, a);
      }
    }

    static void Enter(Collider2D self, Collider2D other){
      foreach(MonoBehaviour b in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
        Call(b, "OnTriggerEnter2D", other);
    }

    // A circle against a circle or a turned box; two boxes are not tested, as no script here
    // handles their contact.
    static bool Overlap(Collider2D a, Collider2D b){
      CircleCollider2D circle = a as CircleCollider2D ?? b as CircleCollider2D;
      if(circle == null)
        return false;
      Collider2D other = ReferenceEquals(circle, a) ? b : a;
      Vector3 centre = circle.transform.position;
      Vector3 otherCentre = other.transform.position;
      Vector3 d = new Vector3(centre.x - otherCentre.x, centre.y - otherCentre.y, 0);
      CircleCollider2D round = other as CircleCollider2D;
      if(round != null)
        return d.x * d.x + d.y * d.y < (circle.radius + round.radius) * (circle.radius + round.radius);
      BoxCollider2D box = (BoxCollider2D)other;
      Vector3 inBox = Transform.Turn(d, -other.transform.rotation.eulerAngles.z);
      float dx = inBox.x - Math.Clamp(inBox.x, -box.size.x / 2, box.size.x / 2);
      float dy = inBox.y - Math.Clamp(inBox.y, -box.size.y / 2, box.size.y / 2);
      return dx * dx + dy * dy < circle.radius * circle.radius;
    }
  }
}
