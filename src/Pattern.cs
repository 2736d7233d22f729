/*
 * Holds one pattern's settings: spawn time, message, rush flag and groups.
 */
using UnityEngine;

public class Pattern {

	// Use this for initialization
	public Pattern () {
	
	}
	
	public string SpawnTime { get; set; }
	public string Message { get; set; }
	public bool RushMode { get; set; }
	public Group[] Group { get; set; }
}
