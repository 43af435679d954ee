/*
 * Runs one timed round of play: Update steps a status machine (Preparing, Ready, Playing, Pause,
 * Finish) once per frame, and OnGUI draws the matching screen with Unity's immediate-mode GUI.
 * GameEElementManager holds every element and the user's type and lights. The collision hooks
 * route user hits into userHitCpu, which changes the user and calls scoreTimeProcess to update the
 * Records and queue the floating score and time popups that OnGUI draws and expires. Update and
 * OnGUI share currentStatus, guiAlpha and the timers table; the move from Preparing to Ready is
 * made in OnGUI once the fade-in completes. The clock starts at 180 seconds, and when it reaches
 * zero timerAction switches to Finish and saves the records.
 */
using System;
using System.Collections;
using System.Threading;
using UnityEngine;
using PlayerPrefs = PlayerPrefs2;

/// <summary>
/// Overrides three collision hooks from GameController (triggerEnter, triggerExit, collisionEnter),
/// which are how collisions reach this controller.
/// </summary>
public class GameEController : GameController
{
	/**************************************************************************
	 * attribute
	 **************************************************************************/
	public enum Status
	{
		/// <summary>
		/// Fade-in stage: Update seeds the timers on its first frame, and guiPrepering moves on to
		/// Ready once guiAlpha reaches 1.
		/// </summary>
		Preparing	= 0,
		Ready		= 1,
		Pause		= 2,
		Playing		= 3,
		Finish		= 4,

		/// <summary>
		/// Never assigned to currentStatus here; it is only stored in nextStatus so that MainMenu
		/// is loaded after the fade-out.
		/// </summary>
		Home		= 5,

	}

	/// <summary>
	/// Keys of the timers Hashtable: Ready and Start hold Time.timeSinceLevelLoad stamps, Special
	/// holds the seconds left in the "coner 8" mode, and BGcolor holds the red pulse direction (1
	/// or -1).
	/// </summary>
	enum Timer
	{
		BGcolor		= 97,

		Special 	= 98,	// special timer for user
		
		Ready		= 99,
		Start		= 100,
	};

	/// <summary>
	/// Matched as a prefix: triggerEnter and triggerExit use StartsWith, and collisionEnter reads
	/// the rest of the tag (so "LandX" gives "X") to choose which speed axis to zero.
	/// </summary>
	private const string tagLand = "Land";
	private const string tagColumn = "Type";
	private const string tagTextScore = "TextScore";

	/// <summary>
	/// Step per key press, used only when disableAccelerometer is set; userMovement then multiplies
	/// it by moveAcc or moveAccInv.
	/// </summary>
	private const float kb_movex = 0.2f;
	private const float kb_movez = 0.2f;
	
	/// <summary>
	/// Seconds the "coner 8" mode lasts; userSpecialModeOn writes this to timers[Timer.Special].
	/// </summary>
	private const float specialModeTime = 10;

	/// <summary>
	/// Movement multipliers: userMovement uses moveAccInv while the user's type is "coner 8" and
	/// moveAcc otherwise.
	/// </summary>
	private const float moveAcc = 18f;
	private const float moveAccInv = 45f;

	/// <summary>
	/// Seconds for guiAlpha to go fully from 0 to 1 or back; guiFinish uses the same rate for the
	/// pulsing record text.
	/// </summary>
	private const float guiFadeTime = 1.5f;

	/**************************************************************************
	 * public var
	 **************************************************************************/

	public bool disableAccelerometer = false;
	/// <summary>
	/// Must provide the styles that the GUI methods look up by name: pause, play, home, replay,
	/// sound_on and sound_off.
	/// </summary>
	public GUISkin gameGUIskin = null;

	/// <summary>
	/// These seven arrays are passed to GameEElementManager in Awake as one jagged array, in
	/// declaration order.
	/// </summary>
	public GameObject[] cons0 = null;
	public GameObject[] cons3 = null;
	public GameObject[] cons4 = null;
	public GameObject[] cons5 = null;
	public GameObject[] cons6 = null;
	public GameObject[] cons7 = null;
	public GameObject[] cons8 = null;

	/**************************************************************************
	 * private var
	 **************************************************************************/
	IList scoreAddListGui;
	/// <summary>
	/// Both lists hold two-item ArrayLists of [amount, Time.timeSinceLevelLoad]. Entries are added
	/// under lockObject, and manageScoreBouns and manageTimeBouns drop them once they are more than
	/// 5 seconds old.
	/// </summary>
	IList timeAddListGui;

	/* for GUI display */
	Records currentRecords;
	/// <summary>
	/// Starts from the stored Records.BestP1 value and is raised live by scoreTimeProcess whenever
	/// the round score passes it.
	/// </summary>
	int scoreBest;
	/// <summary>
	/// Seconds left in the round: set to 180 on the first Preparing frame, reduced each Playing
	/// frame except while the user is "coner 8", and increased by 30 when that mode starts.
	/// </summary>
	float timeCurrent;

	// for sound
	AudioSource audioPlayer;

	/// <summary>
	/// Shared lock object for the element-manager work done by the collision hooks and movement
	/// steps, and for the two bonus lists.
	/// </summary>
	object lockObject;
	/// <summary>
	/// Hashtable keyed by Timer. A missing key reads back as null, which Update, guiReady and
	/// backgroundColorSwap use as their "not yet set" test.
	/// </summary>
	IDictionary timers;

	GameEElementManager elementManager;
	/// <summary>
	/// Target number of non-user elements: 20 normally and 30 during the "coner 8" mode. Playing
	/// adds at most one element per frame until the target is reached.
	/// </summary>
	int cpuNum;

	Status currentStatus;
	/// <summary>
	/// Destination chosen by the replay and home buttons; it is acted on only after guiAlpha has
	/// faded to 0.
	/// </summary>
	Status nextStatus;

	/// <summary>
	/// Direction of the global fade: true makes OnGUI raise guiAlpha, false makes it lower
	/// guiAlpha.
	/// </summary>
	bool guiShow = false;
	/// <summary>
	/// Direction flag for the pulsing new-record texture in guiFinish.
	/// </summary>
	bool guiShineShow = false;
	float guiAlpha = 0;
	float guiShineAlpha = 0.0f;
	float buttonSize = 0;

	/**************************************************************************
	 * about APP life cycle
	 * see - http://unity3d.com/support/documentation/Components/class-MonoBehaviour.html
	 **************************************************************************/

	void OnApplicationPause()
	{
		// Only a running round is paused. The Pause case of Update does nothing, so gameplay stays
		// frozen until the play button sets Playing again.
		if (currentStatus == Status.Playing)
		{
			currentStatus = Status.Pause;
		}
	}

	void OnApplicationQuit()
	{
	} 
	
