/*
 * Drives the game's single scene through the host's command runner, clicks, touches and frames,
 * and checks what a player would see and hear. Printed output is captured per test, and Heard
 * drains it so each assertion sees only what came after the last drain. Helpers such as Title,
 * Skip and GameOverScreen chain into one another to reach a given screen before a test starts
 * checking. WaitFor counts time as 60 frames a second and gives up after the limit.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

// The scene is one, so the tests take turns
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host's scene as a player would: first what a player does, then the rules beneath it.
/// </summary>
public class GameTests {

  /// <summary>
  /// Collects all console output; xUnit builds a new instance for each test, so every test starts
  /// with an empty writer.
  /// </summary>
  readonly StringWriter output = new StringWriter();

  public GameTests(){
    // Redirecting standard output is what lets Heard read sounds, vibration, ads and sign-in
    // lines; error output is thrown away.
    Console.SetOut(output);
    Console.SetError(TextWriter.Null);
  }

  // What was printed since the last call: sounds, vibration, pages, ads and sign-in
  string Heard(){
    string heard = output.ToString();
    // Clearing the builder means the next call returns only newer lines, so a bare Heard() call
    // discards earlier output.
    output.GetStringBuilder().Clear();
    return heard;
  }

  static void Run(string command){
    // Fails the test at once when Program.Run returns false for the command.
    Assert.True(Program.Run(command));
  }

  static bool Shows(string name){
    return GameObject.Find(name) != null;
  }

  static string Label(string name){
    return GameObject.Find(name).GetComponent<Text>().text;
  }

  // The object's turn about z, in (-180, 180]
  static double Angle(string name){
    // Folds the z angle into a signed turn, so 270 reads as -90 and 90 stays 90.
    return Math.IEEERemainder(GameObject.Find(name).transform.rotation.eulerAngles.z, 360);
  }

  static bool WaitFor(Func<bool> done, float seconds){
    // Checks before each frame, up to seconds times 60 frames: WaitFor(done, 5) runs at most 300
    // frames, then checks once more after the last.
    for(int i = 0; i < seconds * 60; i++){
      if(done())
        return true;
      Engine.Frame();
    }
    return done();
  }

  static GameManager Game {
    get { return GameManager.Instance; }
  }

  /// <summary>
  /// Waits 4.1 seconds, just past the moment the launch test shows the splash screen leaving, so
  /// the title is showing.
  /// </summary>
  static void Title(){
    Scene.Load();
    Run("wait 4.1");
  }

  // A round of cloud 1: the tutorial skipped and the countdown over
  static void Skip(){
    Title();
    Run("click StartGame");
    Run("click SkipTutorial");
    Run("wait 4.1");
  }

  static void GameOverScreen(){
    // Allows up to 60 seconds, counted as frames, for the round to end and the screen to appear.
    Assert.True(WaitFor(() => Shows("GameOverScreen"), 60));
  }

  static void MovePlayerAway(){
    // At x 100 the pair is out of the obstacles' path, so the tests that use it can let the clouds
    // run on without a hit.
    GameObject.Find("Player").transform.position = new Vector3(100, -2, 0);
  }

  [Fact]
  public void LaunchShowsTheSplashThenTheTitleWithTheBestScoreThenMusicAndSignIn(){
    PlayerPrefs.SetInt("rrbestscore", 7);
    Scene.Load();
    // The banner is loaded and hidden as soon as the scene loads, before the splash ends.
    Assert.Contains("ads: banner loaded\nads: banner hidden\n", Heard());
    // The splash leaves between 3.9 and 4.1 seconds; music starts within the next 1.5 seconds and
    // sign-in follows.
    Run("wait 3.9");
    Assert.True(Shows("SplashScreen"));
    Run("wait 0.2");
    Assert.False(Shows("SplashScreen"));
    Assert.Equal("BEST: 7", Label("BestScore"));
    Assert.DoesNotContain("sound: Bgm", Heard());
    Run("wait 1.5");
    Assert.Contains("sound: Bgm", Heard());
    Run("wait 2");
    Assert.Contains("play games: signed in", Heard());
  }

  [Fact]
  public void OnlyATouchLowOnTheTitleWithNoSettingsOpenStartsARound(){
    Title();
    // A touch at y 820 starts nothing while one at y 800 does, so the limit lies between them; the
    // touch at 300 is ignored while settings are open.
    Run("touch 540 820 0.1");
    Run("click ShowSettings");
    Run("touch 540 300 0.1");
    Assert.True(Shows("TitleScreen"));
    Run("click HideSettings");
    Run("touch 540 800 0.1");
    Assert.False(Shows("TitleScreen"));
    Assert.True(Shows("PlayScreen"));
    Assert.True(Game.GameReady);
  }

  [Fact]
  public void TheTutorialTeachesWithMessagesThenGoesOnToCloudOne(){
    Title();
    Run("touch 540 300 0.1");
    Assert.True(WaitFor(() => Label("MessageText") != "", 5));
    Assert.Equal("Let's take it easy \nDon't touch the screen", Label("MessageText"));
    // The first obstacles pass between the still balls
    Assert.True(WaitFor(() => Game.Score == 6, 30));
    Assert.True(Game.GameReady);
    Assert.True(WaitFor(() => Label("MessageText") == "Touch and hold\nleft screen to rotate", 20));
    Assert.True(WaitFor(() => Label("MessageText") == "", 5));
    // A 0.517 second hold on the left turns the pair upright so the rotation lesson can be passed.
    Run("touch 100 300 0.517");
    Assert.True(WaitFor(() => ObstacleManager.Instance.cloudIndex == 1, 40));
    Assert.True(Game.GameReady);
    Assert.False(Game.tutorial);
    Assert.False(Shows("SkipTutorial"));
  }

  [Fact]
  public void HoldingLeftTurnsThePairCounterClockwiseAndRightClockwiseButNotAtTheTop(){
    Title();
    Run("click StartGame");
    Run("touch 100 300 0.517");
    // A 0.517 second hold on the left gives 90 degrees; the 0.267 second hold on the right then
    // brings it back to 45.
    Assert.Equal(90, Angle("Player"), 2);
    // Each ball is turned back, so it keeps its own way up
    Assert.Equal(0, Angle("FurBallGreen"), 2);
    Assert.Equal(0, Angle("FurBallBlue"), 2);
    Run("touch 1000 300 0.267");
    Assert.Equal(45, Angle("Player"), 2);
    // Touches near the top of the screen, at y 1800 and 1780, leave the angle at 45.
    Run("touch 100 1800 0.5");
    Run("touch 1000 1780 0.5");
    Assert.Equal(45, Angle("Player"), 2);
    // A touch that the system cancels stops the turn, as one lifted does
    Engine.Frame(new Touch { position = new Vector2(100, 300), phase = TouchPhase.Began });
    Engine.Frame(new Touch { position = new Vector2(100, 300), phase = TouchPhase.Canceled });
    Run("wait 0.5");
    // The angle ends at 48, not higher: the frame where the touch began turns it 3 degrees, and
    // after the cancel the half-second wait adds nothing.
    Assert.Equal(48, Angle("Player"), 2);
  }

  [Fact]
  public void EachObstaclePastTheBottomScoresWithSoundLabelAndAchievements(){
    Title();
    Run("click StartGame");
    foreach(int score in new[] { 10, 50, 100 }){
      // Setting the score one below each achievement mark lets the next obstacle that scores reach
      // 10, 50 or 100.
      Game.Score = score - 1;
      Assert.True(WaitFor(() => Game.Score == score, 20));
      Run("wait 0.1");
      Assert.Equal(score.ToString(), Label("Score"));
      string heard = Heard();
      Assert.Contains("sound: Point", heard);
      Assert.Contains("play games: achievement YOUR_ACHIEVEMENT_" + score + "_ID progress 100", heard);
      Assert.Contains("play games: achievement YOUR_ACHIEVEMENT_SHINE_ID incremented by 1", heard);
    }
  }

  [Fact]
  public void AHitEndsTheRoundAndThreeSecondsLaterTheGameOverScreenSavesTheBest(){
    // Starting from a best of 0 shows the score of 1 being saved as the new best.
    PlayerPrefs.SetInt("rrbestscore", 0);
    Skip();
    Assert.True(WaitFor(() => !Game.GameReady, 20));
    Assert.Equal(1, Game.Score);
    string heard = Heard();
    Assert.Contains("vibrate", heard);
    Assert.Contains("sound: Hit", heard);
    // The game over screen appears between 2.9 and 3.1 seconds after the hit.
    Run("wait 2.9");
    Assert.False(Shows("GameOverScreen"));
    Run("wait 0.2");
    Assert.True(Shows("GameOverScreen"));
    Assert.False(Shows("PlayScreen"));
    Assert.Equal("1", Label("Score"));
    Assert.Equal(1, PlayerPrefs.GetInt("rrbestscore"));
    heard = Heard();
    Assert.Contains("ads: banner shown", heard);
    Assert.Contains("play games: score 1 reported to YOUR_LEADERBOARD_ID", heard);
    // No interstitial on the first game over; ReceiveHealth sits far off to the side at x 5000.
    Assert.DoesNotContain("interstitial", heard);
    Assert.Equal(5000, GameObject.Find("ReceiveHealth").transform.localPosition.x);
  }

  [Fact]
  public void RetryStartsANewRoundFromNought(){
    Skip();
    GameOverScreen();
    Run("click RetryGame");
    // Score and label are back to 0 right after the click, before the countdown ends.
    Assert.Equal(0, Game.Score);
    Assert.Equal("0", Label("Score"));
    Assert.False(Shows("GameOverScreen"));
    Run("wait 4.1");
    Assert.True(Game.GameReady);
  }

  [Fact]
  public void SkippingTheTutorialCountsDownToCloudOne(){
    Title();
    Run("click StartGame");
    Run("click SkipTutorial");
    Assert.Equal(1, ObstacleManager.Instance.cloudIndex);
    Assert.False(Shows("SkipTutorial"));
    Assert.Equal("Ready", Label("Ready"));
    // One digit each second from 3 down to 1, with play not ready the whole time.
    foreach(string count in new[] { "3", "2", "1" }){
      Assert.Equal(count, Label("StartCountdown"));
      Assert.False(Game.GameReady);
      Run("wait 1");
    }
    Assert.Equal("Go!", Label("Ready"));
    Assert.Contains("sound: Go", Heard());
    Run("wait 1");
    Assert.False(Shows("Ready"));
    Assert.True(Game.GameReady);
  }

  [Fact]
  public void CloudsOneToFiveComeInOrderWithRushesThenCloudThreeAgain(){
    // On a device that writes a half as 0,5
    CultureInfo culture = CultureInfo.CurrentCulture;
    // A copy of the invariant culture with comma decimals and dot groups, so number text read or
    // written through the current culture takes that form.
    CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
    comma.NumberFormat.NumberDecimalSeparator = ",";
    comma.NumberFormat.NumberGroupSeparator = ".";
    CultureInfo.CurrentCulture = comma;
    Skip();
    MovePlayerAway();
    // Holds the cloud indices seen, in order; a digit is added only when the index differs from
    // the last one held.
    string clouds = "1";
    bool rushed = false;
    Assert.True(WaitFor(() => {
      ObstacleManager obstacles = ObstacleManager.Instance;
      if(obstacles.cloudIndex.ToString() != clouds.Substring(clouds.Length - 1))
        clouds += obstacles.cloudIndex;
      if(Shows("RushText")){
        // A rush runs at drop speed 6.5, otherwise the speed is 4.5.
        Assert.Equal(6.5f, obstacles.dropSpeed);
        Assert.True(Shows("RushStreak"));
        rushed = true;
      } else {
        Assert.Equal(4.5f, obstacles.dropSpeed);
      }
      // Six clouds are expected as 1 to 5 and then 3 again, so the pool wraps to cloud 3 rather
      // than cloud 1.
      return clouds.Length == 6;
    }, 600));
    Assert.Equal("123453", clouds);
    Assert.True(rushed);
    Assert.True(Game.GameReady);
    CultureInfo.CurrentCulture = culture;

    // What the pool makes later sits with the rest under the ObstacleManager
    ObjectPoolScript pool = GameObject.Find("ObsHSmallPool").GetComponent<ObjectPoolScript>();
    // With the first slot emptied the pool must make an object, and the new one has to be parented
    // like the rest.
    pool.pooledObjects[0] = null;
    Assert.Equal("ObstacleManager", pool.GetPooledObject().transform.parent.gameObject.name);
    // With every pooled object active none is free, so the next request makes another, checked the
    // same way.
    pool.pooledObjects.ForEach(o => o.SetActive(true));
    Assert.Equal("ObstacleManager", pool.GetPooledObject().transform.parent.gameObject.name);
  }

  [Fact]
  public void PauseStopsPlayWithBannerAndInterstitialAndResumes(){
    Title();
    Run("click StartGame");
    Run("click SkipTutorial");
    // Pausing during the countdown is ignored, so no pause text appears.
    Run("click PauseGame");
    Assert.False(Shows("PauseText"));
    Run("wait 5.5");
    // Drops the output of the countdown and play so far, so only the pause's ads are checked.
    Heard();
    Run("click PauseGame");
    Assert.True(Shows("PauseText"));
    Assert.True(Shows("GrayOverlayPause"));
    string heard = Heard();
    Assert.Contains("ads: banner shown", heard);
    Assert.Contains("ads: interstitial at HomeScreen", heard);
    // Exactly one obstacle is on screen at this point; its height must not change while paused and
    // must fall after resuming.
    GameObject obstacle = GameObject.FindGameObjectsWithTag("Obstacle").Single();
    float y = obstacle.transform.position.y;
    Run("wait 1");
    Assert.Equal(y, obstacle.transform.position.y);
    Run("click PauseGame");
    Assert.False(Shows("PauseText"));
    Assert.Contains("ads: banner hidden", Heard());
    Run("wait 0.1");
    Assert.True(obstacle.transform.position.y < y);
  }

  /// <summary>
  /// Reads an image's colour; the settings test expects a red of 155 for a setting turned off and
  /// 255 for one turned on.
  /// </summary>
  static Color32 Colour(string name){
    return GameObject.Find(name).GetComponent<Image>().color;
  }

  [Fact]
  public void SettingsMuteTheSoundsAndStopTheVibrationAndBack(){
    Title();
    Run("click ShowSettings");
    Assert.True(Shows("SettingsScreen"));
    Run("click ToggleSoundMusic");
    Run("click ToggleVibration");
    Assert.Equal(155, Colour("SoundMusic").r);
    Assert.Equal(155, Colour("Vibration").r);
    Run("click HideSettings");
    Assert.False(Shows("SettingsScreen"));
    Run("click StartGame");
    Run("click SkipTutorial");
    Assert.True(WaitFor(() => Game.Score == 1, 10));
    GameOverScreen();
    string heard = Heard();
    Assert.DoesNotContain("sound: Point", heard);
    Assert.DoesNotContain("sound: Hit", heard);
    Assert.DoesNotContain("vibrate", heard);
    Run("click ShowSettings");
    Run("click ToggleSoundMusic");
    Run("click ToggleVibration");
    Assert.Equal(255, Colour("SoundMusic").r);
    Assert.Equal(255, Colour("Vibration").r);
    Run("click HideSettings");
    Run("click RetryGame");
    GameOverScreen();
    heard = Heard();
    Assert.Contains("sound: Hit", heard);
    Assert.Contains("vibrate", heard);
  }

  // Plays the video until it gives the reward named
  void Reward(string handler, string reward){
    // Each click plays a video; clicking is repeated until the reward text names the wanted
    // reward, so the test does not depend on which reward a single video gives.
    do {
      Run("click " + handler);
      Assert.Contains("ads: video shown", Heard());
    } while(Label("RewardText") != reward);
    // Only the icon for the reward given shows, and after closing, play resumes from a score of 0.
    Assert.True(Shows(reward == "HEALTH" ? "Heart" : "Helmet"));
    Assert.False(Shows(reward == "HEALTH" ? "Helmet" : "Heart"));
    Run("click CloseRewardSreen");
    Assert.True(Shows("PlayScreen"));
    Assert.Equal("0", Label("Score"));
  }

  [Fact]
  public void TheVideosExtraHealthSurvivesOneHit(){
    Skip();
    GameOverScreen();
    // A video skipped gives nothing
    Advertisement.result = ShowResult.Skipped;
    Run("click ShowAds");
    Advertisement.result = ShowResult.Finished;
    Assert.False(Shows("RewardScreen"));
    Assert.True(Shows("GameOverScreen"));
    Assert.DoesNotContain("sound: Reward", Heard());
    Reward("ShowAds", "HEALTH");
    Assert.True(Shows("ExtraHealth"));
    // The extra health is used up by one hit with a damage sound while play goes on, and the next
    // hit ends the round with vibration.
    Assert.True(WaitFor(() => !Shows("ExtraHealth"), 30));
    Assert.Contains("sound: Damage", Heard());
    Assert.True(Game.GameReady);
    Assert.True(WaitFor(() => !Game.GameReady, 30));
    Assert.Contains("vibrate", Heard());
  }

  [Fact]
  public void TheVideosHelmetTakesTheFirstHitOfEachBall(){
    Skip();
    GameOverScreen();
    Reward("ShowAds", "HELMET");
    Run("wait 4.1");
    // Upright, the pair meets only the obstacles in the middle: the one of cloud 1 hits each ball
    Run("touch 100 300 0.517");
    Assert.True(WaitFor(() => !Game.GameReady, 30));
    // Two damage sounds, one per ball, before the round ends, and it ends in cloud 2.
    Assert.Equal(2, Regex.Matches(Heard(), "sound: Damage").Count);
    Assert.Equal(2, ObstacleManager.Instance.cloudIndex);
  }

  [Fact]
  public void FromTheThirdGameOverReceiveHealthShowsAndEveryThirdAnInterstitial(){
    Skip();
    for(int tries = 1; tries <= 3; tries++){
      GameOverScreen();
      bool third = tries == 3;
      // Before the third game over Retry sits at x 0 and ReceiveHealth at 5000; on the third they
      // move to 80 and -80 and an interstitial plays.
      Assert.Equal(third ? 80 : 0, GameObject.Find("Retry").transform.localPosition.x);
      Assert.Equal(third ? -80 : 5000, GameObject.Find("ReceiveHealth").transform.localPosition.x);
      Assert.Equal(third, Heard().Contains("ads: interstitial at HomeScreen"));
      if(!third)
        Run("click RetryGame");
    }
    // ReceiveHealth then gives the health reward just as the video button does.
    Reward("ReceiveHealth", "HEALTH");
  }

  [Fact]
  public void ADeathInTheTutorialRestartsItAndOneLaterRestartsCloudOne(){
    Title();
    Run("click StartGame");
    // Upright, the pair meets the tutorial's first obstacle
    Run("touch 100 300 0.517");
    GameOverScreen();
    Run("click RetryGame");
    // Dying in the tutorial restarts it at cloud 0 with no Ready countdown.
    Assert.Equal(0, ObstacleManager.Instance.cloudIndex);
    Assert.False(Shows("Ready"));
    Assert.True(WaitFor(() => Label("MessageText") != "", 5));
    Assert.Equal("Let's take it easy \nDon't touch the screen", Label("MessageText"));

    Run("click SkipTutorial");
    MovePlayerAway();
    Assert.True(WaitFor(() => ObstacleManager.Instance.cloudIndex == 2, 40));
    // Putting the pair back at x 0 lets the next obstacle hit it, so a death in cloud 2 restarts
    // at cloud 1 with the countdown.
    GameObject.Find("Player").transform.position = new Vector3(0, -2, 0);
    GameOverScreen();
    Run("click RetryGame");
    Assert.Equal(1, ObstacleManager.Instance.cloudIndex);
    Assert.Equal("Ready", Label("Ready"));
  }

  [Fact]
  public void TheLeaderboardAndAchievementsShowOnceSignedIn(){
    Scene.Load();
    // The first click only signs in; the leaderboard shows on the next click.
    Run("click ShowLeaderBoard");
    string heard = Heard();
    Assert.Contains("play games: signed in", heard);
    Assert.DoesNotContain("leaderboard", heard);
    Run("click ShowLeaderBoard");
    Run("click ShowAchievements");
    heard = Heard();
    Assert.Contains("play games: leaderboard YOUR_LEADERBOARD_ID shown", heard);
    Assert.Contains("play games: achievements shown", heard);
  }

  [Fact]
  public void TheSocialAndRateButtonsOpenTheirPages(){
    Scene.Load();
    Heard();
    Run("click OpenFBPage");
    Run("click RateGame");
    // Exactly these two lines are printed, in click order, with nothing else.
    Assert.Equal("open: https://www.facebook.com/examplestudiopage\nopen: market://details?id=YOUR_PACKAGE_NAME\n", Heard());
  }

  [Fact]
  public void TheHowToPlayCardFlipsEveryTenSecondsUntilHidden(){
    Scene.Load();
    Run("wait 9.9");
    // The card turns to 180 degrees between 9.9 and 10.1 seconds and back to 0 ten seconds later.
    Assert.Equal(0, GameObject.Find("HowToPlay").transform.rotation.eulerAngles.y);
    Run("wait 0.2");
    Assert.Equal(180, GameObject.Find("HowToPlay").transform.rotation.eulerAngles.y);
    Run("wait 10");
    Assert.Equal(0, GameObject.Find("HowToPlay").transform.rotation.eulerAngles.y);
    Run("click HideMe");
    Assert.False(Shows("HowToPlay"));
  }
}
