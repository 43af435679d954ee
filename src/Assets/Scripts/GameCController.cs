/*
 * Runs one timed round of the game, from a fade-in countdown through play to a results screen.
 * Awake builds the element manager, audio and records. Update then drives a status machine
 * (Preparing, Ready, Playing, and Pause or Finish), while OnGUI draws the HUD and the screen for
 * the current status. The fade value guiAlpha, advanced in OnGUI, gates the changes of status and
 * the scene reloads. Collision callbacks send user-versus-cpu hits to userHitCpu, which adjusts
 * the user's size and lights, awards score through scoreTimeProcess, and may swap the user's type
 * or start a timed "coner 8" mode. State is shared through the timers hashtable, the timeCurrent
 * countdown, and lockObject, which guards the element manager and the bonus lists.
 */
using UnityEngine;
using PlayerPrefs = PlayerPrefs2;
using System.Collections;

public class GameCController : GameController {
	/// <summary>
	/// Tag prefix for level boundaries. triggerEnter ignores objects whose tag starts with it.
	/// collisionEnter reads the text after it: "X" in any case zeroes the user's x speed, and any
	/// other suffix zeroes y.
	/// </summary>
	private const string tagLand          = "Land";
	private const string tagColumn        = "Type";
	private const string tagTextScore     = "TextScore";
	/// <summary>
	/// Keyboard step per arrow-key press, used only when running in the OSX editor.
	/// </summary>
	private const float kb_movex          = 0.2f;
	private const float kb_movez          = 0.2f;
	/// <summary>
	/// Seconds of "coner 8" mode. userSpecialModeOn stores it in timers[Timer.Special], and
	/// userSpecialTimer counts it down.
	/// </summary>
	private const float specialModeTime   = 10.0f;
	/// <summary>
	/// Scales raw tilt or key input into user movement. moveAccInv takes its place while the user
	/// is "coner 8".
	/// </summary>
	private const float moveAcc           = 18.0f;
	private const float moveAccInv        = 45.0f;
	/// <summary>
	/// Starting countdown in seconds, set on the first Preparing frame.
	/// </summary>
	private const float maxTime           = 15.0f;
	/// <summary>
	/// At or below this many seconds left, timerAction flashes the background and plays the warning
	/// clip, and displayTimeCurrent turns the digits red.
	/// </summary>
	private const float timeUpS           = 5.0f;
	/// <summary>
	/// Seconds for guiAlpha to go fully from 0 to 1 or back, at a rate of 1/1.5 per GUI time step.
	/// </summary>
	private const float guiFadeTime       = 1.5f;
	
	/// <summary>
	/// Keys into the timers hashtable. BGcolor holds an int direction (+1 or -1), Special holds the
	/// remaining seconds as a float, and Ready and Start hold Time.timeSinceLevelLoad stamps.
	/// </summary>
	private enum Timer {
		BGcolor = 97,
		Special = 98,
		Ready   = 99,
		Start   = 100,
	}
	
	/// <summary>
	/// Selects the branch taken by both Update and OnGUI.
	/// </summary>
	public enum Status {
		Preparing = 0,
		Ready     = 1,
		Pause     = 2,
		Playing   = 3,
		Finish    = 4,
		Home      = 5
	}
	
	public bool disableAccelerometer;
	
	public GUISkin gameGUIskin;
	/// <summary>
	/// These seven arrays are handed to GameCElementManager in the fixed order cons0, cons3, cons4,
	/// cons5, cons6, cons7, cons8.
	/// </summary>
	public GameObject[] cons0;
	public GameObject[] cons3;
	public GameObject[] cons4;
	public GameObject[] cons5;
	public GameObject[] cons6;
	public GameObject[] cons7;
	public GameObject[] cons8;
	
	/// <summary>
	/// Each entry is a two-item ArrayList of [bonus amount, Time.timeSinceLevelLoad when added].
	/// The manage methods drop entries older than 5 s while drawing them.
	/// </summary>
	private System.Collections.IList scoreAddListGui;
	private System.Collections.IList timeAddListGui;
	
	/// <summary>
	/// Statistics for this round. They are saved once, when the countdown reaches zero.
	/// </summary>
	private Records currentRecords;
	/// <summary>
	/// Loaded from the top best-score slot and raised live whenever the current score passes it. It
	/// is used only for display.
	/// </summary>
	private int scoreBest;
	/// <summary>
	/// Remaining round time in seconds. It decreases in Playing except while the user is "coner 8",
	/// and special mode adds 30 s.
	/// </summary>
	private float timeCurrent;
	
	private AudioSource audioPlayer;
	/// <summary>
	/// Guards the element manager and the bonus lists against overlapping use from the collision
	/// callbacks, the movement code and the GUI.
	/// </summary>
	private object lockObject;
	private System.Collections.IDictionary timers;
	private GameCElementManager elementManager;
	/// <summary>
	/// Target number of non-user elements. Update spawns one per frame until this is reached. It is
	/// 20 normally and 30 during special mode.
	/// </summary>
	private int cpuNum;
	private Status currentStatus;
	/// <summary>
	/// Destination chosen by the home or replay buttons. It takes effect only after the fade-out
	/// finishes, when guiAlpha reaches 0.
	/// </summary>
	private Status nextStatus;
	/// <summary>
	/// guiShow sets the fade direction for guiAlpha (true fades in). guiShineShow sets the
	/// direction of the blinking guiShineAlpha used by the record effect.
	/// </summary>
	private bool    guiShow;
	private bool    guiShineShow;
	private float   guiAlpha;
	private float   guiShineAlpha;
	/// <summary>
	/// Button edge length is 3/17 of the screen height; for example, a 680-pixel-high screen gives
	/// 120-pixel buttons.
	/// </summary>
	private float   buttonSize;
	
	/// <summary>
	/// Only a running round is paused. Play resumes only through the play button drawn in guiPause.
	/// </summary>
	private void OnApplicationPause() {
		if (currentStatus == Status.Playing) {
			currentStatus = Status.Pause;
		}
	}
	
	private void OnApplicationQuit() {
		
	}
	
	private void Awake() {
		guiShow = guiShineShow = true;
		guiAlpha = guiShineAlpha = 0.0f;
		// Both alphas start at 0, so the first frames fade in from black.
		buttonSize = (Tools.screenSize().y / 17) * 3.0f;
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Input.multiTouchEnabled = false;
		
		lockObject = new System.Object();
		// Requires an object named "Main Camera" with an AudioSource, because every sound call
		// goes through this source.
		audioPlayer = GameObject.Find("Main Camera").GetComponent(typeof(AudioSource)) as AudioSource;
		audioControl(Sounds.bgm());

		timers = new System.Collections.Hashtable();
		
		// Each wall tagged LandX is moved 10 units beyond half of Tools.monitorSize().x on the
		// side given by the sign of its current x. For example, a width of 20 puts walls at x =
		// ±20.
		GameObject[] outterWalls = GameObject.FindGameObjectsWithTag("LandX");
		foreach (GameObject landx in outterWalls) {
			Vector2 screenSize = Tools.monitorSize();
			Vector3 position = landx.transform.position;
			if (position.x > 0) {
				position = new Vector3(screenSize.x / 2 + 10, position.y, position.z);
			} else {
				position = new Vector3(-screenSize.x / 2 - 10, position.y, position.z);
			}
			landx.transform.position = position;
		}

		cpuNum = 20;
		
		// The order of this jagged array is the order the element manager receives.
		GameObject[][] consObj = {cons0, cons3, cons4, cons5, cons6, cons7, cons8};
		elementManager = new GameCElementManager(consObj);

		scoreAddListGui = new System.Collections.ArrayList();
		timeAddListGui = new System.Collections.ArrayList();
		
		scoreBest = PlayerPrefs.GetInt(Records.BestP1);
		currentRecords = new Records();
		timeCurrent = 0.0f;
		
		// Update picks up from Preparing on the next frame. Restarting reloads the scene, so Awake
		// runs again and every field starts fresh.
		currentStatus = Status.Preparing;
	}
	