	/* 
	 * Awake
	 * This function is always called before any Start functions and also just after a 
	 * prefab is instantiated. 
	 */
	void Awake()
	{
		/* resolution setting */
		{
			// Both alphas start at zero, so the first OnGUI frames draw a black cover that fades
			// away.
			guiShow = guiShineShow = true;
			guiAlpha = guiShineAlpha = 0.0f;
			// Buttons are square, with a side of 3/17 of the y of Tools.screenSize(); for example,
			// 1020 gives 180.
			buttonSize = Tools.screenSize().y/17*3;

			// Keeps the display on during play, since input may come only from the accelerometer.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Input.multiTouchEnabled = false;
		}

		/* attibute init */
		{
			lockObject = new object();

			//- Audio -------------------------------------------
			audioPlayer = GameObject.Find("Main Camera").GetComponent(typeof(AudioSource)) as AudioSource;
			// Starts the first background track; audioControl plays it only when the Records.Sound
			// preference is 1.
			audioControl(Sounds.bgm());

			timers = new Hashtable();

			// Places each LandX object 10 units beyond the left or right half-width of
			// Tools.monitorSize, keeping its side by the sign of its x; a monitor width of 40 puts
			// them at x = 30 or x = -30.
			GameObject[] lands = GameObject.FindGameObjectsWithTag("LandX");
			foreach (GameObject land in lands) {
				Vector2 monitorSize = Tools.monitorSize();
				Vector3 landPosition = land.transform.position;
				if (landPosition.x > 0)
				{
					landPosition = new Vector3(monitorSize.x/2+10, landPosition.y, landPosition.z);
				}
				else
				{
					landPosition = new Vector3(-monitorSize.x/2-10, landPosition.y, landPosition.z);
				}
				land.transform.position = landPosition;
			}

			cpuNum = 20;

			GameObject[][] allPrefab = {cons0, cons3, cons4, cons5, cons6, cons7, cons8};
			elementManager = new GameEElementManager(allPrefab);

			scoreAddListGui = new ArrayList();
			timeAddListGui = new ArrayList();
			// Loads the top stored record for the Best display.
			scoreBest = PlayerPrefs.GetInt(Records.BestP1);

			currentRecords = new Records();
			timeCurrent = 0;

			// Nothing else happens until the first Preparing frame of Update seeds the timers.
			currentStatus = Status.Preparing;
		}

	}

	/* 
	 * Start
	 * Start is called on the frame when a script is enabled just before any of the Update methods is 
	 * called the first time.  
	 */
	void Start()
	{
	}	
	
	/* 
	 * FixedUpdate
	 * This function is called every fixed framerate frame, if the MonoBehaviour is enabled.  
	 */
	void FixedUpdate()
	{
		/* record game time */
		Records.saveInGameTime(Time.deltaTime);
	}
	
	/* 
	 * Update
	 * Update is called every frame, if the MonoBehaviour is enabled.
	 */
	void Update()
	{
		{
			float deltaTime = Time.deltaTime;

			// Only Ready and Playing do work here; leaving Preparing is handled in guiPrepering,
			// and Pause and Finish are driven by their GUI buttons.
			switch (currentStatus)
			{
			case Status.Preparing:
			{
				// Hashtable returns null for a missing key, so this block runs once per scene
				// load. It sets Special to 0, stamps Ready, puts 180 seconds on the clock and adds
				// a "coner 3" user.
				if (timers [Timer.Ready] == null)
				{
					timers.Add(Timer.Special, 0f);
					float now = Time.timeSinceLevelLoad;
					timers.Add(Timer.Ready, now);

					timeCurrent = 180;
					
					elementManager.addUserWithType("coner 3");
				}

				break;	
			}
			case Status.Ready:
			{
				// The round starts 4 seconds after the Ready stamp. Before that, the lights catch
				// up to the number of whole seconds elapsed.
				float nowReady = Time.timeSinceLevelLoad;
				if ((nowReady - (float)timers[Timer.Ready]) >= 4)
				{
					audioControlOneShot(Sounds.readyGo());

					// The lights gathered during the countdown are passed to userLightReset before
					// play begins.
					elementManager.userLightReset();
					// The Ready stamp is replaced by Start, which scoreTimeProcess reads to
					// compute firstCrashTime.
					timers.Remove(Timer.Ready);
					timers.Add(Timer.Start,nowReady);
					currentStatus = Status.Playing;

					// Sets full alpha on the GO texture, which guiPlaying then fades out over 3
					// seconds.
					guiShineAlpha = 1;
				}
				else if((int)(nowReady - (float)timers[Timer.Ready]) > elementManager.userLightNum())
				{
					elementManager.userLightAdd("coner 0");
				}
				break;
			}
			case Status.Playing:
			{
				currentRecords.timeEvade += deltaTime;

				// allElements includes the user, hence the -1. One cpu element is added per frame
				// while the count is below cpuNum.
				if ((elementManager.allElements().Count-1) < cpuNum)
				{
					elementManager.addCpuElement();
				}

				// The clock is frozen while the user is "coner 8".
				if (!elementManager.typeOfUser().Equals("coner 8"))
				{
					timeCurrent -= deltaTime;
				}

				// Order matters: the user and cpu elements move first, the camera follows the
				// user, then the special timer and the round clock update, and the clock may
				// switch the status to Finish.
				userMovement();
				cpuMovement();
				cameraMovement();

				userSpecialTimer();
				timerAction();

				break;
			}
			case Status.Pause:
			{
				break;
			}
			case Status.Finish:
			{
				break;
			}
			}
		}
	}

	void OnGUI()
	{
		// Drawn before the status screens, so the best score, current score, clock and popups
		// appear in every status.
		displayRightScoreUpdate();

		if(guiShow)
		{
			// guiAlpha moves by 1/guiFadeTime per second of Tools.guiDeltaTime() and is clamped to
			// [0, 1]; with guiFadeTime at 1.5, a full fade takes 1.5 seconds.
			guiAlpha += 1.0f/guiFadeTime * Tools.guiDeltaTime();
			if(guiAlpha > 1)
			{
				guiAlpha = 1;
			}
		}
		else
		{
			guiAlpha -= 1.0f/guiFadeTime * Tools.guiDeltaTime();
			if(guiAlpha < 0)
			{
				guiAlpha = 0;
			}
		}

		// Each screen reads guiAlpha; guiPrepering and the pause and play buttons also change
		// currentStatus from here.
		switch (currentStatus)
		{
		case Status.Preparing:
		{
			guiPrepering();
			break;
		}
		case Status.Ready:
		{
			guiReady();
			break;
		}
		case Status.Playing:
		{
			guiPlaying();
			break;
		}
		case Status.Pause:
		{
			guiPause();
			break;
		}
		case Status.Finish:
		{
			guiFinish();
			break;
		}
		}
	}

	bool guiButton(Rect inRect, string instring, GUIStyle inguistyle)
	{
		// Wraps GUI.Button so that every press plays Sounds.button(); the click result is returned
		// unchanged.
		bool toReturn = GUI.Button(inRect, instring, inguistyle);
		if (toReturn)
		{
			audioPlayer.PlayOneShot(Sounds.button());
		}
		return toReturn;
	}

	void guiPrepering()
	{
		{
			// Draws the text texture "3" and zero digits under the fade-in, then a black cover
			// over the whole screen.
			Color backupColor = GUI.color;
			Color currentColor = backupColor;
			currentColor.a = guiAlpha;
			GUI.color = currentColor;

			Texture2D texture2D;
			Vector2 size, position;

			/* show ready time */
			texture2D = Resources.Load("Textures/Text/"+3) as Texture2D;
			size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
			position = Tools.guiReposition(new Vector2(0.48f,0.37f));
			GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);

			// Formats zero as "0.00". The loop draws only the last three characters (indexes 3, 2
			// and 1, which are "0", "0" and "."), from right to left, at x 0.49 + 0.017 * i.
			string timeStr = string.Format("{0:0.00}", 0.0f);

			for (int i = timeStr.Length-1; i >= timeStr.Length-1-2; i--)
			{
				position = Tools.guiReposition(new Vector2(0.49f+0.017f*i,0.35f));
				texture2D = Tools.numberTexture(timeStr[i],Tools.textColor.blue);
				size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));

				GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);
			}

			if(guiShow && guiAlpha > 0 && guiAlpha < 1)
			{

			}
			else if (guiShow && guiAlpha == 1)
			{
				// Preparing ends only once the fade-in has reached exactly 1, which the clamp in
				// OnGUI guarantees.
				currentStatus = Status.Ready;
			}
			else if(!guiShow && guiAlpha > 0)
			{

			}
			else if(!guiShow && guiAlpha == 0)
			{

			}
			
			// The black cover is drawn last with alpha 1 - guiAlpha, so the scene is hidden at
			// guiAlpha 0 and fully visible at 1.
			currentColor = backupColor;
			currentColor.a = (1-guiAlpha);
			GUI.color = currentColor;

			texture2D = Resources.Load("Textures/black") as Texture2D;
			size = Tools.screenSize();
			position = Tools.guiReposition(new Vector2(0.5f,0.5f));
			
			GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);
		}
	}

	void guiReady()
	{
		// Nothing is drawn until Update has stored the Ready stamp.
		if (timers[Timer.Ready] == null)
		{
			return;
		}

		Color backupColor = GUI.color;
		Color currentColor;
		Texture2D texture2D;
		Vector2 size, position;

		/* show ready time */
		float nowTimeSinceLevelLoad = Time.timeSinceLevelLoad;
		// Counts down from 4; for example, 1.3 seconds after the stamp, countDown is 2.7.
		float countDown = 4 - (nowTimeSinceLevelLoad - (float)timers[Timer.Ready]);

		currentColor = backupColor;
		currentColor.a = guiAlpha;
		GUI.color = currentColor;
		
		// Plays the tick sound when adding one GUI delta would cross a whole number. For example,
		// countDown 1.99 with a delta of 0.02 compares 1 with 2, so the tick plays.
		if ((int)countDown != (int)(countDown+Tools.guiDeltaTime()))
		{
			audioControlOneShot(Sounds.ready());
		}

		// Between -1 and 3, the whole-second texture and the last two decimals are shown. The
		// (int) cast truncates toward zero, so both 0.5 and -0.5 load texture "0".
		if (countDown < 3 && countDown >= -1)
		{
			texture2D = Resources.Load("Textures/Text/"+(int)countDown) as Texture2D;
			size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
			position = Tools.guiReposition(new Vector2(0.48f,0.37f));
			GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);

			// Only the last three characters are drawn, so "2.73" shows ".73".
			string timeStr = string.Format("{0:0.00}", countDown);

			for (int i = timeStr.Length-1; i >= timeStr.Length-1-2; i--)
			{
				position = Tools.guiReposition(new Vector2(0.49f+0.017f*i,0.35f));
				texture2D = Tools.numberTexture(timeStr[i],Tools.textColor.blue);
				size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));

				GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);
			}
		}
		else if(countDown >= 3)
		{
			// Until the first second has passed, the display holds at "3" and zero decimals.
			texture2D = Resources.Load("Textures/Text/"+3) as Texture2D;
			size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
			position = Tools.guiReposition(new Vector2(0.48f,0.37f));
			GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);
			
			string timeStr = string.Format("{0:0.00}", 0);

			for (int i = timeStr.Length-1; i >= timeStr.Length-1-2; i--)
			{
				position = Tools.guiReposition(new Vector2(0.49f+0.017f*i,0.35f));
				texture2D = Tools.numberTexture(timeStr[i],Tools.textColor.blue);
				size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));

				GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);
			}
		}


		if(guiShow && guiAlpha > 0)
		{

		}
		else if (guiShow && guiAlpha == 1)
		{

		}
		else if(!guiShow && guiAlpha > 0)
		{

		}
		else if(!guiShow && guiAlpha == 0)
		{

		}

	}

	void guiPlaying()
	{
		Color backupColor = GUI.color;
		Color currentColor = backupColor;
		currentColor.a = guiAlpha;
		GUI.color = currentColor;

		Vector2 position, size;
		Rect rect;
		GUIStyle guiStyle;

		/* short-cut */
		position = Tools.guiReposition(new Vector2(0.92f,0.9f));
		// The pause button sits bottom-right; pressing it sets Pause directly, without a fade.
		rect = new Rect(position.x - buttonSize/2,position.y - buttonSize/2,buttonSize,buttonSize);
		guiStyle = gameGUIskin.GetStyle("pause");
		if (guiButton(rect,string.Empty,guiStyle))
		{
			currentStatus = Status.Pause;
		}

		/* show GO */
		if(guiShineAlpha > 0)
		{
			// GO fades out at 1/3 per second, so from alpha 1 it is visible for 3 seconds.
			guiShineAlpha -= 1.0f/3.0f * Tools.guiDeltaTime();
			if(guiShineAlpha < 0)
			{
				guiShineAlpha = 0;
			}
		}

		currentColor = backupColor;
		currentColor.a = guiShineAlpha;
		GUI.color = currentColor;
		// The texture path is chosen by Language.currentLanguage().
		Texture2D texture2DGO = Resources.Load("Textures/Text/"+Language.currentLanguage()+"/go") as Texture2D;
		size = Tools.guiResize(new Vector2(texture2DGO.width,texture2DGO.height));
		position = Tools.guiReposition(new Vector2(0.51f,0.37f));
		GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2DGO);

		if(guiShow && guiAlpha > 0)
		{
			
		}
		else if (guiShow && guiAlpha == 1)
		{
			
		}
		else if(!guiShow && guiAlpha > 0)
		{
			
		}
		else if(!guiShow && guiAlpha == 0)
		{
			
		}
	}

	void guiPause()
	{
		Color backupColor = GUI.color;
		Color currentColor = backupColor;
		// The half-transparent pause_fx layer covers the screen whatever guiAlpha is.
		currentColor.a = 0.5f;
		GUI.color = currentColor;

		Texture2D texture2D = Resources.Load("Textures/UI/pause_fx") as Texture2D;
		Vector2 size = Tools.screenSize();
		Vector2 position = Tools.guiReposition(new Vector2(0.5f,0.5f));
		GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);

		currentColor = backupColor;
		currentColor.a = guiAlpha;
		GUI.color = currentColor;

		Rect rect;
		GUIStyle guiStyle;

		position = Tools.guiReposition(new Vector2(0.35f,0.5f));
		rect = new Rect(position.x - buttonSize/2,position.y - buttonSize/2,buttonSize,buttonSize);

		// The button style reflects the stored Sound preference, where 1 means on.
		if(PlayerPrefs.GetInt(Records.Sound) == 1)
		{
			guiStyle = gameGUIskin.GetStyle("sound_on");
		}
		else
		{
			guiStyle = gameGUIskin.GetStyle("sound_off");
		}

		if(guiButton(rect,string.Empty,guiStyle))
		{
			int sound = PlayerPrefs.GetInt(Records.Sound);

			// Any nonzero value becomes 0 and 0 becomes 1, and the change is saved immediately.
			PlayerPrefs.SetInt(Records.Sound, sound!=0?0:1);
			PlayerPrefs.Save();

			// Re-runs audioControl with the current level's track: turning sound off stops and
			// mutes the player, and turning it on starts that track. Levels other than 1 to 3
			// change nothing here.
			int level = elementManager.currentLevel();
			if(level == 1)
			{
				audioControl(Sounds.bgm());
			}
			else if(level == 2)
			{
				audioControl(Sounds.bgm2());
			}
			else if(level == 3)
			{
				audioControl(Sounds.bgm3());
			}
		}

		position = Tools.guiReposition(new Vector2(0.5f,0.5f));
		rect = new Rect(position.x - buttonSize/2,position.y - buttonSize/2,buttonSize,buttonSize);
		guiStyle = gameGUIskin.GetStyle("home");
		if (guiButton(rect, string.Empty, guiStyle))
		{
			// Starts a fade-out; the scene change happens below, once guiAlpha reaches 0.
			guiShow = false;
			nextStatus = Status.Home;
		}

		position = Tools.guiReposition(new Vector2(0.65f,0.5f));
		rect = new Rect(position.x - buttonSize/2,position.y - buttonSize/2,buttonSize,buttonSize);
		guiStyle = gameGUIskin.GetStyle("replay");
		if (guiButton(rect,string.Empty,guiStyle))
		{
			guiShow = false;
			nextStatus = Status.Preparing;
		}

		position = Tools.guiReposition(new Vector2(0.92f,0.9f));
		rect = new Rect(position.x - buttonSize/2,position.y - buttonSize/2,buttonSize,buttonSize);
		guiStyle = gameGUIskin.GetStyle("play");
		// The play button sits where the pause button was and resumes play directly.
		if (guiButton(rect,string.Empty,guiStyle))
		{
			currentStatus = Status.Playing;
		}

		if(guiShow && guiAlpha > 0)
		{

		}
		else if (guiShow && guiAlpha == 1)
		{

		}
		else if(!guiShow && guiAlpha > 0)
		{

		}
		else if(!guiShow && guiAlpha == 0)
		{
			// Runs after the fade-out. Replay reloads the current scene, which runs Awake again on
			// fresh objects; home loads MainMenu.
			if (nextStatus == Status.Preparing)
			{
				Application.LoadLevel(Application.loadedLevel);
			}
			else if(nextStatus == Status.Home)
			{
				Application.LoadLevel("MainMenu");
			}
		}

		currentColor = backupColor;
		currentColor.a = (1-guiAlpha);
		GUI.color = currentColor;

		texture2D = Resources.Load("Textures/black") as Texture2D;
		size = Tools.screenSize();
		position = Tools.guiReposition(new Vector2(0.5f,0.5f));
		
		GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);
	}

	void guiFinish()
	{
		Color backupColor = GUI.color;
		Color currentColor;
		Texture2D texture2D;
		Vector2 size, position;
		Rect rect;
		GUIStyle guiStyle;

		Vector2 titleTextScale = new Vector2(0.8f, 0.8f);
		// The five stored records are checked in order to choose which new-record texture to show.
		String[] bestRecords = {Records.BestP1, Records.BestP2, Records.BestP3, Records.BestP4, Records.BestP5};

		// A half-black backdrop drawn independently of the fade.
		currentColor = backupColor;
		currentColor.a = 0.5f;
		GUI.color = currentColor;

		texture2D = Resources.Load("Textures/black") as Texture2D;
		size = Tools.screenSize();
		position = Tools.guiReposition(new Vector2(0.5f,0.5f));
		
		GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);

		currentColor = backupColor;
		currentColor.a = guiAlpha;
		GUI.color = currentColor;

		/* time up */
		texture2D = Resources.Load("Textures/Text/"+Language.currentLanguage()+"/TIMEUP") as Texture2D;
		size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
		position = Tools.guiReposition(new Vector2(0.5f,0.25f));
		
		GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);

		String score;		
		/* score */
		{
			texture2D = Resources.Load("Textures/Text/"+Language.currentLanguage()+"/score_7") as Texture2D;
			size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
			size.Scale(titleTextScale);
			position = Tools.guiReposition(new Vector2(0.21f,0.375f));
			
			GUI.DrawTexture(new Rect(position.x,position.y - size.y/2,size.x,size.y), texture2D);

			// The format gives group separators for positive values, drops the sign for negatives
			// and shows "0" for zero; for example, 12345 becomes "12,345" in a culture that uses
			// commas.
			score = string.Format("{0:#,#,#;#,#;0}", currentRecords.score);

			// Characters are drawn from column 9 leftward, so every number is right-aligned at x
			// 0.6 + 0.017 * 9.
			int index = score.Length-1;
			int column = 9;

			while(index >= 0)
			{
				position = Tools.guiReposition(new Vector2(0.6f+0.017f*column,0.38f));
				texture2D = Tools.numberTexture(score[index],Tools.textColor.blue);
				size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
				GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);

				index--;
				column--;
			}
		}

		/* invincible bonus */
		{
			texture2D = Resources.Load("Textures/Text/"+Language.currentLanguage()+"/INVINCIBLE_BOUNS") as Texture2D;
			size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
			size.Scale(titleTextScale);
			position = Tools.guiReposition(new Vector2(0.21f,0.445f));
			
			GUI.DrawTexture(new Rect(position.x,position.y - size.y/2,size.x,size.y), texture2D);

			score = string.Format("{0:#,#,#;#,#;0}", currentRecords.invincibleScore);
			
			int index = score.Length-1;
			int column = 9;
			
			while(index >= 0)
			{
				position = Tools.guiReposition(new Vector2(0.6f+0.017f*column,0.45f));
				texture2D = Tools.numberTexture(score[index],Tools.textColor.blue);
				size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
				GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);
				
				index--;
				column--;
			}
		}

		/* shapes destroyed */
		{
			texture2D = Resources.Load("Textures/Text/"+Language.currentLanguage()+"/shaped_destoryed") as Texture2D;
			size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
			size.Scale(titleTextScale);
			position = Tools.guiReposition(new Vector2(0.21f,0.515f));
			
			GUI.DrawTexture(new Rect(position.x,position.y - size.y/2,size.x,size.y), texture2D);

			score = string.Format("{0:#,#,#;#,#;0}", currentRecords.crashedPattern);
			
			int index = score.Length-1;
			int column = 9;
			
			while(index >= 0)
			{
				position = Tools.guiReposition(new Vector2(0.6f+0.017f*column,0.52f));
				texture2D = Tools.numberTexture(score[index],Tools.textColor.blue);
				size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
				GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);
				
				index--;
				column--;
			}
		}


		position = Tools.guiReposition(new Vector2(0.3f,0.7f));
		rect = new Rect(position.x - buttonSize/2,position.y - buttonSize/2,buttonSize,buttonSize);
		guiStyle = gameGUIskin.GetStyle("replay");
		if (guiButton(rect, string.Empty, guiStyle))
		{
			guiShow = false;
			nextStatus = Status.Preparing;
		}

		position = Tools.guiReposition(new Vector2(0.7f,0.7f));
		rect = new Rect(position.x - buttonSize/2,position.y - buttonSize/2,buttonSize,buttonSize);
		guiStyle = gameGUIskin.GetStyle("home");
		if (guiButton(rect, string.Empty, guiStyle))
		{
			guiShow = false;
			nextStatus = Status.Home;
		}

		// If the round score equals one of the five stored values exactly, the first match's new_1
		// to new_5 texture pulses. guiShineShow flips direction each time the alpha passes 1 or 0.
		for (int index = 0; index < bestRecords.Length; index++)
		{
			if (PlayerPrefs.GetInt(bestRecords[index]) == currentRecords.score)
			{
				if(guiShineShow)
				{
					guiShineAlpha += 1.0f/guiFadeTime * Tools.guiDeltaTime();
					if(guiShineAlpha > 1)
					{
						guiShineShow = false;
					}
				}
				else
				{
					guiShineAlpha -= 1.0f/guiFadeTime * Tools.guiDeltaTime();
					if(guiShineAlpha < 0)
					{
						guiShineShow = true;
					}
				}
				
				currentColor = backupColor;
				currentColor.a = guiShineAlpha;
				GUI.color = currentColor;
				texture2D = Resources.Load("Textures/Text/"+Language.currentLanguage()+"/new_"+(index+1)) as Texture2D;
				size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
				position = Tools.guiReposition(new Vector2(0.67f,0.33f));
				GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);
				
				break;
			}
		}

		if(guiShow && guiAlpha > 0)
		{
			
		}
		else if (guiShow && guiAlpha == 1)
		{
			
		}
		else if(!guiShow && guiAlpha > 0)
		{
			
		}
		else if(!guiShow && guiAlpha == 0)
		{
			// Same exit logic as the pause screen: replay reloads the scene and home loads
			// MainMenu once the fade-out finishes.
			if (nextStatus == Status.Preparing)
			{
				Application.LoadLevel(Application.loadedLevel);
			}
			else if(nextStatus == Status.Home)
			{
				Application.LoadLevel("MainMenu");
			}
		}
		
		// The black cover is drawn last, with alpha 1 - guiAlpha.
		currentColor = backupColor;
		currentColor.a = (1-guiAlpha);
		GUI.color = currentColor;
		
		texture2D = Resources.Load("Textures/black") as Texture2D;
		size = Tools.screenSize();
		position = Tools.guiReposition(new Vector2(0.5f,0.5f));
		
		GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);
	}

	/**************************************************************************
	 * manage audio ...
	 **************************************************************************/
	void audioControl(AudioClip inClip)
	{
		// With sound on, null stops and clears the player, a different clip restarts playback with
		// that clip, and the same clip is left playing, so per-frame calls from timerAction and
		// userSpecialTimer do not restart it. With sound off, the player is muted, stopped and
		// cleared.
		if (PlayerPrefs.GetInt(Records.Sound) == 1)
		{
			if (inClip == null)
			{
				audioPlayer.Stop();
				audioPlayer.clip = null;
			}
			else if (audioPlayer.clip != inClip)
			{
				audioPlayer.Stop();
				audioPlayer.clip = null;
				audioPlayer.clip = inClip;
				audioPlayer.mute = false;
				audioPlayer.Play();
			}
		}
		else
		{
			audioPlayer.mute = true;
			audioPlayer.Stop();
			audioPlayer.clip = null;
		}
	}

	void audioControlOneShot(AudioClip inClip)
	{
		// Plays over the current clip with a volume scale of 100; this method checks no preference
		// itself.
		audioPlayer.PlayOneShot(inClip, 100);
	}

	/**************************************************************************
	 * manage user's input events ...
	 **************************************************************************/
	public override void triggerEnter(GameObject objectHit, GameObject objectBeHit)
	{
		lock (lockObject)
		{
			// A hit counts only when objectHit is the user and the other object's tag does not
			// start with "Land".
			if (elementManager.typeOfElement(objectHit).Equals("user"))
			{
				string beHitTag = objectBeHit.tag;
				if (!beHitTag.StartsWith(tagLand))
				{
					userHitCpu(objectHit, objectBeHit);
				}
			}
		}
	}

	public override void triggerExit(GameObject objectHit, GameObject objectBeHit)
	{
		lock (lockObject)
		{
			// A managed cpu element that leaves a Land trigger while the manager reports it
			// outside the play area is removed. It is destroyed, without animation, only if
			// removeElement returns true.
			if (!elementManager.typeOfElement(objectHit).Equals("user") && elementManager.indexOfElement(objectHit) >= 0)
			{
				string beHitTag = objectBeHit.tag;
				if (beHitTag.StartsWith(tagLand))
				{
					if (!elementManager.elementInPlayArea(objectHit))
					{
						if (elementManager.removeElement(objectHit))
						{
							destroyElementWithAnimation(objectHit, false);
						}
					}
				}
			}
		}
	}
	
	public override void collisionEnter(GameObject objectHit, GameObject objectBeHit)
	{
		// When the user bumps a Land wall, the speed component toward that wall is zeroed: a tag
		// of "LandX" (x in either case) clears speed.x, and any other suffix clears speed.y.
		if (elementManager.typeOfElement(objectHit).Equals("user"))
		{
			String objectBeHitTag = objectBeHit.tag;
			int index = objectBeHitTag.IndexOf(tagLand);
			if (index >= 0)
			{
				String landSide = objectBeHitTag.Substring(tagLand.Length);
				
				Vector2 speed = elementManager.speedOfElement(objectHit);
				if (string.Equals(landSide, "x", StringComparison.CurrentCultureIgnoreCase))
				{
					speed.x = 0;
				}
				else
				{
					speed.y = 0;
				}
				
				elementManager.setSpeedOfElement(objectHit, speed);
			}
		}
	}

	private void userMovement()
	{
		lock (lockObject)
		{
			/* user's movement */
			float moveX = 0;
			float moveZ = 0;

			// GetKeyDown fires only on the frame a key is pressed, so each press gives one step of
			// 0.2 * 18 = 3.6 (or 0.2 * 45 = 9 as "coner 8"). Left wins over right, and up wins
			// over down.
			if(disableAccelerometer)
			{
				if (Input.GetKeyDown(KeyCode.LeftArrow))
				{	
					moveX = -kb_movex;
				}
				else if (Input.GetKeyDown(KeyCode.RightArrow))
				{
					moveX = kb_movex;
				}
				if (Input.GetKeyDown(KeyCode.UpArrow))
				{
					moveZ = kb_movez;
				}
				else if (Input.GetKeyDown(KeyCode.DownArrow))
				{
					moveZ = -kb_movez;
				}
			}
			else
			{
				// Takes a time-weighted average of this frame's accelerometer samples; when there
				// are no samples it falls back to Input.acceleration.
				Vector3 moveAvg = Vector3.zero;
				float sumofTime = 0.0f;
				foreach (AccelerationEvent evnt in Input.accelerationEvents)
				{
					moveAvg += evnt.acceleration*evnt.deltaTime;
					sumofTime += evnt.deltaTime;
				}

				if (sumofTime > 0)
				{
					moveAvg *= (1.0f / sumofTime);
				}
				else if( sumofTime == 0)
				{
					moveAvg = Input.acceleration;
				}

				// Device y drives x (scaled by 1.25 and inverted) and device x drives z, both
				// times smoothDeltaTime. For example, y = -0.4 at 0.02 seconds gives moveX 0.01,
				// which moveAcc turns into 0.18.
				moveX = -(moveAvg.y*1.25f)*Time.smoothDeltaTime;
				moveZ = (moveAvg.x)*Time.smoothDeltaTime;
			}
			
			if (!elementManager.typeOfUser().Equals("coner 8"))
			{
				elementManager.userMovement(new Vector2(moveX*moveAcc, moveZ*moveAcc));
			}
			else
			{
				elementManager.userMovement(new Vector2(moveX*moveAccInv, moveZ*moveAccInv));
			}
		}
	}
	
	private void cpuMovement()
	{
		lock (lockObject)
		{
			IList elements = elementManager.allElements();
			// Every non-user element gets a fresh random step on every Playing frame.
			for (int index = elements.Count-1; index >= 0; index--)
			{
				if (!elementManager.typeOfElementAtIndex(index).Equals("user"))
				{
					// Each axis gets Tools.random(maxCpuSpeed * 10) / 100; for example,
					// maxCpuSpeed 5 passes 50, and a draw of 30 gives 0.3.
					float moveX = Tools.random((int)(elementManager.maxCpuSpeed*10f))/100.0f;
					float moveZ = Tools.random((int)(elementManager.maxCpuSpeed*10f))/100.0f;
					
					// A Tools.random(2) result of 0 flips the sign, independently for each axis.
					if(Tools.random(2) == 0)
					{
						moveX = -moveX;
					}
					if(Tools.random(2) == 0)
					{
						moveZ =  -moveZ;
					}

					elementManager.cpuMovement(elements[index] as GameObject, new Vector2(moveX, moveZ));
				}
			}
		}
	}
	
	private void cameraMovement()
	{
		GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");

		for (int index = 0; index < elementManager.allElements().Count; index++)
		{
			GameObject userObject = null;
			Vector2 userPosition = Vector2.zero;

			// The camera follows the first user found, copying its local x or z only while the
			// user's position on that axis is inside the middle two-thirds of the monitor. A width
			// of 60, for example, means between 10 and 50.
			if (elementManager.typeOfElementAtIndex(index) == "user")
			{
				userObject = elementManager.elementAtIndex(index);
				userPosition = elementManager.positionOfElementAtIndex(index);
			}

			if (userObject != null)
			{
				Vector3 userLP = userObject.transform.localPosition;
				Vector3 cameraLP = mainCamera.transform.localPosition;

				Vector2 monitor = Tools.monitorSize();
				if (userPosition.x > monitor.x/6 && userPosition.x < monitor.x-monitor.x/6)
				{
					cameraLP.x = userLP.x;
				}
				if (userPosition.y > monitor.y/6 && userPosition.y < monitor.y-monitor.y/6)
				{
					cameraLP.z = userLP.z;
				}

				mainCamera.transform.localPosition = cameraLP;

				break;
			}
		}
	}
	
	private void destroyElementWithAnimation(GameObject inelement, bool haveAnimation)
	{
		// Asks the object itself, through SendMessage, to run explodeNDestroyWithAnimation. The
		// explosion sound plays only for non-user elements when the animation is on.
		inelement.SendMessage("explodeNDestroyWithAnimation", haveAnimation);
		if (!elementManager.typeOfElement(inelement).Equals("user"))
		{
			if (haveAnimation)
			{
				audioControlOneShot(Sounds.explosion());
			}
		}
	}

	private void userHitCpu(GameObject userObject, GameObject cpuObject)
	{
		string cpuType;
		bool isTransform = false;
		Comparasion compare;
		
		cpuType = elementManager.typeOfElement(cpuObject);
		// Ignores objects the manager has no type for, and user objects.
		if (cpuType != null && !cpuType.Equals("user"))
		{
			compare = elementManager.compareConerWithUser(cpuObject);
			
			// Everything below runs only when removeElement returns true for this cpu element.
			if (elementManager.removeElement(cpuObject))
			{
				if (!elementManager.typeOfUser().Equals("coner 8"))
				{
					int lightAction = 0;
					
					// Circle shrinks the user. MoreOne enlarges the user and queues one light add.
					// Less, LessOne and More queue one light removal. Same enlarges the user and
					// queues two removals. lightOff counts only lights that exist: for Same, one
					// light adds 1 and two or more add 2.
					switch (compare)
					{
						case Comparasion.Circle:
							elementManager.reduceElement(userObject);
							
							break;
						case Comparasion.MoreOne:
							lightAction = 1;
							
							elementManager.enlargeElement(userObject);
							
							currentRecords.lightOn++;
							
							break;
						case Comparasion.Less:
						case Comparasion.LessOne:
						case Comparasion.More:
							lightAction = 2;
							
							if (elementManager.userLightNum() > 0)
							{
								currentRecords.lightOff += 1;
							}
							
							break;
						case Comparasion.Same:
							lightAction = 3;
							
							elementManager.enlargeElement(userObject);
							
							if(elementManager.userLightNum() >= 2)
							{
								currentRecords.lightOff += 2;
							}
							else if(elementManager.userLightNum() > 0)
							{
								currentRecords.lightOff += 1;
							}

							break;
					}
					
					destroyElementWithAnimation(cpuObject, true);
					
					// Light changes happen after the cpu element is destroyed; only a light add
					// can report a transform.
					switch (lightAction)
					{
						case 1:
							isTransform = elementManager.userLightAdd(cpuType);
							break;
						case 2:
							elementManager.userLightReduce();
							break;
						case 3:
							elementManager.userLightReduce();
							elementManager.userLightReduce();
							break;
					}
					
					// Scoring runs before any replacement below, so the transform bonus uses the
					// user's previous type.
					scoreTimeProcess(compare, isTransform, cpuType);

					if(isTransform)
					{
						// With a transform, a "coner 7" hit starts the special mode and replaces
						// the user with "coner 8"; any other type replaces the user with the cpu's
						// type. The old user object is destroyed without animation.
						if (cpuType.Equals("coner 7"))
						{
							userSpecialModeOn(true);

							elementManager.replaceElementAtIndexWithType(elementManager.indexOfElement(userObject),"coner 8");
							
							destroyElementWithAnimation(userObject, false);
							iPhoneUtils.Vibrate();

							currentRecords.transformSuper ++;
						}
						else
						{
							elementManager.replaceElementAtIndexWithType(elementManager.indexOfElement(userObject),cpuType);

							destroyElementWithAnimation(userObject, false);
							iPhoneUtils.Vibrate();
						}
					}
				}
				else
				{
					// In "coner 8" mode every hit only destroys the cpu element and scores as
					// Comparasion.Empty, with no light or size change.
					destroyElementWithAnimation(cpuObject, true);
					
					scoreTimeProcess(Comparasion.Empty, false, cpuType);
				}
			}
		}
	}
	
	void userSpecialModeOn(bool isSpecial)
	{
		// Turning the mode on speeds the user up, sets Special to 10 seconds, adds 30 seconds with
		// a popup, widens x and z scale by 1 and raises cpuNum to 30. Turning it off reverses the
		// speed, zeroes Special, resets the size and sets cpuNum back to 20.
		GameObject userObject = elementManager.elementAtIndex(elementManager.indexOfUser());

		if (isSpecial)
		{
			elementManager.userSpeedUp(true);

			timers[Timer.Special] = specialModeTime;
			timeCurrent += 30;
			addDisplayTimeBonus(30);

			Vector3 scale = userObject.transform.localScale;
			scale.x += 1;
			scale.z += 1;
			userObject.transform.localScale = scale;

			cpuNum = 30;
		}
		else
		{
			elementManager.userSpeedUp(false);
			timers[Timer.Special] = 0f;
			
			elementManager.resetSizeElement(userObject);
			cpuNum = 20;
		}
	}
	
	void userSpecialTimer()
	{
		if (elementManager.typeOfUser().Equals("coner 8"))
		{
			// While the user is "coner 8", Special counts down by the frame time.
			float specTime = (float)timers[Timer.Special];
			specTime -= Time.deltaTime;
			if (specTime > 0)
			{
				// Lights are trimmed to match the remaining time at 1.25 seconds each: with 4
				// lights (5 seconds) and 3.5 seconds left, 5 > 4.5, so one light is removed. At
				// most one light is removed per frame.
				float lightTime = 1.25f * elementManager.userLightNum();
				if (lightTime > specTime+1)
				{
					elementManager.userLightReduce();
				}

				timers[Timer.Special] = specTime;

				// Called every frame, but audioControl restarts playback only when the clip
				// changes.
				audioControl(Sounds.bgmInvincible());
				audioPlayer.volume = 1f;
			}
			else
			{
				// When the time runs out, the mode is turned off, the user is replaced by "coner
				// 3" and the old object is destroyed with animation. The level is then reset with
				// a cpu speed increase, and the level's track and an explosion one-shot play.
				GameObject userObject = elementManager.elementAtIndex(elementManager.indexOfUser());
				userSpecialModeOn(false);
				
				elementManager.replaceElementAtIndexWithType(elementManager.indexOfUser(), "coner 3");
				destroyElementWithAnimation(userObject, true);

				restartWithSpeedIncrease(true);

				iPhoneUtils.Vibrate();

				audioPlayer.volume = 0.1f;
				
				int level = elementManager.currentLevel();
				if(level == 1)
				{
					audioControl(Sounds.bgm());
				}
				else if(level == 2)
				{
					audioControl(Sounds.bgm2());
				}
				else if(level == 3)
				{
					audioControl(Sounds.bgm3());
				}

				audioControlOneShot(Sounds.invincibleExplosion());
			}
		}
	}
	
	private void restartWithSpeedIncrease(bool increaseSpeed)
	{
		// Holds the lock while resetLevel and, optionally, cpuSpeedUp run.
		lock (lockObject)
		{
			elementManager.resetLevel();
			if (increaseSpeed)
			{
				elementManager.cpuSpeedUp();
			}
		}
	}

	void timerAction()
	{
		// During the last 10 seconds the plane's red channel pulses, and the time10s track
		// replaces the music without restarting on later frames.
		if (timeCurrent > 0 && timeCurrent <= 10f)
		{
			backgroundColorSwap();
			audioControl(Sounds.time10s());
		}
		else if(timeCurrent <= 0)
		{
			// At zero the clock is clamped, the status becomes Finish and the records are saved
			// once, because Update no longer calls this method after Finish.
			timeCurrent = 0;
			currentStatus = Status.Finish;
			
			currentRecords.save();
			
			lock(lockObject)
			{
				GameObject userObject = elementManager.elementAtIndex(elementManager.indexOfUser());
				if(userObject != null)
				{
					if(elementManager.removeElement(userObject))
					{
						destroyElementWithAnimation(userObject,true);
					}
				}
			}

			// Stops the music, then plays the time-over one-shot.
			audioControl(null);
			audioControlOneShot(Sounds.timeover());
		}
		else
		{
			// Above 10 seconds, red is held at 0.5, the same lower bound the pulse uses.
			Color color = GameObject.Find("Plane").renderer.material.color;
			color.r = 0.5f;
			GameObject.Find("Plane").renderer.material.color = color;
		}
	}
	
	private void displayRightScoreUpdate()
	{
		// All five panels are drawn on every OnGUI call; the two bonus methods also drop expired
		// popups.
		displayScoreBest();
		displayScoreCurrent();
		displayTimeCurrent(new Vector2(0.851f,0.824f));

		manageScoreBouns();
		manageTimeBouns();
	}
	
	private void displayScoreBest()
	{
		Color backupColor = GUI.color;
		Color currentColor;
		Texture2D texture2D;
		Vector2 size, position;
		Vector2 titleTextScale = new Vector2(1.2f, 1.2f);

		currentColor = backupColor;
		currentColor.a = guiAlpha;
		GUI.color = currentColor;
		
		/* title */
		texture2D = Resources.Load("Textures/Text/"+Language.currentLanguage()+"/best") as Texture2D;
		size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
		size.Scale(titleTextScale);
		position = Tools.guiReposition(new Vector2(0.817f,0.0365f));
		
		// The title is drawn to the left of x 0.817, and the digits are right-aligned from column
		// 9.
		GUI.DrawTexture(new Rect(position.x - size.x,position.y - size.y/2,size.x,size.y), texture2D);
		
		/* number */
		string score = string.Format("{0:#,#,#;#,#;0}", scoreBest);
		
		int index = score.Length-1;
		int column = 9;
		
		while(index >= 0)
		{
			position = Tools.guiReposition(new Vector2(0.82f+0.017f*column,0.04f));
			texture2D = Tools.numberTexture(score[index],Tools.textColor.blue);
			size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
			GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);

			index--;
			column--;
		}
	}
	
	private void displayScoreCurrent()
	{
		Color backupColor = GUI.color;
		Color currentColor;
		Texture2D texture2D;
		Vector2 size, position;
		Vector2 titleTextScale = new Vector2(1.2f, 1.2f);

		currentColor = backupColor;
		currentColor.a = guiAlpha;
		GUI.color = currentColor;
		
		/* title */
		texture2D = Resources.Load("Textures/Text/"+Language.currentLanguage()+"/score") as Texture2D;
		size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
		size.Scale(titleTextScale);
		position = Tools.guiReposition(new Vector2(0.817f,0.09f));
		
		// Same layout as the Best panel, one row lower.
		GUI.DrawTexture(new Rect(position.x - size.x,position.y - size.y/2,size.x,size.y), texture2D);
		
		/* number */
		string score = string.Format("{0:#,#,#;#,#;0}", currentRecords.score);
		
		int index = score.Length-1;
		int column = 9;
		
		while(index >= 0)
		{
			position = Tools.guiReposition(new Vector2(0.82f+0.017f*column,0.09f));
			texture2D = Tools.numberTexture(score[index],Tools.textColor.blue);
			size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
			GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);
			
			index--;
			column--;
		}
	}
	
	private void displayTimeCurrent(Vector2 position)
	{
		Color backupColor = GUI.color;
		Color currentColor;
		Texture2D texture2D;
		Vector2 size;
		Vector2 decimalScale = new Vector2(0.75f, 0.75f);

		currentColor = backupColor;
		currentColor.a = guiAlpha;
		GUI.color = currentColor;

		/* number */
		string time = string.Format("{0:0.00}", timeCurrent);
		
		// The digits turn red at 10 seconds or less.
		Tools.textColor numberColor = (timeCurrent > 10f) ? Tools.textColor.blue:Tools.textColor.red;
		
		int index = time.Length-1;
		int column = 9;
		
		while(index >= 0)
		{
			texture2D = Tools.numberTexture(time[index],numberColor);
			size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
			
			// The last three characters (the point and two decimals) are drawn at 0.75 scale and
			// slightly higher; for example, "45.20" draws "45" at y 0.14 and ".20" at y 0.13.
			if (time.Length-index <= 3)
			{
				size.Scale(decimalScale);
				position = Tools.guiReposition(new Vector2(0.82f+0.017f*column,0.13f));
			}
			else
			{
				position = Tools.guiReposition(new Vector2(0.82f+0.017f*column,0.14f));
			}

			GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);
			
			index--;
			column--;
		}
	}

	void addDisplayScoreBonus(int inadded)
	{
		lock (lockObject)
		{
			IList bonusList = scoreAddListGui;
			IList bonus = new ArrayList();
			// Each entry stores the amount and the time it was added; manageScoreBouns ages it
			// from that time.
			bonus.Add(inadded);
			bonus.Add(Time.timeSinceLevelLoad);
			
			bonusList.Add(bonus);
		}
	}
	
	private void manageScoreBouns()
	{
		Tools.textColor numberColor = Tools.textColor.blue;

		IList bonusList = scoreAddListGui;
		Color backupColor = GUI.color;
		Color currentColor;
		Texture2D texture2D;
		Vector2 size, position;
		
		float timeNow = Time.timeSinceLevelLoad;
		float passedTime;

		string score;

		lock (lockObject)
		{
			// The loop runs backward so that RemoveAt does not skip entries. Each popup lives 5
			// seconds, but its alpha of 1 - t/3 reaches 0 at 3 seconds; a popup 1.5 seconds old
			// has alpha 0.5.
			for (int i = bonusList.Count-1; i >= 0; i--)
			{
				IList bonus = bonusList[i] as IList;
				passedTime = timeNow-(float)bonus[1];
				
				if (passedTime > 5)
				{
					bonusList.RemoveAt(i);
				}
				else
				{
					// Adds a plus sign; for example, 1200 becomes "+1,200".
					score = string.Format("{0:+#,#,#;+#,#;0}", bonus[0]);

					currentColor = backupColor;
					currentColor.a = (1-passedTime/3.0f);
					GUI.color = currentColor;
					
					int index = score.Length-1;
					int column = 9;
					
					while(index >= 0)
					{
						// Rows stack downward by 0.0455 each, and the entry at the highest index
						// takes the top row at y 0.19.
						position = Tools.guiReposition(new Vector2(0.82f+0.017f*column,0.19f+0.0455f*(bonusList.Count-1-i)));
						texture2D = Tools.numberTexture(score[index],numberColor);
						size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
						GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);
						
						index--;
						column--;
					}
				}
			}
		}
	}

	void addDisplayTimeBonus(float inadded)
	{
		lock (lockObject)
		{
			IList bonusList = timeAddListGui;
			IList bonus = new ArrayList();
			bonus.Add(inadded);
			bonus.Add(Time.timeSinceLevelLoad);
			
			bonusList.Add(bonus);
		}
	}

	private void manageTimeBouns()
	{
		Tools.textColor numberColor = Tools.textColor.blue;

		IList bonusList = timeAddListGui;
		Color backupColor = GUI.color;
		Color currentColor;
		Texture2D texture2D;
		Vector2 size, position;
		Vector2 numberScale = new Vector2(1.7f, 1.7f);
		Vector2 decimalScale = new Vector2(0.75f, 0.75f);

		float timeNow = Time.timeSinceLevelLoad;
		float passedTime;

		string time;

		lock (lockObject)
		{
			for (int i = bonusList.Count - 1; i >= 0; i--)
			{
				IList bonus = bonusList[i] as IList;
				passedTime = timeNow-(float)bonus[1];
				
				if (passedTime > 5)
				{
					bonusList.RemoveAt(i);
				}
				else
				{
					// For example, 30 becomes "+30.00". The last three characters are drawn
					// smaller and 0.01 higher, then every character is scaled by 1.7.
					time = string.Format("{0:+0.00;-0.00;0.00;}", bonus[0]);
					
					currentColor = backupColor;
					currentColor.a = (1-passedTime/3.0f);
					GUI.color = currentColor;
					
					int index = time.Length-1;
					int column = 9;
					
					while(index >= 0)
					{
						texture2D = Tools.numberTexture(time[index],numberColor);
						size = Tools.guiResize(new Vector2(texture2D.width,texture2D.height));
						
						if (time.Length-index <= 3)
						{
							size.Scale(decimalScale);
							position = Tools.guiReposition(new Vector2(0.35f+0.023f*column,0.5f+0.045f*(bonusList.Count-1-i)-0.01f));
						}
						else
						{
							position = Tools.guiReposition(new Vector2(0.35f+0.023f*column,0.5f+0.045f*(bonusList.Count-1-i)));
						}
						
						size.Scale(numberScale);

						GUI.DrawTexture(new Rect(position.x - size.x/2,position.y - size.y/2,size.x,size.y), texture2D);
						
						index--;
						column--;
					}
				}
			}
		}
	}

	private void scoreTimeProcess(Comparasion incompare, bool isTransform, string cpuType)
	{
		float factor = 1;
		
		// Level multiplier: 1.5, 2 and 2.5 for levels 1 to 3, and 1 for any other level.
		switch(elementManager.currentLevel())
		{
			case 1:
				factor = 1.5f;
				break;
			case 2:
				factor = 2f;
				break;
			case 3:
				factor = 2.5f;
				break;
		}

		string conerUser = elementManager.typeOfUser();
		int score = 0;

		switch (incompare)
		{
			// Hits in "coner 8" mode score 30000, which is also added to invincibleScore; at level
			// 2, for example, both get 60000.
			case Comparasion.Empty:
				score += 30000;
				currentRecords.invincibleScore += (int)Math.Round(factor*score);
				break;
			case Comparasion.Same:
				score += 800;
				break;
			case Comparasion.Circle:
				score += 600;
				break;
			case Comparasion.Less:
			case Comparasion.LessOne:
			case Comparasion.More:
				score += 400;
				break;
			case Comparasion.MoreOne:
				// MoreOne doubles with the user's type, from 800 for "coner 3" up to 12800 for
				// "coner 7"; other types get 0.
				if (conerUser.Equals("coner 3"))
				{
					score += 800;
				}
				else if (conerUser.Equals("coner 4"))
				{
					score += 1600;
				}
				else if (conerUser.Equals("coner 5"))
				{
					score += 3200;
				}
				else if (conerUser.Equals("coner 6"))
				{
					score += 6400;
				}
				else if (conerUser.Equals("coner 7"))
				{
					score += 12800;
				}
				break;
			default:
					break;
		}
		
		// For example, Same at level 1 gives 800 * 1.5 = 1200.
		score = (int)Math.Round(factor*score);

		// A popup is queued only for a nonzero amount.
		if (score != 0)
		{
			addDisplayScoreBonus(score);
		}
		
		currentRecords.score += score;

		// The transform bonus doubles in the same way, from 1200 to 19200 by the user's previous
		// type, and uses the same factor; "coner 4" at level 3 gives 2400 * 2.5 = 6000.
		if (isTransform)
		{
			score = 0;
			if (conerUser.Equals("coner 3"))
			{
				score += 1200;
				currentRecords.transformTS ++;
			}
			else if (conerUser.Equals("coner 4"))
			{
				score += 2400;
				currentRecords.transformSP ++;
			}
			else if (conerUser.Equals("coner 5"))
			{
				score += 4800;
				currentRecords.transformPH ++;
			}
			else if (conerUser.Equals("coner 6"))
			{
				score += 9600;
			}
			else if (conerUser.Equals("coner 7"))
			{
				score += 19200;
			}
			
			score = (int)Math.Round(factor*score);
			
			if (score != 0)
			{
				addDisplayScoreBonus(score);
			}
			
			currentRecords.score += score;
		}
		
		// scoreBest follows the live score so the Best display keeps up during play.
		if (currentRecords.score > scoreBest)
		{
			scoreBest = currentRecords.score;
		}
		
		currentRecords.crashedPattern++;
		if (conerUser.Equals("coner 8"))
		{
			currentRecords.invincibleCrashed++;
		}
		
		// Set on the first scoring hit, as seconds since the Start stamp; a value of exactly 0.0
		// is treated as not yet set.
		if (currentRecords.firstCrashTime == 0.0f)
		{
			currentRecords.firstCrashTime = Time.timeSinceLevelLoad - (float)timers[Timer.Start];
		}
		
		if (incompare == Comparasion.Same)
		{
			currentRecords.crashSelf ++;
		}
		
		// Counts the hit under the cpu element's type.
		if (cpuType == "coner 0")
		{
			currentRecords.crashCircle++;
		}
		else if (cpuType == "coner 3")
		{
			currentRecords.crashTrangle++;
		}
		else if (cpuType == "coner 4")
		{
			currentRecords.crashSquare++;
		}
		else if (cpuType == "coner 5")
		{
			currentRecords.crashPentagon++;
		}
		else if (cpuType == "coner 6")
		{
			currentRecords.crashHexagon++;
		}
		else if (cpuType == "coner 7")
		{
			currentRecords.crashHeptagon++;
		}
	}

	private void backgroundColorSwap()
	{
		// BGcolor holds the pulse direction and is created as 1 on first use.
		if (timers[Timer.BGcolor] == null)
		{
			timers.Add(Timer.BGcolor,1);
		}
		int direction = (int)timers[Timer.BGcolor];
		if (direction == 0)
		{
			direction = 1;
		}
		
		// Red moves by deltaTime / 0.45 per frame, so a sweep from 0.5 to 1 takes 0.225 seconds.
		// It bounces between those bounds by flipping direction at each one.
		float delta = Time.deltaTime*1/0.45f;
		GameObject plane = GameObject.Find("Plane");
		Material planeMaterial = plane.renderer.material;
		Color planeColor = planeMaterial.color;
		float newRed = planeColor.r+delta*direction;
		if (newRed < 0.5)
		{
			planeColor.r = 0.5f;
			direction = 1;
		}
		else if (newRed > 1)
		{
			planeColor.r = 1;
			direction = -1;
		}
		else
		{
			planeColor.r = newRed;
		}
		plane.renderer.material.color = planeColor;
		
		timers[Timer.BGcolor] = direction;
	}
}
