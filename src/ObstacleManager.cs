/*
 * Drives obstacle spawning from JSON data. Awake deserializes six pattern lists ("clouds") and
 * four rush sequences from GameData strings and finds three object pools. While GameManager
 * reports the game ready, Update walks the current cloud's patterns one at a time. A normal
 * pattern either shows a timed message or spawns its groups of pooled obstacles one group at a
 * time; a RushMode pattern runs a random rush sequence at a higher dropSpeed. After a cloud's last
 * pattern play moves to the next cloud, and past the last cloud it returns to cloud 3 and
 * reshuffles clouds 3 onward.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using JsonFx.Json;

///<summary>
/// Deals with randomly generating obstacles
/// Deals with how fast obstacles drop
/// Signleton pattern
///</summary>
public class ObstacleManager : MonoBehaviour {
	/// <summary>
	/// Singleton instance
	/// </summary>
	private static ObstacleManager _instance;
	
	/// <summary>
	/// The level data in JSON format
	/// </summary>
	private Level[] level;

	/// <summary>
	/// The pattern data in JSON format
	/// </summary>
	private Pattern[] patternList;
    
    /// <summary>
    /// The speed with which obstacles drop
    /// </summary>
    public float dropSpeed = 4.5f;
		
	/// <summary>
	/// Getter of the singleton
	/// </summary>
	public static ObstacleManager Instance
    {
		get
        {
			// Finds the manager lazily with FindObjectOfType and caches it. Unity's overloaded
			// null check also treats a destroyed instance as null, so a later call searches again.
			if(_instance == null)
            {
				_instance = FindObjectOfType<ObstacleManager>();
			}
			return _instance;
		}
	}
    
    /// <summary>
    /// Deserializes all the strings of obstacle data 
    /// </summary>
    private void Awake() {
        // The order of these Add calls fixes each cloud's index: 0 is the beginner cloud used by
        // the tutorial, 1 to 5 are the level clouds, and Update's wrap to index 3 assumes this
        // layout.
        clouds.Add(JsonReader.Deserialize<Pattern[]>(GameData.BEGINNER_DATA_PATTERN));
        clouds.Add(JsonReader.Deserialize<Pattern[]>(GameData.LEVEL_CLOUD_1));
        clouds.Add(JsonReader.Deserialize<Pattern[]>(GameData.LEVEL_CLOUD_2));
        clouds.Add(JsonReader.Deserialize<Pattern[]>(GameData.LEVEL_CLOUD_3));
        clouds.Add(JsonReader.Deserialize<Pattern[]>(GameData.LEVEL_CLOUD_4));
        clouds.Add(JsonReader.Deserialize<Pattern[]>(GameData.LEVEL_CLOUD_5));
        
        
        // Update picks one of these four sequences at random, by index into rushList, each time a
        // RushMode pattern starts.
        rushList.Add(JsonReader.Deserialize<Level[]>(GameData.RUSH_SEQUENCE_1));
        rushList.Add(JsonReader.Deserialize<Level[]>(GameData.RUSH_SEQUENCE_2));
        rushList.Add(JsonReader.Deserialize<Level[]>(GameData.RUSH_SEQUENCE_3));
        rushList.Add(JsonReader.Deserialize<Level[]>(GameData.RUSH_SEQUENCE_4));

        // GameObject.Find only returns active objects, so the scene needs an active object named
        // RushStreak here; it then stays hidden until a rush passes its 3-second lead-in.
        rushStreakEffect = GameObject.Find("RushStreak");
        rushStreakEffect.SetActive(false);

        obsHSmallPool = GameObject.Find("ObsHSmallPool").GetComponent<ObjectPoolScript>();
		obsHMediumPool = GameObject.Find("ObsHMediumPool").GetComponent<ObjectPoolScript>();
		obsVSmallPool = GameObject.Find("ObsVSmallPool").GetComponent<ObjectPoolScript>();
		
		// Snapshots the inspector values so ClearObstacles and ResetCloudIndex can return to them
		// later.
		groupStartIndexCopy = groupStartIndex;

        cloudIndexCopy = cloudIndex;

        //select pattern
        if(GameManager.Instance.tutorial) {
            // The tutorial always starts from the beginner cloud, overriding any inspector
            // cloudIndex, and the copy is updated so a reset returns to it.
            cloudIndex = 0;
            cloudIndexCopy = cloudIndex;
            patternList = clouds[cloudIndex];
        }
        else {
            // Outside the tutorial, play starts at the inspector-set cloudIndex, which must be
            // within 0 to 5 for this lookup.
            cloudIndexCopy = cloudIndex;
            patternList = clouds[cloudIndex];
        }
    }
    
    /// <summary>
    /// Gets the height and width of the screen in Unity units
    /// </summary>
    public void Initialize() {
        // An orthographic camera's size is half the view height, so doubling it gives the full
        // height in world units. Size 5 on a 1080x1920 screen gives a height of 10 and a width of
        // 10 * 1080 / 1920 = 5.625.
        screenHeight = Camera.main.orthographicSize * 2f;
        // The multiplication runs first, so the division by the int Screen.height is done in float
        // arithmetic.
        screenWidth = screenHeight * Screen.width / Screen.height;
		// Spawn positions in Update use screenHeight, which only this method sets, so it must run
		// before spawning starts.
		spawnObstacleIndex = 0;
		spawnPatternTimer = 0f;
		
		// messageText is only assigned by ShowMessage, so it is still null if no message has been
		// shown yet.
		if (messageText!=null){
			messageText.text = string.Empty;
		}
    }
    
    /// <summary>
    /// Sets the level pattern to the original pattern
    /// </summary>
    public void ResetCloudIndex() {
        // Any cloud past the tutorial collapses back to cloud 1, which becomes the new restore
        // point. At cloud 0 the saved copy is used instead, and that copy may be 1 after
        // SkipTutorial.
        if(cloudIndex > 0) {
            cloudIndex = 1;
            cloudIndexCopy = cloudIndex;
        }
        
        cloudIndex = cloudIndexCopy;
        patternList = clouds[cloudIndex];
        obsHSmallPool.CreatePool();
		obsHMediumPool.CreatePool();
		obsVSmallPool.CreatePool();
        
        if(cloudIndex > 0) {
            // Shuffles each cloud from the current one down to 1 in place, so a restarted run sees
            // a new pattern order. Cloud 0 keeps its fixed order, and with cloudIndex 1 only cloud
            // 1 is shuffled.
            for(int i = cloudIndex; i >= 1; i--) {
                Reshuffle(clouds[i]);
            }
        }
    }
	
	/// <summary>
    /// Clears all obstacles from the screen and resets game timers
    /// </summary>
	public void ClearObstacles(){
        rushStreakEffect.SetActive(false);
        // FindGameObjectsWithTag returns only active objects, so this hides every obstacle
        // currently in play.
        GameObject[] allObstacles = GameObject.FindGameObjectsWithTag("Obstacle");
         
        foreach(GameObject obs in allObstacles){
            obs.SetActive(false);
        }
		
		obsHSmallPool.CreatePool();
		obsHMediumPool.CreatePool();
		obsVSmallPool.CreatePool();
		
		// Restores the pattern position saved in Awake or SkipTutorial. cloudIndex and patternList
		// are left as they are; ResetCloudIndex sets those.
		groupStartIndex = groupStartIndexCopy;

		spawnObstacleIndex = 0;
		spawnPatternTimer = 0f;

        // Clearing all rush state abandons any rush in progress, so the next RushMode pattern
        // starts a fresh 3-second lead-in.
        bufferTimeRushMode = 0f;
        bufferTimeRushModeEnded = 0f;
        rushModeTimer = 0f;
        rushModeObstacleIndex = 0;
        onRushEnded = false;
        totalTime = 0f;
        dropSpeed = 4.5f;
        onRushMode = false;
    }
    
    /// <summary>
    /// Reshuffles patterns that have appeared
    /// </summary>
    /// <param name="l">The pattern list</param>
    private void Reshuffle(Pattern[] l) {
        // Fisher–Yates shuffle in place. The int form of Random.Range excludes its maximum, so r
        // lies in i to Length - 1. clouds and patternList share the same arrays, so patternList
        // sees the new order when it points at a shuffled cloud.
        for (int i = 0; i < l.Length; i++ ) {
            Pattern tmp = l[i];
            int r = UnityEngine.Random.Range(i, l.Length);
            l[i] = l[r];
            l[r] = tmp;
        }
    }
    
    /// <summary>
    /// Gets an obstacle from the pool based on the given type
    /// </summary>
    /// <returns>The obstacle</returns>
    /// <param name="obstacleType">The obstacle type</param>
    private GameObject GetObstacle(string obstacleType) {
        GameObject obstacle = null;

        // obstacleType comes from the JSON and must be exactly one of these three names, because
        // no other case fetches an object.
        switch (obstacleType) {
            case "H_SMALL":
                obstacle = obsHSmallPool.GetPooledObject();
                break;
            case "V_SMALL":
                obstacle = obsVSmallPool.GetPooledObject();
                break;
            case "H_MEDIUM":
                obstacle = obsHMediumPool.GetPooledObject();
                break;
        }

        obstacle.SetActive(true);

        return obstacle;
    }
	
	/// <summary>
    /// Spawns obstacles between time interval and time out
    /// </summary>  
    void Update() {
        //if game is ready
        if(GameManager.Instance.GameReady) {

            // Read once per frame before either branch. The spawn step below reads it again,
            // because the message step may have moved groupStartIndex.
            Pattern currentPattern = patternList[groupStartIndex];

            // The onRushMode guard makes the reset and random pick happen once per rush, even
            // though the RushMode pattern stays current until the rush finishes.
            if(currentPattern.RushMode && !onRushMode) { //if rush sequence is next, activate rush mode
                Debug.Log("rushing");
                bufferTimeRushMode = 0f;
                bufferTimeRushModeEnded = 0f;
                rushModeTimer = 0f;
                rushModeObstacleIndex = 0;
                onRushEnded = false;
                totalTime = 0f;
                // With four sequences loaded this yields 0 to 3.
                selectedRushSequence =  Random.Range(0, rushList.Count); //get a random rush sequence
                onRushMode = true;
            }

            if(onRushMode) {
                bufferTimeRushMode += Time.deltaTime;
                Debug.Log(bufferTimeRushMode);
                // bufferTimeRushMode is reset after the last set spawns, so this wait runs a
                // second time before the ending countdown can advance. For two sets with SpawnTime
                // 0.5: sets spawn at 3.5 s and 4.0 s, the wait ends at 7.0 s, the first set's time
                // gives 7.5 s, and the rush ends about 8.5 s after it began.
                if(bufferTimeRushMode >= 3f) { //wait 3seconds before continuing
                    dropSpeed = 6.5f;
                    rushStreakEffect.SetActive(true); //turn on rush effect
                    GameManager.Instance.RushStreakText = true;
                    rushModeTimer += Time.deltaTime;
                    // The ending branch resets rushModeObstacleIndex to 0, which keeps this lookup
                    // in range while the rush winds down.
                    Level currentRushSequence = rushList[selectedRushSequence][rushModeObstacleIndex]; //currentRushSequence will be a specific set of drops (eg. 5 drops horizontal)

                    // SpawnTime is a string parsed with the invariant culture, so "0.5" reads the
                    // same on locales that use a decimal comma. Each set waits its own SpawnTime
                    // after the previous set, since rushModeTimer restarts at 0 after every spawn.
                    if(rushModeTimer >= float.Parse(currentRushSequence.SpawnTime, CultureInfo.InvariantCulture)) { //wait for the spawntime until he next set
                        if(!onRushEnded) {
                            foreach(LevelObject obs in currentRushSequence.Obstacle) { //selects a horizontal drop from the given [5] drops
                                GameObject obstacle = GetObstacle(obs.ObstacleType);
                                // Adds the set's SpawnTime once per obstacle rather than once per
                                // set, and the total is only logged: 5 obstacles with SpawnTime
                                // 0.4 add 2.
                                totalTime += float.Parse(currentRushSequence.SpawnTime, CultureInfo.InvariantCulture);
                                obstacle.transform.parent = this.transform;
                                // x comes from the JSON, y is half the view height plus one unit,
                                // and z is fixed at 1.
                                obstacle.transform.position = new Vector3(obs.XPosition, screenHeight / 2f + 1f, 1f);
                                
                                if(obs.Orbit != null)
                                    obstacle.transform.GetComponent<Obstacle>().Orbit(obs.Orbit);
                                if(obs.Angle != null)
                                    obstacle.transform.GetComponent<Obstacle>().Angle(obs.Angle);
                            }
                            rushModeObstacleIndex++; //next set of 5 drops
                            rushModeTimer = 0f;
                        }


                        // Checked only on frames where the timer test above passed, which includes
                        // the frame the last set spawns, so the rush is marked ended on that
                        // frame.
                        if(rushModeObstacleIndex > rushList[selectedRushSequence].Length - 1 && !onRushEnded) {
                            onRushEnded = true;
                            bufferTimeRushMode = 0f;
                            Debug.Log(totalTime);
                        }

                        // Once ended, no more sets spawn. bufferTimeRushModeEnded only grows on
                        // frames where rushModeTimer has reached the first set's SpawnTime, giving
                        // the roughly 1-second tail.
                        if(onRushEnded) {
                            rushModeObstacleIndex = 0;
                            bufferTimeRushModeEnded += Time.deltaTime;
                            if(bufferTimeRushModeEnded >= 1f) { //wait for 1 sec before ending
                                rushStreakEffect.SetActive(false); //turn off rush streak effect
                                GameManager.Instance.RushStreakText = false;
                                dropSpeed = 4.5f; //reset to normal drop speed
                                onRushMode = false;
                                onRushEnded = false;
                                rushModeTimer = 0f;
                                rushModeObstacleIndex = 0;
                                bufferTimeRushMode = 0f;
                                totalTime = 0f;
                                if(groupStartIndex < patternList.Length - 1) { //move to next pattern
                                    groupStartIndex++;

                                    groupStartIndex = groupStartIndex > patternList.Length - 1 ? 0 : groupStartIndex;
                                }
                                else {
                                    cloudIndex++; //move to next pattern (cloud)
                                    groupStartIndex = 0;

                                    // With six clouds this fires when cloudIndex reaches 6, so the
                                    // beginner cloud and clouds 1 and 2 are not revisited.
                                    if(cloudIndex > clouds.Count - 1) { //if there are no more clouds, go back to cloud 3
                                        cloudIndex = 3;
                                        obsHSmallPool.CreatePool();
                                        obsHMediumPool.CreatePool();
                                        obsVSmallPool.CreatePool();
                                        // With the six clouds loaded in Awake, it shuffles
                                        // clouds 3, 4 and 5, the ones that are played again.
                                        for(int i = 3; i < clouds.Count; i++) {
                                            Reshuffle(clouds[i]); //Reshuffle similar clouds
                                        }
                                        Debug.Log("Cloud reset to 3 and shuffled" +  cloudIndex);
                                    }

                                    patternList = clouds[cloudIndex]; 
                                }

                            }
                        }
                    }
                }
            }
            
            if(!onRushMode) { //normal mode
                //if has message, displays a message
                if(currentPattern.Message != null) {
                    // Keeps the spawn step below idle for the whole message.
                    obstacleReady = false;
                    bufferTimer += Time.deltaTime;
                    // For a message pattern with SpawnTime 1, ShowMessage runs every frame from 3
                    // s to 5 s. The text stays until just after 7 s, when it is cleared and the
                    // pattern advances.
                    float timeToWait = float.Parse(currentPattern.SpawnTime, CultureInfo.InvariantCulture);
                    //wait for the spawntime before showing the message

                    if(bufferTimer >= timeToWait + 2f && bufferTimer <= timeToWait + 4f) { //displays message for 2 seconds
                        ShowMessage(currentPattern.Message);
                    } else if(bufferTimer > timeToWait + 6f) { //clears message after
                        bufferTimer = 0f;
                        obstacleReady = true;

                        if(groupStartIndex < patternList.Length - 1) {
                            groupStartIndex++;

                            groupStartIndex = groupStartIndex > patternList.Length - 1 ? 0 : groupStartIndex;

                            // Rechecked on this frame because the spawn step runs right after.
                            // Setting obstacleReady false keeps a following message pattern from
                            // ticking spawnPatternTimer.
                            currentPattern = patternList[groupStartIndex];
                            if(currentPattern.Message != null)
                                obstacleReady = false;
                        }
                        else {
                            cloudIndex++;
                            groupStartIndex = 0;
                            patternList = clouds[cloudIndex];
                            obstacleReady = true;

                            Debug.Log(cloudIndex);
                            // Leaving cloud 0 ends the tutorial and hides the SkipTutorial object
                            // if it is active, since Find only sees active objects.
                            if(cloudIndex > 0) {
                                GameManager.Instance.tutorial = false;
                                if(GameObject.Find("SkipTutorial") != null) {
                                    GameObject.Find("SkipTutorial").SetActive(false);
                                }
                            }

                            Debug.Log(cloudIndex);
                        }

                        // Relies on messageText having been found by ShowMessage during the
                        // display window.
                        ClearMessage();

                    }
                }

                if(obstacleReady) {
                    currentPattern = patternList[groupStartIndex];
                
                    // spawnPatternTimer is not reset between groups, so a pattern's SpawnTime is a
                    // one-time delay before its first group.
                    spawnPatternTimer += Time.deltaTime;
                
                    // A pattern with no Group and no Message never advances through this step.
                    // RushMode patterns advance through the rush branch instead.
                    if(spawnPatternTimer >= float.Parse(currentPattern.SpawnTime, CultureInfo.InvariantCulture) && currentPattern.Group != null) {

                        // Each group then waits its own SpawnTime after the previous group. With
                        // pattern SpawnTime 2 and three groups of 0.5, they spawn at about 2.5 s,
                        // 3.0 s and 3.5 s, and the next pattern then starts its own delay from 0.
                        Group currentGroup = currentPattern.Group[spawnObstacleIndex];
        
                        spawnObstacleTimer += Time.deltaTime;
                
                        if(spawnObstacleTimer >= float.Parse(currentGroup.SpawnTime, CultureInfo.InvariantCulture)) {
                        	foreach(LevelObject obs in currentGroup.Obstacle) {
		                        GameObject obstacle = GetObstacle(obs.ObstacleType);
		                        obstacle.transform.parent = this.transform;
		                        obstacle.transform.position = new Vector3(obs.XPosition, screenHeight / 2f + 1f, 1f);
		                        if(obs.Orbit != null)
		                            obstacle.transform.GetComponent<Obstacle>().Orbit(obs.Orbit);
		                        if(obs.Angle != null)
		                            obstacle.transform.GetComponent<Obstacle>().Angle(obs.Angle);
		                    }
		                    
		                    spawnObstacleTimer = 0f;

                            if(spawnObstacleIndex < currentPattern.Group.Length - 1) {
                                spawnObstacleIndex++;
                            }
                            else {
                                spawnObstacleIndex = 0;
                                spawnPatternTimer = 0f;

                                if(groupStartIndex < patternList.Length - 1) {
                                    groupStartIndex++;

                                    groupStartIndex = groupStartIndex > patternList.Length - 1 ? 0 : groupStartIndex;
                                }
                                else {
                                    cloudIndex++;
                                    groupStartIndex = 0;

                                    if(cloudIndex > clouds.Count - 1) { //if there are no more clouds, go back to cloud 3
                                        cloudIndex = 3;
                                        obsHSmallPool.CreatePool();
                                        obsHMediumPool.CreatePool();
                                        obsVSmallPool.CreatePool();
                                        for(int i = 3; i < clouds.Count; i++) {
                                            Reshuffle(clouds[i]); //Reshuffle similar clouds
                                        }
                                        Debug.Log("Cloud reset to 3 and shuffled" + cloudIndex);
                                    }

                                    patternList = clouds[cloudIndex];

                                    obstacleReady = true;

                                    spawnObstacleIndex = 0;
                                    spawnPatternTimer = 0f;

                                    // Leaving cloud 0 ends the tutorial here too, but this path
                                    // leaves the SkipTutorial object as it is.
                                    if(cloudIndex > 0)
                                        GameManager.Instance.tutorial = false;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    
        
    /// <summary>
    /// Displays a message on the user's screen
    /// </summary>
    /// <param name="txt">The message's content</param>
    private void ShowMessage(string txt) {
        // Finds MessageText by name on every call and keeps the component, which ClearMessage and
        // Initialize reuse.
        messageText = GameObject.Find("MessageText").GetComponent<Text>();
        messageText.text = txt;
    }
    
    /// <summary>
    /// Clears the message user is currently seing
    /// </summary>
    private void ClearMessage() {
        messageText.text = string.Empty;
    }
    
    /// <summary>
    /// Skips the tutorial
    /// </summary>
    public void SkipTutorial() {
        // Jumps to the first cloud after the tutorial and makes cloud 1, group 0 the restore point
        // for ClearObstacles and ResetCloudIndex.
        obstacleReady = true;
        cloudIndex = 1;
        cloudIndexCopy = cloudIndex;
        groupStartIndex = 0;
        groupStartIndexCopy = groupStartIndex;
        patternList = clouds[cloudIndex];
        obsHSmallPool.CreatePool();
        obsHMediumPool.CreatePool();
        obsVSmallPool.CreatePool();
        // Blanks any tutorial message and ensures messageText is assigned before ClearObstacles
        // resets timers and rush state.
        ShowMessage(string.Empty);
        ClearObstacles();
    }

    //game screen parameters
    private float screenWidth;
    /// <summary>
    /// Full view height in world units, set in Initialize; spawn y is half of it plus one.
    /// </summary>
    private float screenHeight;
    private GameObject rushStreakEffect;
    
    //Patterns and level timers, indexes
    private float bufferTimer = 0f;
    /// <summary>
    /// Counts from the start of the current pattern up to its SpawnTime, and is reset when the
    /// pattern's last group spawns.
    /// </summary>
    private float spawnPatternTimer = 0f;
	/// <summary>
	/// Time since the previous group spawned, compared with the current group's SpawnTime.
	/// </summary>
	private float spawnObstacleTimer = 0f;
	private float localTimer = 0f;
    /// <summary>
    /// Index into clouds of the cloud being played. Public fields can be set in Unity's inspector,
    /// and the value must stay within 0 to clouds.Count - 1 whenever it is read.
    /// </summary>
    public int cloudIndex = 0;
    /// <summary>
    /// Restore point for ResetCloudIndex, written by Awake, ResetCloudIndex and SkipTutorial.
    /// </summary>
    private int cloudIndexCopy;
    public int groupStartIndex = 0;
    private int spawnObstacleIndex = 0;
    /// <summary>
    /// Restore point for groupStartIndex, used by ClearObstacles.
    /// </summary>
    private int groupStartIndexCopy;
    private int rushIndex = 0;

    //Obstacle pools
	private ObjectPoolScript obsHSmallPool;
	private ObjectPoolScript obsHMediumPool;
	private ObjectPoolScript obsVSmallPool;

    //Messages
    private Text messageText;

    //Rush mode variables
    private bool rushStreak = false;
    private bool hasMessage = false;
    /// <summary>
    /// True from the frame a RushMode pattern is reached until the ending countdown finishes; while
    /// true the normal branch is skipped.
    /// </summary>
    private bool onRushMode = false;
    /// <summary>
    /// Lead-in timer that sets wait on until it reaches 3 s; it restarts once the last set has
    /// spawned.
    /// </summary>
    private float bufferTimeRushMode = 0f;
    private float bufferTimeRushModeEnded = 0f;
    private float rushModeTimer = 0f;
    private int rushModeObstacleIndex = 0;
    /// <summary>
    /// Set once every set has spawned, which stops further spawning while bufferTimeRushModeEnded
    /// counts to 1 s.
    /// </summary>
    private bool onRushEnded = false;
    private float totalTime = 0f;
    private int selectedRushSequence = 0;
    private bool beginnerMode = true;

    /// <summary>
    /// False while a message pattern is being handled, which blocks group spawning.
    /// </summary>
    private bool obstacleReady = true;
    /// <summary>
    /// Pattern arrays per cloud, filled in Awake; patternList always points at one of these arrays.
    /// </summary>
    private IList<Pattern[]> clouds = new List<Pattern[]>();
    /// <summary>
    /// Rush sequences, each an array of sets spawned in order during one rush.
    /// </summary>
    private IList<Level[]> rushList = new List<Level[]>();
}
