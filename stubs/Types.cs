// Stand-in for the Unity engine's values, devices and components (UnityEngine): not the engine,
// only the members that the game's scripts call. The screen is 1080 x 1920, the touches are the
// host's, what a player would hear or feel and the pages opened go to standard output, the log to
// standard error, and PlayerPrefs to the file playerprefs.txt in the working folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {

  public struct Vector2 {
    public float x;
    public float y;

    public Vector2(float x, float y){
      this.x = x;
      this.y = y;
    }

    public override string ToString(){
      return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
    }
  }

  public struct Vector3 {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z){
      this.x = x;
      this.y = y;
      this.z = z;
    }
  }

  // A rotation kept as its Euler angles, each in [0, 360).
  public struct Quaternion {
    public Vector3 eulerAngles;

    public static Quaternion Euler(float x, float y, float z){
      return new Quaternion { eulerAngles = new Vector3(Degrees(x), Degrees(y), Degrees(z)) };
    }

    static float Degrees(float angle){
      angle %= 360;
      return angle < 0 ? angle + 360 : angle;
    }
  }

  public struct Color32 {
    public byte r;
    public byte g;
    public byte b;
    public byte a;

    public Color32(byte r, byte g, byte b, byte a){
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }
  }

  public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

  public struct Touch {
    public int fingerId;
    public Vector2 position;
    public Vector2 deltaPosition;
    public TouchPhase phase;
  }

  public enum KeyCode { Home, Escape, Menu }

  public static class Input {
    public static int touchCount {
      get { return Engine.touches.Length; }
    }

    public static Touch[] touches {
      get { return Engine.touches; }
    }

    public static Touch GetTouch(int index){
      return Engine.touches[index];
    }

    // There are no keys on this screen.
    public static bool GetKey(KeyCode key){
      return false;
    }
  }

  public static class Screen {
    public static int width {
      get { return 1080; }
    }

    public static int height {
      get { return 1920; }
    }
  }

  public static class Time {
    public static float deltaTime {
      get { return 1f / 60f; }
    }

    public static float time {
      get { return (float)Engine.Now; }
    }
  }

  public static class Random {
    static System.Random random = new System.Random();

    public static int Range(int min, int max){
      return random.Next(min, max);
    }
  }

  public enum RuntimePlatform { Android }

  public static class Application {
    public static int targetFrameRate;

    public static RuntimePlatform platform {
      get { return RuntimePlatform.Android; }
    }

    public static void OpenURL(string url){
      Console.WriteLine("open: " + url);
    }
  }

  public static class Handheld {
    public static void Vibrate(){
      Console.WriteLine("vibrate");
    }
  }

  public static class Debug {
    public static void Log(object message){
      Console.Error.WriteLine(message);
    }
  }

  public static class PlayerPrefs {
    const string FileName = "playerprefs.txt";
    static Dictionary<string, int> values;

    public static int GetInt(string key){
      int value;
      Values.TryGetValue(key, out value);
      return value;
    }

    public static void SetInt(string key, int value){
      Values[key] = value;
      File.WriteAllLines(FileName, Values.Select(p => p.Key + " " + p.Value));
    }

    // Read once from the file, a "key value" pair a line.
    static Dictionary<string, int> Values {
      get {
        if(values == null)
          values = File.Exists(FileName) ? File.ReadAllLines(FileName).Select(l => l.Split(' ')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
        return values;
      }
    }
  }

  public class Camera : Component {
    public float orthographicSize = 5;

    public static Camera main {
      get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
    }
  }

  // A sound is heard when it plays at a volume above 0.
  public class AudioSource : Component {
    public float volume = 1;

    public void Play(){
      if(volume > 0)
        Console.WriteLine("sound: " + gameObject.name);
    }

    // Nothing goes on sounding here, so there is nothing to pause.
    public void Pause(){
    }
  }

  public class Collider2D : Component {
  }

  public class CircleCollider2D : Collider2D {
    public float radius = 0.5f;
  }

  public class BoxCollider2D : Collider2D {
    public Vector2 size = new Vector2(1, 1);
  }
}
