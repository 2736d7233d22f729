/*
 * Shows GameManager's score in this object's Text each frame while the game is ready.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Score : MonoBehaviour {

	Text scoreText;
	// Use this for initialization
	void Start () {

		scoreText = GetComponent<Text> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (GameManager.Instance.GameReady) 
		{	
			scoreText.text = GameManager.Instance.Score.ToString ();
		}
	}

	/// <summary>
	/// Adds one point per second, but only while GameReady; the loop runs until the coroutine is
	/// stopped.
	/// </summary>
	IEnumerator IncrementScore()
	{
		while (true) 
		{
			yield return new WaitForSeconds (1);

			if (GameManager.Instance.GameReady) 
			{	
				GameManager.Instance.Score += 1;
			}
		}
	}


}