	private void Start () {
	}
	
	private void FixedUpdate () {
		// Accumulates play time on every physics step, whatever the current status.
		Records.saveInGameTime(Time.deltaTime);
	}
	
	private void Update() {
		float timeElapsed = Time.deltaTime;
		
		switch (currentStatus) {
		case Status.Preparing:
			// The Hashtable indexer returns null for a missing key, so this block runs only on the
			// first Preparing frame. A second Add of Timer.Special or Timer.Ready would throw. The
			// Ready stamp is taken here, so the later 4-second Ready check also counts the 1.5 s
			// fade-in.
			if (timers[Timer.Ready] == null) {
				timers.Add(Timer.Special, 0.0f);
				float timeTemp = Time.timeSinceLevelLoad;
				timers.Add(Timer.Ready, timeTemp);
				timeCurrent = maxTime;
				elementManager.addUserWithType("coner 3");
			}
			
			// timeCurrent is already maxTime here, so timerAction only tints the plane with the
			// user's color.
			timerAction();
			break;
			
		case Status.Ready:
			float currentTime = Time.timeSinceLevelLoad;
			// Ready lasts until 4 s after the stamp. At that point the Ready stamp is replaced by
			// a Start stamp, which scoreTimeProcess reads, and play begins with the GO image at
			// full alpha.
			if (currentTime - (float)timers[Timer.Ready] >= 4) {
				audioControlOneShot(Sounds.readyGo());
				elementManager.userLightReset();
				timers.Remove(Timer.Ready);
				timers.Add(Timer.Start, currentTime);
				currentStatus = Status.Playing;
				
				guiShineAlpha = 1.0f;
			} else if ((int)(currentTime - (float)timers[Timer.Ready]) > elementManager.userLightNum()) {
				elementManager.userLightAdd("coner 0");
			}
			
			timerAction();
			break;
			
		case Status.Playing:
			currentRecords.timeColor += timeElapsed;
			// Count includes the user, so one cpu is added per frame until there are cpuNum
			// non-user elements.
			if (elementManager.allElements().Count - 1 < cpuNum) {
				elementManager.addCpuElement();
			}			
			// The countdown is frozen while the user is "coner 8".
			if (!elementManager.typeOfUser().Equals("coner 8")) {
				timeCurrent -= timeElapsed;
			}
			// The user moves first, then the cpus. The camera follows the updated user position,
			// special-mode time is spent, and timerAction finally checks the countdown.
			userMovement();
			cpuMovement();
			cameraMovement();
			userSpecialTimer();
			
			timerAction();
			break;
		// Nothing advances while paused or finished. The GUI buttons alone change the status.
		case Status.Pause:
			break;
		case Status.Finish:
			break;
		default:
			break;
		}
	}
	
	void OnGUI () {
		// Score, best and time are drawn in every status, before the status-specific screen.
		displayRightScoreUpdate();
		
		// guiShow status
		if (guiShow) {
			// The alpha moves toward the guiShow target and is clamped, so the exact comparisons
			// with 1 and 0 in the gui methods can become true.
			guiAlpha += (1/guiFadeTime) * Tools.guiDeltaTime();
			if (guiAlpha > 1.0f) {
				guiAlpha = 1.0f;
			}
		} else {
			guiAlpha -= (1/guiFadeTime) * Tools.guiDeltaTime();
			if (guiAlpha < 0.0f) {
				guiAlpha = 0.0f;
			}
		}
		
		// guiStatus
		switch (currentStatus) {
		case Status.Preparing:
			guiPrepering();
			break;
		case Status.Ready:
			guiReady();
			break;
		case Status.Playing:
			guiPlaying();
			break;
		case Status.Pause:
			guiPause();
			break;
		case Status.Finish:
			guiFinish();
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Wraps GUI.Button and plays the button clip on the shared AudioSource whenever a click
	/// registers.
	/// </summary>
	private bool guiButton(Rect inRect, string instring, GUIStyle inguistyle) {
		bool returnbool = GUI.Button(inRect, instring, inguistyle);
		if (returnbool == true) {
			audioPlayer.PlayOneShot(Sounds.button());
		}
		return returnbool;
	}
	
	private void guiPrepering() {
		// temp
		Color color = GUI.color;
		Color tempcolor = color;
		tempcolor.a = guiAlpha;
		GUI.color = tempcolor;
		
		Texture2D tempTexture = Resources.Load("Textures/Text/" + 3) as Texture2D;
		Vector2 tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
		Vector2 tempPosi = Tools.guiReposition(new Vector2(0.48f, 0.37f));
		GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		
		// "0.00" has four characters. The loop draws indexes 3, 2 and 1 ("0", "0", "."), skipping
		// the whole-seconds digit, which the number image already shows.
		string tempString = string.Format("{0:0.00}", 0.0);
		for (int i = tempString.Length - 1; i >= tempString.Length - 1 - 2; -- i) {
			tempPosi = Tools.guiReposition(new Vector2(0.49f + 0.017f * i, 0.35f));
			tempTexture = Tools.numberTexture(tempString[i], Tools.textColor.blue);
			tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
			GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - (tempSize.y) / 2, tempSize.x, tempSize.y), tempTexture);
		}
		
		// guiShow status
		if (guiShow && (guiAlpha == 1)) {
			currentStatus = Status.Ready;
		}
		
		// fade screen
		tempcolor = color;
		tempcolor.a = 1.0f - guiAlpha;
		GUI.color = tempcolor;
		
		tempTexture = Resources.Load("Textures/black") as Texture2D;
		tempSize = Tools.screenSize();
		tempPosi = Tools.guiReposition(new Vector2(0.5f, 0.5f));
		GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
	}
	
