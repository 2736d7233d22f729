/*
 * Gives parameterless entry points for menu, title, reward and utility actions. Most of them
 * forward a single call to the GameManager singleton, so their behaviour lives there. Two open
 * external pages through Application.OpenURL, and HideMe deactivates this component's own
 * GameObject.
 */
using UnityEngine;

public class UIEvents : MonoBehaviour {

	// Use this for initialization
	public UIEvents () {
	
	}
	//Menu

	public void ShowAds()
	{
		GameManager.Instance.PlayMovieAds ();
	}
	public void PauseGame()
	{
		GameManager.Instance.PauseGame ();
	}
	public void ToggleSoundMusic()
	{
		GameManager.Instance.ToggleSoundMusic ();
	}
	public void ToggleVibration()
	{	
		GameManager.Instance.ToggleVibration ();
	}
	public void OpenFBPage()
	{
		// Hands the address to the platform to open, leaving the game.
		Application.OpenURL ("https://www.facebook.com/examplestudiopage");
	}
	public void RateGame()
	{
		// Opens the game's store page.
		Application.OpenURL ("market://details?id=YOUR_PACKAGE_NAME");
	}
	public void ShowSettings()
	{
		GameManager.Instance.ShowSettings ();
	}
	public void HideSettings()
	{
		GameManager.Instance.HideSettings ();
	}
	//Title
	public void StartGame()
	{
		GameManager.Instance.StartGame ();
	}
	public void ShowLeaderBoard()
	{
		GameManager.Instance.ShowLeaderboardUI ();
	}
	public void ShowAchievements()
	{
		GameManager.Instance.ShowAchievementsUI ();
	}

	//Reward
	public void ReceiveHealth()
	{
		GameManager.Instance.ReceiveHealth ();
	}
	public void RetryGame()
	{
		GameManager.Instance.RetryGame ();
	}
	public void CloseRewardSreen ()
	{
		GameManager.Instance.CloseRewardSreen ();
	}


	//Utils
	public void HideMe()
	{
		// Deactivates the whole GameObject holding this component, not only this script.
		gameObject.SetActive (false);
	}
	public void SkipTutorial()
	{
		GameManager.Instance.SkipTutorial ();
	}
}
