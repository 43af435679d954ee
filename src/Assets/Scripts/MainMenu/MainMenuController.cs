/*
 * Runs the main menu scene. Awake loads records, pushes the side boundary objects to the screen
 * edges, builds a MainMenuElementManager over seven container arrays and starts the background
 * music. Each frame, Update keeps a crowd of computer-driven elements topped up, sometimes
 * explodes one at random, and then moves them all. OnGUI draws whichever screen currentStatus
 * names, and every screen follows the same fade protocol: a button sets guiShow to false and picks
 * nextStatus (or a pending page or mode), OnGUI lowers guiAlpha over guiFadeTime seconds, and when
 * it reaches zero the screen method commits the pending value and sets guiShow to true so the new
 * screen fades in. Sound, language, first-game and record values are kept in PlayerPrefs, and the
 * game itself starts when the tutorial screen loads a scene chosen by gameMode.
 */
using UnityEngine;
using PlayerPrefs = PlayerPrefs2;
using System.Collections;
using System.Collections.Generic;

public class MainMenuController : MonoBehaviour {
	public bool disableAccelerometer = false;

	/// <summary>
	/// Triggers are matched with StartsWith, so any tag that begins with this text counts as land.
	/// </summary>
	private const string tagLand = "Land";
	private const string tagColumn = "Type";
	private const string tagTextScore = "TextScore";
	
	private const float kb_movex = 0.2f;
	private const float kb_movez = 0.2f;
	
	public GUISkin mainMenuGUIskin;

	/// <summary>
	/// These arrays are set in the inspector and passed to MainMenuElementManager in Awake as one
	/// jagged array, in the order cons0, cons3, cons4, cons5, cons6, cons7, cons8.
	/// </summary>
	public GameObject[] cons0;
	public GameObject[] cons3;
	public GameObject[] cons4;
	public GameObject[] cons5;
	public GameObject[] cons6;
	public GameObject[] cons7;
	public GameObject[] cons8;
	
	private int scoreBest;
	private int scoreCurrent;
	private float timeCurrent;

	/// <summary>
	/// Shared by triggerEnter, triggerExit and cpuMovement around their element-manager work; it is
	/// created in Awake, so none of them may run before Awake has finished.
	/// </summary>
	private object lockObject;
	private AudioSource audioPlayer;
	private MainMenuElementManager elementManager;
	/// <summary>
	/// Target population, counted as the element total minus one. Update adds an element while that
	/// figure is below 20, and allows random removals once it is above 15. So the crowd hovers
	/// between about 16 and 20.
	/// </summary>
	private int cpuNum = 20;
	
	/// <summary>
	/// The screens OnGUI switches on. Language_Start is the first screen; it leads to Title and is
	/// passed over when a language is already saved, while Language is reached from Option and
	/// leads back there.
	/// </summary>
	public enum Status{Title, MainMenu, Tutorial_Game, Tutorial_Help, RecordMenu, LoaclRecord, FullRecord, PlayGameMode, TutorialGameMode, Option, Language, Language_Start}
	/// <summary>
	/// guiTutorial casts this to int when it builds a texture path, so Pattern, Color and Escape
	/// become the folder names 0, 1 and 2.
	/// </summary>
	public enum GameMode{Pattern, Color, Escape}
	
	/// <summary>
	/// Nine language codes. Their order sets each one's place in the picker grid, and a list of
	/// exactly one makes guiLanguage apply it without asking and puts a sound toggle on the main
	/// menu in place of the option button.
	/// </summary>
	private string[] allLanguage = {Language.LANG_EN, Language.LANG_FR, Language.LANG_IT, Language.LANG_GE, Language.LANG_SP,
								Language.LANG_TC, Language.LANG_SC, Language.LANG_JA, Language.LANG_KO}; 
	
	
	//Transition
	private Status currentStatus;
	/// <summary>
	/// The screen to show once the running fade-out reaches zero; buttons set it together with
	/// guiShow = false.
	/// </summary>
	private Status nextStatus;
	/// <summary>
	/// The direction of the shared fade: true lets OnGUI raise guiAlpha toward 1, false lowers it
	/// toward 0.
	/// </summary>
	private bool guiShow;
	/// <summary>
	/// The direction of the pulsing touch prompt on the title screen, flipped whenever
	/// guiShineAlpha passes above 1 or below 0.
	/// </summary>
	private bool guiShineShow;
	/// <summary>
	/// Set on every Title frame. The first frame of a menu screen drawn after the title shows one
	/// black cover at 1 - guiAlpha and clears this flag.
	/// </summary>
	private bool guiInGame;
	/// <summary>
	/// The seconds a full fade takes. Each OnGUI call moves guiAlpha by guiDeltaTime / 1.5, so with
	/// a delta of 0.03 a step is 0.02 and a full fade takes 50 calls.
	/// </summary>
	private const float guiFadeTime = 1.5f;
	/// <summary>
	/// Kept in 0..1 by clamping in OnGUI. That clamping lets each screen test for exactly 0 and 1
	/// to tell when a fade has ended.
	/// </summary>
	private float guiAlpha;
	private float guiShineAlpha;
	/// <summary>
	/// Square button edge as a share of screen height: 3/17 of it, so 1080 pixels give about 190.6.
	/// </summary>
	private float buttonSize;
	//Tutorial
	private GameMode gameMode;
	/// <summary>
	/// The mode picked on the local record screen, copied into gameMode only when the fade-out
	/// ends, so the old mode's scores stay on screen while they fade.
	/// </summary>
	private GameMode gameModeNext;
	/// <summary>
	/// The tutorial page shown, starting at 1. tutorialPageNext holds the page to show after the
	/// fade, and its value 2 is also used by the skip button to mean "leave the tutorial"; with
	/// tutorialTotalPage at 1, that value is never a real page.
	/// </summary>
	private int tutorialPage;
	private int tutorialPageNext;
	/// <summary>
	/// With a single page, guiTutorial shows neither the left nor the right arrow.
	/// </summary>
	private const int tutorialTotalPage = 1;
	//Record
	private int recordPage;
	private int recordPageNext;

	void OnApplicationQuit() {
		
	}
	
