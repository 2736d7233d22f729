// Stand-in for the ad services: Unity Ads (UnityEngine.Advertisements), AdMob (GoogleMobileAds)
// and Chartboost (ChartboostSDK). Not the services, only the members that the game's scripts
// call: each request prints a line to standard output, and a video is watched to its end at once,
// unless a test has it end otherwise.
using System;

namespace UnityEngine.Advertisements {

  public enum ShowResult { Finished, Skipped, Failed }

  public class ShowOptions {
    public bool pause;
    public Action<ShowResult> resultCallback;
  }

  public static class Advertisement {
    public static bool allowPrecache;

    // How the next videos end
    public static ShowResult result = ShowResult.Finished;

    public static bool isSupported {
      get { return true; }
    }

    public static void Initialize(string appId, bool testMode){
    }

    public static void Show(string zoneId, ShowOptions options){
      Console.WriteLine("ads: video shown");
      if(options != null && options.resultCallback != null)
        options.resultCallback(result);
    }
  }
}

namespace GoogleMobileAds {

  // The scripts import this namespace but call nothing in it.
  internal class Unused {
  }
}

namespace GoogleMobileAds.Api {

  public class AdSize {
    public static readonly AdSize Banner = new AdSize();
  }

  public enum AdPosition { Bottom }

  public class AdRequest {
    public class Builder {
      public AdRequest Build(){
        return new AdRequest();
      }
    }
  }

  public class BannerView {
    public BannerView(string adUnitId, AdSize adSize, AdPosition position){
    }

    public void LoadAd(AdRequest request){
      Console.WriteLine("ads: banner loaded");
    }

    public void Show(){
      Console.WriteLine("ads: banner shown");
    }

    public void Hide(){
      Console.WriteLine("ads: banner hidden");
    }
  }
}

namespace ChartboostSDK {

  public class CBLocation {
    public static readonly CBLocation HomeScreen = new CBLocation("HomeScreen");

    readonly string name;

    CBLocation(string name){
      this.name = name;
    }

    public override string ToString(){
      return name;
    }
  }

  public static class Chartboost {
    public static void showInterstitial(CBLocation location){
      Console.WriteLine("ads: interstitial at " + location);
    }
  }
}
