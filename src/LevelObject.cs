/*
 * One obstacle entry: its type, orbit and angle as text, and its X position as a float.
 */
using UnityEngine;
using JsonFx.Json;

public class LevelObject {
  public string ObstacleType { get; set; }
  public float XPosition { get; set; }
  public string Orbit { get; set; }
  public string Angle { get; set; }
}
