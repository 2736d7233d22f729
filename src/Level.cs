/*
 * Group and Level share one shape: a list of LevelObject entries, a spawn time held as text, and a
 * rush-streak flag.
 */
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class Group {
  public List<LevelObject> Obstacle { get; set; }
  public string SpawnTime { get; set; }
  public bool RushStreak { get; set; }
}

public class Level {
  public List<LevelObject> Obstacle { get; set; }
  public string SpawnTime { get; set; }
  public bool RushStreak { get; set; }
}
