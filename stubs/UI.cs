// Stand-in for the Unity engine's UI components (UnityEngine.UI): not the engine, only the members
// that the game's scripts call. Nothing is drawn; the host prints the texts and colours.
namespace UnityEngine.UI {

  public class Text : Component {
    public string text = "";
  }

  public class Image : Component {
    public Color32 color = new Color32(255, 255, 255, 255);
  }
}
