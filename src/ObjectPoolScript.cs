using UnityEngine;
using System.Collections.Generic;

public class ObjectPoolScript : MonoBehaviour {

  // Game object to pool, and how many
  public GameObject[]    targetObjects;   // NOTE: Edited this to an array to provide random element when multiple object are destroyed at the same time
  public int             pooledAmount = 20;
  public bool            willGrow = true;

  // Array to store all objects references
  public List<GameObject> pooledObjects;

  // Use this for initialization
  void Start () {
    CreatePool();
  }

  // Returns inactive available gameobject.
  public GameObject GetPooledObject(){
    // Loop through entire list that does not contain any empty spaces
    for(int i=0;i<pooledObjects.Count;i++){
      // Check to see if object is deleted
      if(pooledObjects[i]==null){
        int variation = Random.Range(0,targetObjects.Length);
        GameObject newObj = (GameObject)Instantiate(targetObjects[variation]);
        newObj.transform.parent = transform.parent.transform.parent;
        newObj.SetActive(false);
        pooledObjects[i] = newObj;
        return pooledObjects[i];
      }
      else if(!pooledObjects[i].activeInHierarchy){
        return pooledObjects[i];
      }
    }

    // If no inactive objects were found and if object is malleable
    if(willGrow){
      int variation = Random.Range(0,targetObjects.Length);
      GameObject newObj = (GameObject)Instantiate(targetObjects[variation]);
      newObj.transform.parent = transform.parent.transform.parent;
      pooledObjects.Add (newObj);
      return newObj;
    }

    return null;
  }

  /// Generate pooled objects
  public void CreatePool(){
    pooledObjects = new List<GameObject>();

    // Loop though and create amount
    for(int i=0;i<pooledAmount;i++){
      int variation = Random.Range(0,targetObjects.Length);

      GameObject newObj = (GameObject)Instantiate(targetObjects[variation]);
      newObj.transform.parent = transform.parent.transform.parent;
      newObj.SetActive(false);
      pooledObjects.Add (newObj);
    }
  }
}