	private void guiReady() {
		// temp
		if (timers[Timer.Ready] == null) {
			return;
		}
		
		Color color = GUI.color;
		Color tempcolor;
		Texture2D tempTexture;
		Vector2 tempSize;
		Vector2 tempPosi;
		string tempString;
		float currentTime = Time.timeSinceLevelLoad;
		// Seconds remaining until the 4-second mark. For example, 1.5 s after the stamp gives 2.5.
		float second = 4 - (currentTime - (float)timers[Timer.Ready]);
		
		tempcolor = color;
		tempcolor.a = guiAlpha;
		GUI.color = tempcolor;
		
		// time out alarm
		if ((int)second - (int)(second + Tools.guiDeltaTime()) != 0) {
			audioControlOneShot(Sounds.ready());
		}
		
		// Shows the image for the truncated second (2.5 gives "2") and the fraction digits. For
		// example, "2.50" draws "0", "0" and ".", while the leading "2" comes from the image.
		if (second < 3 && second >= -1) {
			tempTexture = Resources.Load("Textures/Text/" + (int)second) as Texture2D;
			tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
			tempPosi = Tools.guiReposition(new Vector2(0.48f, 0.37f));
			GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
			
			tempString = string.Format("{0:0.00}", second);
			for (int i = tempString.Length - 1; i >= tempString.Length - 1 - 2; -- i) {
				tempPosi = Tools.guiReposition(new Vector2(0.49f + 0.017f * i, 0.35f));
				tempTexture = Tools.numberTexture(tempString[i], Tools.textColor.blue);
				tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
				GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - (tempSize.y) / 2, tempSize.x, tempSize.y), tempTexture);
			}
		} else if (second >= 3) {
			tempTexture = Resources.Load("Textures/Text/" + 3) as Texture2D;
			tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
			tempPosi = Tools.guiReposition(new Vector2(0.48f, 0.37f));
			GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
			
			tempString = string.Format("{0:0.00}", 0);
			for (int i = tempString.Length - 1; i >= tempString.Length - 1 - 2; -- i) {
				tempPosi = Tools.guiReposition(new Vector2(0.49f + 0.017f * i, 0.35f));
				tempTexture = Tools.numberTexture(tempString[i], Tools.textColor.blue);
				tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
				GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - (tempSize.y) / 2, tempSize.x, tempSize.y), tempTexture);
			}
		}
	}
	
	private void guiPlaying() {
		// button
		Color color = GUI.color;
		Color tempcolor = color;
		tempcolor.a = guiAlpha;
		GUI.color = tempcolor;
		
		Vector2 tempPosi;
		tempPosi = Tools.guiReposition(new Vector2(0.92f, 0.9f));
		// The pause button shares its bottom-right spot with the play button in guiPause.
		Rect rectPause = new Rect(tempPosi.x - buttonSize / 2, tempPosi.y - buttonSize / 2, buttonSize, buttonSize);
		GUIStyle guiPause = gameGUIskin.GetStyle("pause");
		if (guiButton(rectPause, "", guiPause)) {
			currentStatus = Status.Pause;
		}
		
		// go
		if (guiShineAlpha > 0) {
			// The GO image fades from 1 to 0 over 3 s of GUI time after play starts.
			guiShineAlpha -= (1/3.0f) * Tools.guiDeltaTime();
			if (guiShineAlpha < 0) {
				guiShineAlpha = 0;
			}
		}
		tempcolor = color;
		tempcolor.a = guiShineAlpha;
		GUI.color = tempcolor;
		
		Texture2D tempTexture = Resources.Load("Textures/Text/" + Language.currentLanguage() + "/go") as Texture2D;
		Vector2 tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
		tempPosi = Tools.guiReposition(new Vector2(0.51f, 0.37f));
		GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
	}
	
	private void guiPause() {
		// temp
		Color color = GUI.color;
		Color tempcolor = color;
		// The pause overlay stays at half alpha, independent of the fade.
		tempcolor.a = 0.5f;
		GUI.color = tempcolor;
		
		Texture2D tempTexture = Resources.Load("Textures/UI/pause_fx") as Texture2D;
		Vector2 tempSize = Tools.screenSize();
		Vector2 tempPosi = Tools.guiReposition(new Vector2(0.5f, 0.5f));
		GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		
		tempcolor = color;
		tempcolor.a = guiAlpha;
		GUI.color = tempcolor;

		tempPosi = Tools.guiReposition(new Vector2(0.35f, 0.5f));
		Rect rectButtonSound = new Rect(tempPosi.x - buttonSize / 2, tempPosi.y - buttonSize / 2, buttonSize, buttonSize);
		GUIStyle guiButtonSound;
		if (PlayerPrefs.GetInt(Records.Sound) == 1) {
			guiButtonSound = gameGUIskin.GetStyle("sound_on");
		} else {
			guiButtonSound = gameGUIskin.GetStyle("sound_off");
		}
		// Flips the Sound preference between 0 and 1 and saves it. It then reapplies the music for
		// levels 1 to 3; audioControl stops the music when sound is off and starts the clip when
		// it is back on. Other levels leave the audio unchanged.
		if (guiButton(rectButtonSound, "", guiButtonSound)) {
			int tempInt = PlayerPrefs.GetInt(Records.Sound);
			PlayerPrefs.SetInt(Records.Sound, (tempInt == 0)? 1: 0);
			PlayerPrefs.Save();
			int level = elementManager.currentLevel();
			if (level == 1) {
				audioControl(Sounds.bgm());
			} else if (level == 2) {
				audioControl(Sounds.bgm2());
			} else if (level == 3) {
				audioControl(Sounds.bgm3());
			}
		}
		
		tempPosi = Tools.guiReposition(new Vector2(0.5f, 0.5f));
		Rect rectButtonHome = new Rect(tempPosi.x - buttonSize / 2, tempPosi.y - buttonSize / 2, buttonSize, buttonSize);
		GUIStyle guiButtonHome = gameGUIskin.GetStyle("home");
		if (guiButton(rectButtonHome, "", guiButtonHome)) {
			// Starts the fade-out. The scene changes only at the guiAlpha == 0 check below.
			guiShow = false;
			nextStatus = Status.Home;
		}
		
		tempPosi = Tools.guiReposition(new Vector2(0.65f, 0.5f));
		Rect rectButtonRestart = new Rect(tempPosi.x - buttonSize / 2, tempPosi.y - buttonSize / 2, buttonSize, buttonSize);
		GUIStyle guiButtonRestart = gameGUIskin.GetStyle("replay");
		if (guiButton(rectButtonRestart, "", guiButtonRestart)) {
			// restart
			guiShow = false;
			nextStatus = Status.Preparing;
		}

		tempPosi = Tools.guiReposition(new Vector2(0.92f, 0.9f));
		Rect rectButtonGo = new Rect(tempPosi.x - buttonSize / 2, tempPosi.y - buttonSize / 2, buttonSize, buttonSize);
		GUIStyle guiButtonGo = gameGUIskin.GetStyle("play");
		// Resumes at once, without a fade, because guiAlpha stays unchanged.
		if (guiButton(rectButtonGo, "", guiButtonGo)) {
			currentStatus = Status.Playing;
		}
		
		// guiShow status
		if (!guiShow && (guiAlpha == 0)) {
			if (nextStatus == Status.Preparing) {
				Application.LoadLevel(Application.loadedLevel);
			} else if (nextStatus == Status.Home) {
				Application.LoadLevel("MainMenu");
			}
		}
		
		// fade screen
		tempcolor = color;
		tempcolor.a = 1.0f - guiAlpha;
		GUI.color = tempcolor;
		
		tempTexture = Resources.Load("Textures/black") as Texture2D;
		tempSize = Tools.screenSize();
		tempPosi = Tools.guiReposition(new Vector2(0.5f, 0.5f));
		GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
	}
	
	private void guiFinish() {
		// temp
		Color color = GUI.color;
		Color tempcolor;
		Texture2D tempTexture;
		Vector2 tempSize;
		Vector2 tempPosi;
		string tempString;
		Vector2 effectResize = new Vector2(0.8f, 0.8f);
		
		// Stored best-score slots, checked in order for the "new record" effect.
		string[] bestStrings = {Records.BestP1, Records.BestP2, Records.BestP3, Records.BestP4, Records.BestP5};
		
		// fade effect
		tempcolor = color;
		tempcolor.a = 0.5f;
		GUI.color = tempcolor;
		tempTexture = Resources.Load("Textures/black") as Texture2D;
		tempSize = Tools.screenSize();
		tempPosi = Tools.guiReposition(new Vector2(0.5f, 0.5f));
		GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);

		tempcolor = color;
		tempcolor.a = guiAlpha;
		GUI.color = tempcolor;
		
		// time up alarm
		tempTexture = Resources.Load("Textures/Text/" + Language.currentLanguage() + "/TIMEUP") as Texture2D;
		tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
		tempPosi = Tools.guiReposition(new Vector2(0.5f, 0.25f));
		GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		
		// score
		tempTexture = Resources.Load("Textures/Text/" + Language.currentLanguage() + "/score_7") as Texture2D;
		tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
		tempSize.Scale(effectResize);
		tempPosi = Tools.guiReposition(new Vector2(0.21f, 0.375f));
		GUI.DrawTexture(new Rect(tempPosi.x, tempPosi.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);

		tempTexture = Resources.Load("Textures/Text/" + Language.currentLanguage() + "/INVINCIBLE_BOUNS") as Texture2D;
		tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
		tempSize.Scale(effectResize);
		tempPosi = Tools.guiReposition(new Vector2(0.21f, 0.445f));
		GUI.DrawTexture(new Rect(tempPosi.x, tempPosi.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);

		tempTexture = Resources.Load("Textures/Text/" + Language.currentLanguage() + "/shaped_destoryed") as Texture2D;
		tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
		tempSize.Scale(effectResize);
		tempPosi = Tools.guiReposition(new Vector2(0.21f, 0.515f));
		GUI.DrawTexture(new Rect(tempPosi.x, tempPosi.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);

		// Positive values are grouped with the culture's thousands separator, and zero shows "0";
		// for example, 12345 gives "12,345". Characters are drawn right to left from slot j = 9,
		// so the numbers are right-aligned.
		tempString = string.Format("{0:#,#,#;#,#;0}", currentRecords.score);
		for (int i = tempString.Length - 1, j = 9; i >= 0; -- i, -- j) {
			tempPosi = Tools.guiReposition(new Vector2(0.6f + 0.017f * j, 0.38f));
			tempTexture = Tools.numberTexture(tempString[i], Tools.textColor.blue);
			tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
			GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - (tempSize.y) / 2, tempSize.x, tempSize.y), tempTexture);
		}
		tempString = string.Format("{0:#,#,#;#,#;0}", currentRecords.invincibleScore);
		for (int i = tempString.Length - 1, j = 9; i >= 0; -- i, -- j) {
			tempPosi = Tools.guiReposition(new Vector2(0.6f + 0.017f * j, 0.45f));
			tempTexture = Tools.numberTexture(tempString[i], Tools.textColor.blue);
			tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
			GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - (tempSize.y) / 2, tempSize.x, tempSize.y), tempTexture);
		}
		tempString = string.Format("{0:#,#,#;#,#;0}", currentRecords.crashedPattern);
		for (int i = tempString.Length - 1, j = 9; i >= 0; -- i, -- j) {
			tempPosi = Tools.guiReposition(new Vector2(0.6f + 0.017f * j, 0.52f));
			tempTexture = Tools.numberTexture(tempString[i], Tools.textColor.blue);
			tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
			GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - (tempSize.y) / 2, tempSize.x, tempSize.y), tempTexture);
		}
		
		// button
		tempPosi = Tools.guiReposition(new Vector2(0.3f, 0.7f));
		Rect rectButtonPlayAgain = new Rect(tempPosi.x - buttonSize / 2, tempPosi.y - buttonSize / 2, buttonSize, buttonSize);
		GUIStyle guiButtonPlayAgain = gameGUIskin.GetStyle("replay");
		if (guiButton(rectButtonPlayAgain, "", guiButtonPlayAgain)) {
			// restart
			guiShow = false;
			nextStatus = Status.Preparing;
		}
		
		tempPosi = Tools.guiReposition(new Vector2(0.7f, 0.7f));
		Rect rectButtonHome = new Rect(tempPosi.x - buttonSize / 2, tempPosi.y - buttonSize / 2, buttonSize, buttonSize);
		GUIStyle guiButtonHome = gameGUIskin.GetStyle("home");
		if (guiButton(rectButtonHome, "", guiButtonHome)) {
			// return to home
			guiShow = false;
			nextStatus = Status.Home;
		}
		
		// record effect
		for (int i = 0; i < bestStrings.Length; ++ i) {
			if (PlayerPrefs.GetInt(bestStrings[i]) == currentRecords.score) {
				if (guiShineShow) {
					guiShineAlpha += (1/guiFadeTime) * Tools.guiDeltaTime();
					if (guiShineAlpha > 1.0f) {
						guiShineShow = false;
					}
				} else {
					guiShineAlpha -= (1/guiFadeTime) * Tools.guiDeltaTime();
					if (guiShineAlpha < 0) {
						guiShineShow = true;
					}
				}
				tempcolor = color;
				tempcolor.a = guiShineAlpha;
				GUI.color = tempcolor;
				
				tempTexture = Resources.Load("Textures/Text/" + Language.currentLanguage() + "/new_" + (i + 1)) as Texture2D;
				tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
				tempPosi = Tools.guiReposition(new Vector2(0.67f, 0.33f));
				GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
				
				break;
			}
		}
		
		// guiShow status
		if (!guiShow && (guiAlpha == 0)) {
			if (nextStatus == Status.Preparing) {
				Application.LoadLevel(Application.loadedLevel);
			} else if (nextStatus == Status.Home) {
				Application.LoadLevel("MainMenu");
			}
		}
		
		// fade screen
		tempcolor = color;
		tempcolor.a = 1.0f - guiAlpha;
		GUI.color = tempcolor;
		
		tempTexture = Resources.Load("Textures/black") as Texture2D;
		tempSize = Tools.screenSize();
		tempPosi = Tools.guiReposition(new Vector2(0.5f, 0.5f));
		GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
	}
	
	private void audioControl(AudioClip inClip) {
		// With sound on, a null clip stops the music. A different clip replaces the current one
		// and plays. The same clip does nothing, so calling this every frame does not restart it.
		// With sound off, the source is muted, stopped and cleared.
		if (PlayerPrefs.GetInt(Records.Sound) == 1) {
			if (inClip == null) {
				audioPlayer.Stop();
				audioPlayer.clip = null;
			} else if (audioPlayer.clip != inClip) {
				audioPlayer.Stop();
				audioPlayer.clip = null;
				audioPlayer.clip = inClip;
				audioPlayer.mute = false;
				audioPlayer.Play();
			}
		} else {
			audioPlayer.mute = true;
			audioPlayer.Stop();
			audioPlayer.clip = null;
		}
	}
	
	private void audioControlOneShot(AudioClip inClip) {
		// Plays over the current clip with a volume scale of 100 and does not read the Sound
		// preference itself.
		audioPlayer.PlayOneShot(inClip, 100);
	}
	
	public override void triggerEnter(GameObject objectHit, GameObject objectBeHit) {
		lock (lockObject) {
			// Only a user touching something not tagged with the Land prefix counts as a hit, and
			// that check runs under the lock.
			if (elementManager.typeOfElement(objectHit).Equals("user") &&
				!objectBeHit.tag.StartsWith(tagLand)
			) {
				userHitCpu(objectHit, objectBeHit);
			}
		}
	}
	
	public override void triggerExit(GameObject objectHit, GameObject objectBeHit) {
		lock (lockObject) {
			// A cpu known to the manager that leaves a Land-tagged trigger is destroyed without
			// animation. This happens only if it is outside the play area and removeElement
			// succeeds, so it cannot be destroyed twice.
			if (!elementManager.typeOfElement(objectHit).Equals("user") &&
				elementManager.indexOfElement(objectHit) >= 0 && 
				objectBeHit.tag.StartsWith(tagLand)
			) {
				if (!elementManager.elementInPlayArea(objectHit) &&
					elementManager.removeElement(objectHit)
				) {
					destroyElementWithAnimation(objectHit, false);
				}
			}
		}
	}
	
	public override void collisionEnter(GameObject objectHit, GameObject objectBeHit) {
		// When the user bumps a boundary, the speed component into that wall is zeroed. This runs
		// without taking the lock.
		if (elementManager.typeOfElement(objectHit).Equals("user")) {
			string tagString = objectBeHit.tag;
			if (tagString.IndexOf(tagLand) >= 0) {
				string landStr = tagString.Substring(tagLand.Length);
				Vector2 velocity = elementManager.speedOfElement(objectHit);
				if (string.Equals(landStr, "x", System.StringComparison.CurrentCultureIgnoreCase)) {
					velocity.x = 0;
				} else {
					velocity.y = 0;
				}
				elementManager.setSpeedOfElement(objectHit, velocity);
			}
		}
	}
	
	private void userMovement() {
		lock (lockObject) {
			float horiMovement = 0.0f;
			float verMovement = 0.0f;
			
			// In the editor, only the frame a key goes down moves the user. Left wins over right
			// and up over down when both are pressed.
			if (Application.platform == RuntimePlatform.OSXEditor) {
				if (Input.GetKeyDown(KeyCode.LeftArrow)) {
					horiMovement = -kb_movex;
				} else if (Input.GetKeyDown(KeyCode.RightArrow)) {
					horiMovement = kb_movex;
				}
				
				if (Input.GetKeyDown(KeyCode.UpArrow)) {
					verMovement = kb_movez;
				} else if (Input.GetKeyDown(KeyCode.DownArrow)) {
					verMovement = -kb_movez;
				}
			} else {
				Vector3 acc;
				acc = Vector3.zero; 
				float period = 0.0f;
				// Averages the frame's acceleration samples, weighted by each sample's deltaTime.
				// With no samples, it falls back to the current Input.acceleration.
				foreach (AccelerationEvent evnt in Input.accelerationEvents) { 
					acc += evnt.acceleration * evnt.deltaTime; 
					period += evnt.deltaTime; 
				} 
				
				if (period > 0) {
					acc *= 1.0f/period;
				} else if (period == 0) {
					acc = Input.acceleration;
				}
				
				// Device y drives horizontal movement (negated and scaled 1.25) and device x
				// drives vertical movement. For example, acc.y = -0.4 with smoothDeltaTime 0.02
				// gives 0.01, which becomes 0.18 after × moveAcc.
				horiMovement = -acc.y * 1.25f * Time.smoothDeltaTime;
				verMovement = acc.x * Time.smoothDeltaTime;
			}
			if (!elementManager.typeOfUser().Equals("coner 8")) {
				elementManager.userMovement(new Vector2(horiMovement * moveAcc, verMovement * moveAcc));
			} else {
				elementManager.userMovement(new Vector2(horiMovement * moveAccInv, verMovement * moveAccInv));
			}
		}
	}
	
	private void cpuMovement() {
		lock (lockObject) {
			System.Collections.IList elements = elementManager.allElements();
			
			// Index i is used both for the allElements list and for typeOfElementAtIndex, so both
			// must share one ordering.
			for (int i = elements.Count - 1; i >= 0 ; -- i) {
				if (!elementManager.typeOfElementAtIndex(i).Equals("user")) {
					// Each cpu gets a fresh random step every frame. The bound is maxCpuSpeed ×
					// 10, truncated, and the result is divided by 100; for example, 2.5 gives
					// Tools.random(25)/100. The sign of each axis is then flipped at random.
					float horiMovement = (float)Tools.random((int)(elementManager.maxCpuSpeed * 10.0f))/100;
					float verMovement = (float)Tools.random((int)(elementManager.maxCpuSpeed * 10.0f))/100;
					if (Tools.random(2) == 0) {
						horiMovement = -horiMovement;
					}
					if (Tools.random(2) == 0) {
						verMovement = -verMovement;
					}

					elementManager.cpuMovement((elements[i] as GameObject), new Vector2(horiMovement, verMovement));
				}
			}
		}
	}
	
	private void cameraMovement() {
		GameObject cameraObj = GameObject.FindGameObjectWithTag("MainCamera");
		for (int i = 0; i < elementManager.allElements().Count; ++ i) {
			GameObject elementObj = null;
			Vector2 posi = Vector2.zero;
			// Only the first user element found moves the camera, and the method returns right
			// after it.
			if (elementManager.typeOfElementAtIndex(i) == "user") {
				elementObj = elementManager.elementAtIndex(i);
				posi = elementManager.positionOfElementAtIndex(i);
			}
			
			if (elementObj != null) {
				Vector3 eleLP = elementObj.transform.localPosition;
				Vector3 camLP = cameraObj.transform.localPosition;
				Vector2 monitorSize = Tools.monitorSize();
				
				// The camera follows the user's local x only while the user's x lies between 1/6
				// and 5/6 of the monitor width (100 to 500 for 600), and likewise maps user y to
				// camera z. Outside that band, the camera holds its last coordinate.
				if (posi.x > monitorSize.x/6 && posi.x < monitorSize.x - monitorSize.x/6) {
					camLP.x = eleLP.x;
				}
				if (posi.y > monitorSize.y/6 && posi.y < monitorSize.y - monitorSize.y/6) {
					camLP.z = eleLP.z;
				}
				
				cameraObj.transform.localPosition = camLP;
				return ;
			}
		}
	}
	
	private void destroyElementWithAnimation(GameObject inelement, bool haveAnimation) {
		// The element handles its own destruction through this message. The explosion sound plays
		// only for animated cpu deaths.
		inelement.SendMessage("explodeNDestroyWithAnimation", haveAnimation);
		if (!elementManager.typeOfElement(inelement).Equals("user")) {
			if (haveAnimation) {
				audioControlOneShot(Sounds.explosion());
			}
		}
	}
	
	private void userHitCpu(GameObject userObject, GameObject cpuObject) {
		string cpuType = elementManager.typeOfElement(cpuObject);
		if (cpuType == null || cpuType.Equals("user")) {
			return;
		}
		// The comparison runs before removal, while the cpu is still registered with the manager.
		Comparasion result = elementManager.compareConerWithUser(cpuObject);
		// remove cpuObject from elementManager
		
		if (elementManager.removeElement(cpuObject)) {
			// if special mode
			if (!elementManager.typeOfUser().Equals("coner 8")) {
				int processType = 0;
				bool transformMode = false;

				// judge what action to take
				switch (result) {
				case Comparasion.Circle:
					// reduce userObject size
					elementManager.reduceElement(userObject);
					break;
					
				case Comparasion.MoreOne:
					processType = 1;
					elementManager.enlargeElement(userObject);
					currentRecords.lightOn++;
					break;
				
				case Comparasion.Less:
				case Comparasion.LessOne:
				case Comparasion.More:
					processType = 2;
					
					if (elementManager.userLightNum() > 0) {
						currentRecords.lightOff += 1;
					}
					break;
					
				case Comparasion.Same:
					processType = 3;
					// enlarge userObject size
					elementManager.enlargeElement(userObject);

					if (elementManager.userLightNum() >= 2) {
						currentRecords.lightOff += 2;
					} else if (elementManager.userLightNum() > 0) {
						currentRecords.lightOff += 1;
					}
					break;
					
				default:
					break;
				}
				
				// cpu explode with animation
				destroyElementWithAnimation(cpuObject, true);
				
				// Type 1 adds a light of the cpu's type, and its return value decides whether the
				// user transforms. Type 2 removes one light, and type 3 removes two.
				switch (processType) {
				case 1:
					transformMode = elementManager.userLightAdd(cpuType);
					break;
					
				case 2:
					elementManager.userLightReduce();
					break;
					
				case 3:
					elementManager.userLightReduce();
					elementManager.userLightReduce();
					break;
				}
				
				// score & time display
				scoreTimeProcess(result, transformMode, cpuType);
				
				if (transformMode == true) {
					// Collecting into "coner 7" starts special mode and turns the user into "coner
					// 8". Any other transform turns the user into the cpu's type. Either way, the
					// old user object is destroyed without animation.
					if (cpuType.Equals("coner 7")) {
						userSpecialModeOn(true);
						elementManager.replaceElementAtIndexWithType(elementManager.indexOfElement(userObject), "coner 8");
						destroyElementWithAnimation(userObject, false);
						iPhoneUtils.Vibrate();
						currentRecords.transformSuper ++;
					} else {
						elementManager.replaceElementAtIndexWithType(elementManager.indexOfElement(userObject), cpuType);
						destroyElementWithAnimation(userObject, false);
						iPhoneUtils.Vibrate();
					}
				}
			} else {
				// During "coner 8", every hit destroys the cpu and scores as Comparasion.Empty.
				destroyElementWithAnimation(cpuObject, true);
				scoreTimeProcess(Comparasion.Empty, false, cpuType);
			}
		}
	}
	
	private void userSpecialModeOn(bool isSpecial) {
		GameObject userObject = elementManager.elementAtIndex(elementManager.indexOfUser());
		
		if (isSpecial) {
			// userObject to user
			elementManager.userSpeedUp(true);
			
			// timers to user
			timers[Timer.Special] = specialModeTime;
			
			// add time
			timeCurrent += 30.0f;
			addDisplayTimeBonus(30.0f);
			
			// userObject size
			Vector3 scale = userObject.transform.localScale;
			scale.x += 1;
			scale.z += 1;
			userObject.transform.localScale = scale;
			
			// change cpu number
			cpuNum = 30;
		} else {
			// userObject to user
			elementManager.userSpeedUp(false);
			
			// timers to user
			timers[Timer.Special] = 0.0f;
			
			// userObject size
			elementManager.resetSizeElement(userObject);
			
			// change cpu number
			cpuNum = 20;
		}
	}
	
	private void userSpecialTimer() {
		if (elementManager.typeOfUser().Equals("coner 8")) {
			// Timer.Special was created in Preparing, so the cast always has a value here.
			float timer = (float)timers[Timer.Special];
			timer -= Time.deltaTime;
			
			if (timer > 0.0f) {
				// Lights drain one per frame while 1.25 × lights exceeds the remaining time + 1.
				// For example, 4 lights (5.0) at 3.5 s left (4.5) drop to 3 (3.75), and then the
				// draining stops.
				float lightTime = 1.25f * elementManager.userLightNum();
				if (lightTime > timer + 1.0f) {
					elementManager.userLightReduce();
				}
				timers[Timer.Special] = timer;
				audioControl(Sounds.bgmInvincible());
				audioPlayer.volume = 1.0f;
			} else {
				// The user object is captured before replacement, so the old "coner 8" object is
				// the one that explodes. The user becomes "coner 3", and the level is reset with
				// faster cpus.
				GameObject userObject = elementManager.elementAtIndex(elementManager.indexOfUser());
				userSpecialModeOn(false);
				elementManager.replaceElementAtIndexWithType(elementManager.indexOfUser(), "coner 3");
				destroyElementWithAnimation(userObject, true);
				restartWithSpeedIncrease(true);
				iPhoneUtils.Vibrate();
				// The level music returns at volume 0.1 after the special-mode music ran at full
				// volume.
				audioPlayer.volume = 0.1f;
				int level = elementManager.currentLevel();
				if (level == 1) {
					audioControl(Sounds.bgm());
				} else if (level == 2) {
					audioControl(Sounds.bgm2());
				} else if (level == 3) {
					audioControl(Sounds.bgm3());
				}
				audioControlOneShot(Sounds.invincibleExplosion());
			}
		}
	}
	
	/// <summary>
	/// Resets the level and optionally raises the cpu speed, under the lock, because the element
	/// lists change.
	/// </summary>
	private void restartWithSpeedIncrease(bool increaseSpeed) {
		// destroy all cpu element
		lock (lockObject) {
			elementManager.resetLevel();
			
			if (increaseSpeed) {
				elementManager.cpuSpeedUp();
			}
		}
	}
	
	private void timerAction() {
		// timeup alert
		if (timeCurrent > 0 && timeCurrent <= timeUpS) {
			backgroundColorSwap();
			audioControl(Sounds.time10s());
			
		} else if (timeCurrent <= 0) {
			timeCurrent = 0;
			currentStatus = Status.Finish;
			currentRecords.save();

			// destroy userObject
			lock (lockObject) {
				GameObject userObject = elementManager.elementAtIndex(elementManager.indexOfUser());
				if (userObject != null &&
					elementManager.removeElement(userObject)
				) {
					destroyElementWithAnimation(userObject, true);
				}
			}
			
			// play time over audio fx
			audioControl(null);
			audioControlOneShot(Sounds.timeover());
		} else {
			// Otherwise, the plane takes the user's RGB color and keeps its own alpha.
			Color color = GameObject.Find("Plane").renderer.material.color;
			Color userColor = elementManager.colorOfElementAtIndex(elementManager.indexOfUser());
			color.r = userColor.r;
			color.g = userColor.g;
			color.b = userColor.b;
			GameObject.Find("Plane").renderer.material.color = color;
		}
	}
	
	private void displayRightScoreUpdate() {
		// Called from OnGUI in every status, and ends by drawing and expiring both bonus lists.
		displayScoreBest();
		displayScoreCurrent();
		displayTimeCurrent(new Vector2(0.851f,0.824f));
		
		// scoreBouns
		manageScoreBouns();

		// timeBouns
		manageTimeBouns();
	}
	
	private void displayScoreBest() {
		// temp
		Color color = GUI.color;
		Color tempcolor;
		Texture2D tempTexture;
		Vector2 tempSize;
		Vector2 tempPosi;
		Vector2 effectResize = new Vector2(1.2f, 1.2f);
		
		// title
		tempcolor = color;
		tempcolor.a = guiAlpha;
		GUI.color = tempcolor;
		
		tempTexture = Resources.Load("Textures/Text/" + Language.currentLanguage() + "/best") as Texture2D;
		tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
		tempSize.Scale(effectResize);
		tempPosi = Tools.guiReposition(new Vector2(0.817f, 0.0365f));
		// The label is drawn with its right edge at x 0.817, so it sits just left of the
		// right-aligned number slots.
		GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x, tempPosi.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		
		// number
		string tempString = string.Format("{0:#,#,#;#,#;0}", scoreBest);
		for (int i = tempString.Length - 1, j = 9; i >= 0; -- i, -- j) {
			tempPosi = Tools.guiReposition(new Vector2(0.82f + 0.017f * j, 0.04f));
			tempTexture = Tools.numberTexture(tempString[i], Tools.textColor.blue);
			tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
			GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x/2, tempPosi.y - (tempSize.y)/2, tempSize.x, tempSize.y), tempTexture);
		}
	}
	
	private void displayScoreCurrent() {
		// temp
		Color color = GUI.color;
		Color tempcolor;
		Texture2D tempTexture;
		Vector2 tempSize;
		Vector2 tempPosi;
		Vector2 effectResize = new Vector2(1.2f, 1.2f);
		
		// title
		tempcolor = color;
		tempcolor.a = guiAlpha;
		GUI.color = tempcolor;
		
		tempTexture = Resources.Load("Textures/Text/" + Language.currentLanguage() + "/score") as Texture2D;
		tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
		tempSize.Scale(effectResize);
		tempPosi = Tools.guiReposition(new Vector2(0.817f, 0.09f));
		GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x, tempPosi.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		
		// number
		string tempString = string.Format("{0:#,#,#;#,#;0}", currentRecords.score);
		for (int i = tempString.Length - 1, j = 9; i >= 0; -- i, -- j) {
			tempPosi = Tools.guiReposition(new Vector2(0.82f + 0.017f * j, 0.09f));
			tempTexture = Tools.numberTexture(tempString[i], Tools.textColor.blue);
			tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
			GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x/2, tempPosi.y - (tempSize.y)/2, tempSize.x, tempSize.y), tempTexture);
		}
	}
	
	private void displayTimeCurrent(Vector2 position) {
		// temp
		Color color = GUI.color;
		Color tempcolor;
		Texture2D tempTexture;
		Vector2 tempSize;
		Vector2 tempPosi;
		Vector2 effectResize = new Vector2(0.75f, 0.75f);
		
		tempcolor = color;
		tempcolor.a = guiAlpha;
		GUI.color = tempcolor;
		
		// number
		string inString = string.Format("{0:0.00}", timeCurrent);
		Tools.textColor numberColor = ((timeCurrent > timeUpS)? Tools.textColor.blue: Tools.textColor.red);
		for (int i = inString.Length - 1, j = 9; i >= 0; -- i, -- j) {
			tempTexture = Tools.numberTexture(inString[i], numberColor);
			tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
			if (inString.Length - i <= 3) {
				tempSize.Scale(effectResize);
				tempPosi = Tools.guiReposition(new Vector2(0.82f + 0.017f * j, 0.13f));
			} else {
				tempPosi = Tools.guiReposition(new Vector2(0.82f + 0.017f * j, 0.14f));
			}
			GUI.DrawTexture(new Rect(tempPosi.x - tempSize.x / 2, tempPosi.y - (tempSize.y) / 2, tempSize.x, tempSize.y), tempTexture);
		}
	}
	
	private void addDisplayScoreBonus(int inadded) {
		lock (lockObject) {
			System.Collections.IList tempList = scoreAddListGui;
			System.Collections.IList bonus = new System.Collections.ArrayList();
			bonus.Add(inadded);
			bonus.Add(Time.timeSinceLevelLoad);
			tempList.Add(bonus);
		}
	}
	
	private void manageScoreBouns() {
		Tools.textColor numberColor = Tools.textColor.blue;
		// temp
		System.Collections.IList tempList = scoreAddListGui;
		Color color = GUI.color;
		Color tempcolor;
		Vector2 tempSize;
		Vector2 tempPosi;
		Texture2D tempTexture;
		float currentTime = Time.timeSinceLevelLoad;
		float period;
		string inString;
		
		lock (lockObject) {
		// Iterating backwards lets RemoveAt drop expired entries without skipping any. The newest
		// entry (k = Count - 1) takes the top row at 0.19, and older ones sit 0.0455 lower per
		// row.
		for (int k = tempList.Count - 1; k >= 0; -- k) {
			System.Collections.IList bonus = tempList[k] as System.Collections.IList;
			
			period = currentTime - (float)bonus[1];
			
			if (period > 5.0f) {
				tempList.RemoveAt(k);
				continue;
			}
			
			// display
			inString = string.Format("{0:+#,#,#;+#,#;0}", bonus[0]);
			tempcolor = color;
			// Alpha reaches 0 after 3 s, though entries stay in the list until 5 s.
			tempcolor.a = 1.0f - period / 3.0f;
			GUI.color = tempcolor;
			for (int i = inString.Length - 1, j = 9; i >= 0; -- i, -- j) {
				tempPosi = Tools.guiReposition(new Vector2(0.82f + 0.017f * j, 0.19f + 0.0455f * (tempList.Count - 1 - k)));
				tempTexture = Tools.numberTexture(inString[i], numberColor);
				tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
				GUI.DrawTexture(
					new Rect(
						tempPosi.x - tempSize.x / 2,
						tempPosi.y - tempSize.y / 2,
						tempSize.x, tempSize.y
					), tempTexture
				);
			}
		}
		}
	}
	
	private void addDisplayTimeBonus(float inadded) {
		lock (lockObject) {
			System.Collections.IList tempList = timeAddListGui;
			System.Collections.IList bonus = new System.Collections.ArrayList();
			bonus.Add(inadded);
			bonus.Add(Time.timeSinceLevelLoad);
			tempList.Add(bonus);
		}
	}
	
	private void manageTimeBouns() {
		Tools.textColor numberColor = Tools.textColor.blue;
		// temp
		System.Collections.IList tempList = timeAddListGui;
		Color color = GUI.color;
		Color tempcolor;
		Vector2 tempSize;
		Vector2 tempPosi;
		Texture2D tempTexture;
		Vector2 effectResize = new Vector2(1.7f, 1.7f);
		Vector2 effectResizeSmall = new Vector2(0.75f, 0.75f);
		float currentTime = Time.timeSinceLevelLoad;
		float period;
		string inString;
		
		lock (lockObject) {
		for (int k = tempList.Count - 1; k >= 0; -- k) {
			System.Collections.IList bonus = tempList[k] as System.Collections.IList;
			
			period = currentTime - (float)bonus[1];
			
			if (period > 5.0f) {
				tempList.RemoveAt(k);
				continue;
			}
			
			// display
			inString = string.Format("{0:+0.00;-0.00;0.00;}", bonus[0]);
			tempcolor = color;
			tempcolor.a = 1.0f - period / 3.0f;
			GUI.color = tempcolor;
			for (int i = inString.Length - 1, j = 9; i >= 0; -- i, -- j) {
				tempTexture = Tools.numberTexture(inString[i], numberColor);
				tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
				if (inString.Length - i <= 3) {
					tempSize.Scale(effectResizeSmall);
					tempPosi = Tools.guiReposition(new Vector2(0.35f + 0.023f * j, 0.50f + 0.045f * (tempList.Count - 1 - k) - 0.01f));
				} else {
					tempPosi = Tools.guiReposition(new Vector2(0.35f + 0.023f * j, 0.5f + 0.045f * (tempList.Count - 1 - k)));
				}
				tempSize.Scale(effectResize);
				GUI.DrawTexture(
					new Rect(
						tempPosi.x - tempSize.x / 2,
						tempPosi.y - tempSize.y / 2,
						tempSize.x, tempSize.y
					), tempTexture
				);
			}
		}
		}
	}
	
	private void scoreTimeProcess(Comparasion incompare, bool isTransform, string cpuType) {
		float multiplier = 1.0f;
		// Level 1, 2 and 3 give multipliers of 1.5, 2.0 and 2.5, and any other level leaves 1.0.
		switch (elementManager.currentLevel()) {
		case 1:
			multiplier = 1.5f;
			break;
		
		case 2:
			multiplier = 2.0f;
			break;
			
		case 3:
			multiplier = 2.5f;
			break;
		}
		// score
		string userType = elementManager.typeOfUser();
		int scoreAdd = 0;
		
		switch (incompare) {
		// A special-mode hit is worth 30000 base, and its multiplied amount is also added to
		// invincibleScore.
		case Comparasion.Empty:
			scoreAdd += 30000;
			currentRecords.invincibleScore += (int)System.Math.Round(multiplier * scoreAdd);
			break;
			
		case Comparasion.Same:
			scoreAdd += 800;
			break;
		
		case Comparasion.Circle:
			scoreAdd += 600;
			break;

		case Comparasion.Less:
		case Comparasion.LessOne:
		case Comparasion.More:
			scoreAdd += 400;
			break;
		
		// The reward for MoreOne doubles with each user type from "coner 3" to "coner 7". For
		// example, "coner 4" at level 2 gives 1600 × 2 = 3200.
		case Comparasion.MoreOne:
			if (userType.Equals("coner 3")) {
				scoreAdd += 800;
			} else if (userType.Equals("coner 4")) {
				scoreAdd += 1600;
			} else if (userType.Equals("coner 5")) {
				scoreAdd += 3200;
			} else if (userType.Equals("coner 6")) {
				scoreAdd += 6400;
			} else if (userType.Equals("coner 7")) {
				scoreAdd += 12800;
			}
			break;
			
		default:
			break;
		}
		
		scoreAdd = (int)System.Math.Round(multiplier * scoreAdd);
		if (scoreAdd != 0) {
			addDisplayScoreBonus(scoreAdd);
		}
		currentRecords.score += scoreAdd;
		
		// The transform bonus uses the user's type before the caller replaces it. For example, a
		// "coner 5" user at level 3 gets 4800 × 2.5 = 12000.
		if (isTransform) {
			scoreAdd = 0;
			if (userType.Equals("coner 3")) {
				scoreAdd += 1200;
				currentRecords.transformTS ++;
			} else if (userType.Equals("coner 4")) {
				scoreAdd += 2400;
				currentRecords.transformSP ++;
			} else if (userType.Equals("coner 5")) {
				scoreAdd += 4800;
				currentRecords.transformPH ++;
			} else if (userType.Equals("coner 6")) {
				scoreAdd += 9600;
			} else if (userType.Equals("coner 7")) {
				scoreAdd += 19200;
			}
			
			scoreAdd = (int)System.Math.Round(multiplier * scoreAdd);
			if (scoreAdd != 0) {
				addDisplayScoreBonus(scoreAdd);
			}
			currentRecords.score += scoreAdd;
		}
		
		if (currentRecords.score > scoreBest) {
			scoreBest = currentRecords.score;
		}
		
		// crash count
		currentRecords.crashedPattern ++;
		if (userType.Equals("coner 8")) {
			currentRecords.invincibleCrashed ++;
		}
		
		// first crash count
		if (currentRecords.firstCrashTime == 0.0f) {
			currentRecords.firstCrashTime = Time.timeSinceLevelLoad - (float)timers[Timer.Start];
		}
		
		// crash self count
		if (incompare == Comparasion.Same) {
			currentRecords.crashSelf ++;
		}
		
		// crash cpu shape count
		if (cpuType == "coner 0") {
			currentRecords.crashCircle ++;
		} else if (cpuType == "coner 3") {
			currentRecords.crashTrangle ++;
		} else if (cpuType == "coner 4") {
			currentRecords.crashSquare ++;
		} else if (cpuType == "coner 5") {
			currentRecords.crashPentagon ++;
		} else if (cpuType == "coner 6") {
			currentRecords.crashHexagon ++;
		} else if (cpuType == "coner 7") {
			currentRecords.crashHeptagon ++;
		}
	}
	
	private void backgroundColorSwap() {
		if (timers[Timer.BGcolor] == null) {
			timers.Add(Timer.BGcolor, 1);
		}
		// The direction persists between frames in timers. A stored 0 is treated as +1.
		int direction = (int)timers[Timer.BGcolor];
		if (direction == 0) {
			direction = 1;
		}
		Color userColor = elementManager.colorOfElementAtIndex(elementManager.indexOfUser());
		
		GameObject planeObj = GameObject.Find("Plane");
		Material planeMaterial = planeObj.renderer.material;
		Color color = planeMaterial.color;
		// Each channel steps by deltaTime × direction / 0.225 / (1 - user channel). For example, a
		// user channel of 0.5 and deltaTime 0.02 give a step of about 0.178.
		float tempR = color.r + Time.deltaTime * direction / 0.225f / (1.0f - userColor.r);
		float tempG = color.g + Time.deltaTime * direction / 0.225f / (1.0f - userColor.g);
		float tempB = color.b + Time.deltaTime * direction / 0.225f / (1.0f - userColor.b);
		// The direction flips only when all three channels overshoot the same bound. Each channel
		// is then clamped into the range from the user's color up to 1.
		if (tempR < userColor.r && tempG < userColor.g && tempB < userColor.b) {
			direction = 1;
		} else if (tempR > 1.0f && tempG > 1.0f && tempB > 1.0f) {
			direction = -1;
		}
		
		if (tempR < userColor.r) {
			tempR = userColor.r;
		} else if (tempR > 1.0f) {
			tempR = 1.0f;
		}
		
		if (tempG < userColor.g) {
			tempG = userColor.g;
		} else if (tempG > 1.0f) {
			tempG = 1.0f;
		}
		
		if (tempB < userColor.b) {
			tempB = userColor.b;
		} else if (tempB > 1.0f) {
			tempB = 1.0f;
		}
		
		color.r = tempR;
		color.g = tempG;
		color.b = tempB;
		
		planeObj.renderer.material.color = color;
		timers[Timer.BGcolor] = direction;
	}
}