	// Use this for initialization
	void Awake () {
		// Called before anything else here, including the sound flag read by audioControl at the
		// end of Awake.
		Records.loadGameRecord();
		UIViewCaller.addViewController("ViewController");
		
		// Unity counts this in seconds, so the screen may dim after 20 seconds without input.
		Screen.sleepTimeout = 20f;
		// Only one touch is reported, so the title's touchCount test fires on a single finger.
		Input.multiTouchEnabled = false;
		
		// This one AudioSource plays both the button clicks and the background music. The camera
		// object must exist with this exact name, or this line throws.
		audioPlayer = GameObject.Find("Main Camera").GetComponent(typeof(AudioSource)) as AudioSource;
		lockObject = new object();
		
		//Adjust LandX
		{
			// Each LandX object keeps its y and z but moves to 10 units past the visible edge on
			// its own side; with a monitor width of 100, an object at x 3 goes to 60 and one at x
			// -3 goes to -60.
			GameObject[] landS = GameObject.FindGameObjectsWithTag("LandX");
			foreach(GameObject landTemp in landS) {
				Vector2 monitorSize = Tools.monitorSize();
				Vector3 position = landTemp.transform.position;
				if(position.x > 0) {
					position = new Vector3(monitorSize.x / 2 + 10, position.y, position.z);
				} else {
					position = new Vector3(- monitorSize.x / 2 - 10, position.y, position.z);
				}
				landTemp.transform.position = position;
			}
		}
		
		// The first screen is the language picker. It fades in from zero because guiAlpha starts
		// at 0 and guiShow is true.
		currentStatus = Status.Language_Start;
		guiAlpha = 0;
		guiShineAlpha = 0;
		guiShow = true;
		buttonSize = Tools.screenSize().y / 17 * 3;
		/* init elements Container */ {
			// Each array's place in this list is its index inside the element manager.
			GameObject[][] cons = {cons0, cons3, cons4, cons5, cons6, cons7, cons8};
			elementManager = new MainMenuElementManager(cons);
		}
		/* Move Coner 7 out */ {
			// Adds a "coner 7" element and takes it straight back out. Its GameObject is fetched
			// by index before removeElementWithIndex runs, while that index still points to it.
			int tempIndex = elementManager.addUserWithType("coner 7");
			DestroyObject(elementManager.elementAtIndex(tempIndex).gameObject);
			elementManager.removeElementWithIndex(tempIndex);
		}
		
		GameObject titleIcon = GameObject.Find("sMainMenu_icon");
		// One random palette color is picked per scene load. Every child of the icon needs at
		// least two materials: the first gets this color and the second white.
		Color titleColor = Tools.colors()[Tools.random(Tools.colors().Length)];
		if(titleIcon != null) {
			foreach(Transform child in titleIcon.transform) {
				child.gameObject.renderer.materials[0].color = titleColor;
				child.gameObject.renderer.materials[1].color = Color.white;
			}
		}
		
		// Starts or silences the music according to the saved Sound flag.
		audioControl();
		PlayerPrefs.SetInt(Records.AdsShow, 1);
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate() {
		// Inside FixedUpdate, Unity's Time.deltaTime returns the fixed step, so the total time
		// grows by that step on every physics tick.
		Records.saveInGameTime(Time.deltaTime);
	}
	
	// Update is called once per frame
	void Update () {
		//if cpu is not enough
		if(elementManager.allElements().Count - 1 < cpuNum) {
			elementManager.addCpuElement();
		}

		// Above 15, each frame has a one-in-ten chance to pick any index in the whole list. The
		// element explodes with animation only if removeElement reports that it was removed, so
		// nothing is exploded twice.
		if(elementManager.allElements().Count - 1 > cpuNum - 5) {
			int  killSet = Tools.random(10);
			if(killSet == 0) {
				int crashIndex = Tools.random(elementManager.allElements().Count);
				GameObject crashElement = elementManager.elementAtIndex(crashIndex);
				if(elementManager.removeElement(crashElement)) {
					destroyElementWithAnimation(crashElement, true);
				}
			}
		}
		
		// Runs after the add and remove steps, so it moves this frame's final set of elements.
		cpuMovement();
		
	}
	
	//gui
	void OnGUI() {
		// OnGUI can run several times per frame, one per GUI event, so each call steps the fade by
		// Tools.guiDeltaTime rather than by a fixed amount per frame.
		if(guiShow) {
			guiAlpha += 1 / guiFadeTime * Tools.guiDeltaTime();
			if(guiAlpha > 1) {
				guiAlpha = 1;
			}
		} else {
			guiAlpha -= 1 / guiFadeTime * Tools.guiDeltaTime();
			if(guiAlpha < 0) {
				guiAlpha = 0;
			}
		}
		// Both tutorial states share guiTutorial, which reads currentStatus to tell the help path
		// from the game path; both language states share guiLanguage in the same way.
		switch(currentStatus) {
			case Status.Title:
				guiTitle();
				break;
			case Status.MainMenu:
				guiMainMenu();
				break;
			case Status.Tutorial_Help:
				guiTutorial();
				break;
			case Status.Tutorial_Game:
				guiTutorial();
				break;
			case Status.RecordMenu:
				guiRecordMenu();
				break;
			case Status.LoaclRecord:
				guiLocalRecord();
				break;
			case Status.FullRecord:
				guiFullRecord();
				break;
			case Status.PlayGameMode:
				guiPlayGameMode();
				break;
			case Status.TutorialGameMode:
				guiTutorialGameMode();
				break;
			case Status.Language:
			case Status.Language_Start:
				guiLanguage();
				break;
			case Status.Option:
				guiOption();
				break;
		}
	}
	
	/// <summary>
	/// All menu buttons go through here. The click sound plays only on the call where GUI.Button
	/// reports a press.
	/// </summary>
	private bool guiButton(Rect inRect, string instring, GUIStyle inguistyle) {
		bool result = GUI.Button(inRect, instring, inguistyle);
		if(result) {
			audioPlayer.PlayOneShot(Sounds.button());
		}
		return result;
	}
	
	private void guiLanguage() {		
		// A build with one language applies it and moves to Title without waiting for a tap.
		if(allLanguage.Length == 1) {
			Language.changeLanguage(allLanguage[0]);
			guiShow = false;
			nextStatus = Status.Title;
		} else if(PlayerPrefs.HasKey(Language.KEY_LANGUAGE) && currentStatus == Status.Language_Start) {
			guiShow = false;
			nextStatus = Status.Title;
		}
		
		
		// The 30% black dim uses the original color and not guiAlpha, so it stays steady while the
		// buttons fade over it.
		Color oriColor = GUI.color;
		Color tempColor = oriColor;
		tempColor.a = 0.3f;
		GUI.color = tempColor;
		Texture2D blackTexture = ((Texture2D)Resources.Load("Textures/black"));
		Vector2 blackSize = Tools.screenSize();
		Vector2 blackPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
		GUI.DrawTexture(new Rect(blackPosition.x - blackSize.x / 2, blackPosition.y - blackSize.y / 2, blackSize.x, blackSize.y), blackTexture);
		
		tempColor = oriColor;
		tempColor.a = guiAlpha;
		GUI.color = tempColor;
		
		// Language buttons are twice buttonSize wide and 0.36 of that high; a buttonSize of 190
		// gives 380 by 136.8.
		float width = buttonSize * 2;
		float height = width * 0.36f;
		float sx = 0.25f;
		// These work out to beginX 0.25 and beginY 0.35, so three steps of 0.25 and 0.15 center
		// the grid.
		float beginX = 0.5f - 2 * sx / 2;
		float sy = 0.15f;
		float beginY = 0.5f - 2 * sy / 2;
		float tempY;
		float tempX;
		
		int l = 0;
		int y = 0;
		Vector2 position;
		Rect languageRect;
		GUIStyle languageStyle;
		// Builds a 3 by 3 grid of buttons, filled column by column. l / 3 is integer division and
		// gives the column (0, 1, 2), so x is 0.25, 0.5 or 0.75. y cycles 0, 1, 2, so the rows sit
		// at 0.35, 0.5 and 0.65. For example, the fifth language (l = 4) lands at column 1, row 1,
		// the center.
		while(l < allLanguage.Length) {
			tempY = l / 3;
			
			tempX = beginX + sx * tempY; 
			tempY = beginY + sy * y;
			position = Tools.guiReposition(new Vector2(tempX, tempY));
			languageRect = new Rect(position.x - width / 2, position.y - height / 2, width, height);
			languageStyle = mainMenuGUIskin.GetStyle("language_" + allLanguage[l]);
			// The chosen language is applied at once and the picker fades out. Where it goes next
			// depends on whether it was opened at startup or from Option.
			if(guiButton(languageRect, string.Empty, languageStyle)) {
				Language.changeLanguage(allLanguage[l]);
				guiShow = false;
				if(currentStatus == Status.Language_Start) {
					nextStatus = Status.Title;
				} else {
					nextStatus = Status.Option;
				}
			}

			// Setting -1 here, followed by the y++ below, wraps the row back to 0 after every
			// third button.
			if(y == 2) {
				y = -1;
			}
			l++;
			y++;
		}
		
		// The back button exists only in the picker opened from Option; at startup a language must
		// be chosen.
		if(currentStatus == Status.Language) {
			position = Tools.guiReposition(new Vector2(0.92f, 0.9f));
			languageRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
			languageStyle = mainMenuGUIskin.GetStyle("option");
			if(guiButton(languageRect, string.Empty, languageStyle)) {
				guiShow = false;
				nextStatus = Status.Option;
			}
		}
		
		//guiTransition
		if(guiShow && guiAlpha > 0f && guiAlpha < 1f) {
			
		} else if(guiShow && guiAlpha == 1f) {
			
		} else if(!guiShow && guiAlpha > 0f) {
			
		} else if(!guiShow && guiAlpha == 0f) {
			// Only the finished fade-out does anything. The pending screen becomes current and
			// guiShow turns true so it fades in, while the empty branches above leave the fade
			// running.
			currentStatus = nextStatus;
			guiShow = true;
		}
		
		// When heading to the title, the screen darkens as guiAlpha falls, so the title starts
		// from black.
		if(nextStatus == Status.Title) {
			tempColor = oriColor;
			tempColor.a = 1 - guiAlpha;
			GUI.color = tempColor;
			blackTexture = ((Texture2D)Resources.Load("Textures/black"));
			blackSize = Tools.screenSize();
			blackPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
			GUI.DrawTexture(new Rect(blackPosition.x - blackSize.x / 2, blackPosition.y - blackSize.y / 2, blackSize.x, blackSize.y), blackTexture);
			guiInGame = false;
		}
	}
	
	private void guiTitle() {
		// Set on every title frame, so whichever menu screen follows knows it was entered from the
		// title.
		guiInGame = true;
		
		Color oriColor = GUI.color;
		Color tempColor;
		Texture2D tempTexture;
		Vector2 tempSize;
		Vector2 tempPosition;
		
		// In Japanese and Korean the logo pair moves left by 0.11 or 0.16 of the screen width.
		float titleOffsetX = 0;
		if(Language.currentLanguage().Equals(Language.LANG_JA)) {
			titleOffsetX = - 0.11f;
		} else if(Language.currentLanguage().Equals(Language.LANG_KO)) {
			titleOffsetX = - 0.16f;
		}
		
		//detect keypress or mouse click
		if(Input.touchCount > 0 || Input.GetMouseButtonDown(0)) {
			// The nextStatus check makes the click sound and the fade start only once, even if the
			// touch lasts through the fade.
			if(nextStatus != Status.MainMenu) {
				nextStatus = Status.MainMenu;
				guiShow = false;
				audioPlayer.PlayOneShot(Sounds.button());
			}
		}
		
		//Logo part 1
		tempColor = oriColor;
		tempColor.a = guiAlpha;
		GUI.color = tempColor;
		tempTexture = (Texture2D)Resources.Load("Textures/Text/" + Language.currentLanguage() + "/logo_part1");
		tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
		tempPosition = Tools.guiReposition(new Vector2(0.48f + titleOffsetX, 0.4f));
		// Part one's rect starts one width to the left of x 0.48, so its right edge sits at that
		// point. Part two, below, starts at x 0.522, leaving a small gap between them.
		GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		
		//Logo part2
		tempColor = oriColor;
		tempColor.a = guiAlpha;
		GUI.color = tempColor;
		tempTexture = (Texture2D)Resources.Load("Textures/Text/" + Language.currentLanguage() + "/logo_part2");
		tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
		tempPosition = Tools.guiReposition(new Vector2(0.522f + titleOffsetX, 0.397f));
		GUI.DrawTexture(new Rect(tempPosition.x, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		
		//transition
		if(guiShow && guiAlpha > 0f && guiAlpha < 1f) {
			// While fading in, the shine is reset to 0 and the 3D icon is placed next to the logo.
			// The GUI point is turned into a -1..1 range with y flipped, then scaled to the
			// monitor: in English, x becomes 0 and y becomes 0.18, so the icon sits at z = monitor
			// height / 3 × 0.09.
			guiShineAlpha = 0f;
			guiShineShow = true;
			tempPosition = new Vector2(0.5f + titleOffsetX,0.41f);
			tempPosition.x = tempPosition.x * 2 - 1;
			tempPosition.y = (1 - tempPosition.y ) * 2 - 1;
			GameObject titleIcon = GameObject.Find("sMainMenu_icon");
			Vector3 basePosition = titleIcon.transform.position;
			Vector2 monitorSize = Tools.monitorSize();
			titleIcon.transform.position = new Vector3(monitorSize.x / 3 * tempPosition.x / 2, basePosition.y, monitorSize.y / 3 * tempPosition.y / 2);
		} else if(guiShow && guiAlpha == 1f) {
			// Once fully shown, the prompt's alpha climbs past 1 and then falls below 0, flipping
			// guiShineShow each time, which gives a pulse of about 3 seconds.
			if(guiShineShow) {
				guiShineAlpha += 1 / guiFadeTime * Tools.guiDeltaTime();
				if(guiShineAlpha > 1) {
					guiShineShow = false;
				}
			} else {
				guiShineAlpha -= 1 / guiFadeTime * Tools.guiDeltaTime();
				if(guiShineAlpha < 0) {
					guiShineShow = true;
				}
			}
			tempColor = oriColor;
			tempColor.a = guiShineAlpha;
			GUI.color = tempColor;
			tempTexture = (Texture2D)Resources.Load("Textures/Text/" + Language.currentLanguage() + "/TouchTheScreen");
			tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
			tempPosition = Tools.guiReposition(new Vector2(0.5f,0.65f));
			GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x / 2, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		} else if(!guiShow && guiAlpha > 0f) {
			// While fading out, a different prompt texture is drawn. GUI.color still holds the
			// guiAlpha value set for the logo, so it fades together with the logo.
			tempTexture = (Texture2D)Resources.Load("Textures/Text/" + Language.currentLanguage() + "/TouchTheScreen_90");
			tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
			tempPosition = Tools.guiReposition(new Vector2(0.5f,0.65f));
			GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x / 2, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		} else if(!guiShow && guiAlpha == 0f) {
			//moveout
			GameObject titleIcon = GameObject.Find("sMainMenu_icon");
			Vector3 basePosition = titleIcon.transform.position;
			// The icon is parked far outside the view at x and z 1000. Main menu is then committed
			// directly, not through nextStatus, although both hold the same value here.
			titleIcon.transform.position = new Vector3(1000, basePosition.y, 1000);
			
			currentStatus = Status.MainMenu;
			guiShow = true;
		}
		
		// A black cover at 1 - guiAlpha on every title frame means the title fades in from black
		// and fades back to black when it leaves.
		tempColor = oriColor;
		tempColor.a = 1 - guiAlpha;
		GUI.color = tempColor;
		tempTexture = ((Texture2D)Resources.Load("Textures/black"));
		tempSize = Tools.screenSize();
		tempPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
		GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x / 2, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
	}
	
	private void guiMainMenu() {
		Color oriColor = GUI.color;
		Color tempColor = oriColor;
		tempColor.a = 0.3f;
		GUI.color = tempColor;
		Texture2D blackTexture = ((Texture2D)Resources.Load("Textures/black"));
		Vector2 blackSize = Tools.screenSize();
		Vector2 blackPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
		GUI.DrawTexture(new Rect(blackPosition.x - blackSize.x / 2, blackPosition.y - blackSize.y / 2, blackSize.x, blackSize.y), blackTexture);

		tempColor = oriColor;
		tempColor.a = guiAlpha;
		GUI.color = tempColor;
		Vector2 position;
		Rect playRect;
		GUIStyle playStyle;
		
		//Play
		position = Tools.guiReposition(new Vector2(0.5f,0.5f));
		playRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
		playStyle = mainMenuGUIskin.GetStyle("play");
		if(guiButton(playRect, string.Empty, playStyle)) {
			guiShow = false;
			nextStatus = Status.PlayGameMode;
		}
		
		//Sound
		position = Tools.guiReposition(new Vector2(0.28f,0.48f));
		playRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
		// A build with one language has no picker to reach, so this slot toggles sound instead of
		// opening Option.
		if(allLanguage.Length == 1) {
			if(PlayerPrefs.GetInt(Records.Sound) == 1) {
				playStyle = mainMenuGUIskin.GetStyle("sound_on");
			} else {
				playStyle = mainMenuGUIskin.GetStyle("sound_off");
			}
		
			if(guiButton(playRect, string.Empty, playStyle)) {
				int soundFlag = PlayerPrefs.GetInt(Records.Sound);
				// Any stored value other than 0 becomes 0, and 0 becomes 1. Save writes it at
				// once, and audioControl applies it before the next frame.
				PlayerPrefs.SetInt(Records.Sound, soundFlag == 0 ? 1 : 0);
				PlayerPrefs.Save();
				audioControl();
			}
		} else {
			playStyle = mainMenuGUIskin.GetStyle("option");
			if(guiButton(playRect, string.Empty, playStyle)) {
				guiShow = false;
				nextStatus = Status.Option;
			}
		}
		
		//Record
		position = Tools.guiReposition(new Vector2(0.72f,0.52f));
		playRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
		playStyle = mainMenuGUIskin.GetStyle("score_UI");
		
		if(guiButton(playRect, string.Empty, playStyle)) {
			guiShow = false;
			nextStatus = Status.RecordMenu;
		}
		
		
		//More
		position = Tools.guiReposition(new Vector2(0.51f,0.22f));
		playRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
		playStyle = mainMenuGUIskin.GetStyle("moregame");
		if(guiButton(playRect, string.Empty, playStyle)) {
			// Opens an external page in the browser; the screen stays the same and no fade starts.
			Application.OpenURL("http://studio.example/category/games");
		}
		
		//tutorial
		position = Tools.guiReposition(new Vector2(0.49f, 0.78f));
		playRect = new Rect(position.x - buttonSize/2, position.y - buttonSize/2, buttonSize, buttonSize);
		playStyle = mainMenuGUIskin.GetStyle("help");
		if(guiButton(playRect, string.Empty, playStyle)) {
			// The page is reset before the mode picker, so a later help visit always opens on page
			// 1.
			tutorialPage = 1;
			guiShow = false;
			nextStatus = Status.TutorialGameMode;
		}
		
		//guiTransition
		if(guiShow && guiAlpha > 0f && guiAlpha < 1f) {
			
		} else if(guiShow && guiAlpha == 1f) {
			
		} else if(!guiShow && guiAlpha > 0f) {
			
		} else if(!guiShow && guiAlpha == 0f) {
			currentStatus = nextStatus;
			guiShow = true;
		}
		// Draws a black cover at 1 - guiAlpha while guiInGame is set or the pending screen is
		// Tutorial_Game. Clearing guiInGame makes the cover left over from the title last only
		// this one frame.
		if(guiInGame || nextStatus == Status.Tutorial_Game) {
			tempColor = oriColor;
			tempColor.a = 1 - guiAlpha;
			GUI.color = tempColor;
			blackTexture = ((Texture2D)Resources.Load("Textures/black"));
			blackSize = Tools.screenSize();
			blackPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
			GUI.DrawTexture(new Rect(blackPosition.x - blackSize.x / 2, blackPosition.y - blackSize.y / 2, blackSize.x, blackSize.y), blackTexture);
			guiInGame = false;
		}
	}
	
	private void guiOption() {
		Color oriColor = GUI.color;
		Color tempColor;
		Texture2D tempTexture;
		Vector2 tempSize;
		Vector2 tempPosition;
		
		//black background
		tempColor = oriColor;
		tempColor.a = 0.3f;
		GUI.color = tempColor;
		tempTexture = (Texture2D)Resources.Load("Textures/black");
		tempSize = Tools.screenSize();
		tempPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
		GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x / 2, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);

		//other content
		tempColor = oriColor;
		tempColor.a = guiAlpha;
		GUI.color = tempColor;
		Rect button1Rect;
		GUIStyle button1Style;
		Vector2 position;
		
		//home
		position = Tools.guiReposition(new Vector2(0.5f,0.5f));
		button1Rect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
		button1Style = mainMenuGUIskin.GetStyle("home");
		if(guiButton(button1Rect, string.Empty, button1Style)) {
			guiShow = false;
			nextStatus = Status.MainMenu;
		}
		
		//Sound
		position = Tools.guiReposition(new Vector2(0.28f,0.48f));
		button1Rect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
		// The button's look follows the stored flag each frame, so it shows the new state as soon
		// as the click below writes it.
		if(PlayerPrefs.GetInt(Records.Sound) == 1) {
			button1Style = mainMenuGUIskin.GetStyle("sound_on");
		} else {
			button1Style = mainMenuGUIskin.GetStyle("sound_off");
		}
	
		if(guiButton(button1Rect, string.Empty, button1Style)) {
			int soundFlag = PlayerPrefs.GetInt(Records.Sound);
			PlayerPrefs.SetInt(Records.Sound, soundFlag == 0 ? 1 : 0);
			PlayerPrefs.Save();
			audioControl();
		}
		
		//language
		position = Tools.guiReposition(new Vector2(0.72f,0.52f));
		button1Rect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
		button1Style = mainMenuGUIskin.GetStyle("language");
			
		// Opens the picker in its Language state, which shows the back button and returns here
		// after a choice.
		if (guiButton(button1Rect, string.Empty, button1Style)) {
			guiShow = false;
			nextStatus = Status.Language;
		}
		
		//guiTransition
		if(guiShow && guiAlpha > 0f && guiAlpha < 1f) {
			
		} else if(guiShow && guiAlpha == 1f) {
			
		} else if(!guiShow && guiAlpha > 0f) {
			
		} else if(!guiShow && guiAlpha == 0f) {
			currentStatus = nextStatus;
			guiShow = true;
		}
		
		if(guiInGame || nextStatus == Status.Tutorial_Game) {
			tempColor = oriColor;
			tempColor.a = 1 - guiAlpha;
			GUI.color = tempColor;
			tempTexture = ((Texture2D)Resources.Load("Textures/black"));
			tempSize = Tools.screenSize();
			tempPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
			GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x / 2, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
			guiInGame = false;
		}
	}
	
	private void guiTutorial() {
		Color oriColor = GUI.color;
		Color tempColor;
		Texture2D tempTexture;
		Vector2 tempSize;
		Vector2 tempPosition;
		
		// The game path goes straight to the scene when the FirstGame flag reads 0. It covers the
		// screen in solid black and loads the scene for the chosen mode. A skip from the pages
		// below writes that 0 and commits Tutorial_Game, so the next call lands here and loads.
		if(currentStatus == Status.Tutorial_Game && PlayerPrefs.GetInt(Records.FirstGame) == 0) {
			//black background
			tempColor = oriColor;
			tempColor.a = 1f;
			GUI.color = tempColor;
			tempTexture = (Texture2D)Resources.Load("Textures/black");
			tempSize = Tools.screenSize();
			tempPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
			GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x / 2, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
			guiInGame = false;
			
			switch(gameMode) {
				case GameMode.Pattern:
					Application.LoadLevel("GameP");
				break;
				case GameMode.Color:
					Application.LoadLevel("GameC");
				break;
				case GameMode.Escape:
					Application.LoadLevel("GameE");
				break;
			}
		} else {
			//black background
			tempColor = oriColor;
			tempColor.a = 0.3f;
			GUI.color = tempColor;
			tempTexture = (Texture2D)Resources.Load("Textures/black");
			tempSize = Tools.screenSize();
			tempPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
			GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x / 2, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
	
			//Tutorial
			tempColor = oriColor;
			tempColor.a = guiAlpha;
			GUI.color = tempColor;
			// The path is made of the mode number, the language and the page; Pattern page 1 gives
			// "Textures/Tutorial/0/<language>/1".
			tempTexture = (Texture2D)Resources.Load("Textures/Tutorial/" + (int)gameMode + "/" + Language.currentLanguage() + "/" + tutorialPage);
			tempSize = Tools.screenSize();
			tempPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
			GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x / 2, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
			
			
			
			Vector2 position;
			Rect tempRect;
			GUIStyle tempStyle;
			// No left arrow on the first page and no right arrow on the last, which together keep
			// the page between 1 and tutorialTotalPage.
			if(tutorialPage != 1) {
				position = Tools.guiReposition(new Vector2(0.08f,0.5f));
				tempRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
				tempStyle = mainMenuGUIskin.GetStyle("left");
				
				if(guiButton(tempRect, string.Empty, tempStyle)) {
					guiShow = false;
					tutorialPageNext = tutorialPage - 1;
				}
			}
			
			if(tutorialPage != tutorialTotalPage) {
				position = Tools.guiReposition(new Vector2(0.92f,0.5f));
				tempRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
				tempStyle = mainMenuGUIskin.GetStyle("right");
				
				if(guiButton(tempRect, string.Empty, tempStyle)) {
					guiShow = false;
					tutorialPageNext = tutorialPage + 1;
				}
			}
			
			position = Tools.guiReposition(new Vector2(0.92f,0.9f));
			tempRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
			tempStyle = mainMenuGUIskin.GetStyle("skip");
			
			// Skip sets the value 2 as a signal. From the help path it returns to the mode picker;
			// from the game path it heads to Tutorial_Game, which then loads the scene.
			if(guiButton(tempRect, string.Empty, tempStyle)) {
				guiShow = false;
				tutorialPageNext = 2;
				if(currentStatus == Status.Tutorial_Help) {
					nextStatus = Status.TutorialGameMode;
				} else {
					nextStatus = Status.Tutorial_Game;
				}
			}
			
			//guiTransition
			if(guiShow && guiAlpha > 0f && guiAlpha < 1f) {
		
			} else if(guiShow && guiAlpha == 1f) {
				
			} else if(!guiShow && guiAlpha > 0f) {
				
			} else if(!guiShow && guiAlpha == 0f) {
				// A page turn only swaps the page and keeps the screen. The skip signal writes
				// FirstGame = 0, saves it and commits the pending screen, so both skip paths mark
				// the tutorial as done.
				if(tutorialPageNext != 2) {
					tutorialPage = tutorialPageNext;
				} else {
					PlayerPrefs.SetInt(Records.FirstGame, 0);
					PlayerPrefs.Save();
					currentStatus = nextStatus;
				}
				guiShow = true;
			}
			
			// Darkens the screen while leaving toward the game, so the solid black of the
			// scene-loading branch follows without a jump.
			if(tutorialPageNext == 2 && nextStatus == Status.Tutorial_Game) {
				tempColor = oriColor;
				tempColor.a = 1 - guiAlpha;
				GUI.color = tempColor;
				tempTexture = ((Texture2D)Resources.Load("Textures/black"));
				tempSize = Tools.screenSize();
				tempPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
				GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x / 2, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
				guiInGame = false;
			}
		}
	}
	
	private void guiRecordMenu() {
		Color oriColor = GUI.color;
		Color tempColor;
		Texture2D tempTexture;
		Vector2 tempSize;
		Vector2 tempPosition;
		
		//black background
		tempColor = oriColor;
		tempColor.a = 0.3f;
		GUI.color = tempColor;
		tempTexture = (Texture2D)Resources.Load("Textures/black");
		tempSize = Tools.screenSize();
		tempPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
		GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x / 2, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);

		//other content
		tempColor = oriColor;
		tempColor.a = guiAlpha;
		GUI.color = tempColor;
		Rect recordRect;
		GUIStyle recordStyle;
		Vector2 position;
		
		//home
		position = Tools.guiReposition(new Vector2(0.5f,0.5f));
		recordRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
		recordStyle = mainMenuGUIskin.GetStyle("home");
		if(guiButton(recordRect, string.Empty, recordStyle)) {
			guiShow = false;
			nextStatus = Status.MainMenu;
		}
		//Local Record
		position = Tools.guiReposition(new Vector2(0.28f,0.48f));
		recordRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
		recordStyle = mainMenuGUIskin.GetStyle("local");
		if(guiButton(recordRect, string.Empty, recordStyle)) {
			// gameModeNext is set as well, so the commit when the fade ends keeps Pattern instead
			// of bringing back an older pending mode.
			gameMode = GameMode.Pattern;
			gameModeNext = gameMode;
			guiShow = false;
			nextStatus = Status.LoaclRecord;
		}
		//Full Record
		position = Tools.guiReposition(new Vector2(0.72f,0.52f));
		recordRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
		recordStyle = mainMenuGUIskin.GetStyle("record");
		if(guiButton(recordRect, string.Empty, recordStyle)) {
			// The full record always opens on its first page.
			recordPage = 1;
			guiShow = false;
			nextStatus = Status.FullRecord;
		}
		//Leaderboard
		position = Tools.guiReposition(new Vector2(0.51f,0.22f));
		recordRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
		recordStyle = mainMenuGUIskin.GetStyle("global");
		if(guiButton(recordRect, string.Empty, recordStyle)) {
			// Leaderboard and achievement only set a stored flag; they start no fade and change no
			// screen here.
			PlayerPrefs.SetInt(Records.LeaderboardOn, 1);
		}
		//Achievement
		position = Tools.guiReposition(new Vector2(0.49f, 0.78f));
		recordRect = new Rect(position.x - buttonSize/2, position.y - buttonSize/2, buttonSize, buttonSize);
		recordStyle = mainMenuGUIskin.GetStyle("achievement");
		if(guiButton(recordRect, string.Empty, recordStyle)) {
			PlayerPrefs.SetInt(Records.AchievementOn, 1);
		}
		
		//guiTransition
		if(guiShow && guiAlpha > 0f && guiAlpha < 1f) {
			
		} else if(guiShow && guiAlpha == 1f) {
			
		} else if(!guiShow && guiAlpha > 0f) {
			
		} else if(!guiShow && guiAlpha == 0f) {
			currentStatus = nextStatus;
			guiShow = true;
		}
		
	}
	
	private void guiLocalRecord() {
		Color oriColor = GUI.color;
		Color tempColor;
		Texture2D tempTexture;
		Vector2 tempSize;
		Vector2 tempPosition;
		
		// Mode buttons on this screen are three quarters of the normal size.
		float scoreButtonSize = buttonSize * 3 / 4;
		
		
		string[] recordKey = null;

		// Each mode has five best-score keys, ranked 1 to 5. Color and Escape are chosen here from
		// gameMode, although only Pattern can be picked on this screen.
		if(gameMode == GameMode.Pattern) {
			recordKey = new string[]{Records.BestP1, Records.BestP2, Records.BestP3, Records.BestP4, Records.BestP5};
		} else if(gameMode == GameMode.Color) {
			recordKey = new string[]{Records.BestC1, Records.BestC2, Records.BestC3, Records.BestC4, Records.BestC5};
		} else {
			recordKey = new string[]{Records.BestE1, Records.BestE2, Records.BestE3, Records.BestE4, Records.BestE5};
		}
	
		//black background
		tempColor = oriColor;
		tempColor.a = 0.3f;
		GUI.color = tempColor;
		tempTexture = (Texture2D)Resources.Load("Textures/black");
		tempSize = Tools.screenSize();
		tempPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
		GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x / 2, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);

		//other content
		tempColor = oriColor;
		tempColor.a = guiAlpha;
		GUI.color = tempColor;

		Rect recordRect;
		GUIStyle recordStyle;
		Vector2 position;
		//home
		position = Tools.guiReposition(new Vector2(0.92f,0.9f));
		recordRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
		recordStyle = mainMenuGUIskin.GetStyle("score_UI");
		if(guiButton(recordRect, string.Empty, recordStyle)) {
			guiShow = false;
			nextStatus = Status.RecordMenu;
		}
		
		//"Local Highscore"
		tempTexture = (Texture2D)Resources.Load("Textures/UI/local_on");
		tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
		position = Tools.guiReposition(new Vector2(0.2f, 0.22f));
		GUI.DrawTexture(new Rect(position.x - tempSize.x / 2, position.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		
		tempTexture = (Texture2D)Resources.Load("Textures/Text/" + Language.currentLanguage() + "/localhighscore");
		tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
		position = Tools.guiReposition(new Vector2(0.275f, 0.23f));
		GUI.DrawTexture(new Rect(position.x, position.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);

		for (int i = 0; i < 5; i++) {
			string tempString;
			
			// The rank label, such as "2.", is drawn one glyph at a time from its last character
			// back. Each glyph sits at x 0.35 + 0.02 × its index, on row y 0.38 + 0.1 × rank
			// index.
			tempString = string.Format("{0:0}.", i + 1);
			for(int j = tempString.Length - 1; j >= 0; j--) {
				position = Tools.guiReposition(new Vector2(0.35f + 0.02f * j, 0.38f + 0.1f * i));
				tempTexture = Tools.numberTexture(tempString[j], Tools.textColor.blue);
				tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
				GUI.DrawTexture(new Rect(position.x - tempSize.x / 2, position.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
			}

			tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
			GUI.DrawTexture(new Rect(position.x - tempSize.x / 2, position.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
			
			// The three format sections cover positive, negative and zero. Positive values get
			// group separators, negative ones are written with the second pattern, and zero prints
			// "0"; 12345 becomes "12,345" when the culture uses commas.
			tempString = string.Format("{0:#,#,#;#,#;0}", PlayerPrefs.GetInt(recordKey[i]));
			// Right-aligned: the last character takes slot k 9 (x 0.63), and each earlier one
			// moves 0.02 left, so "12,345" fills slots 4 to 9.
			for(int j = tempString.Length - 1, k = 9; j >= 0; j--,k--) {
				position = Tools.guiReposition(new Vector2(0.45f + 0.02f * k, 0.38f + 0.1f * i));
				tempTexture = Tools.numberTexture(tempString[j], Tools.textColor.blue);
				tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
				GUI.DrawTexture(new Rect(position.x - tempSize.x / 2, position.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
			}
		}
	
		//gamemode
		position = Tools.guiReposition(new Vector2(0.23f,0.41f));
		recordRect = new Rect(position.x - scoreButtonSize / 2, position.y - scoreButtonSize / 2, scoreButtonSize, scoreButtonSize);
		// GetStyle returns the skin's own style object, so the selected and unselected backgrounds
		// are swapped on it every frame to match the current mode.
		recordStyle = mainMenuGUIskin.GetStyle("modeP");
		if (gameMode == GameMode.Pattern) {
			recordStyle.normal.background = (Texture2D)Resources.Load("Textures/UI/ModeP_on");
			recordStyle.active.background = (Texture2D)Resources.Load("Textures/UI/ModeP_off");
		} else {
			recordStyle.normal.background = (Texture2D)Resources.Load("Textures/UI/ModeP_off");
			recordStyle.active.background = (Texture2D)Resources.Load("Textures/UI/ModeP_on");
		}
		if(guiButton(recordRect, string.Empty, recordStyle)) {
			// Only gameModeNext changes. nextStatus is still this screen, so it fades out and back
			// in showing the chosen mode's scores.
			gameModeNext = GameMode.Pattern;
			guiShow = false;
		}
		
		// Color and Escape appear only as static "off" images; they take no clicks.
		tempTexture = (Texture2D)Resources.Load("Textures/UI/ModeC_off");
		tempSize = new Vector2(scoreButtonSize, scoreButtonSize);
		position = Tools.guiReposition(new Vector2(0.23f,0.56f));
		GUI.DrawTexture(new Rect(position.x - tempSize.x / 2, position.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		
		tempTexture = (Texture2D)Resources.Load("Textures/UI/ModeE_off");
		tempSize = new Vector2(scoreButtonSize, scoreButtonSize);
		position = Tools.guiReposition(new Vector2(0.23f,0.71f));
		GUI.DrawTexture(new Rect(position.x - tempSize.x / 2, position.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		
		//guiTransition
		if(guiShow && guiAlpha > 0f && guiAlpha < 1f) {
			
		} else if(guiShow && guiAlpha == 1f) {
			
		} else if(!guiShow && guiAlpha > 0f) {
			
		} else if(!guiShow && guiAlpha == 0f) {
			// The mode is committed together with the screen, so scores switch while the screen is
			// invisible.
			gameMode = gameModeNext;
			currentStatus = nextStatus;
			guiShow = true;
		}
	}
	
	private void guiFullRecord() {
		Color oriColor = GUI.color;
		Color tempColor;
		Texture2D tempTexture;
		Vector2 tempSize;
		Vector2 tempPosition;
		
		//resize
		Vector2 sizeRatio = new Vector2(0.6f, 0.6f);
		Vector2 sizeRatio2 = new Vector2(0.8f, 0.8f);
		
		//black background
		tempColor = oriColor;
		tempColor.a = 0.3f;
		GUI.color = tempColor;
		tempTexture = (Texture2D)Resources.Load("Textures/black");
		tempSize = Tools.screenSize();
		tempPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
		GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x / 2, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);

		//other content
		tempColor = oriColor;
		tempColor.a = guiAlpha;
		GUI.color = tempColor;
		Rect recordRect;
		GUIStyle recordStyle;
		Vector2 position;
		//home
		position = Tools.guiReposition(new Vector2(0.92f,0.9f));
		recordRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
		recordStyle = mainMenuGUIskin.GetStyle("score_UI");
		if(guiButton(recordRect, string.Empty, recordStyle)) {
			guiShow = false;
			nextStatus = Status.RecordMenu;
		}
		
		tempTexture = (Texture2D)Resources.Load("Textures/UI/record_on");
		tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
		position = Tools.guiReposition(new Vector2(0.2f, 0.22f));
		GUI.DrawTexture(new Rect(position.x - tempSize.x / 2, position.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		
		tempTexture = (Texture2D)Resources.Load("Textures/Text/" + Language.currentLanguage() + "/record");
		tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
		position = Tools.guiReposition(new Vector2(0.275f, 0.23f));
		GUI.DrawTexture(new Rect(position.x, position.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		
		
		string[] recordString = null;
		string[] recordKey = null;
		string recordOut;
		// Each page lists six stats. The English text of each label is also the file name of its
		// texture under Textures/Record/<language>/.
		switch(recordPage) {
			case 1:
				recordString = new string[]{"Total In-Game Time", "Total time in Pattern Mode", "Total time in Color Mode", "Total time in Evade Mode", "Longest time in Color Mode", "Longest time in Evade Mode"};
				recordKey = new string[]{Records.TotalTimeInGame, Records.TotalTimeInPattern, Records.TotalTimeInColor, Records.TotalTimeInEvade, Records.LongestTimeInColor, Records.LongestTimeInEvade};
				break;
			case 2:
				recordString = new string[]{"Fragments Bridged", "Fragments Isolated", "Total Times Transformed", "Total Times Invincible", "Shapes Destroyed while Invincible", "Self Destroyed"};
				recordKey = new string[]{Records.LightOn, Records.LightOff, Records.TotalNumTransformed, Records.TransformSuper, Records.InvincibleCrashed, Records.CrashedSelf};
				break;
			case 3:
				recordString = new string[]{"Triangles Destroyed", "Squares Destroyed", "Pentagons Destroyed", "Hexagons Destroyed", "Heptagons Destroyed", "Circles Destroyed"};
				recordKey = new string[]{Records.CrashedTrangle, Records.CrashedSquare, Records.CrashedPentagon, Records.CrashedHexagon, Records.CrashedHeptagon, Records.CrashedCircle};
				break;
		}
		for(int i = 0; i < recordString.Length; i++) {
			tempTexture = (Texture2D)Resources.Load("Textures/Record/" + Language.currentLanguage() + "/" + recordString[i]);
			tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
			tempSize.Scale(sizeRatio);
			position = Tools.guiReposition(new Vector2(0.14f, 0.38f + 0.08f * i));
			GUI.DrawTexture(new Rect(position.x, position.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
			
			
			if(recordPage == 1) {
				// Page 1 values are stored as float seconds and shown as hours:minutes:seconds,
				// with hours not wrapping at 24: 3725.4 becomes "01:02:05" and 90000 becomes
				// "25:00:00".
				var t = System.TimeSpan.FromSeconds(PlayerPrefs.GetFloat(recordKey[i]));
    			recordOut = string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
			} else {
				recordOut = string.Format("{0:#,#,#;#,#;0}", PlayerPrefs.GetInt(recordKey[i]));
			}
			// Right-aligned with its last glyph in slot 9 (x 0.86); each rect starts one glyph
			// width to the left of its slot, so every glyph's right edge sits on the slot.
			for(int j = recordOut.Length - 1, k = 9; j >= 0; j--,k--) {
				position = Tools.guiReposition(new Vector2(0.68f + 0.02f * k, 0.385f + 0.08f * i));
				tempTexture = Tools.numberTexture(recordOut[j], Tools.textColor.blue);
				tempSize = Tools.guiResize(new Vector2(tempTexture.width, tempTexture.height));
				tempSize.Scale(sizeRatio2);
				GUI.DrawTexture(new Rect(position.x - tempSize.x, position.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
			}
		}
		
		
		//left
		if(recordPage != 1) {
			position = Tools.guiReposition(new Vector2(0.08f,0.5f));
			recordRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
			recordStyle = mainMenuGUIskin.GetStyle("left");
			if(guiButton(recordRect, string.Empty, recordStyle)) {
				guiShow = false;
				recordPageNext = recordPage - 1;
			}
		}
		
		//right
		if(recordPage != 3) {
			position = Tools.guiReposition(new Vector2(0.92f,0.5f));
			recordRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
			recordStyle = mainMenuGUIskin.GetStyle("right");
			if(guiButton(recordRect, string.Empty, recordStyle)) {
				guiShow = false;
				recordPageNext = recordPage + 1;
			}
		}
		
		//guiTransition
		if(guiShow && guiAlpha > 0f && guiAlpha < 1f) {
			
		} else if(guiShow && guiAlpha == 1f) {
			
		} else if(!guiShow && guiAlpha > 0f) {
			
		} else if(!guiShow && guiAlpha == 0f) {
			// On a page turn nextStatus still names this screen, so only the page changes. Home
			// leaves recordPageNext as it was, but RecordMenu resets the page to 1 on the next
			// visit.
			recordPage = recordPageNext;
			currentStatus = nextStatus;
			guiShow = true;
		}	
	}
	
	private void guiPlayGameMode() {
		Color oriColor = GUI.color;
		Color tempColor;
		Texture2D tempTexture;
		Vector2 tempSize;
		Vector2 tempPosition;
		
		tempColor = oriColor;
		tempColor.a = 0.3f;
		GUI.color = tempColor;
		tempTexture = (Texture2D)Resources.Load("Textures/black");
		tempSize = Tools.screenSize();
		tempPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
		GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x / 2, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);

		tempColor = oriColor;
		tempColor.a = guiAlpha;
		GUI.color = tempColor;
		
		Rect gameModeRect;
		GUIStyle gameModeStyle;
		Vector2 position;

		//P-Mode
		position = Tools.guiReposition(new Vector2(0.5f,0.5f));
		// Mode buttons are 4/3 as tall as they are wide and centered on their point; a buttonSize
		// of 190 gives 190 by about 253.
		gameModeRect = new Rect(position.x - buttonSize / 2, position.y - (buttonSize / 2 * 4 / 3), buttonSize, buttonSize * 4 / 3);
		gameModeStyle = mainMenuGUIskin.GetStyle("gameModeP");
		// Both backgrounds are loaded for the current language each frame, so a language change
		// shows up at once.
		gameModeStyle.normal.background = (Texture2D)Resources.Load("Textures/UI/" + Language.currentLanguage() + "/P_Mode");
		gameModeStyle.active.background = (Texture2D)Resources.Load("Textures/UI/" + Language.currentLanguage() + "/P_Mode_off");
		if(guiButton(gameModeRect, string.Empty, gameModeStyle)) {
			gameMode = GameMode.Pattern;
			tutorialPage = 1;
			guiShow = false;
			// Only Pattern can be chosen. It resets the tutorial to page 1 and heads to the game
			// path, where the FirstGame flag decides whether pages are shown.
			nextStatus = Status.Tutorial_Game;
		}
		
		//C-Mode
		tempTexture = (Texture2D)Resources.Load("Textures/UI/" + Language.currentLanguage() + "/C_Mode_off");
		tempSize = new Vector2(buttonSize, buttonSize * 4 / 3);
		position = Tools.guiReposition(new Vector2(0.28f,0.5f));
		GUI.DrawTexture(new Rect(position.x - tempSize.x / 2, position.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		
		//E-Mode
		tempTexture = (Texture2D)Resources.Load("Textures/UI/" + Language.currentLanguage() + "/E_Mode_off");
		tempSize = new Vector2(buttonSize, buttonSize * 4 / 3);
		position = Tools.guiReposition(new Vector2(0.72f,0.5f));
		GUI.DrawTexture(new Rect(position.x - tempSize.x / 2, position.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		
		//home
		position = Tools.guiReposition(new Vector2(0.92f,0.9f));
		gameModeRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
		gameModeStyle = mainMenuGUIskin.GetStyle("home");
		if(guiButton(gameModeRect, string.Empty, gameModeStyle)) {
			guiShow = false;
			nextStatus = Status.MainMenu;
		}
		
		//guiTransition
		if(guiShow && guiAlpha > 0f && guiAlpha < 1f) {
			
		} else if(guiShow && guiAlpha == 1f) {
			
		} else if(!guiShow && guiAlpha > 0f) {
			
		} else if(!guiShow && guiAlpha == 0f) {
			currentStatus = nextStatus;
			guiShow = true;
		}
		
		// After Pattern is chosen, nextStatus is Tutorial_Game, so this cover darkens the screen
		// as the menu fades out.
		if(guiInGame || nextStatus == Status.Tutorial_Game) {
			tempColor = oriColor;
			tempColor.a = 1 - guiAlpha;
			GUI.color = tempColor;
			tempTexture = ((Texture2D)Resources.Load("Textures/black"));
			tempSize = Tools.screenSize();
			tempPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
			GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x / 2, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
			guiInGame = false;
		}
	}
	
	private void guiTutorialGameMode() {
		Color oriColor = GUI.color;
		Color tempColor;
		Texture2D tempTexture;
		Vector2 tempSize;
		Vector2 tempPosition;
		
		tempColor = oriColor;
		tempColor.a = 0.3f;
		GUI.color = tempColor;
		tempTexture = (Texture2D)Resources.Load("Textures/black");
		tempSize = Tools.screenSize();
		tempPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
		GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x / 2, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);

		tempColor = oriColor;
		tempColor.a = guiAlpha;
		GUI.color = tempColor;
		
		Rect gameModeRect;
		GUIStyle gameModeStyle;
		Vector2 position;

		//P-Mode
		position = Tools.guiReposition(new Vector2(0.5f,0.5f));
		gameModeRect = new Rect(position.x - buttonSize / 2, position.y - (buttonSize / 2 * 4 / 3), buttonSize, buttonSize * 4 / 3);
		gameModeStyle = mainMenuGUIskin.GetStyle("gameModeP");
		gameModeStyle.normal.background = (Texture2D)Resources.Load("Textures/UI/" + Language.currentLanguage() + "/P_Mode");
		gameModeStyle.active.background = (Texture2D)Resources.Load("Textures/UI/" + Language.currentLanguage() + "/P_Mode_off");
		if(guiButton(gameModeRect, string.Empty, gameModeStyle)) {
			gameMode = GameMode.Pattern;
			tutorialPage = 1;
			guiShow = false;
			// Same layout as the play picker, but the target is Tutorial_Help. That path never
			// takes guiTutorial's direct-load branch, so the pages always show.
			nextStatus = Status.Tutorial_Help;
		}
		
		//C-Mode
		tempTexture = (Texture2D)Resources.Load("Textures/UI/" + Language.currentLanguage() + "/C_Mode_off");
		tempSize = new Vector2(buttonSize, buttonSize * 4 / 3);
		position = Tools.guiReposition(new Vector2(0.28f,0.5f));
		GUI.DrawTexture(new Rect(position.x - tempSize.x / 2, position.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		
		//E-Mode
		tempTexture = (Texture2D)Resources.Load("Textures/UI/" + Language.currentLanguage() + "/E_Mode_off");
		tempSize = new Vector2(buttonSize, buttonSize * 4 / 3);
		position = Tools.guiReposition(new Vector2(0.72f,0.5f));
		GUI.DrawTexture(new Rect(position.x - tempSize.x / 2, position.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
		
		//home
		position = Tools.guiReposition(new Vector2(0.92f,0.9f));
		gameModeRect = new Rect(position.x - buttonSize / 2, position.y - buttonSize / 2, buttonSize, buttonSize);
		gameModeStyle = mainMenuGUIskin.GetStyle("home");
		if(guiButton(gameModeRect, string.Empty, gameModeStyle)) {
			guiShow = false;
			nextStatus = Status.MainMenu;
		}
		
		//guiTransition
		if(guiShow && guiAlpha > 0f && guiAlpha < 1f) {
			
		} else if(guiShow && guiAlpha == 1f) {
			
		} else if(!guiShow && guiAlpha > 0f) {
			
		} else if(!guiShow && guiAlpha == 0f) {
			currentStatus = nextStatus;
			guiShow = true;
		}
		
		if(guiInGame || nextStatus == Status.Tutorial_Game) {
			tempColor = oriColor;
			tempColor.a = 1 - guiAlpha;
			GUI.color = tempColor;
			tempTexture = ((Texture2D)Resources.Load("Textures/black"));
			tempSize = Tools.screenSize();
			tempPosition = Tools.guiReposition(new Vector2(0.5f, 0.5f));
			GUI.DrawTexture(new Rect(tempPosition.x - tempSize.x / 2, tempPosition.y - tempSize.y / 2, tempSize.x, tempSize.y), tempTexture);
			guiInGame = false;
		}
	}
	
	//---------------------ingame-control---------------------
	private void audioControl() {
		// A flag of 1 assigns the music clip and calls Play, which restarts it from the beginning;
		// any other value, including a missing key read as 0, mutes and stops it. Called from
		// Awake and after every sound toggle.
		if(PlayerPrefs.GetInt(Records.Sound) == 1) {
			audioPlayer.clip = null;
			audioPlayer.clip = Sounds.bgm();
			audioPlayer.mute =  false;
			audioPlayer.Play();
		} else {
			audioPlayer.mute = true;
			audioPlayer.Stop();
		}
	}

	public void triggerEnter(GameObject objectHit, GameObject objectBeHit) {
		lock(lockObject)
		{
			if(elementManager.typeOfElement(objectHit).Equals("user") && !objectBeHit.tag.StartsWith(tagLand)) {
			}
		}
	}
	
	public void triggerExit(GameObject objectHit, GameObject objectBeHit) {
		lock(lockObject)
		{
			// Acts only on a non-user element that is still tracked, that has just left an object
			// tagged as land, and that the manager reports as outside the play area. Removal must
			// succeed before it explodes, here without animation.
			if(!elementManager.typeOfElement(objectHit).Equals("user") && elementManager.indexOfElement(objectHit) >= 0 && objectBeHit.tag.StartsWith(tagLand)) {
				if(!elementManager.elementInPlayArea(objectHit)) {
					if(elementManager.removeElement(objectHit)) {
						destroyElementWithAnimation(objectHit, false);
					}
				}
			}
		}
	}
	
	private void cpuMovement() {
		lock (lockObject)
		{
			IList cpuTemp = elementManager.allElements();
			// Walks backward over the list. Index i names the same element in both
			// typeOfElementAtIndex and cpuTemp.
			for(int i = cpuTemp.Count - 1;i >= 0;i --) {
				if(!elementManager.typeOfElementAtIndex(i).Equals("user")) {
					// Each axis gets Tools.random(maxCpuSpeed × 10) / 100 with a coin-flip sign,
					// drawn fresh every frame; a maxCpuSpeed of 2 gives Tools.random(20) / 100 per
					// axis.
					float xSpeed = Tools.random((int)(elementManager.maxCpuSpeed * 10)) / 100f;
					float zSpeed = Tools.random((int)(elementManager.maxCpuSpeed * 10)) / 100f;
					if(Tools.random(2) == 0) {
						xSpeed = - xSpeed;
					}
					if(Tools.random(2) == 0) {
						zSpeed = - zSpeed;
					}
					elementManager.cpuMovement(cpuTemp[i] as GameObject, new Vector2(xSpeed, zSpeed));
				}
			}
		}
	}
	
	private void cameraMovement() {
		GameObject cameraTemp = GameObject.FindGameObjectWithTag("MainCamera");
		for(int i = 0;i < elementManager.allElements().Count;i ++) {
			GameObject keepElement = null;
			Vector2 keepPosition = Vector2.zero;
			// Only the first user element found drives the camera; the loop breaks right after
			// handling it.
			if(elementManager.typeOfElementAtIndex(i) == "user") {
				keepElement = elementManager.elementAtIndex(i);
				keepPosition = elementManager.positionOfElementAtIndex(i);
			}
			if(keepElement != null) {
				Vector3 elementPosition = keepElement.transform.localPosition;
				Vector3 cameraPosition = cameraTemp.transform.localPosition;
				
				Vector2 monitorSize = Tools.monitorSize();
				
				// The camera follows an axis only while the element's manager position is in the
				// middle two-thirds of the monitor. With a width of 60, x is followed for
				// positions between 10 and 50, and the camera holds still near the edges.
				if(keepPosition.x > monitorSize.x / 6 && keepPosition.x < monitorSize.x - monitorSize.x / 6) {
					cameraPosition.x = elementPosition.x;
				}
				if(keepPosition.y > monitorSize.y / 6 && keepPosition.y < monitorSize.y - monitorSize.y / 6) {
					cameraPosition.z = elementPosition.z;
				}
				cameraTemp.transform.localPosition = cameraPosition;
				break;
			}
		}
	}
	
	private void destroyElementWithAnimation(GameObject inelement, bool haveAnimation) {
		if(inelement != null) {
			// SendMessage calls explodeNDestroyWithAnimation on any component of the object. A
			// null element is ignored, and an object with no such method makes Unity report an
			// error.
			inelement.SendMessage("explodeNDestroyWithAnimation", haveAnimation);
		}
	}
}
