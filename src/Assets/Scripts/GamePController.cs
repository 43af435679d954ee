/*
 * Runs one timed single-player round. Update advances a status machine from Preparing through a
 * Ready countdown to Playing; in Playing the user's shape is steered by arrow keys or the
 * accelerometer, cpu shapes are topped up and nudged at random, and the camera follows the user.
 * The overridden collision callbacks feed userHitCpu, which grows, shrinks or transforms the user
 * and hands the result to scoreTimeProcess for score, clock and Records counters. OnGUI draws the
 * HUD and the screen for each status, and also makes some transitions itself, such as Preparing to
 * Ready and the scene reloads. These paths share the timers table, guiAlpha and the lists guarded
 * by lockObject.
 */
using UnityEngine;
using PlayerPrefs = PlayerPrefs2;
using System;
using System.Collections;
using System.Threading;

public class GamePController:GameController
{
	/// <summary>
	/// Update and OnGUI both switch on currentStatus. Home is never assigned to it; it is only a
	/// nextStatus target that makes the fade-out load the main menu.
	/// </summary>
	public enum Status{Preparing,Ready, Pause,Playing, Finish,Home}
	
	//Cons
	private const string tagLand = "Land";
	private const string tagColumn = "Type";
	
	private const string tagTextScore = "TextScore";
	
	//KeyBoard/Android Gravity Move Controller
	private const float kb_movex = 0.2f;
	private const float kb_movez = 0.2f;
	/// <summary>
	/// Seconds loaded into the Special timer when the user becomes "coner 8"; userSpecialTimer
	/// counts it down and ends the mode at zero.
	/// </summary>
	private const float specialModeTime = 10.0f;
	/// <summary>
	/// userMovement multiplies each step by moveAcc, or by moveAccInv while the user is "coner 8".
	/// One arrow press therefore moves 0.2 × 18 = 3.6 normally and 0.2 × 45 = 9 in that form.
	/// </summary>
	private const float moveAcc = 18f;
	private const float moveAccInv = 45f;
	
	/// <summary>
	/// Alpha changes by guiDeltaTime / guiFadeTime on each OnGUI pass, so a full fade between 0 and
	/// 1 takes 1.5 units of Tools.guiDeltaTime.
	/// </summary>
	private const float guiFadeTime = 1.5f;
	
	/// <summary>
	/// When true, the arrow keys are read with GetKeyDown, so each press gives one nudge on the
	/// frame it happens and holding a key adds nothing.
	/// </summary>
	public bool disableAccelerometer;
	public GUISkin gameGUIskin;
	
	/// <summary>
	/// The seven arrays go to GamePElementManager in the order cons0, cons3, cons4, cons5, cons6,
	/// cons7, cons8. Reordering them changes what the manager receives at each index.
	/// </summary>
	public GameObject[] cons0;
	public GameObject[] cons3;
	public GameObject[] cons4;
	public GameObject[] cons5;
	public GameObject[] cons6;
	public GameObject[] cons7;
	public GameObject[] cons8;
	
	//Display Score
	private IList scoreAddListGui;	//store display score bonus
	/// <summary>
	/// Each entry in both popup lists is a two-item ArrayList: the bonus amount, then
	/// Time.timeSinceLevelLoad when it was added. The manage methods drop entries older than five
	/// seconds.
	/// </summary>
	private IList timeAddListGui;	//store display time bouns
	/// <summary>
	/// Fresh Records for this round. scoreTimeProcess and userHitCpu bump its counters, and
	/// timerAction calls save() once when time runs out.
	/// </summary>
	private Records currentRecords;  //store score contribute in this play
	/// <summary>
	/// Raised live in scoreTimeProcess whenever the running score passes it. Nothing in this class
	/// writes it back to storage.
	/// </summary>
	private int scoreBest;		//record best
	/// <summary>
	/// Seconds left on the round clock. It is set to 180 in Preparing, drained only in Playing, and
	/// topped up by 30 when special mode starts.
	/// </summary>
	private float timeCurrent;		//current time
	
	private AudioSource audioPlayer;
	
	/// <summary>
	/// Held around element-manager changes in the collision callbacks, movement and time-up code,
	/// and around the popup lists, so these steps do not interleave.
	/// </summary>
	private object lockObject;
	
	/// <summary>
	/// Keyed by Timer values. Hashtable returns null for a missing key, which is how Preparing,
	/// guiReady and backgroundColorSwap detect an unset timer. Ready, Start and Special hold boxed
	/// floats and BGcolor holds a boxed int direction; each read casts to that exact type.
	/// </summary>
	private IDictionary timers;
	
	private enum Timer
	{
		BGcolor = 97,
		Special = 98,
		Ready = 99,
		Start = 100
	}
	
	private GamePElementManager elementManager;
	/// <summary>
	/// Target number of cpu elements. Playing adds one per frame while allElements().Count - 1 is
	/// below it, so with 20 the list grows to 21 entries including the user. Special mode raises it
	/// to 30 and ending the mode restores 20.
	/// </summary>
	private int cpuNum;
	
	private Status currentStatus;
	/// <summary>
	/// Holds the choice made by a Home or Replay button while guiAlpha fades to zero. The pause and
	/// finish screens then load the menu or reload this scene.
	/// </summary>
	private Status nextStatus;
	//GUI controll
	private bool guiShow;
	/// <summary>
	/// guiShow sets the direction of the guiAlpha fade. guiShineShow sets the direction of the
	/// pulsing new-record badge, which is driven by guiShineAlpha; the same alpha also fades the GO
	/// text.
	/// </summary>
	private bool guiShineShow;
	private float guiAlpha;
	private float guiShineAlpha;
	private float buttonSize;
	
	/// <summary>
	/// Moves a running round to the pause menu, where Update does nothing, so the clock and
	/// movement stop. In any other status nothing changes.
	/// </summary>
	private void OnApplicationPause()
	{
		if(currentStatus == Status.Playing)
		{
			currentStatus = Status.Pause;
		}
	}
	
	private void OnApplicationQuit()
	{
	}
		
	void Awake()
	{
		// guiAlpha starts at 0 with guiShow true, so the screen fades in from the black cover.
		// guiPrepering moves to Ready once the fade reaches exactly 1.
		guiShow = guiShineShow = true;
		guiAlpha = guiShineAlpha = 0.0f;
		// Buttons are square, with a side of three seventeenths of the screen height; for example,
		// 680 / 17 × 3 = 120.
		buttonSize = Tools.screenSize().y/17f*3;
		Screen.sleepTimeout = 0;
		Input.multiTouchEnabled = false;
	
		lockObject = new object();
		
		//Audio init
		audioPlayer = GameObject.Find("Main Camera").GetComponent(typeof(AudioSource)) as AudioSource;
		
		//background music
		audioControl(Sounds.bgm());
		
		//init timers
		timers = new Hashtable();

		//Special land size setting for screen
		GameObject[] landx = GameObject.FindGameObjectsWithTag("LandX");
		// Pushes every LandX-tagged wall ten units beyond the monitor's half-width on its own
		// side, keeping y and z. With a monitor width of 100 the walls end up at x = 60 or x =
		// -60.
		foreach(GameObject elep in landx)
		{
			Vector2 monitorSize = Tools.monitorSize();
			Vector3 eleposition = elep.transform.position;
			if(eleposition.x > 0)
			{
				eleposition = new Vector3(monitorSize.x/2  + 10 ,eleposition.y,eleposition.z);
			}
			else
			{
				eleposition = new Vector3(-monitorSize.x/2  - 10 ,eleposition.y,eleposition.z);
			}
			elep.transform.position = eleposition;
		}
		
		cpuNum = 20;
		
		//init element manager
		GameObject[][] array = {cons0,cons3,cons4,cons5,cons6,cons7,cons8};
		elementManager = new GamePElementManager(array);
		
		//display score
		scoreAddListGui = new ArrayList();
		timeAddListGui = new ArrayList();
		// PlayerPrefs here is the PlayerPrefs2 alias from the using directives, as in every
		// settings read and write in this class.
		scoreBest = PlayerPrefs.GetInt(Records.BestP1);
		currentRecords = new Records();
		timeCurrent = 0.0f;
		
		// Update sets up the round timers on the first Preparing frame.
		currentStatus = Status.Preparing;
	}
	
