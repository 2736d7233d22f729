using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using System.Collections;
using ChartboostSDK;
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public class GameManager : MonoBehaviour {

  public bool tutorial = true;
  public int gameStartInSec = 3;
  public bool forceStartGame = false;
  public int health = 0;
  public bool helmet = false;

  string SCORE_PREF_NAME = "rrbestscore";

  // Game Manager instance
  static GameManager _instance;
  public static GameManager Instance {
    get {
      if (_instance == null)
        _instance = FindObjectOfType<GameManager>();
      return _instance;
    }
  }

  // Game properties
  int score;
  int bestScore;
  int tries;
  int triesAds;
  bool gameReady;
  bool gameOver;
  bool soundState;
  bool vibrateState;
  GameObject titleScreen;
  GameObject gameOverScreen;
  GameObject splashScreen;
  GameObject playScreen;
  GameObject settingsScreen;
  GameObject rewardScreen;
  GameObject healthReward;
  GameObject helmetReward;
  GameObject readyUI;
  GameObject scoreUI;
  GameObject grayOverlay;
  GameObject grayOverlayPause;
  GameObject leaderboardUI;
  GameObject achievementsUI;
  GameObject settingsUI;
  GameObject extraHealthUI;
  GameObject soundToggleUI;
  GameObject vibrateToggleUI;
  GameObject receiveHealthUI;
  GameObject retryUI;
  GameObject pauseUI;
  GameObject rushStreakText;
  GameObject rewardText;
  GameObject hurtOverlay;
  Text bestScoreUI;
  AudioSource bgm;
  AudioSource hit;
  AudioSource damage;
  AudioSource point;
  AudioSource reward;
  AudioSource go;
  bool socialLoggedIn = false;
  BannerView bannerView;
  int receivedBonus;
  static ILeaderboard m_Leaderboard;

  // Special Init function when Unity loads the game
  void Awake(){
    Application.targetFrameRate = 60;

    // PlayGamePlatform
    PlayGamesPlatform.Activate();

    // Ads
    InitializeAds();
  }

  // Use this for initialization
  void Start () {
    GameReady = false;
    soundState = true;
    vibrateState = true;

    // Splash Screen
    splashScreen = GameObject.Find("SplashScreen");
    splashScreen.SetActive(true);

    // Title
    titleScreen = GameObject.Find("TitleScreen");
    titleScreen.SetActive(true);
    bestScoreUI = GameObject.Find("BestScore").GetComponent<Text> ();

    // Game Over
    gameOverScreen = GameObject.Find("GameOverScreen");
    gameOverScreen.SetActive(false);

    // Reward Screen
    helmetReward = GameObject.Find("Helmet");
    helmetReward.SetActive(false);

    healthReward = GameObject.Find("Heart");
    healthReward.SetActive(false);

    rewardText = GameObject.Find("RewardText");
    rewardScreen = GameObject.Find("RewardScreen");
    rewardScreen.SetActive(false);

    // Ready
    readyUI = GameObject.Find ("Ready");

    // Extra Health
    extraHealthUI = GameObject.Find ("ExtraHealth");
    extraHealthUI.SetActive(false);

    // Pause
    pauseUI = GameObject.Find ("PauseText");
    pauseUI.SetActive(false);

    // Rush Streak
    rushStreakText = GameObject.Find ("RushText");
    rushStreakText.SetActive(false);

    // Hurt Overlay
    hurtOverlay = GameObject.Find ("HurtOverlay");
    hurtOverlay.SetActive(false);

    // Gray Overlay
    grayOverlayPause = GameObject.Find ("GrayOverlayPause");
    grayOverlayPause.SetActive(false);

    // Play
    playScreen = GameObject.Find ("PlayScreen");
    playScreen.SetActive(false);

    // Settings Screen
    soundToggleUI = GameObject.Find ("SoundMusic");
    vibrateToggleUI = GameObject.Find ("Vibration");
    settingsScreen = GameObject.Find ("SettingsScreen");
    settingsScreen.SetActive(false);

    // Gray Overlay for Settings
    grayOverlay = GameObject.Find ("GrayOverlay");
    grayOverlay.SetActive(false);

    bgm = GameObject.Find ("Bgm").GetComponent<AudioSource> ();
    hit = GameObject.Find ("Hit").GetComponent<AudioSource> ();
    damage = GameObject.Find ("Damage").GetComponent<AudioSource> ();
    point = GameObject.Find ("Point").GetComponent<AudioSource> ();
    reward = GameObject.Find ("Reward").GetComponent<AudioSource> ();
    go = GameObject.Find ("Go").GetComponent<AudioSource> ();


    bestScore = PlayerPrefs.GetInt(SCORE_PREF_NAME);
    bestScoreUI.text = "BEST: " + bestScore;



    // Set Defaults For Score, GameOver, GameIsOn
    this.Score = 0;
    Invoke ("SplashHide",4.0f);
  }

  void SplashHide(){
    splashScreen.SetActive(false);
    Invoke ("PlayBGM",1.5f);

    if(forceStartGame)
      StartGame();

    Invoke("InitializeSocial",2.0f);
    Debug.Log("It's alive!!!");
  }

  /// <summary>
  /// Starts the game.
  /// </summary>
  public void StartGame(){
    PlayScreen   = true;
    TitleScreen  = false;
    GrayOverlay  = false;
    ReadyUI      = true;
    GameOverScreen = false;
    GrayOverlay = false;
    RushStreakText = false;

    // Make sure gameOver is false and game is not ready yet
    gameOver = false;

    // Close banner ads
    bannerView.Hide ();

    // Clear Screen from Obstacles
    ObstacleManager.Instance.ClearObstacles();

    // Reset Player
    ResetPlayer();

    // Pause BGM
    bgm.Pause ();

    // Start with Ready Game
    StartCoroutine (StartNow());
  }

  /// <summary>
  /// Real Launcher
  /// </summary>
  IEnumerator StartNow(){

    // Don't make a countdown if this is the start of the game
    if(ObstacleManager.Instance.cloudIndex>0){
      Text startCountDown = GameObject.Find("StartCountdown").GetComponent<Text>();
      Text startReady     = GameObject.Find("Ready").GetComponent<Text>();
      int countDown = this.gameStartInSec;
      startReady.text = "Ready";
      bgm.volume = 0;

      // Count down per sec
      while(countDown>0){
        startCountDown.text = countDown.ToString();
        countDown--;
        yield return new WaitForSeconds (1);
      }

      startCountDown.text = string.Empty;
      startReady.text = "Go!";
      if(soundState)
        go.Play ();

      // Wait for 1 sec after pressing "Play"
      yield return new WaitForSeconds (1);
    }

    // Initialize Obstacle Manager
    ObstacleManager.Instance.Initialize();

    // Disable Ready Screen
    ReadyUI = false;

    // Start Game
    GameReady  = true;

  }

  /// <summary>
  /// Resets the player to initial positions.
  /// </summary>
  void ResetPlayer(){
    GameObject.Find ("Score").GetComponent<Text>().text = this.Score.ToString();

    GameObject.Find ("Player").transform.rotation = Quaternion.Euler(0,0,0);

    Transform furBallGreen = GameObject.Find ("FurBallGreen").transform;
    furBallGreen.localPosition = new Vector3(1.8f,0,0);
    furBallGreen.GetComponent<FurBallEvent>().AliveAgain();

    Transform furBallBlue = GameObject.Find ("FurBallBlue").transform;
    furBallBlue.localPosition = new Vector3(-1.8f,0,0);
    furBallBlue.GetComponent<FurBallEvent>().AliveAgain();
  }


  /// <summary>
  /// Initializes the Ads and banner.
  /// </summary>
  void InitializeAds(){

    if (Advertisement.isSupported)
    {
      // Initialize Advertisement
      Advertisement.allowPrecache = true;
      Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
    }
    else
    {
      Debug.Log("Platform not supported");
    }

    RequestBanner ();

  }

  /// <summary>
  /// Requests Banner from AdMob
  /// </summary>
  void RequestBanner(){
    #if UNITY_ANDROID
    string adUnitId = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
    #elif UNITY_IPHONE
    string adUnitId = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
    #else
    string adUnitId = "unexpected_platform";
    #endif

    // Create a 320x50 banner at the bottom of the screen.
    bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);

    // Create an empty ad request.
    AdRequest request = new AdRequest.Builder().Build();
    // Load the banner with the request.
    bannerView.LoadAd(request);

    bannerView.Hide ();
  }


  /// <summary>
  /// Initializes the leaderboard and achievements
  /// </summary>
  void InitializeSocial(){

    // Default of PlayGames
    PlayGamesPlatform.Activate();

    // Sign In
    SignInGooglePlay();
  }


  void ProcessAuthentication (bool success)
  {
  }

  /// <summary>
  /// Plays the Movie Ads
  /// </summary>
  public void PlayMovieAds(){

    // Clear Screen from Obstacles
    ObstacleManager.Instance.ClearObstacles();


    ShowOptions options = new ShowOptions();
    options.pause = true;
    options.resultCallback = (ShowResult result) => {
      // Only a video watched to its end gives a reward
      if(result != ShowResult.Finished)
        return;
      reward.Play();
      rewardScreen.SetActive(true);
      receivedBonus = UnityEngine.Random.Range(0,2);
      if(receivedBonus == 0){
        healthReward.SetActive(true);
        helmetReward.SetActive(false);
        rewardText.GetComponent<Text>().text = "HEALTH";
        PlayGamesPlatform.Instance.IncrementAchievement("YOUR_ACHIEVEMENT_HEALTH_ID", 1, (bool success) => {
        });
      } else if(receivedBonus == 1){
        healthReward.SetActive(false);
        helmetReward.SetActive(true);
        rewardText.GetComponent<Text>().text = "HELMET";
      }
    };

    Advertisement.Show(null, options);
  }

  /// <summary>
  /// Signs In
  /// </summary>
  void SignInGooglePlay(){
    if (!Social.localUser.authenticated)
    {
      Social.localUser.Authenticate((bool success) => {
      });
    }
  }

  /// <summary>
  /// Shows the leaderboard UI
  /// </summary>
  public void ShowLeaderboardUI(){

    if(Social.localUser.authenticated){
      PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
    }
    else{
      SignInGooglePlay();
    }
  }

  /// <summary>
  /// Shows the achievements UI
  /// </summary>
  public void ShowAchievementsUI(){

    if(Social.localUser.authenticated){
      Social.ShowAchievementsUI();
    }
    else{
      SignInGooglePlay();
    }
  }

  /// <summary>
  /// Handles the Game Over state
  /// </summary>
  public void GameOver(){
    // Vibrate
    if(vibrateState)
      Handheld.Vibrate();

    gameOver = true;
    GameReady = false;
    helmet = false;
    Invoke ("GameOverNow",3.0f);
  }

  /// <summary>
  /// Gameover delayed
  /// </summary>
  void GameOverNow(){

    // Return all obstacles back to pool
    ObstacleManager.Instance.Initialize();

    // Reset Cloud Index for Tutorial Phase
    ObstacleManager.Instance.ResetCloudIndex();

    PlayScreen     = false;
    GameOverScreen = true;
    GrayOverlay    = true;

    // Add to rated tries
    tries++;
    triesAds++;


    // Position Buttons
    if(tries>=3){
      retryUI = GameObject.Find("Retry");
      retryUI.transform.localPosition = new Vector3(80,retryUI.transform.localPosition.y,0);
      receiveHealthUI = GameObject.Find("ReceiveHealth");
      receiveHealthUI.transform.localPosition = new Vector3(-80,receiveHealthUI.transform.localPosition.y,0);
    }
    else{
      retryUI = GameObject.Find("Retry");
      retryUI.transform.localPosition = new Vector3(0,retryUI.transform.localPosition.y,0);
      receiveHealthUI = GameObject.Find("ReceiveHealth");
      receiveHealthUI.transform.localPosition = new Vector3(5000,receiveHealthUI.transform.localPosition.y,0);
    }

    if(triesAds>=3){
      Chartboost.showInterstitial(CBLocation.HomeScreen);
      triesAds = 0;
    }

    // Show Banner
    bannerView.Show ();

    // Update highscore
    if(Score>bestScore){
      bestScore = Score;
      PlayerPrefs.SetInt(SCORE_PREF_NAME,bestScore);
      bestScoreUI.text = "BEST: " + Score;
    }

    // Report Score
    Social.ReportScore (Score,"YOUR_LEADERBOARD_ID", (bool success) => {
      // Handle success or failure
    });



  }


  /// <summary>
  /// Retries game from starting position;
  /// </summary>
  public void RetryGame(){
    this.Score = 0;
    health = 0;
    StartGame();
  }

  public void PauseGame(){
    if(GameReady && PlayScreen && !GameOverScreen && !gameOver && !readyUI.activeSelf){
      GameReady = false;
      pauseUI.SetActive(true);
      grayOverlayPause.SetActive(true);

      // Show Banner
      bannerView.Show ();

      Chartboost.showInterstitial(CBLocation.HomeScreen);

    }
    else if(!GameReady && PlayScreen && !GameOverScreen && !gameOver && !readyUI.activeSelf){

      // Hide Banner
      bannerView.Hide ();

      GameReady = true;
      pauseUI.SetActive(false);
      grayOverlayPause.SetActive(false);
    }
  }

  /// <summary>
  /// Toggles sound and music
  /// </summary>
  public void ToggleSoundMusic(){
    if(soundState){
      soundState = false;
      hit.volume = 0;
      point.volume = 0;
      if(TitleScreen)
        bgm.volume = 0;
      soundToggleUI.transform.GetComponent<Image>().color = new Color32(155,155,155,255);
    } else {
      soundState = true;
      hit.volume = 2;
      point.volume = 1;
      if(TitleScreen)
        bgm.volume = 0.03f;
      soundToggleUI.transform.GetComponent<Image>().color = new Color32(255,255,255,255);
    }
  }

  /// <summary>
  /// Toggles the vibration.
  /// </summary>
  public void ToggleVibration(){
    if(vibrateState){
      vibrateState = false;
      vibrateToggleUI.transform.GetComponent<Image>().color = new Color32(155,155,155,255);
    } else{
      vibrateState = true;
      vibrateToggleUI.transform.GetComponent<Image>().color = new Color32(255,255,255,255);
    }

  }

  /// <summary>
  /// Shows the settings.
  /// </summary>
  public void ShowSettings(){
    SettingsScreen = true;

    // Show Banner
    bannerView.Show ();
  }

  /// <summary>
  /// Hides the settings.
  /// </summary>
  public void HideSettings(){
    SettingsScreen = false;
    // Check for context
    if(TitleScreen)
      bannerView.Hide ();
    else if(GameOverScreen)
      bannerView.Show ();
  }

  /// <summary>
  /// Shows the banner only if state matches context
  /// </summary>
  void ShowBanner(){
    // Check for context
    if(TitleScreen)
      bannerView.Hide ();
    else if(GameOverScreen)
      bannerView.Show ();
  }

  /// <summary>
  /// Functionalities to implement if player hit an obstacle
  /// </summary>
  public void HitObstacle(){

    // Provide Extra Protection if player has a health
    if(health == 1){
      // Remove Bonus Health UI
      extraHealthUI.SetActive(false);

      // Play Damage
      damage.Play();

      // Set health to 0
      health = 0;

      // Reset tries
      tries = 0;

    } else{
      GameOver();
      hit.Play();
    }
  }

  /// <summary>
  /// Functionalities to implement if player hit an obstacle and has helmet
  /// </summary>
  public void HitObstacleWithHelmet(bool helmetStatus){

    // Just set health to 0 no matter what
    health = 0;

    // Reset tries
    tries = 0;

    //Check of status of helmet.  Make sure is wasn't expired during the ad sequence
    //If expired a GameOver is called
    if(helmetStatus){
      damage.Play();
    }
    else{
      helmet = false;
      GameOver();
      hit.Play();
    }

  }

  public void AddExtraHealth(){
    health = 1;

    // Add Blob to UI
    extraHealthUI.SetActive(true);
  }

  /// <summary>
  /// Functionalities when player scores a point
  /// </summary>
  public void AddPoints(){
    point.Play();
  }

  /// <summary>
  /// Validates the achievements.
  /// </summary>
  public void ValidateAchievements(){
    // Eleven in the stream
    if(score == 10){
      Social.ReportProgress("YOUR_ACHIEVEMENT_10_ID", 100.0f, (bool success) => {
        // handle success or failure
      });
    }
    // Fifty in da stream
    else if(score == 50){
      Social.ReportProgress("YOUR_ACHIEVEMENT_50_ID", 100.0f, (bool success) => {
        // handle success or failure
      });
    }
    // Hundred in disco
    else if(score == 100){
      Social.ReportProgress("YOUR_ACHIEVEMENT_100_ID", 100.0f, (bool success) => {
        // handle success or failure
      });
    }

    // Acquired that shine
    PlayGamesPlatform.Instance.IncrementAchievement("YOUR_ACHIEVEMENT_SHINE_ID", 1, (bool success) => {
    });
  }


  /// <summary>
  /// Receives the health.
  /// </summary>
  public void ReceiveHealth(){
    PlayMovieAds();
  }

  // Some Setters/Getters
  public int Health{
    get {return health;}
    set {health = value;}
  }

  public bool Helmet{
    get {return helmet;}
    set {helmet = value;}
  }

  public int Score{
    get {return score;}
    set {score = value;}
  }

  public int BestScore{
    get {return bestScore;}
    set {bestScore = value;}
  }

  public bool GameReady{
    get {return gameReady;}
    set {gameReady = value;}
  }

  public bool TitleScreen{
    get {return titleScreen.activeSelf;}
    set {titleScreen.SetActive(value);}
  }

  public bool GameOverScreen{
    get {return gameOverScreen.activeSelf;}
    set {gameOverScreen.SetActive(value);}
  }

  public bool PlayScreen{
    get {return playScreen.activeSelf;}
    set {playScreen.SetActive(value);}
  }

  public bool GrayOverlay{
    get {return grayOverlay.activeSelf;}
    set {grayOverlay.SetActive(value);}
  }

  public bool HurtOverlay{
    get {return hurtOverlay.activeSelf;}
    set {hurtOverlay.SetActive(value);}
  }

  public bool SettingsScreen{
    get {return settingsScreen.activeSelf;}
    set {settingsScreen.SetActive(value);}
  }

  public bool ReadyUI{
    get {return readyUI.activeSelf;}
    set {readyUI.SetActive(value);}
  }

  public bool VibrateState{
    get {return vibrateState;}
  }

  public bool RushStreakText {
    get { return rushStreakText.activeSelf; }
    set { rushStreakText.SetActive (value); }
  }

  public void CloseRewardSreen(){
    if(receivedBonus == 0){
      AddExtraHealth();
    } else if(receivedBonus == 1){
      helmet = true;
    }

    this.Score = 0;
    bestScoreUI.text = "BEST: " + bestScore;
    ResetPlayer();
    rewardScreen.SetActive(false);
    StartGame();
  }

  void PlayBGM(){
    bgm.Play();
  }

  public void SkipTutorial() {
    GameReady = false;
    tutorial  = false;
    if(GameObject.Find("SkipTutorial"))
      GameObject.Find("SkipTutorial").SetActive(false);
    ObstacleManager.Instance.SkipTutorial();
    ResetPlayer ();
    StartGame ();
  }
}
