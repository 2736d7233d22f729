using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: loads the scene, then plays it from the commands typed one a line, and prints the
/// screen after each. Sounds, vibration, pages, ads and sign-in print as they happen; the game's
/// log goes to standard error.
/// </summary>
public static class Program {

  const string Usage = "commands: wait S | touch X Y S | click HANDLER";

  public static void Main(){
    Scene.Load();
    Show();
    string line;
    while((line = Console.ReadLine()) != null){
      if(Run(line))
        Show();
      else
        Console.WriteLine(Usage);
    }
  }

  /// <summary>
  /// Plays one command: wait S seconds; touch at pixel X, Y (from the bottom left) held for S
  /// seconds, then lifted; click a button, the UIEvents handler of that name. False for any other.
  /// </summary>
  public static bool Run(string line){
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    float x, y, seconds;
    if(words.Length == 2 && words[0] == "wait" && Number(words[1], out seconds)){
      int frames = Frames(seconds);
      for(int i = 0; i < frames; i++)
        Engine.Frame();
      return true;
    }
    if(words.Length == 4 && words[0] == "touch" && Number(words[1], out x) && Number(words[2], out y) && Number(words[3], out seconds)){
      int frames = Math.Max(2, Frames(seconds));
      for(int i = 0; i < frames; i++){
        TouchPhase phase = i == 0 ? TouchPhase.Began : i == frames - 1 ? TouchPhase.Ended : TouchPhase.Stationary;
        Engine.Frame(new Touch { position = new Vector2(x, y), phase = phase });
      }
      return true;
    }
    MethodInfo handler = words.Length == 2 && words[0] == "click" ? typeof(UIEvents).GetMethod(words[1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) : null;
    if(handler == null)
      return false;
    try {
      handler.Invoke(Scene.Buttons, null);
    } catch(TargetInvocationException e){
      Debug.Log(e.InnerException);
    }
    return true;
  }

  /// <summary>
  /// Prints the time, the UI showing with its texts and greyed images, the player's angle and the
  /// obstacles in play.
  /// </summary>
  public static void Show(){
    Console.WriteLine("time " + Time.time.ToString("F2", CultureInfo.InvariantCulture));
    List<GameObject> showing = Scene.Screens.SelectMany(Showing).ToList();
    Console.WriteLine("showing: " + string.Join(" ", showing.Select(g => g.name + (g.transform.rotation.eulerAngles.y != 0 ? "(flipped)" : ""))));
    foreach(GameObject g in showing){
      Text text = g.GetComponent<Text>();
      if(text != null && text.text != "")
        Console.WriteLine("text " + g.name + ": " + text.text.Replace("\n", " / "));
      Image image = g.GetComponent<Image>();
      if(image != null && (image.color.r != 255 || image.color.g != 255 || image.color.b != 255))
        Console.WriteLine("image " + g.name + ": " + image.color.r + " " + image.color.g + " " + image.color.b);
    }
    Console.WriteLine("player angle " + GameObject.Find("Player").transform.rotation.eulerAngles.z.ToString("F1", CultureInfo.InvariantCulture));
    foreach(GameObject o in GameObject.FindGameObjectsWithTag("Obstacle")){
      Vector3 p = o.transform.position;
      Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "obstacle {0} at ({1:F2}, {2:F2})", o.name, p.x, p.y));
    }
  }

  // An object shows when active in the hierarchy and not moved off the screen, with its children
  static IEnumerable<GameObject> Showing(GameObject g){
    Vector3 p = g.transform.position;
    if(!g.activeInHierarchy || Math.Abs(p.x) >= Screen.width || Math.Abs(p.y) >= Screen.height)
      return new GameObject[0];
    return new[] { g }.Concat(Enumerable.Range(0, g.transform.childCount).SelectMany(i => Showing(g.transform.GetChild(i).gameObject)));
  }

  static bool Number(string word, out float value){
    return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
  }

  static int Frames(float seconds){
    return (int)Math.Round(seconds * 60);
  }
}