	void Start()
	{	
	}
	
	void FixedUpdate()
	{
		// Runs in every status, including Pause and Finish. Inside FixedUpdate, Time.deltaTime
		// reports the fixed timestep, and that is what Records.saveInGameTime receives.
		Records.saveInGameTime(Time.deltaTime);
	}
	
	void Update()
	{
		float delt = Time.deltaTime;
		
		switch(currentStatus)
		{
			case Status.Preparing:
				// Timer.Ready doubles as a run-once flag. Hashtable.Add throws on an existing key,
				// and this check keeps Special and Ready from being added again on later Preparing
				// frames.
				if(timers[Timer.Ready] == null)
				{
					// Special starts at 0 so that the float cast in userSpecialTimer always finds
					// a value.
					timers.Add(Timer.Special,0f);
					
					//ready
					float currentTime = Time.timeSinceLevelLoad;
					// The countdown starts here, not when Ready is entered, so the fade-in counts
					// toward the 4 seconds. If the fade takes 1.5 s, guiReady first shows about
					// 2.5 s left.
					timers.Add(Timer.Ready,currentTime);
					timeCurrent = 180.0f;
					
					// Spawns the user as "coner 3", the same type it reverts to when special mode
					// ends.
					elementManager.addUserWithType("coner 3");
					
				}
				break;
			case Status.Ready:
			{
				float currentTime = Time.timeSinceLevelLoad;
				// After 4 seconds from Preparing, the Ready timer is swapped for Start, which
				// scoreTimeProcess later reads for firstCrashTime. Setting guiShineAlpha to 1
				// makes guiPlaying show GO and fade it out.
				if(currentTime - ((float)timers[Timer.Ready]) >= 4.0f)
				{
					audioControlOneShot(Sounds.readyGo());
					elementManager.userLightReset();
					//go
					timers.Remove(Timer.Ready);
					timers.Add(Timer.Start,currentTime);
					
					currentStatus = Status.Playing;
					guiShineAlpha = 1f;
				}
				else if((int)(currentTime - ((float)timers[Timer.Ready])) > elementManager.userLightNum())
				{
					// A "coner 0" light is added whenever the whole seconds elapsed exceed
					// userLightNum(). At 2.3 s, (int)2.3 = 2, so a light is added while fewer than
					// two are reported.
					elementManager.userLightAdd("coner 0");
				}
				break;
			}
			case Status.Playing:
				// Play time only accumulates here; Pause and Finish leave every gameplay system
				// untouched.
				currentRecords.timePattern += delt;
				//cpu
				if(elementManager.allElements().Count -1 < cpuNum)
				{
					// The - 1 leaves the user's own entry out of the count. Only one cpu element
					// is added per frame, so a larger shortfall fills over several frames.
					elementManager.addCpuElement();
				}
				//Time
				if(elementManager.typeOfUser()!= "coner 8")
				{
					// The clock is frozen while the user is "coner 8", so special mode both adds
					// 30 seconds and stops the drain while it lasts.
					timeCurrent -= delt;
				}
				
				//user's gravity contrl
				userMovement();
				//cpu's brown movement
				cpuMovement();
				//camera movement
				cameraMovement();
				//when user is in special mode
				userSpecialTimer();
				//action for time
				timerAction();
				
				break;
			case Status.Pause:
				break;
			case Status.Finish:
				break;
		}
	}
	
	/// <summary>
	/// The right-hand HUD is drawn before the fade step and in every status, including Preparing,
	/// so scores and clock fade together with everything else.
	/// </summary>
	void OnGUI()
	{
		displayRightScoreUpdate();
		
		if(guiShow)
		{
			// Clamping to exactly 1 or 0 matters: guiPrepering, guiPause and guiFinish test
			// guiAlpha == 1f or == 0f to complete a transition.
			guiAlpha += (1.0f / guiFadeTime) * Tools.guiDeltaTime();
			if(guiAlpha > 1)
			{
				guiAlpha = 1;
			}
		}
		else
		{
			guiAlpha -= (1.0f / guiFadeTime) * Tools.guiDeltaTime();
			if(guiAlpha < 0)
			{
				guiAlpha = 0;
			}
		}

		// The drawers below can change currentStatus during OnGUI, for example when pause is
		// pressed, so the next Update already runs the new branch.
		switch(currentStatus)
		{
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
		}
	}
	
	/// <summary>
	/// Returns GUI.Button's result and plays the click clip through audioPlayer on the pass where
	/// the click registers.
	/// </summary>
	private bool guiButton(Rect inRect, string instring, GUIStyle inguistyle)
	{
		bool clicked = GUI.Button(inRect,instring,inguistyle);
		
		if(clicked)
		{
			audioPlayer.PlayOneShot(Sounds.button());
		}
		
		return clicked;
	}
	
	/// <summary>
	/// Shows the still countdown frame, a large 3 plus the digits of 0.00, while the screen fades
	/// in. The black cover is drawn last at alpha 1 - guiAlpha, so it sits on top and lifts as
	/// guiAlpha rises.
	/// </summary>
	private void guiPrepering()
	{
		//backup color
		Color oldColor = GUI.color;
		Color newColor;
		
		Texture2D showTexture;
		Vector2 guiSize;
		Vector2 showPosition;
		
		newColor = oldColor;
		newColor.a = guiAlpha;
		GUI.color = newColor;
		
		//load texture of 3
		showTexture = Resources.Load("Textures/Text/" + 3) as Texture2D;
		
		//resize the gui
		guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
		
		//Reposition
		showPosition = Tools.guiReposition(new Vector2(0.48f,0.37f));
		GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
		
		//countdown digits
		string numberString = string.Format ("{0:0.00}",0.0);
		// Only the last three characters are drawn. For "0.00" (length 4), i runs 3, 2, 1, giving
		// '0', '0' and '.', each at x = 0.49 + 0.017 × i; the whole-number digit is left to the
		// large texture.
		for(int i = numberString.Length - 1; i >= numberString.Length - 1 - 2; i--)
		{
			showPosition = Tools.guiReposition(new Vector2(0.49f + 0.017f * i,0.35f));
			showTexture = Tools.numberTexture(numberString[i],Tools.textColor.blue);
			guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
			GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
		}
		
		//fade in finished
		if(guiShow && guiAlpha == 1f)
		{
			// The only place that moves Preparing to Ready.
			currentStatus = Status.Ready;
		}
		
		//black cover
		newColor = oldColor;
		newColor.a = 1f - guiAlpha;
		GUI.color = newColor;
		showTexture = Resources.Load("Textures/black") as Texture2D;
		guiSize = Tools.screenSize();
		showPosition = Tools.guiReposition(new Vector2(0.5f,0.5f));
		GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
	}
	
