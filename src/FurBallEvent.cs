using UnityEngine;

/// <summary>
/// Sits on each fur ball: turns it, and tells the GameManager when an obstacle hits it.
/// </summary>
public class FurBallEvent : MonoBehaviour {

  // Alive until a hit of this ball ends the round
  bool alive = true;

  // Helmet worn by this ball
  bool helmet;

  /// <summary>
  /// Turns the ball about its own z axis.
  /// </summary>
  /// <param name="angle">Angle.</param>
  public void RotateMe(float angle){
    transform.Rotate(0, 0, angle);
  }

  /// <summary>
  /// Makes the ball alive again for a new round, wearing the helmet if the player has one.
  /// </summary>
  public void AliveAgain(){
    alive = true;
    helmet = GameManager.Instance.Helmet;
  }

  void OnTriggerEnter2D(Collider2D other){
    if(!alive || other.tag != "Obstacle")
      return;

    // The helmet takes the hit once
    if(helmet){
      helmet = false;
      GameManager.Instance.HitObstacleWithHelmet(GameManager.Instance.Helmet);
    } else {
      GameManager.Instance.HitObstacle();
    }

    // A hit that ended the round leaves the ball out of play
    alive = GameManager.Instance.GameReady;
  }
}
