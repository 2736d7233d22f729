using UnityEngine;
using System.Globalization;

public class Obstacle : MonoBehaviour {

  // Screen vertical height
  private float   screenHeight;

  // Marks when object had been passed
  private bool    scored;

  // Orbit Manager
  private string  orbit;

  // Fall speed
  private float   dropSpeed;

  // Orbit Rotation
  private float   rot;

  // Y drop
  private float   yDrop;

  void Awake(){
    screenHeight = Camera.main.orthographicSize * 2.0f;
    dropSpeed    = GameObject.Find("ObstacleManager").transform.GetComponent<ObstacleManager>().dropSpeed;
  }

  // Update is called once per frame
  void Update () {
    if (GameManager.Instance.GameReady) {
      transform.Translate (0, -Time.deltaTime * GameObject.Find ("ObstacleManager").transform.GetComponent<ObstacleManager> ().dropSpeed, 0, Space.World);

      // When obstacle is an orbit
      if (orbit == "cw") {
        rot -= 3f;
        transform.rotation = Quaternion.Euler (0, 0, rot);
      } else if (orbit == "ccw") {
        rot += 3f;
        transform.rotation = Quaternion.Euler (0, 0, rot);
      }

      // Check for scoring
      if (!scored) {

        // Add a point when object gets past the bottom part of the screen
        if (transform.position.y < (-screenHeight / 2.0f) + 0.5) {
          GameManager.Instance.AddPoints ();
          GameManager.Instance.Score++;
          GameManager.Instance.ValidateAchievements ();
          scored = true;
        }
      }

      // If obstacle is way out of the screen then disable it from hierarchy
      if (transform.position.y < (-screenHeight / 2.0f) - 2.0f) {
        orbit = null;
        rot = 0f;
        transform.rotation = Quaternion.Euler (0, 0, 0);
        gameObject.SetActive (false);
        scored = false;
      }
    }
  }

  /// <summary>
  /// Sets up orbiting.
  /// </summary>
  /// <param name="orbit">Orbit.</param>
  public void Orbit(string orbit){
    this.orbit = orbit;
  }

  /// <summary>
  /// Sets the angle an obstacle.
  /// </summary>
  /// <param name="angle">Angle.</param>
  public void Angle(string angle){
    transform.rotation = Quaternion.Euler(0,0,float.Parse(angle, CultureInfo.InvariantCulture));
  }
}
