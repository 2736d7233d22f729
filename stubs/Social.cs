// Stand-in for the engine's Social API (UnityEngine, UnityEngine.SocialPlatforms) and the Google
// Play Games plug-in (GooglePlayGames): not the sign-in service, only the members that the game's
// scripts call. Sign-in always succeeds; each request prints a line to standard output.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {

  public static class Social {
    public static LocalUser localUser { get; internal set; } = new LocalUser();

    public static void ShowAchievementsUI(){
      Console.WriteLine("play games: achievements shown");
    }

    public static void ReportScore(long score, string board, Action<bool> callback){
      Console.WriteLine("play games: score " + score + " reported to " + board);
      callback(true);
    }

    public static void ReportProgress(string achievementID, double progress, Action<bool> callback){
      Console.WriteLine("play games: achievement " + achievementID + " progress " + progress);
      callback(true);
    }
  }
}

namespace UnityEngine.SocialPlatforms {

  public interface ILeaderboard {
  }

  public class LocalUser {
    public bool authenticated { get; private set; }

    public void Authenticate(Action<bool> callback){
      authenticated = true;
      Console.WriteLine("play games: signed in");
      callback(true);
    }
  }
}

namespace GooglePlayGames {

  public class PlayGamesPlatform {
    public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

    // The plug-in makes itself the Social platform here; this Social needs no platform.
    public static void Activate(){
    }

    public void IncrementAchievement(string achievementID, int steps, Action<bool> callback){
      Console.WriteLine("play games: achievement " + achievementID + " incremented by " + steps);
      callback(true);
    }

    public void ShowLeaderboardUI(string leaderboardId){
      Console.WriteLine("play games: leaderboard " + leaderboardId + " shown");
    }
  }
}

namespace GooglePlayGames.BasicApi {

  // The scripts import this namespace but call nothing in it.
  internal class Unused {
  }
}