	private void guiReady()
	{
		// Guards the cast below: Timer.Ready is removed when Playing starts, and casting a missing
		// entry to float would throw.
		if(timers[Timer.Ready] == null)
		{
			return;
		}
		
		Color oldColor = GUI.color;
		Color newColor;
		Texture2D showTexture;
		Vector2 guiSize;
		Vector2 showPosition;
		string numberString;
		
		float currentTime = Time.timeSinceLevelLoad;
		// remaining counts down from 4. Update switches to Playing when it reaches 0, so the -1
		// lower bound below is seldom reached.
		float remaining = 4f - (currentTime - (float)timers[Timer.Ready]);
		
		newColor = oldColor;
		newColor.a = guiAlpha;
		GUI.color = newColor;
		
		//count sound on every second
		if((int)remaining - (int)(remaining + Tools.guiDeltaTime()) != 0)
		{
			// The tick plays on the pass where remaining has just dropped below a whole number.
			// With remaining 1.98 and a GUI delta of 0.03, (int)1.98 = 1 and (int)2.01 = 2, so the
			// difference is nonzero.
			audioControlOneShot(Sounds.ready());
		}
		
		if(remaining < 3f && remaining >= -1f)
		{
			// The large digit is the whole part of remaining and the small digits show its
			// fraction. For example, 2.4 formats as "2.40", and its last three characters '0',
			// '4', '.' are drawn.
			showTexture = Resources.Load("Textures/Text/" + (int)remaining) as Texture2D;
			guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
			showPosition = Tools.guiReposition(new Vector2(0.48f,0.37f));
			GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
			
			numberString = string.Format("{0:0.00}",remaining);
			for(int i = numberString.Length - 1; i >= numberString.Length - 1 - 2; i--)
			{
				showPosition = Tools.guiReposition(new Vector2(0.49f + 0.017f * i,0.35f));
				showTexture = Tools.numberTexture(numberString[i],Tools.textColor.blue);
				guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
				GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
			}
		}
		else if(remaining >= 3f)
		{
			// Covers Ready being entered with 3 or more seconds left, less than a second after the
			// timer started. It shows the same still 3 and 0.00 as guiPrepering.
			showTexture = Resources.Load("Textures/Text/" + 3) as Texture2D;
			guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
			showPosition = Tools.guiReposition(new Vector2(0.48f,0.37f));
			GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
			
			numberString = string.Format("{0:0.00}",0);
			for(int i = numberString.Length - 1; i >= numberString.Length - 1 - 2; i--)
			{
				showPosition = Tools.guiReposition(new Vector2(0.49f + 0.017f * i,0.35f));
				showTexture = Tools.numberTexture(numberString[i],Tools.textColor.blue);
				guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
				GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
			}
		}
	}
	
	/// <summary>
	/// Draws the pause button and the fading GO text. The button only sets Pause; Update then stops
	/// all play and guiPause takes over drawing.
	/// </summary>
	private void guiPlaying()
	{
		Color oldColor = GUI.color;
		Color newColor = oldColor;
		newColor.a = guiAlpha;
		GUI.color = newColor;
		
		//pause button
		Vector2 showPosition = Tools.guiReposition(new Vector2(0.92f,0.9f));
		Rect buttonRect = new Rect(showPosition.x - buttonSize/2,showPosition.y - buttonSize/2,buttonSize,buttonSize);
		Vector2 guiSize;
		Texture2D showTexture;
		GUIStyle buttonStyle = gameGUIskin.GetStyle("pause");
		if(guiButton(buttonRect,string.Empty,buttonStyle))
		{
			currentStatus = Status.Pause;
		}
		
		//GO! fade out
		if(guiShineAlpha > 0)
		{
			// GO fades from 1 to 0 over 3 units of guiDeltaTime and is still drawn at alpha 0
			// afterwards.
			guiShineAlpha -= (1.0f / 3.0f) * Tools.guiDeltaTime();
			if(guiShineAlpha < 0)
			{
				guiShineAlpha = 0;
			}
		}
		
		newColor = oldColor;
		newColor.a = guiShineAlpha;
		GUI.color = newColor;
		showTexture = Resources.Load("Textures/Text/" + Language.currentLanguage() + "/go") as Texture2D;
		guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
		showPosition = Tools.guiReposition(new Vector2(0.51f,0.37f));
		GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
	}
	
