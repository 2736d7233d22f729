using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's one scene, built in code with the values that the inspector holds. Art is none.
/// </summary>
public static class Scene {

  // The UI roots, for the screen print: most are hidden, and Find sees only active objects
  public static GameObject[] Screens;

  // The HowToPlay card's UIEvents, which the buttons' presses go to
  public static UIEvents Buttons;

  /// <summary>
  /// Loads the scene and plays its first frame.
  /// </summary>
  public static void Load(){
    Engine.Load(Build);
    Engine.Frame();
  }

  static void Build(){
    GameObject camera = new GameObject("Main Camera");
    camera.tag = "MainCamera";
    camera.AddComponent<Camera>().orthographicSize = 5;

    new GameObject("GameManager").AddComponent<GameManager>();

    GameObject obstacleManager = new GameObject("ObstacleManager");
    obstacleManager.AddComponent<ObstacleManager>();
    GameObject pools = Child("Pools", obstacleManager);
    Pool("ObsHSmallPool", pools, Obstacle("H_SMALL", 1.4f, 0.3f));
    Pool("ObsHMediumPool", pools, Obstacle("H_MEDIUM", 2.2f, 0.3f));
    Pool("ObsVSmallPool", pools, Obstacle("V_SMALL", 0.3f, 1.4f));

    new GameObject("RushStreak");

    GameObject player = new GameObject("Player");
    player.transform.position = new Vector3(0, -2, 0);
    player.AddComponent<PlayerController>().turnSpeed = 180;
    FurBall("FurBallGreen", player, 1.8f);
    FurBall("FurBallBlue", player, -1.8f);

    // The volumes that ToggleSoundMusic gives back
    Sound("Bgm", 0.03f);
    Sound("Hit", 2);
    Sound("Damage", 1);
    Sound("Point", 1);
    Sound("Reward", 1);
    Sound("Go", 1);

    GameObject splash = new GameObject("SplashScreen");

    GameObject title = new GameObject("TitleScreen");
    Label("BestScore", title, "BEST: 0");
    GameObject card = new GameObject("HowToPlay", typeof(RectTransform));
    card.transform.parent = title.transform;
    card.AddComponent<HowToPlay>();
    Buttons = card.AddComponent<UIEvents>();

    // A HUD label at the root: it shows on every screen and keeps the last score at game over
    GameObject score = new GameObject("Score");
    score.AddComponent<Text>().text = "0";
    score.AddComponent<Score>();

    GameObject play = new GameObject("PlayScreen");
    Label("Ready", play, "Ready");
    Label("StartCountdown", play, "");
    Label("MessageText", play, "");
    foreach(string name in new[] { "PauseText", "ExtraHealth", "RushText", "SkipTutorial", "HurtOverlay", "GrayOverlayPause" })
      Child(name, play);

    GameObject gameOver = new GameObject("GameOverScreen");
    Child("Retry", gameOver).transform.localPosition = new Vector3(0, -300, 0);
    Child("ReceiveHealth", gameOver).transform.localPosition = new Vector3(5000, -300, 0);

    GameObject reward = new GameObject("RewardScreen");
    Child("Heart", reward);
    Child("Helmet", reward);
    Label("RewardText", reward, "");

    GameObject settings = new GameObject("SettingsScreen");
    Child("SoundMusic", settings).AddComponent<Image>();
    Child("Vibration", settings).AddComponent<Image>();

    Screens = new[] { splash, title, score, play, gameOver, reward, settings, new GameObject("GrayOverlay") };
  }

  static GameObject Child(string name, GameObject parent){
    GameObject child = new GameObject(name);
    child.transform.parent = parent.transform;
    return child;
  }

  static Text Label(string name, GameObject parent, string text){
    Text label = Child(name, parent).AddComponent<Text>();
    label.text = text;
    return label;
  }

  static GameObject Obstacle(string name, float width, float height){
    GameObject prefab = Engine.Prefab(name);
    prefab.tag = "Obstacle";
    prefab.AddComponent<Obstacle>();
    prefab.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
    return prefab;
  }

  static void Pool(string name, GameObject parent, GameObject prefab){
    Child(name, parent).AddComponent<ObjectPoolScript>().targetObjects = new[] { prefab };
  }

  static void Sound(string name, float volume){
    new GameObject(name).AddComponent<AudioSource>().volume = volume;
  }

  static void FurBall(string name, GameObject player, float x){
    GameObject ball = Child(name, player);
    ball.transform.localPosition = new Vector3(x, 0, 0);
    ball.AddComponent<FurBallEvent>();
    ball.AddComponent<CircleCollider2D>().radius = 0.35f;
  }
}
