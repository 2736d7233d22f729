using UnityEngine;

/// <summary>
/// How to play script is used to display flipping of "How to Play" card.
/// </summary>
public class HowToPlay : MonoBehaviour {

  float ctr;

  // Use this for initialization
  void Start () {
    InvokeRepeating ("Flip",10f,10f);
  }

  void Flip(){
    GetComponent<RectTransform>().Rotate(new Vector3(0,180,0));
  }

}