	/// <summary>
	/// Draws a half-transparent overlay with sound, home, replay and resume buttons. Home and
	/// replay start a fade-out, and the scene load waits until guiAlpha reaches 0. Resume switches
	/// straight back to Playing.
	/// </summary>
	private void guiPause()
	{
		Color oldColor = GUI.color;
		Color newColor = oldColor;
		newColor.a = 0.5f;
		GUI.color = newColor;
		
		//pause cover
		Texture2D showTexture = Resources.Load("Textures/UI/pause_fx") as Texture2D;
		Vector2 guiSize = Tools.screenSize();
		Vector2 showPosition = Tools.guiReposition(new Vector2(0.5f,0.5f));
		GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
		
		newColor = oldColor;
		newColor.a = guiAlpha;
		GUI.color = newColor;
		
		//sound button
		showPosition = Tools.guiReposition(new Vector2(0.35f,0.5f));
		Rect buttonRect = new Rect(showPosition.x - buttonSize/2,showPosition.y - buttonSize/2,buttonSize,buttonSize);
		GUIStyle buttonStyle;
		if(PlayerPrefs.GetInt(Records.Sound) == 1)
		{
			buttonStyle = gameGUIskin.GetStyle("sound_on");
		}
		else
		{
			buttonStyle = gameGUIskin.GetStyle("sound_off");
		}
		if(guiButton(buttonRect,string.Empty,buttonStyle))
		{
			int soundSetting = PlayerPrefs.GetInt(Records.Sound);
			// Any nonzero setting becomes 0 and 0 becomes 1. Calling audioControl again with the
			// level's music then stops or restarts playback to match; for levels other than 1 to 3
			// the music is left as it is.
			PlayerPrefs.SetInt(Records.Sound,soundSetting != 0 ? 0 : 1);
			PlayerPrefs.Save();
			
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
		
		//home button
		showPosition = Tools.guiReposition(new Vector2(0.5f,0.5f));
		buttonRect = new Rect(showPosition.x - buttonSize/2,showPosition.y - buttonSize/2,buttonSize,buttonSize);
		buttonStyle = gameGUIskin.GetStyle("home");
		if(guiButton(buttonRect,string.Empty,buttonStyle))
		{
			guiShow = false;
			nextStatus = Status.Home;
		}
		
		//replay button
		showPosition = Tools.guiReposition(new Vector2(0.65f,0.5f));
		buttonRect = new Rect(showPosition.x - buttonSize/2,showPosition.y - buttonSize/2,buttonSize,buttonSize);
		buttonStyle = gameGUIskin.GetStyle("replay");
		if(guiButton(buttonRect,string.Empty,buttonStyle))
		{
			guiShow = false;
			nextStatus = Status.Preparing;
		}
		
		//play button
		showPosition = Tools.guiReposition(new Vector2(0.92f,0.9f));
		// Sits where guiPlaying draws the pause button, so the same spot toggles between the two
		// states.
		buttonRect = new Rect(showPosition.x - buttonSize/2,showPosition.y - buttonSize/2,buttonSize,buttonSize);
		buttonStyle = gameGUIskin.GetStyle("play");
		if(guiButton(buttonRect,string.Empty,buttonStyle))
		{
			currentStatus = Status.Playing;
		}
		
		//fade out finished
		if(!guiShow && guiAlpha == 0f)
		{
			// Reloading the current scene runs Awake again, which is how Replay gets fresh timers,
			// records and elements.
			if(nextStatus == Status.Preparing)
			{
				Application.LoadLevel(Application.loadedLevel);
			}
			else if(nextStatus == Status.Home)
			{
				Application.LoadLevel("MainMenu");
			}
		}
		
		//black cover
		newColor = oldColor;
		newColor.a = 1f - guiAlpha;
		GUI.color = newColor;
		showTexture = Resources.Load("Textures/black") as Texture2D;
		guiSize = Tools.screenSize();
		showPosition = Tools.guiReposition(new Vector2(0.5f,0.5f));
		GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
	}
	
	/// <summary>
	/// Draws the time-up screen: the round totals from currentRecords, replay and home buttons, and
	/// a pulsing new-rank badge when the score matches a stored best entry. Like guiPause, it waits
	/// for the fade-out before loading.
	/// </summary>
	private void guiFinish()
	{
		Color oldColor = GUI.color;
		Color newColor;
		Texture2D showTexture;
		Vector2 guiSize;
		Vector2 showPosition;
		Rect buttonRect;
		GUIStyle buttonStyle;
		string numberString;
		Vector2 textScale = new Vector2(0.8f,0.8f);
		// Checked in order by the new-record loop below; the first key whose stored value equals
		// the score selects the badge texture, new_1 to new_5.
		string[] bestKeys = {Records.BestP1,Records.BestP2,Records.BestP3,Records.BestP4,Records.BestP5};
		
		//dark cover
		newColor = oldColor;
		newColor.a = 0.5f;
		GUI.color = newColor;
		showTexture = Resources.Load("Textures/black") as Texture2D;
		guiSize = Tools.screenSize();
		showPosition = Tools.guiReposition(new Vector2(0.5f,0.5f));
		GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
		
		newColor = oldColor;
		newColor.a = guiAlpha;
		GUI.color = newColor;
		
		//time up
		showTexture = Resources.Load("Textures/Text/" + Language.currentLanguage() + "/TIMEUP") as Texture2D;
		guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
		showPosition = Tools.guiReposition(new Vector2(0.5f,0.25f));
		GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
		
		//labels
		showTexture = Resources.Load("Textures/Text/" + Language.currentLanguage() + "/score_7") as Texture2D;
		guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
		guiSize.Scale(textScale);
		showPosition = Tools.guiReposition(new Vector2(0.21f,0.375f));
		GUI.DrawTexture(new Rect(showPosition.x,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
		
		showTexture = Resources.Load("Textures/Text/" + Language.currentLanguage() + "/INVINCIBLE_BOUNS") as Texture2D;
		guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
		guiSize.Scale(textScale);
		showPosition = Tools.guiReposition(new Vector2(0.21f,0.445f));
		GUI.DrawTexture(new Rect(showPosition.x,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
		
		showTexture = Resources.Load("Textures/Text/" + Language.currentLanguage() + "/shaped_destoryed") as Texture2D;
		guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
		guiSize.Scale(textScale);
		showPosition = Tools.guiReposition(new Vector2(0.21f,0.515f));
		GUI.DrawTexture(new Rect(showPosition.x,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
		
		//score
		numberString = string.Format("{0:#,#,#;#,#;0}",currentRecords.score);
		// Numbers are right-aligned: the last character sits at column 9, x = 0.6 + 0.017 × 9 =
		// 0.753, and each earlier one a column to the left. The format groups thousands and prints
		// 0 for zero, so 12345 becomes "12,345" with the culture's group separator.
		for(int i = numberString.Length - 1, column = 9; i >= 0; i--, column--)
		{
			showPosition = Tools.guiReposition(new Vector2(0.6f + 0.017f * column,0.38f));
			showTexture = Tools.numberTexture(numberString[i],Tools.textColor.blue);
			guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
			GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
		}
		
		//invincible bonus
		numberString = string.Format("{0:#,#,#;#,#;0}",currentRecords.invincibleScore);
		for(int i = numberString.Length - 1, column = 9; i >= 0; i--, column--)
		{
			showPosition = Tools.guiReposition(new Vector2(0.6f + 0.017f * column,0.45f));
			showTexture = Tools.numberTexture(numberString[i],Tools.textColor.blue);
			guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
			GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
		}
		
		//shapes destroyed
		numberString = string.Format("{0:#,#,#;#,#;0}",currentRecords.crashedPattern);
		for(int i = numberString.Length - 1, column = 9; i >= 0; i--, column--)
		{
			showPosition = Tools.guiReposition(new Vector2(0.6f + 0.017f * column,0.52f));
			showTexture = Tools.numberTexture(numberString[i],Tools.textColor.blue);
			guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
			GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
		}
		
		//replay button
		showPosition = Tools.guiReposition(new Vector2(0.3f,0.7f));
		buttonRect = new Rect(showPosition.x - buttonSize/2,showPosition.y - buttonSize/2,buttonSize,buttonSize);
		buttonStyle = gameGUIskin.GetStyle("replay");
		if(guiButton(buttonRect,string.Empty,buttonStyle))
		{
			guiShow = false;
			nextStatus = Status.Preparing;
		}
		
		//home button
		showPosition = Tools.guiReposition(new Vector2(0.7f,0.7f));
		buttonRect = new Rect(showPosition.x - buttonSize/2,showPosition.y - buttonSize/2,buttonSize,buttonSize);
		buttonStyle = gameGUIskin.GetStyle("home");
		if(guiButton(buttonRect,string.Empty,buttonStyle))
		{
			guiShow = false;
			nextStatus = Status.Home;
		}
		
		//new record
		for(int rank = 0; rank < bestKeys.Length; rank++)
		{
			// The badge pulses without clamping: guiShineAlpha rises past 1, then falls past 0,
			// and guiShineShow flips at each end.
			if(PlayerPrefs.GetInt(bestKeys[rank]) == currentRecords.score)
			{
				if(guiShineShow)
				{
					guiShineAlpha += (1.0f / guiFadeTime) * Tools.guiDeltaTime();
					if(guiShineAlpha > 1)
					{
						guiShineShow = false;
					}
				}
				else
				{
					guiShineAlpha -= (1.0f / guiFadeTime) * Tools.guiDeltaTime();
					if(guiShineAlpha < 0)
					{
						guiShineShow = true;
					}
				}
				
				newColor = oldColor;
				newColor.a = guiShineAlpha;
				GUI.color = newColor;
				showTexture = Resources.Load("Textures/Text/" + Language.currentLanguage() + "/new_" + (rank + 1)) as Texture2D;
				guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
				showPosition = Tools.guiReposition(new Vector2(0.67f,0.33f));
				GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
				break;
			}
		}
		
		//fade out finished
		if(!guiShow && guiAlpha == 0f)
		{
			if(nextStatus == Status.Preparing)
			{
				Application.LoadLevel(Application.loadedLevel);
			}
			else if(nextStatus == Status.Home)
			{
				Application.LoadLevel("MainMenu");
			}
		}
		
		//black cover
		newColor = oldColor;
		newColor.a = 1f - guiAlpha;
		GUI.color = newColor;
		showTexture = Resources.Load("Textures/black") as Texture2D;
		guiSize = Tools.screenSize();
		showPosition = Tools.guiReposition(new Vector2(0.5f,0.5f));
		GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
	}
	
	/// <summary>
	/// Sets the looping music clip, following the Sound flag. With sound on, null stops playback
	/// and a different clip restarts it, while a clip already set is left alone; callers such as
	/// timerAction and userSpecialTimer can therefore request the same clip every frame. With any
	/// other setting it mutes and stops.
	/// </summary>
	private void audioControl(AudioClip inClip)
	{
		if(PlayerPrefs.GetInt(Records.Sound) == 1)
		{
			if(inClip == null)
			{
				audioPlayer.Stop();
				audioPlayer.clip = null;
			}
			else if(audioPlayer.clip != inClip)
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
	
	private void audioControlOneShot(AudioClip inClip)
	{
		// Effects go straight to PlayOneShot with a volume scale of 100, and this method does not
		// check the Sound flag.
		audioPlayer.PlayOneShot(inClip,100f);
	}
	
	/// <summary>
	/// Only a user touching an object whose tag does not start with Land counts as a hit. The lock
	/// keeps hit handling from interleaving with movement and the popup lists.
	/// </summary>
	public override void triggerEnter(GameObject objectHit, GameObject objectBeHit)
	{
		lock(lockObject)
		{
			if(elementManager.typeOfElement(objectHit).Equals("user") && !objectBeHit.tag.StartsWith(tagLand))
			{
				userHitCpu(objectHit,objectBeHit);
			}
		}
	}
	
	/// <summary>
	/// Removes a tracked cpu element that leaves a Land object once the manager reports it outside
	/// the play area. removeElement's result gates the destroy, so the element is destroyed once
	/// even if several Land exits fire; no animation or sound is used.
	/// </summary>
	public override void triggerExit(GameObject objectHit, GameObject objectBeHit)
	{
		lock(lockObject)
		{
			if(!elementManager.typeOfElement(objectHit).Equals("user") && elementManager.indexOfElement(objectHit) >= 0 && objectBeHit.tag.StartsWith(tagLand))
			{
				if(!elementManager.elementInPlayArea(objectHit) && elementManager.removeElement(objectHit))
				{
					destroyElementWithAnimation(objectHit,false);
				}
			}
		}
	}
	
	/// <summary>
	/// Stops the user along one axis when it hits a wall. The tag suffix after "Land" is compared
	/// case-insensitively with "x": a match zeroes speed.x, and any other suffix, including none,
	/// zeroes speed.y. Unlike the trigger callbacks, this does not take the lock.
	/// </summary>
	public override void collisionEnter(GameObject objectHit, GameObject objectBeHit)
	{
		if(elementManager.typeOfElement(objectHit).Equals("user"))
		{
			string hitTag = objectBeHit.tag;
			if(hitTag.IndexOf(tagLand) >= 0)
			{
				string landSide = hitTag.Substring(tagLand.Length);
				Vector2 speed = elementManager.speedOfElement(objectHit);
				if(string.Equals(landSide,"x",StringComparison.CurrentCultureIgnoreCase))
				{
					speed.x = 0f;
				}
				else
				{
					speed.y = 0f;
				}
				elementManager.setSpeedOfElement(objectHit,speed);
			}
		}
	}
	
	private void userMovement()
	{
		lock(lockObject)
		{
			float movex = 0f;
			float movez = 0f;
			
			if(disableAccelerometer)
			{
				//keyboard
				if(Input.GetKeyDown(KeyCode.LeftArrow))
				{
					// Left takes priority over right, and up over down, when both are pressed on
					// the same frame.
					movex = -kb_movex;
				}
				else if(Input.GetKeyDown(KeyCode.RightArrow))
				{
					movex = kb_movex;
				}
				
				if(Input.GetKeyDown(KeyCode.UpArrow))
				{
					movez = kb_movez;
				}
				else if(Input.GetKeyDown(KeyCode.DownArrow))
				{
					movez = -kb_movez;
				}
			}
			else
			{
				//gravity
				Vector3 acceleration = Vector3.zero;
				float period = 0f;
				// Averages this frame's accelerometer samples, weighted by their durations. If no
				// sample arrived, period stays 0 and the latest Input.acceleration is used
				// instead.
				foreach(AccelerationEvent accEvent in Input.accelerationEvents)
				{
					acceleration += accEvent.acceleration * accEvent.deltaTime;
					period += accEvent.deltaTime;
				}
				if(period > 0)
				{
					acceleration *= 1f / period;
				}
				else if(period == 0)
				{
					acceleration = Input.acceleration;
				}
				
				// Device y drives x movement with its sign flipped and a 1.25 gain, and device x
				// drives z. For example, acceleration.y = -0.4 with smoothDeltaTime 0.02 gives
				// movex = 0.01, which becomes 0.18 after moveAcc.
				movex = -acceleration.y * 1.25f * Time.smoothDeltaTime;
				movez = acceleration.x * Time.smoothDeltaTime;
			}
			
			// The "coner 8" form uses the larger moveAccInv gain.
			if(!elementManager.typeOfUser().Equals("coner 8"))
			{
				elementManager.userMovement(new Vector2(movex * moveAcc,movez * moveAcc));
			}
			else
			{
				elementManager.userMovement(new Vector2(movex * moveAccInv,movez * moveAccInv));
			}
		}
	}
	
	/// <summary>
	/// Gives each cpu element a random nudge every frame. Each axis is
	/// Tools.random((int)(maxCpuSpeed × 10)) / 100, with its sign flipped when Tools.random(2)
	/// returns 0. This relies on typeOfElementAtIndex(i) describing the i-th entry of
	/// allElements().
	/// </summary>
	private void cpuMovement()
	{
		lock(lockObject)
		{
			IList elements = elementManager.allElements();
			for(int i = elements.Count - 1; i >= 0; i--)
			{
				if(!elementManager.typeOfElementAtIndex(i).Equals("user"))
				{
					float movex = Tools.random((int)(elementManager.maxCpuSpeed * 10f)) / 100f;
					float movez = Tools.random((int)(elementManager.maxCpuSpeed * 10f)) / 100f;
					if(Tools.random(2) == 0)
					{
						movex = -movex;
					}
					if(Tools.random(2) == 0)
					{
						movez = -movez;
					}
					elementManager.cpuMovement(elements[i] as GameObject,new Vector2(movex,movez));
				}
			}
		}
	}
	
	/// <summary>
	/// Finds the first user entry and copies its local x and z to the camera. Each axis follows
	/// only while the user's position lies in the middle two thirds of the monitor; with a width of
	/// 120 the camera follows x only for 20 &lt; x &lt; 100, so it stops short of the edges.
	/// </summary>
	private void cameraMovement()
	{
		GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
		for(int i = 0; i < elementManager.allElements().Count; i++)
		{
			GameObject user = null;
			Vector2 userPosition = Vector2.zero;
			if(elementManager.typeOfElementAtIndex(i) == "user")
			{
				user = elementManager.elementAtIndex(i);
				userPosition = elementManager.positionOfElementAtIndex(i);
			}
			
			if(user != null)
			{
				Vector3 userLocal = user.transform.localPosition;
				Vector3 cameraLocal = mainCamera.transform.localPosition;
				Vector2 monitorSize = Tools.monitorSize();
				if(userPosition.x > monitorSize.x/6 && userPosition.x < monitorSize.x - monitorSize.x/6)
				{
					cameraLocal.x = userLocal.x;
				}
				if(userPosition.y > monitorSize.y/6 && userPosition.y < monitorSize.y - monitorSize.y/6)
				{
					cameraLocal.z = userLocal.z;
				}
				mainCamera.transform.localPosition = cameraLocal;
				break;
			}
		}
	}
	
	/// <summary>
	/// Tells the object, through SendMessage, to run its explode-and-destroy method. The explosion
	/// sound plays only for a non-user destroyed with animation.
	/// </summary>
	private void destroyElementWithAnimation(GameObject inelement, bool haveAnimation)
	{
		inelement.SendMessage("explodeNDestroyWithAnimation",haveAnimation);
		if(!elementManager.typeOfElement(inelement).Equals("user"))
		{
			if(haveAnimation)
			{
				audioControlOneShot(Sounds.explosion());
			}
		}
	}
	
	/// <summary>
	/// Resolves a contact between the user and a cpu element. The comparison is taken before
	/// removeElement, and removeElement's result ensures each cpu is scored once. scoreTimeProcess
	/// runs before any replacement, so it sees the user's old type. A transform then swaps the user
	/// to the cpu's type, or to "coner 8" plus special mode when the cpu was "coner 7". A "coner 8"
	/// user destroys every cpu it meets for the Empty bonus instead.
	/// </summary>
	private void userHitCpu(GameObject userObject, GameObject cpuObject)
	{
		string cpuType = elementManager.typeOfElement(cpuObject);
		if(cpuType != null && !cpuType.Equals("user"))
		{
			Comparasion compare = elementManager.compareConerWithUser(cpuObject);
			
			if(elementManager.removeElement(cpuObject))
			{
				if(!elementManager.typeOfUser().Equals("coner 8"))
				{
					int lightAction = 0;
					bool isTransform = false;
					
					switch(compare)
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
							if(elementManager.userLightNum() > 0)
							{
								currentRecords.lightOff += 1;
							}
							break;
						case Comparasion.Same:
							lightAction = 3;
							elementManager.enlargeElement(userObject);
							// Same removes up to two lights below, and lightOff counts only the
							// lights actually present: 2 if there are at least two, 1 if there is
							// one, 0 if there are none.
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
					
					destroyElementWithAnimation(cpuObject,true);
					
					switch(lightAction)
					{
						case 1:
							// userLightAdd receives the cpu's type, and its return value decides
							// whether the user transforms.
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
					
					scoreTimeProcess(compare,isTransform,cpuType);
					
					if(isTransform)
					{
						if(cpuType.Equals("coner 7"))
						{
							// Special mode starts before the user is replaced with "coner 8". This
							// sets the Special timer, the clock bonus and the cpuNum that
							// userSpecialTimer and Update rely on.
							userSpecialModeOn(true);
							elementManager.replaceElementAtIndexWithType(elementManager.indexOfElement(userObject),"coner 8");
							destroyElementWithAnimation(userObject,false);
							iPhoneUtils.Vibrate();
							currentRecords.transformSuper++;
						}
						else
						{
							elementManager.replaceElementAtIndexWithType(elementManager.indexOfElement(userObject),cpuType);
							destroyElementWithAnimation(userObject,false);
							iPhoneUtils.Vibrate();
						}
					}
				}
				else
				{
					destroyElementWithAnimation(cpuObject,true);
					scoreTimeProcess(Comparasion.Empty,false,cpuType);
				}
			}
		}
	}
	
	/// <summary>
	/// Turning the mode on gives a faster user, a 10 s Special timer, +30 s on the clock with a
	/// popup, a user scaled up by 1 in x and z, and a target of 30 cpu elements. Turning it off
	/// undoes each of these except the clock.
	/// </summary>
	private void userSpecialModeOn(bool isSpecial)
	{
		GameObject user = elementManager.elementAtIndex(elementManager.indexOfUser());
		if(isSpecial)
		{
			elementManager.userSpeedUp(true);
			timers[Timer.Special] = specialModeTime;
			timeCurrent += 30f;
			addDisplayTimeBonus(30f);
			
			Vector3 scale = user.transform.localScale;
			scale.x = scale.x + 1f;
			scale.z = scale.z + 1f;
			user.transform.localScale = scale;
			
			cpuNum = 30;
		}
		else
		{
			elementManager.userSpeedUp(false);
			timers[Timer.Special] = 0f;
			elementManager.resetSizeElement(user);
			cpuNum = 20;
		}
	}
	
	/// <summary>
	/// Counts special mode down only while the user is "coner 8". At zero it reverts the user to
	/// "coner 3", resets the level with a cpu speed-up, and brings the level's music back at low
	/// volume.
	/// </summary>
	private void userSpecialTimer()
	{
		if(elementManager.typeOfUser().Equals("coner 8"))
		{
			float specialLeft = (float)timers[Timer.Special];
			specialLeft -= Time.deltaTime;
			
			if(specialLeft > 0)
			{
				// Lights drain toward the end: each light is worth 1.25 s, and one is removed when
				// that total exceeds the time left plus 1. With 4 lights (5 s), the first goes
				// once less than 4 s remain; with 3 lights (3.75 s), the next goes once less than
				// 2.75 s remain.
				float lightTime = 1.25f * elementManager.userLightNum();
				if(lightTime > specialLeft + 1f)
				{
					elementManager.userLightReduce();
				}
				timers[Timer.Special] = specialLeft;
				// Requested every frame; audioControl leaves the clip alone once it is already
				// set.
				audioControl(Sounds.bgmInvincible());
				audioPlayer.volume = 1f;
			}
			else
			{
				// Fetched before the replacement; this object is the one exploded after the
				// manager swaps in "coner 3".
				GameObject user = elementManager.elementAtIndex(elementManager.indexOfUser());
				userSpecialModeOn(false);
				elementManager.replaceElementAtIndexWithType(elementManager.indexOfUser(),"coner 3");
				destroyElementWithAnimation(user,true);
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
	
	/// <summary>
	/// Runs resetLevel, then cpuSpeedUp if asked, under the lock so the change does not interleave
	/// with movement or hit handling.
	/// </summary>
	private void restartWithSpeedIncrease(bool increaseSpeed)
	{
		lock(lockObject)
		{
			elementManager.resetLevel();
			if(increaseSpeed)
			{
				elementManager.cpuSpeedUp();
			}
		}
	}
	
	/// <summary>
	/// Reacts to the clock after each Playing frame. In the last 10 seconds the floor flashes red
	/// and the warning clip plays. At zero the round ends exactly once, because the status becomes
	/// Finish and Update stops calling here. Otherwise the floor's red resets to 0.5, undoing the
	/// flash if special mode pushed the clock back above 10.
	/// </summary>
	private void timerAction()
	{
		if(timeCurrent > 0 && timeCurrent <= 10f)
		{
			//last seconds warning
			backgroundColorSwap();
			audioControl(Sounds.time10s());
		}
		else if(timeCurrent <= 0)
		{
			//time up
			timeCurrent = 0f;
			// Records are saved before the user is destroyed and the music stops; guiFinish then
			// reads the same currentRecords.
			currentStatus = Status.Finish;
			currentRecords.save();
			
			lock(lockObject)
			{
				GameObject user = elementManager.elementAtIndex(elementManager.indexOfUser());
				if(user != null && elementManager.removeElement(user))
				{
					destroyElementWithAnimation(user,true);
				}
			}
			
			audioControl(null);
			audioControlOneShot(Sounds.timeover());
		}
		else
		{
			// Restoring red to 0.5 keeps the plane at the resting end of backgroundColorSwap's
			// range.
			Color planeColor = GameObject.Find("Plane").renderer.material.color;
			planeColor.r = 0.5f;
			GameObject.Find("Plane").renderer.material.color = planeColor;
		}
	}
	
	/// <summary>
	/// Called at the top of every OnGUI pass, so the best score, the score, the clock and both
	/// popup lists appear in every status.
	/// </summary>
	private void displayRightScoreUpdate()
	{
		displayScoreBest();
		displayScoreCurrent();
		displayTimeCurrent(new Vector2(0.851f,0.824f));
		manageScoreBouns();
		manageTimeBouns();
	}
	
	private void displayScoreBest()
	{
		Color oldColor = GUI.color;
		Color newColor;
		Texture2D showTexture;
		Vector2 showPosition;
		Vector2 guiSize;
		Vector2 labelScale = new Vector2(1.2f,1.2f);
		
		newColor = oldColor;
		newColor.a = guiAlpha;
		GUI.color = newColor;
		
		showTexture = Resources.Load("Textures/Text/" + Language.currentLanguage() + "/best") as Texture2D;
		guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
		guiSize.Scale(labelScale);
		showPosition = Tools.guiReposition(new Vector2(0.817f,0.0365f));
		// The label's rect starts a full width to the left, so the label ends at x 0.817, just
		// before the digits; the last digit sits at 0.82 + 0.017 × 9 = 0.973.
		GUI.DrawTexture(new Rect(showPosition.x - guiSize.x,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
		
		string numberString = string.Format("{0:#,#,#;#,#;0}",scoreBest);
		for(int i = numberString.Length - 1, column = 9; i >= 0; i--, column--)
		{
			showPosition = Tools.guiReposition(new Vector2(0.82f + 0.017f * column,0.04f));
			showTexture = Tools.numberTexture(numberString[i],Tools.textColor.blue);
			guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
			GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
		}
	}
	
	private void displayScoreCurrent()
	{
		Color oldColor = GUI.color;
		Color newColor;
		Texture2D showTexture;
		Vector2 showPosition;
		Vector2 guiSize;
		Vector2 labelScale = new Vector2(1.2f,1.2f);
		
		newColor = oldColor;
		newColor.a = guiAlpha;
		GUI.color = newColor;
		
		showTexture = Resources.Load("Textures/Text/" + Language.currentLanguage() + "/score") as Texture2D;
		guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
		guiSize.Scale(labelScale);
		showPosition = Tools.guiReposition(new Vector2(0.817f,0.09f));
		GUI.DrawTexture(new Rect(showPosition.x - guiSize.x,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
		
		string numberString = string.Format("{0:#,#,#;#,#;0}",currentRecords.score);
		for(int i = numberString.Length - 1, column = 9; i >= 0; i--, column--)
		{
			showPosition = Tools.guiReposition(new Vector2(0.82f + 0.017f * column,0.09f));
			showTexture = Tools.numberTexture(numberString[i],Tools.textColor.blue);
			guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
			GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
		}
	}
	
	private void displayTimeCurrent(Vector2 position)
	{
		Color oldColor = GUI.color;
		Color newColor;
		Texture2D showTexture;
		Vector2 showPosition;
		Vector2 guiSize;
		Vector2 decimalScale = new Vector2(0.75f,0.75f);
		
		newColor = oldColor;
		newColor.a = guiAlpha;
		GUI.color = newColor;
		
		string numberString = string.Format("{0:0.00}",timeCurrent);
		// The clock turns red at 10 seconds or less, matching the warning in timerAction.
		Tools.textColor numberColor = timeCurrent > 10f ? Tools.textColor.blue : Tools.textColor.red;
		for(int i = numberString.Length - 1, column = 9; i >= 0; i--, column--)
		{
			showTexture = Tools.numberTexture(numberString[i],numberColor);
			guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
			// The last three characters, the point and two decimals, are drawn smaller and
			// slightly higher. For example, 95.5 formats as "95.50": '0', '5', '.' are scaled by
			// 0.75 at y 0.13, and '5', '9' are full size at y 0.14.
			if(numberString.Length - i <= 3)
			{
				//decimal part smaller
				guiSize.Scale(decimalScale);
				showPosition = Tools.guiReposition(new Vector2(0.82f + 0.017f * column,0.13f));
			}
			else
			{
				showPosition = Tools.guiReposition(new Vector2(0.82f + 0.017f * column,0.14f));
			}
			GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
		}
	}
	
	/// <summary>
	/// Pairs the amount with Time.timeSinceLevelLoad. The lock is needed because manageScoreBouns
	/// edits the same list during OnGUI.
	/// </summary>
	private void addDisplayScoreBonus(int inadded)
	{
		lock(lockObject)
		{
			IList bonus = new ArrayList();
			bonus.Add(inadded);
			bonus.Add(Time.timeSinceLevelLoad);
			scoreAddListGui.Add(bonus);
		}
	}
	
	private void manageScoreBouns()
	{
		Tools.textColor numberColor = Tools.textColor.blue;
		IList bonusList = scoreAddListGui;
		Color oldColor = GUI.color;
		Color newColor;
		Texture2D showTexture;
		Vector2 showPosition;
		Vector2 guiSize;
		float currentTime = Time.timeSinceLevelLoad;
		float passedTime;
		string numberString;
		
		lock(lockObject)
		{
			// Walks backwards so RemoveAt does not skip the next entry. Alpha is 1 - passed / 3,
			// so a popup fades out by 3 seconds and is removed after 5. The newest entry, last in
			// the list, takes the top row at y 0.19, and each older one sits 0.0455 lower.
			for(int i = bonusList.Count - 1; i >= 0; i--)
			{
				IList bonus = bonusList[i] as IList;
				passedTime = currentTime - (float)bonus[1];
				if(passedTime > 5f)
				{
					bonusList.RemoveAt(i);
				}
				else
				{
					// The + prefix marks a gain, so 2400 becomes "+2,400".
					numberString = string.Format("{0:+#,#,#;+#,#;0}",bonus[0]);
					newColor = oldColor;
					newColor.a = 1f - passedTime / 3f;
					GUI.color = newColor;
					
					for(int j = numberString.Length - 1, column = 9; j >= 0; j--, column--)
					{
						showPosition = Tools.guiReposition(new Vector2(0.82f + 0.017f * column,0.19f + 0.0455f * (bonusList.Count - 1 - i)));
						showTexture = Tools.numberTexture(numberString[j],numberColor);
						guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
						GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
					}
				}
			}
		}
	}
	
	private void addDisplayTimeBonus(float inadded)
	{
		lock(lockObject)
		{
			IList bonus = new ArrayList();
			bonus.Add(inadded);
			bonus.Add(Time.timeSinceLevelLoad);
			timeAddListGui.Add(bonus);
		}
	}
	
	private void manageTimeBouns()
	{
		Tools.textColor numberColor = Tools.textColor.blue;
		IList bonusList = timeAddListGui;
		Color oldColor = GUI.color;
		Color newColor;
		Texture2D showTexture;
		Vector2 showPosition;
		Vector2 guiSize;
		Vector2 numberScale = new Vector2(1.7f,1.7f);
		Vector2 decimalScale = new Vector2(0.75f,0.75f);
		float currentTime = Time.timeSinceLevelLoad;
		float passedTime;
		string numberString;
		
		lock(lockObject)
		{
			for(int i = bonusList.Count - 1; i >= 0; i--)
			{
				IList bonus = bonusList[i] as IList;
				passedTime = currentTime - (float)bonus[1];
				if(passedTime > 5f)
				{
					bonusList.RemoveAt(i);
				}
				else
				{
					// Prints a sign and two decimals, so 30 becomes "+30.00". The last three
					// characters get 0.75 of the 1.7 scale (1.275 overall) and sit 0.01 higher.
					numberString = string.Format("{0:+0.00;-0.00;0.00;}",bonus[0]);
					newColor = oldColor;
					newColor.a = 1f - passedTime / 3f;
					GUI.color = newColor;
					
					for(int j = numberString.Length - 1, column = 9; j >= 0; j--, column--)
					{
						showTexture = Tools.numberTexture(numberString[j],numberColor);
						guiSize = Tools.guiResize(new Vector2(showTexture.width,showTexture.height));
						if(numberString.Length - j <= 3)
						{
							guiSize.Scale(decimalScale);
							showPosition = Tools.guiReposition(new Vector2(0.35f + 0.023f * column,0.5f + 0.045f * (bonusList.Count - 1 - i) - 0.01f));
						}
						else
						{
							showPosition = Tools.guiReposition(new Vector2(0.35f + 0.023f * column,0.5f + 0.045f * (bonusList.Count - 1 - i)));
						}
						guiSize.Scale(numberScale);
						GUI.DrawTexture(new Rect(showPosition.x - guiSize.x/2,showPosition.y - guiSize.y/2,guiSize.x,guiSize.y),showTexture);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Adds the score for one destroyed cpu, then any transform bonus, each scaled by the level
	/// multiplier. Nonzero amounts go to the popup list, and the Records counters are updated.
	/// userType is read before userHitCpu replaces the user, so bonuses follow the type the user
	/// had when it hit.
	/// </summary>
	private void scoreTimeProcess(Comparasion incompare, bool isTransform, string cpuType)
	{
		//level multiplier
		float multiplier = 1f;
		switch(elementManager.currentLevel())
		{
			// Levels 1 to 3 give 1.5, 2 and 2.5; any other level keeps 1.
			case 1:
				multiplier = 1.5f;
				break;
			case 2:
				multiplier = 2f;
				break;
			case 3:
				multiplier = 2.5f;
				break;
		}
		
		string userType = elementManager.typeOfUser();
		int scoreAdd = 0;
		
		switch(incompare)
		{
			case Comparasion.Empty:
				// A special-mode hit is also logged as invincibleScore, already multiplied. At
				// level 2 it adds round(2 × 30000) = 60000 there, and the same amount to score.
				scoreAdd += 30000;
				currentRecords.invincibleScore += (int)Math.Round(multiplier * scoreAdd);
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
			case Comparasion.MoreOne:
				// The base doubles with each user type, from 800 for "coner 3" to 12800 for "coner
				// 7". For example, a "coner 4" user at level 1 gets round(1.5 × 1600) = 2400.
				if(userType.Equals("coner 3"))
				{
					scoreAdd += 800;
				}
				else if(userType.Equals("coner 4"))
				{
					scoreAdd += 1600;
				}
				else if(userType.Equals("coner 5"))
				{
					scoreAdd += 3200;
				}
				else if(userType.Equals("coner 6"))
				{
					scoreAdd += 6400;
				}
				else if(userType.Equals("coner 7"))
				{
					scoreAdd += 12800;
				}
				break;
		}
		
		scoreAdd = (int)Math.Round(multiplier * scoreAdd);
		if(scoreAdd != 0)
		{
			addDisplayScoreBonus(scoreAdd);
		}
		currentRecords.score += scoreAdd;
		
		//transform bonus
		if(isTransform)
		{
			scoreAdd = 0;
			// Transform bonuses are 1.5 times the matching MoreOne base; a "coner 5" user
			// transforming at level 3 earns round(2.5 × 4800) = 12000.
			if(userType.Equals("coner 3"))
			{
				scoreAdd += 1200;
				currentRecords.transformTS++;
			}
			else if(userType.Equals("coner 4"))
			{
				scoreAdd += 2400;
				currentRecords.transformSP++;
			}
			else if(userType.Equals("coner 5"))
			{
				scoreAdd += 4800;
				currentRecords.transformPH++;
			}
			else if(userType.Equals("coner 6"))
			{
				scoreAdd += 9600;
			}
			else if(userType.Equals("coner 7"))
			{
				scoreAdd += 19200;
			}
			
			scoreAdd = (int)Math.Round(multiplier * scoreAdd);
			if(scoreAdd != 0)
			{
				addDisplayScoreBonus(scoreAdd);
			}
			currentRecords.score += scoreAdd;
		}
		
		// scoreBest tracks the running score for display only; nothing here writes it to
		// PlayerPrefs.
		if(currentRecords.score > scoreBest)
		{
			scoreBest = currentRecords.score;
		}
		
		//records
		currentRecords.crashedPattern++;
		if(userType.Equals("coner 8"))
		{
			currentRecords.invincibleCrashed++;
		}
		// firstCrashTime is set once, measured from Timer.Start. That timer exists only from the
		// start of Playing, and the cast would throw if it were missing.
		if(currentRecords.firstCrashTime == 0f)
		{
			currentRecords.firstCrashTime = Time.timeSinceLevelLoad - (float)timers[Timer.Start];
		}
		if(incompare == Comparasion.Same)
		{
			currentRecords.crashSelf++;
		}
		
		if(cpuType == "coner 0")
		{
			currentRecords.crashCircle++;
		}
		else if(cpuType == "coner 3")
		{
			currentRecords.crashTrangle++;
		}
		else if(cpuType == "coner 4")
		{
			currentRecords.crashSquare++;
		}
		else if(cpuType == "coner 5")
		{
			currentRecords.crashPentagon++;
		}
		else if(cpuType == "coner 6")
		{
			currentRecords.crashHexagon++;
		}
		else if(cpuType == "coner 7")
		{
			currentRecords.crashHeptagon++;
		}
	}
	
	/// <summary>
	/// Ping-pongs the plane's red channel between 0.5 and 1, storing the current direction in
	/// timers as a boxed int. The step is deltaTime / 0.45, so one sweep of 0.5 takes 0.225 s. For
	/// example, red 0.98 with deltaTime 0.02 gives 1.024, which clamps to 1 and turns the direction
	/// to -1.
	/// </summary>
	private void backgroundColorSwap()
	{
		if(timers[Timer.BGcolor] == null)
		{
			timers.Add(Timer.BGcolor,1);
		}
		
		int direction = (int)timers[Timer.BGcolor];
		// A stored 0 would stall the sweep, so it is treated as moving up.
		if(direction == 0)
		{
			direction = 1;
		}
		
		float step = Time.deltaTime * 1f / 0.45f;
		GameObject plane = GameObject.Find("Plane");
		Material planeMaterial = plane.renderer.material;
		Color planeColor = planeMaterial.color;
		float red = planeColor.r + step * direction;
		if(red < 0.5)
		{
			planeColor.r = 0.5f;
			direction = 1;
		}
		else if(red > 1f)
		{
			planeColor.r = 1f;
			direction = -1;
		}
		else
		{
			planeColor.r = red;
		}
		plane.renderer.material.color = planeColor;
		timers[Timer.BGcolor] = direction;
	}
}
