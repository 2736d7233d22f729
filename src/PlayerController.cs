/*
 * Turns the player object from touch input during play, and starts the game from the title screen
 * on a tap. While GameManager reports both GameReady and PlayScreen, each frame reads every touch
 * to keep a persistent isTouching flag, then steers from the touch it read last. Steering rotates
 * this transform around z and passes the opposite angle to the two child FurBallEvent components,
 * which Awake must have found first. Outside play the flag is cleared, so steering cannot carry
 * over into the next round.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {

	public float turnSpeed = 5f;
	/// <summary>
	/// Kept between frames, so a held finger keeps steering on frames where its phase is Stationary
	/// rather than Began.
	/// </summary>
	bool isTouching = false;
	Transform fbGreen;
	Transform fbBlue;
	FurBallEvent greenCtrl;
	FurBallEvent blueCtrl;
	void Awake ()
	{
		// Both children must exist under exactly these names; a missing one leaves nothing to take
		// a transform from.
		fbGreen = transform.FindChild ("FurBallGreen").transform;
		fbBlue = transform.FindChild ("FurBallBlue").transform;
		greenCtrl = fbGreen.GetComponent<FurBallEvent> ();
		blueCtrl = fbBlue.GetComponent<FurBallEvent> ();
	}
	// Update is called once per frame
	void Update () {

		// After the loop this holds the last touch read this frame, and only that touch decides
		// the steering direction.
		Touch touch = new Touch();
		{
			if (GameManager.Instance.GameReady && GameManager.Instance.PlayScreen) {
				int touchCount = Input.touchCount;
				if (touchCount > 0) {
					for (int i = 0; i < touchCount; i++) {
						touch = Input.GetTouch (i);
						switch (touch.phase) {
						case TouchPhase.Began:
							print ("New touch detected at position " + touch.position + " , index " + touch.fingerId);
							isTouching = true;
							break;
						case TouchPhase.Moved:
							print ("Touch index " + touch.fingerId + " has moved by " + touch.deltaPosition);
							break;
						case TouchPhase.Stationary:
							isTouching = true; 
							print ("Touch index " + touch.fingerId + " is stationary at position " + touch.position);
							break;
						case TouchPhase.Ended:
							isTouching = false; 
							print ("Touch index " + touch.fingerId + " ended at position " + touch.position);
							break;
						case TouchPhase.Canceled:
							isTouching = false;
							print ("Touch index " + touch.fingerId + " cancelled");
							break;
						}
					}
				}


				// A touch exactly on the vertical centre line matches neither side and causes no
				// turn.
				if (isTouching) {
					//LEFT
					if (touch.position.x < (Screen.width / 2)) {
						// The top 150 pixels are excluded from steering. On a 1920-pixel-high
						// screen a turn needs y below 1770.
						if (touch.position.y < (Screen.height - 150)) {					
							// The turn is frame-rate independent. With turnSpeed 5 and deltaTime
							// 0.02, this adds 0.1 degrees per frame.
							transform.Rotate (0, 0, turnSpeed * Time.deltaTime);
							// The children get the negated angle, opposite to the parent's turn.
							blueCtrl.RotateMe (-(turnSpeed * Time.deltaTime));
							greenCtrl.RotateMe(-(turnSpeed * Time.deltaTime));
						}
					}

					//RIGHT
					if (touch.position.x > (Screen.width / 2)) {
						if (touch.position.y < (Screen.height - 150)) {
							transform.Rotate (0, 0, -turnSpeed * Time.deltaTime);
							blueCtrl.RotateMe (turnSpeed * Time.deltaTime);
							greenCtrl.RotateMe(turnSpeed * Time.deltaTime);
						}
					}

				}
			}else {
				isTouching = false;
				if (GameManager.Instance.TitleScreen && !GameManager.Instance.SettingsScreen) {
					int touchCount = Input.touchCount;
					if (touchCount > 0) {
						foreach (Touch t in Input.touches) {
							switch (t.phase) {
							case TouchPhase.Began:
								// Screen.height / 2 is integer division. On a 1920-pixel screen a
								// tap starts the game only below y = 810.
								if (t.position.y < ((Screen.height / 2) - 150)) {
									GameManager.Instance.StartGame ();
								}
								break;
							}

						}
					}
				}
			}
			
		}
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKey (KeyCode.Home) ||
				Input.GetKey (KeyCode.Escape) ||
				Input.GetKey (KeyCode.Menu)) {
				return;
			}
		}

	}
}
