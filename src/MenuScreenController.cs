/*
 * Runs the main menu scene. On the first open it loads user prefs, settings and language,
 * initialises config, item and analytics systems and the Play Games platform, then starts the
 * login flow. That flow's callbacks set which buttons can be used and initialise the achievement
 * and card services; later opens run a health check instead. Each screen is a panel slid in with
 * iTween: the show method places the target panel one step off-screen and slides every active
 * panel by twice panelSize. A completion method, called by name when the slide ends, hides the old
 * container and sets one of the screen flags that Update uses to route the Escape key. High scores
 * arrive page by page as the list scrolls, cards after a sync, and settings are saved when their
 * panel closes or the app quits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.Analytics;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Prime31;
using System.Text.RegularExpressions;
public class MenuScreenController : SceneController {

	[Header("Home")]
	public IconButton startGameBtn;
	public TextI18N startGameBtnTxt;

	/// <summary>
	/// Whether this button can be used follows the health check and the login callbacks, most of
	/// which tie it to ApplicationModel.UserInfo.IsOnline.
	/// </summary>
	public IconButton highScoreBtn;
	public Text highScoreBtnTxt;

	public IconButton showAchievementsBtn;
	public IconButton showCardsBtn;

	public RectTransform unicornSpeechBubble;
	public Text unicornSpeechBubbleTxt;

	[Header("Start Game")]
	public TextI18N startGameHeaderTxt;
	public IconButton startNormalGameBtn;
	public TextI18N startNormalGameBtnTxt;
	public IconButton startDailyGameBtn;
	public TextI18N startDailyGameBtnTxt;
	public TextI18N startNormalGameDescTxt;
	public TextI18N startDailyGameDescTxt;

	/// <summary>
	/// Enabled while login is still pending. Every login, register and switch callback except the
	/// empty SocialSwitchFailed turns it off and swaps the button image to
	/// startDailyGameBtnDoneSprite.
	/// </summary>
	public Animator startDailyGameBtnAnim;
	public Sprite startDailyGameBtnDoneSprite;
	public Image startDailyGameBtnImage;


	[Header("Highscore Game")]
	public TextI18N highscoreHeaderTxt;
	public TextI18N globalBtnTxt;
	public TextI18N dailyBtnTxt;
	public TextI18N localBtnTxt;


	[Header("Settings")]
	public TextI18N settingsHeaderTxt;
	public TextI18N settingsVolumeTxt;
	public TextI18N settingsMusicTxt;
	public TextI18N settingsSFXTxt;
	public TextI18N settingsControlsTxt;
	public TextI18N settingsControlsAbsoluteTxt;
	public TextI18N settingsControlsRelativeTxt;
	public TextI18N settingsVibrateTxt;
	public TextI18N settingsVibrateOnTxt;
	public TextI18N settingsVibrateOffTxt;
	public TextI18N settingsLanguageTxt;
	public AudioMixerGroup musicMixerGroup;
	public AudioMixerGroup sfxMixerGroup;
	public TextI18N moreGamesBtnTxt;
	public TextI18N settingsGooglePlaySignInOutTxt;

	[Header("Credits")]
	public TextI18N creditsHeaderTxt;
	public TextI18N creditsBtnTxt;
	public Text namesTxt;


	[Header("Container")]
	public GameObject homeContainer;
	public GameObject highscoreContainer;
	public GameObject startGameContainer;
	public GameObject cardsContainer;
	public GameObject settingsContainer;
	public GameObject creditsContainer;
	public GameObject nameChangeContainer;
	public GameObject levelLoadingContainer;
	public GameObject generalActivityIndicator;

	[Header("Moving Panels")]
	public RectTransform homePanel;
	public RectTransform highscorePanel;
	public RectTransform startGamePanel;
	public RectTransform cardsPanel;
	public RectTransform settingsPanel;
	public RectTransform creditsPanel;
	

	[Header("Name Change")]
	public bool deleteUserName;
	public InputField nameInput;
	public GameObject nameChangeActivity;

	[Header("HighScore")]
	public GameObject highScoreRowPrefab;
	public GameObject highScoreTableContainer;
	public GameObject highScoreActivity;
	public ScrollRect highScoreScrollRect;

	/// <summary>
	/// When set, Awake deletes the local cards file through CardsService before login.
	/// </summary>
	public bool deleteCardsFile;

	public GameObject friendsOptions;
	public Text friendsOptionsTxt;
	/// <summary>
	/// Order matters: HighScoreBtnClicked picks index 0 when friends exist and index 1 otherwise.
	/// Each entry is also the friendsMode value compared with "friends" and the suffix of the
	/// "friendsOptions." text key.
	/// </summary>
	public List<string> friendsOptionsList = new List<string>{"friends", "all"};
	private string friendsMode = "all";
	/// <summary>
	/// Static, so the value from the last FriendsLoaded call outlives the scene and is still there
	/// when the menu is reopened.
	/// </summary>
	private static bool friendsAvailable = false;

	public RectTransform highScoreTableWrapper;
	/// <summary>
	/// Top offsets for highScoreTableWrapper: the table starts 120 below the top when the friends
	/// selector row is shown and 85 when it is hidden.
	/// </summary>
	private float highScoreWrapperFriends = 120f;
	private float highScoreWrapperNoFriends = 85f;

	[Header("Cards")]
	public RectTransform cardsRelativeDimensions;
	public GameObject cardsTable;
	public GameObject cardsActivityIndicator;
	public Transform cardDetailsPanel;
	public Image cardDetailsPanelImage;


	public TextI18N cardsHeaterTxt;
	

	[Header("Prefabs")]
	public GameObject cardPrefab;
	public GameObject unknownCardPrefab;

	public CardDetailsController CurrentCardDetails{ get; set;}

	[Header("DevInput")]
	public InputField room;
	public Toggle generateRandomLoot;
	public Toggle isTestBoss;
	public InputField difficulty;
	public Toggle generateMoreRandomLoot;

	[Header("Settings")]
	public Slider musicVolumeSlider;
	public Slider sfxVolumeSlider;
	public Toggle directToggle;
	public Toggle relativeToggle;
	public Text languageTxt;
	/// <summary>
	/// The list order is the cycle used by the next and previous language buttons. Each ID is
	/// compared with Settings.Language and passed to I18N.SetLanguage, and LanguageEntry uppercases
	/// each name.
	/// </summary>
	public List<LanguageEntry> languageList = new List<LanguageEntry>{
		new LanguageEntry("en", "English"),
		new LanguageEntry("de", "Deutsch"),
		new LanguageEntry ("fr", "français"),
		new LanguageEntry ("es", "español"),
		new LanguageEntry ("it", "italiano"),
		new LanguageEntry ("ru", "русский"),
		new LanguageEntry ("pt", "português")
	};
	/// <summary>
	/// Set by ShowSettingsContainer from the saved language. If no entry matches, it keeps its
	/// previous value, which starts as 0, the first entry.
	/// </summary>
	private int currentLanguageIndex;
	public Toggle vibrateOnToggle;
	public Toggle vibrateOffToggle;

	[Header("LoginController")]
	public LoginController loginController;

	[Header("LoadingOverlay")]
	public Text loadingDisclaimer;

	[Header("LandScape")]
	public GameObject landScapeContainer;
	public GameObject landScapeFront;
	public GameObject landScapeMid;
	public GameObject landScapeBack;
	public GameObject landsCapeStars;
	public GameObject ufoMover;

	[Header("Rate App")]
	public GameObject rateAppOverlay;
	public bool resetRateApp;

	#region UI Movement

	/// <summary>
	/// Shared by every panel and landscape tween, so all layers move together over the same half
	/// second with the same easing.
	/// </summary>
	private iTween.EaseType panelEaseType = iTween.EaseType.easeOutCirc;
	private float panelMoveTime = 0.5f;
	/// <summary>
	/// Index into friendsOptionsList for the friends/all selector on the high score screen.
	/// </summary>
	private int currenthighScoreTopOptionIndex;
	private bool isDailyRunAllowed;
	/// <summary>
	/// Static, so it outlives this scene. Awake sets it on the first pass, and every later open of
	/// the menu takes the health-check branch instead of the full start-up.
	/// </summary>
	public static bool isInitialized;
	
	private void Awake(){
		Debug.Log ("MenuScreenController -> Awake");
		// The credits names are uppercased in place, once per scene load.
		namesTxt.text = namesTxt.text.ToUpper();
		// Reset time scale in case we came from Paused scene
		Time.timeScale = 1f;
		// Limit framerate (mostly relevant for Android Devices)
		Application.targetFrameRate = 45;

		// The inspector reset switches run before login so their effects are already in place when
		// login starts.
		if(deleteUserName){
			PlayerPrefs.DeleteKey("UserNameV1");
			PlayerPrefs.DeleteKey("UserIDV1");
		}

		if(resetRateApp){
			ApplicationModel.RateApp.Reset();
		}

		if(deleteCardsFile){
			CardsService.DeleteLocalFile();
		}

		// If the user didn't initialised we first must check if we are online and if 
		// there is a user with the device ID on the server.
		// Depending on result we show a login form or not.
		if(isInitialized == false)
		{
			Debug.Log ("MenuScreenController -> First");
			// Start login stuff if we not already did it.
			ApplicationModel.UserInfo = loginController.LoadUserPrefs();
			// As the LoadSettings() method is async the ni8n might contain the wrong values as the settings are applied
			isInitialized = true;
			// Settings must be loaded before the next line reads Settings.Language.
			ApplicationModel.Settings.Load();
			I18N.Instance.SetLanguage(ApplicationModel.Settings.Language);

			// Initialize Configs (must be initialized after loading the i18n!)
			GeneralConfig.Init();

			// The analytics session starts here, before any of the logEvent calls made by the
			// screen handlers.
			InitFlurry();

			// Initialize Items (Items depends on I18N!)
			ItemFactory.Init();

			// Initialize enemy drop chance config
			ItemDropChanceConfig.Init();

			// Activate makes Play Games the active Social platform. It must come before DoLogin
			// and before any Social.localUser use in this class.
			PlayGamesPlatform.InitializeInstance(PlayGamesClientConfiguration.DefaultConfiguration);
			// recommended for debugging:
			PlayGamesPlatform.DebugLogEnabled = true;
			// Activate the Google Play Games platform
			PlayGamesPlatform.Activate();

			// The callbacks are positional. Swapping two that share a signature would still
			// compile but would send login outcomes to the wrong handler.
			StartCoroutine(loginController.DoLogin(
				SocialRegisterFailed,
				SocialRegisterSuccess,
				SocialLoginFailed,
				SocialLoginSuccess,
				ManualLoginFailed,
				ManualLoginSuccess,
				FriendsLoaded	
			));
		}
		else
		{
			Debug.Log ("MenuScreenController -> Reopen");
			// No login/register/social login needed, do "health check". 
			// So if we are online enable the enable the "Start Daily Run" button if not the else block.		
			HandleMenuSceneOpen();
		}

		// Runs on both the first-open and the reopen path, after the login or health-check
		// coroutine has been started but not finished.
		Init();

		Screen.sleepTimeout = SleepTimeout.SystemSetting;


		// Runs on every open, so the greeting appears each time the menu is loaded.
		StartCoroutine(ShowUnicornSpeechBubble());

		// Home is the starting screen, so Escape quits the app from the moment the scene opens.
		homeActive = true;
	}

	/// <summary>
	/// Called only from the first-open branch of Awake, so one session is started per process.
	/// </summary>
	private void InitFlurry(){
		string FlurryAPIKey = "YOUR_FLURRY_API_KEY";

		// start a session with Flurry
		Prime31.FlurryAnalytics.startSession( FlurryAPIKey, true );
	}

	/// <summary>
	/// Used on reopen. The buttons keep whatever state the scene loaded with until the asynchronous
	/// health check reports back.
	/// </summary>
	private void HandleMenuSceneOpen(){
		Debug.Log ("HandleMenuSceneOpen");
		StartCoroutine(loginController.DoHealthCheck((bool success) => {
			// Handle login control
			ApplicationModel.UserInfo.IsOnline = success;
			// A new user or an offline device gets the daily button locked with its pending
			// animation, and the full login flow runs again. Its callbacks then set the final
			// button states.
			if(UserService.Instance.IsNewUser() || !ApplicationModel.UserInfo.IsOnline){
				startDailyGameBtn.SetInteractable(false);
				startDailyGameBtnAnim.enabled = true;

				StartCoroutine(loginController.DoLogin(
					SocialRegisterFailed,
					SocialRegisterSuccess,
					SocialLoginFailed,
					SocialLoginSuccess,
					ManualLoginFailed,
					ManualLoginSuccess,
					FriendsLoaded	
				));
			}
			else{
				startDailyGameBtnAnim.enabled = false;
				startDailyGameBtn.SetInteractable(true);
				startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;
			}

			// Handle High Score button
			if(ApplicationModel.UserInfo.IsOnline){
				highScoreBtn.SetInteractable(true);
			}
			else{
				highScoreBtn.SetInteractable(false);
			}
		}));
	}

	/// <summary>
	/// Pushes the saved volumes into the mixer. The exposed parameter names must match those used
	/// by MusicVolumeChanged and SfxVolumeChanged.
	/// </summary>
	private void Start(){
		musicMixerGroup.audioMixer.SetFloat ("MusicVolume", ApplicationModel.Settings.MusicVolume);
		sfxMixerGroup.audioMixer.SetFloat ("SfxVolume", ApplicationModel.Settings.SfxVolume);
		// Needs to be loaded here otherwise animations will break
		panelSize = new Vector2(homePanel.rect.x, homePanel.rect.y);
	}

	/// <summary>
	/// Holds homePanel.rect's x and y, the lower-left corner relative to the pivot, and every slide
	/// moves by twice these. With a centred pivot, a 400×700 panel gives x -200 and y -350, so the
	/// steps are -400 and -700.
	/// </summary>
	private Vector2 panelSize;

	/// <summary>
	/// Vertical slide that adds panelSize.y*2. Only the home tween carries the completion callback,
	/// and only the start-game and cards panels travel with home. A null callback becomes an empty
	/// string so the hash always holds a string.
	/// </summary>
	private void MovePanelsDown(string callback){
		if(callback == null){
			callback = string.Empty;
		}
		MoveLandScapeDown();
		iTween.ValueTo(this.gameObject,iTween.Hash(
			"from", homePanel.anchoredPosition, 
			"to", new Vector2(homePanel.anchoredPosition.x, homePanel.anchoredPosition.y + panelSize.y *2),
			"time", panelMoveTime, 
			"onupdate", "MoveHomePanelUpdate",
			"oncomplete", callback, 
			"easetype", panelEaseType)
		);
		// Each accompanying panel moves only while its container is active, so hidden panels keep
		// their positions.
		if(startGameContainer.activeSelf){
			iTween.ValueTo(this.gameObject,iTween.Hash(
				"from", startGamePanel.anchoredPosition, 
				"to", new Vector2(startGamePanel.anchoredPosition.x, startGamePanel.anchoredPosition.y + panelSize.y *2),
				"time", panelMoveTime, 
				"onupdate", "MoveStartGamePanelUpdate", 
				"easetype", panelEaseType)
			);
		}
		if(cardsContainer.activeSelf){
			iTween.ValueTo(this.gameObject,iTween.Hash(
				"from", cardsPanel.anchoredPosition, 
				"to", new Vector2(cardsPanel.anchoredPosition.x, cardsPanel.anchoredPosition.y + panelSize.y *2),
				"time", panelMoveTime, 
				"onupdate", "MoveCardsPanelUpdate", 
				"easetype", panelEaseType)
			);
		}
	}
	
	/// <summary>
	/// Mirror of MovePanelsDown that subtracts the same vertical step. Calling it after
	/// MovePanelsDown returns every moved panel to where it was.
	/// </summary>
	private void MovePanelsUp(string callback){
		if(callback == null){
			callback = string.Empty;
		}
		MoveLandScapeUp();
		iTween.ValueTo(this.gameObject,iTween.Hash(
			"from", homePanel.anchoredPosition, 
			"to", new Vector2(homePanel.anchoredPosition.x, homePanel.anchoredPosition.y - panelSize.y *2),
			"time", panelMoveTime, 
			"onupdate", "MoveHomePanelUpdate",
			"oncomplete", callback, 
			"easetype", panelEaseType)
		);
		if(startGameContainer.activeSelf){
			iTween.ValueTo(this.gameObject,iTween.Hash(
				"from", startGamePanel.anchoredPosition, 
				"to", new Vector2(startGamePanel.anchoredPosition.x, startGamePanel.anchoredPosition.y - panelSize.y *2),
				"time", panelMoveTime, 
				"onupdate", "MoveStartGamePanelUpdate", 
				"easetype", panelEaseType)
			);
		}
		if(cardsContainer.activeSelf){
			iTween.ValueTo(this.gameObject,iTween.Hash(
				"from", cardsPanel.anchoredPosition, 
				"to", new Vector2(cardsPanel.anchoredPosition.x, cardsPanel.anchoredPosition.y - panelSize.y *2),
				"time", panelMoveTime, 
				"onupdate", "MoveCardsPanelUpdate", 
				"easetype", panelEaseType)
			);
		}
	}
	
	/// <summary>
	/// Horizontal slide that adds panelSize.x*2. It moves home plus any of the high score, settings
	/// and credits panels whose containers are active.
	/// </summary>
	private void MovePanelsLeft(string callback){
		if(callback == null){
			callback = string.Empty;
		}
		MoveLandScapeLeft();
		iTween.ValueTo(this.gameObject,iTween.Hash(
			"from", homePanel.anchoredPosition, 
			"to", new Vector2(homePanel.anchoredPosition.x + panelSize.x *2, homePanel.anchoredPosition.y),
			"time", panelMoveTime, 
			"onupdate", "MoveHomePanelUpdate",
			"oncomplete", callback, 
			"easetype", panelEaseType)
		);
		// only one panel is open at the time so we check to which panel we currently move
		if(highscoreContainer.activeSelf){
			iTween.ValueTo(this.gameObject,iTween.Hash(
				"from", highscorePanel.anchoredPosition, 
				"to", new Vector2(highscorePanel.anchoredPosition.x + panelSize.x *2, highscorePanel.anchoredPosition.y),
				"time", panelMoveTime, 
				"onupdate", "MoveHighScorePanelUpdate", 
				"easetype", panelEaseType)
			);
		}
		if(settingsContainer.activeSelf){
			iTween.ValueTo(this.gameObject,iTween.Hash(
				"from", settingsPanel.anchoredPosition, 
				"to", new Vector2(settingsPanel.anchoredPosition.x + panelSize.x *2, settingsPanel.anchoredPosition.y),
				"time", panelMoveTime, 
				"onupdate", "MoveSettingsPanelUpdate", 
				"easetype", panelEaseType)
			);
		}
		if(creditsContainer.activeSelf){
			iTween.ValueTo(this.gameObject,iTween.Hash(
				"from", creditsPanel.anchoredPosition, 
				"to", new Vector2(creditsPanel.anchoredPosition.x + panelSize.x *2, creditsPanel.anchoredPosition.y),
				"time", panelMoveTime, 
				"onupdate", "MoveCreditsPanelUpdate", 
				"easetype", panelEaseType)
			);
		}
	}
	
	/// <summary>
	/// Mirror of MovePanelsLeft that subtracts the step. Unlike the settings and credits panels,
	/// highscorePanel moves here whether or not its container is active.
	/// </summary>
	private void MovePanelsRight(string callback){
		if(callback == null){
			callback = string.Empty;
		}
		MoveLandScapeRight();
		iTween.ValueTo(this.gameObject,iTween.Hash(
			"from", homePanel.anchoredPosition, 
			"to", new Vector2(homePanel.anchoredPosition.x - panelSize.x *2, homePanel.anchoredPosition.y),
			"time", panelMoveTime, 
			"onupdate", "MoveHomePanelUpdate",
			"oncomplete", callback, 
			"easetype", panelEaseType)
		);
		iTween.ValueTo(this.gameObject,iTween.Hash(
			"from", highscorePanel.anchoredPosition, 
			"to", new Vector2(highscorePanel.anchoredPosition.x - panelSize.x *2, highscorePanel.anchoredPosition.y),
			"time", panelMoveTime, 
			"onupdate", "MoveHighScorePanelUpdate", 
			"easetype", panelEaseType)
		);
		if(settingsContainer.activeSelf){
			iTween.ValueTo(this.gameObject,iTween.Hash(
				"from", settingsPanel.anchoredPosition, 
				"to", new Vector2(settingsPanel.anchoredPosition.x - panelSize.x *2, settingsPanel.anchoredPosition.y),
				"time", panelMoveTime, 
				"onupdate", "MoveSettingsPanelUpdate", 
				"easetype", panelEaseType)
			);
		}
		if(creditsContainer.activeSelf){
			iTween.ValueTo(this.gameObject,iTween.Hash(
				"from", creditsPanel.anchoredPosition, 
				"to", new Vector2(creditsPanel.anchoredPosition.x - panelSize.x *2, creditsPanel.anchoredPosition.y),
				"time", panelMoveTime, 
				"onupdate", "MoveCreditsPanelUpdate", 
				"easetype", panelEaseType)
			);
		}
	}

	/// <summary>
	/// The whole landscape shifts 2 world units with the vertical panel slides. Targets come from
	/// the current position at call time, so a slide started mid-tween begins from wherever the
	/// landscape is.
	/// </summary>
	void MoveLandScapeUp(){
		iTween.MoveTo(landScapeContainer, iTween.Hash(
			"position", new Vector3(landScapeContainer.transform.position.x, landScapeContainer.transform.position.y + 2f),
			"time", panelMoveTime,
			"easetype", panelEaseType)
		);
	}
	
	void MoveLandScapeDown(){
		iTween.MoveTo(landScapeContainer, iTween.Hash(
			"position", new Vector3(landScapeContainer.transform.position.x, landScapeContainer.transform.position.y - 2f),
			"time", panelMoveTime,
			"easetype", panelEaseType)
		);
	}
	
	/// <summary>
	/// The layers move by different amounts (front 1, mid 0.5, back and stars 0.25) to give a
	/// parallax effect. MoveLandScapeRight applies the exact opposite offsets, so a show/hide pair
	/// returns each layer to its start when each tween finishes.
	/// </summary>
	void MoveLandScapeLeft(){
		iTween.MoveTo(landScapeFront, iTween.Hash(
			"position", new Vector3(landScapeFront.transform.position.x - 1f, landScapeFront.transform.position.y),
			"time", panelMoveTime,
			"easetype", panelEaseType)
		);
		iTween.MoveTo(landScapeMid, iTween.Hash(
			"position", new Vector3(landScapeMid.transform.position.x - 0.5f, landScapeMid.transform.position.y),
			"time", panelMoveTime,
			"easetype", panelEaseType)
		);
		iTween.MoveTo(landScapeBack, iTween.Hash(
			"position", new Vector3(landScapeBack.transform.position.x - 0.25f, landScapeBack.transform.position.y),
			"time", panelMoveTime,
			"easetype", panelEaseType)
		);
		iTween.MoveTo(landsCapeStars, iTween.Hash(
			"position", new Vector3(landsCapeStars.transform.position.x - 0.25f, landsCapeStars.transform.position.y),
			"time", panelMoveTime,
			"easetype", panelEaseType)
		);
	}
	
	void MoveLandScapeRight(){
		iTween.MoveTo(landScapeFront, iTween.Hash(
			"position", new Vector3(landScapeFront.transform.position.x + 1f, landScapeFront.transform.position.y),
			"time", panelMoveTime,
			"easetype", panelEaseType)
		);
		iTween.MoveTo(landScapeMid, iTween.Hash(
			"position", new Vector3(landScapeMid.transform.position.x + 0.5f, landScapeMid.transform.position.y),
			"time", panelMoveTime,
			"easetype", panelEaseType)
		);
		iTween.MoveTo(landScapeBack, iTween.Hash(
			"position", new Vector3(landScapeBack.transform.position.x + 0.25f, landScapeBack.transform.position.y),
			"time", panelMoveTime,
			"easetype", panelEaseType)
		);
		iTween.MoveTo(landsCapeStars, iTween.Hash(
			"position", new Vector3(landsCapeStars.transform.position.x + 0.25f, landsCapeStars.transform.position.y),
			"time", panelMoveTime,
			"easetype", panelEaseType)
		);
	}
	
	//Helper methods performing the UI animations over the time on update
	
	void MoveHomePanelUpdate(Vector2 value)
	{
		// The onupdate targets receive the interpolated Vector2 each frame. iTween finds them by
		// the method-name strings in the hashes above, so renaming one breaks its slide without a
		// compile error.
		homePanel.anchoredPosition = value;
	}
	
	void MoveStartGamePanelUpdate(Vector2 value)
	{
		startGamePanel.anchoredPosition = value;
	}
	
	void MoveHighScorePanelUpdate(Vector2 value)
	{
		highscorePanel.anchoredPosition = value;
	}

	void MoveCardsPanelUpdate(Vector2 value)
	{
		cardsPanel.anchoredPosition = value;
	}
	
	void MoveSettingsPanelUpdate(Vector2 value)
	{
		settingsPanel.anchoredPosition = value;
	}

	void MoveCreditsPanelUpdate(Vector2 value)
	{
		creditsPanel.anchoredPosition = value;
	}

	/// <summary>
	/// Timeline: a 2.5 s delay, then the bubble is shown for 3 s, then 1 s for the hide animation
	/// before it is deactivated, 6.5 s in total.
	/// </summary>
	private IEnumerator ShowUnicornSpeechBubble()
	{
		// Wait a bit time to load other stuff will blocking
		yield return new WaitForSeconds(2.5f);

		// Display bubble 1st time when the view starts
		unicornSpeechBubble.gameObject.SetActive(true);
		// The int overload of Random.Range excludes its maximum, so this picks one of the keys
		// unicorn.conversation.1 to unicorn.conversation.8.
		unicornSpeechBubbleTxt.text = I18N.Instance.Get("unicorn.conversation." + UnityEngine.Random.Range(1,9));
		
		// Adjust the size to the length of the text
		ContentSizeFitter sizeFitter = unicornSpeechBubble.GetComponent<ContentSizeFitter>();
		// Caps the bubble width at 130. A wider bubble stops auto-fitting horizontally and is
		// pinned to 130 with its height kept; a narrower one keeps fitting its preferred width.
		if(unicornSpeechBubble.sizeDelta.x > 130f)
		{
			sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
			unicornSpeechBubble.sizeDelta = new Vector2(130f, unicornSpeechBubble.sizeDelta.y);
		}
		else
		{
			sizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
		}

		// Hide after 3 seconds
		yield return new WaitForSeconds(3f);

		unicornSpeechBubble.GetComponent<Animator>().SetTrigger("hide");

		// Wait some time for animation and then hide container
		yield return new WaitForSeconds(1f);
		unicornSpeechBubble.gameObject.SetActive(false);
	}

	/// <summary>
	/// Copies the developer input fields into ApplicationModel.DevInput as raw text and toggle
	/// states, with no parsing. Both game start paths call it before loading the level.
	/// </summary>
	private void HandleDevInput(){
		ApplicationModel.DevInput.Room = room.text;
		ApplicationModel.DevInput.Difficulty = difficulty.text;
		ApplicationModel.DevInput.GenerateRandomLoot = generateRandomLoot.isOn;
		ApplicationModel.DevInput.GenerateMoreRandomLoot = generateMoreRandomLoot.isOn;
		ApplicationModel.DevInput.IsTestBoss = isTestBoss.isOn;
	}

	/// <summary>
	/// Left empty: texts are updated on language change through RefreshI18N instead.
	/// </summary>
	public override void InitStaticI18N(){
	}

	#endregion

	#region Authentication
	/// <summary>
	/// When online, the daily run stays available but openManualUserOverlay is set, so
	/// StartGameDaily shows the name form first. When offline, both the daily and high score
	/// buttons are locked.
	/// </summary>
	public void SocialRegisterFailed(){
		if(ApplicationModel.UserInfo.IsOnline){
			startDailyGameBtn.SetInteractable(true);
			startDailyGameBtnAnim.enabled = false;
			startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;

			openManualUserOverlay = true;
		}
		else{
			startDailyGameBtnAnim.enabled = false;
			startDailyGameBtn.SetInteractable(false);
			startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;

			highScoreBtn.SetInteractable(false);

			isDailyRunAllowed = false;
		}
		
		InitServices();
	}

	public void SocialRegisterSuccess(){
		highScoreBtn.SetInteractable(true);
		isDailyRunAllowed = true;
		InitServices();
		
		startDailyGameBtnAnim.enabled = false;
		startDailyGameBtn.SetInteractable(true);
		startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;
	}

	/// <summary>
	/// The high score and daily buttons both follow the current online state.
	/// </summary>
	public void SocialLoginFailed(){
		
		InitServices();

		highScoreBtn.SetInteractable(ApplicationModel.UserInfo.IsOnline);
		startDailyGameBtn.SetInteractable(ApplicationModel.UserInfo.IsOnline);

		startDailyGameBtnAnim.enabled = false;
		startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;

	}

	/// <summary>
	/// High scores are unlocked whatever the online state; only the daily button follows IsOnline.
	/// </summary>
	public void SocialLoginSuccess(){
		
		InitServices();

		startDailyGameBtn.SetInteractable(ApplicationModel.UserInfo.IsOnline);
		startDailyGameBtnAnim.enabled = false;
		startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;

		highScoreBtn.SetInteractable(true);
		isDailyRunAllowed = true;
	}

	// The user was not registered for manual login so we must switch to social login
	public void ManualLoginFailed(){
		// High scores stay locked after a failed manual login, even though the daily button may be
		// enabled when online.
		isDailyRunAllowed = false;
		highScoreBtn.SetInteractable(false);
		
		InitServices();

		startDailyGameBtn.SetInteractable(ApplicationModel.UserInfo.IsOnline);
		startDailyGameBtnAnim.enabled = false;
		startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;
	}
	
	// Users name was there and could be verified so allow daily run
	public void ManualLoginSuccess(){
		isDailyRunAllowed = true;
		highScoreBtn.SetInteractable(true);
		
		InitServices();

		startDailyGameBtn.SetInteractable(ApplicationModel.UserInfo.IsOnline);
		startDailyGameBtnAnim.enabled = false;
		startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;
	}
	
	// The user was not registered for manual login so we must switch to social login
	public void ManualRegisterFailed(){
		
		InitServices();

		isDailyRunAllowed = false;
		highScoreBtn.SetInteractable(ApplicationModel.UserInfo.IsOnline);
		startDailyGameBtn.SetInteractable(ApplicationModel.UserInfo.IsOnline);
		startDailyGameBtnAnim.enabled = false;
		startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;
	}
	
	// Users name was there and could be verified so allow daily run
	public void ManualRegisterSuccess(){
		
		InitServices();

		isDailyRunAllowed = true;
		highScoreBtn.SetInteractable(true);
		startDailyGameBtn.SetInteractable(ApplicationModel.UserInfo.IsOnline);
		startDailyGameBtnAnim.enabled = false;
		startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;

		// StartGameDaily is where the name form is shown, so a successful registration goes
		// straight on to the daily start.
		StartGameDailyInternal();
	}

	public void SocialSwitchFailed(){
		
	}
	
	/// <summary>
	/// Passed to HandleShowAchievements, so a successful switch from the achievements button
	/// unlocks the same buttons as a social login.
	/// </summary>
	public void SocialSwitchSuccess(){
		InitServices();
		
		highScoreBtn.SetInteractable(true);
		isDailyRunAllowed = true;
		startDailyGameBtn.SetInteractable(ApplicationModel.UserInfo.IsOnline);

		startDailyGameBtnAnim.enabled = false;
		startDailyGameBtnImage.sprite = startDailyGameBtnDoneSprite;
	}

	/// <summary>
	/// Sets both the static availability flag and the default board: friends when the signed-in
	/// user has at least one friend, all otherwise.
	/// </summary>
	public void FriendsLoaded(){
		if(Social.localUser.friends != null && Social.localUser.friends.Length > 0){
			friendsAvailable = true;
			friendsMode = "friends";
		}
		else{
			friendsAvailable = false;
			friendsMode = "all";
		}
	}

	/// <summary>
	/// The six login and register callbacks passed to DoLogin each call this, so the services are
	/// initialised with whatever UserInfo the chosen path left. RateApp.AppOpened decides whether
	/// the rating overlay appears.
	/// </summary>
	private void InitServices(){
		AchievementsService.Init(ApplicationModel.UserInfo);
		CardsService.Init(ApplicationModel.UserInfo, false);

		bool appOpened = ApplicationModel.RateApp.AppOpened();
		
		if(appOpened){
			rateAppOverlay.SetActive(true);
			Debug.Log ("Rate me popup time!!!");
		}
		else{
			Debug.Log ("No rate me popup");
		}
	}

	/// <summary>
	/// The button index maps 0 to Yes, 1 to AskLater and 2 to NeverAgain. Any other value records
	/// no reaction, but the overlay is still hidden.
	/// </summary>
	public void RateAppReaction(int reaction){
		switch(reaction){
			case 0:
			ApplicationModel.RateApp.PopUpReaction(ApplicationModel.RateApp.RateAppReaction.Yes);
			break;
			case 1:
			ApplicationModel.RateApp.PopUpReaction(ApplicationModel.RateApp.RateAppReaction.AskLater);
			break;
			case 2:
			ApplicationModel.RateApp.PopUpReaction(ApplicationModel.RateApp.RateAppReaction.NeverAgain);
			break;
		}
		rateAppOverlay.SetActive(false);
	}

	public void OnCreateManualUserBtnClicked(){
		// The whole name must be letters or digits, so "a!!" is refused.
		if(Regex.IsMatch(nameInput.text, @"^[a-zA-Z0-9]+$", RegexOptions.IgnoreCase)){
			CreateManualUser();
		}
		else{
			// The empty delegate lets the dialog simply close and leaves the name form open for
			// another try.
			DialogManager.Instance.ShowSubmitDialog (I18N.Instance.Get ("error.title"), I18N.Instance.Get ("error.user_name_format"), 
			                                         delegate(bool obj) {
			});
		}
	}

	public void OnCreateManualUserCancelBtnClicked(){
		// Replaces UserInfo with ID -1 and null name fields before the failure handler
		// re-evaluates the buttons.
		ApplicationModel.UserInfo = new UserInfo(-1, null, null, null, true);
		ManualRegisterFailed ();
	}
	
	private void CreateManualUser()
	{
		// The activity spinner stays visible until the backend callback, which hides it before
		// handling any result.
		nameChangeActivity.SetActive (true);
		string userName = nameInput.text;

		// The typed name is passed both as the user name and as the alias.
		UserService.Instance.SaveUserInfo(
			userName, 
			UserInfo.LoginMode.Manual, 
			userName, 
			delegate(int userID, BackendService.ErrorType error) {
			nameChangeActivity.SetActive (false);
			
			if(error == BackendService.ErrorType.None){
				// As we no longer use Social Login in manual mode we can use playerprefs again and save user ID and name
				PlayerPrefs.SetInt("UserIDV1", userID);
				PlayerPrefs.SetString("UserNameV1", userName);
				PlayerPrefs.SetString("LoginMode", UserInfo.LoginMode.Manual.ToString());
				PlayerPrefs.SetString("Alias", userName);
				
				ApplicationModel.UserInfo = new UserInfo(userID, userName, UserInfo.LoginMode.Manual, userName, true);
				
				nameChangeContainer.SetActive(false);
				
				ManualRegisterSuccess();
			}
			else if(error == BackendService.ErrorType.UserExists){
				DialogManager.Instance.ShowSubmitDialog (I18N.Instance.Get ("error.title"), I18N.Instance.Get ("error.user_name_exists"), 
				                                         delegate(bool obj) {
				});
			}
			else{
				DialogManager.Instance.ShowSubmitDialog (I18N.Instance.Get ("error.title"), I18N.Instance.Get ("error.no_inet_connection"), 
				                                         delegate(bool obj) {
				});		
			}
		});
	}

	#endregion

	#region Home Screen
	/// <summary>
	/// The start panel is placed one vertical step on the side opposite the slide, so it reaches 0
	/// as home leaves. With rect.y -350 it starts at 700 and moves by -700 to 0, while home goes
	/// from 0 to -700.
	/// </summary>
	public void ShowStartGameContainer(){
		// Clearing the flag at once means no screen flag is true during the slide, so Escape is
		// ignored until the completion method runs.
		homeActive = false;
		startGamePanel.anchoredPosition = new Vector2(0f, -homePanel.rect.y *2);
		startGameContainer.SetActive(true);
		MovePanelsDown("ShowStartGameContainerComplete");
	}
	
	/// <summary>
	/// Called by name from the home tween's oncomplete once the slide ends.
	/// </summary>
	public void ShowStartGameContainerComplete(){
		homeContainer.SetActive(false);
		startGameActive = true;
	}
	
	public void HideStartGameCotnainer(){
		// Home is reactivated before the slide so it is visible while it moves back into view.
		homeContainer.SetActive(true);
		MovePanelsUp("HideStartGameContainerComplete");
		startGameActive = false;
	}
	
	private void HideStartGameContainerComplete(){
		startGameContainer.SetActive(false);
		homeActive = true;
	}

	#endregion

	#region Cards screen
	public void ShowCards(){
		FlurryAnalytics.logEvent ("Cards - Viewed", false);
		cardsContainer.SetActive(true);
		// Placed a step below, opposite the upward slide, so MovePanelsUp brings it to 0.
		cardsPanel.anchoredPosition = new Vector2(0f, homePanel.rect.y *2);
		MovePanelsUp("CardsContainerVisible");
		homeActive = false;
	}
	
	/// <summary>
	/// Cards are loaded only after the slide completes, so the animation is not competing with the
	/// grid being built.
	/// </summary>
	private void CardsContainerVisible(){
		homeContainer.SetActive(false);

		StartCoroutine(LoadMyCards());

		cardsActive = true;
	}

	/// <summary>
	/// Clears the grid and shows the spinner only when CardsService says a sync is needed. It then
	/// waits for end of frame and builds the grid inside the Sync callback, which does not check
	/// the success flag.
	/// </summary>
	public IEnumerator LoadMyCards(){
		// Remove the current cards in view if there are any
		for(int i=0; i<cardsTable.transform.childCount; i++){
			Destroy(cardsTable.transform.GetChild(i).gameObject);	
		}

		// Only show activity indicator when we have to sync first
		if(CardsService.Instance.MustSync()){
			cardsActivityIndicator.SetActive(true);
		}

		yield return new WaitForEndOfFrame();

		CardsService.Instance.Sync((bool success) => {
			List<CardView> cards = CardsService.Instance.GetMyCards();

			GridLayoutGroup layout = cardsTable.GetComponent<GridLayoutGroup>();
			// Because we have the card detail info visible on top of the table when selecting a card we must change the table size temporarily
			layout.cellSize = new Vector2(cardsRelativeDimensions.rect.width/4, layout.cellSize.y);
		
			// Display cards
			for(int i=0; i<cards.Count; i++){
				GameObject uiCardObj;
				// Found cards get the interactive prefab, wired to this controller, its card data
				// and the shared details panel. Cards never found get the unknown prefab with no
				// wiring.
				if(cards[i].FoundCount > 0){
					uiCardObj = Instantiate(cardPrefab);
					uiCardObj.GetComponent<CardUIController>().menuController = this;
					uiCardObj.GetComponent<CardUIController>().CardView = cards[i];
					uiCardObj.GetComponent<CardUIController>().CardDetailsPanel = cardDetailsPanel;
				}
				else{
					uiCardObj = Instantiate(unknownCardPrefab);
				}
				uiCardObj.transform.SetParent(cardsTable.transform);
				// SetParent keeps world scale by default, so the local scale is reset to 1 to
				// match the grid.
				uiCardObj.transform.localScale = Vector2.one;
			}
			// The spinner is hidden after every sync callback, including when it was never shown.
			cardsActivityIndicator.SetActive(false);
		});
	}

	public void HideCards(){
		homeContainer.SetActive(true);
		MovePanelsDown("HideCardsComplete");
		cardsActive = false;
	}
	
	private void HideCardsComplete(){
		cardsContainer.SetActive(false);
		homeActive = true;
	}
	
	public void ShowMoreGames(){
		FlurryAnalytics.logEvent ("More Games - Viewed", false);
		NoodleNews.OpenMoreGames ();
	}

	#endregion
	#region Credits Screen
	public void ShowCreditsContainer(){
		FlurryAnalytics.logEvent ("Credits - Viewed", false);
		creditsContainer.SetActive(true);
		// Credits open from the settings screen, not home. The panel starts one horizontal step
		// opposite the slide so MovePanelsLeft brings it to 0.
		creditsPanel.anchoredPosition = new Vector2(-panelSize.x *2, 0f);
		MovePanelsLeft("ShowCreditsContainerComplete");
		settingsActive = false;
	}
	
	private void ShowCreditsContainerComplete(){
		settingsContainer.SetActive(false);
		creditsActive = true;
	}
	
	public void HideCreditsContainer(){
		settingsContainer.SetActive(true);
		// Reactivates settings before sliding back so settings, rather than home, is the screen
		// shown afterwards.
		MovePanelsRight("HideCreditsContainerComplete");
		creditsActive = false;
	}
	
	private void HideCreditsContainerComplete(){
		creditsContainer.SetActive(false);
		settingsActive = true;
	}
	
	
	#endregion
	#region High Score
	/// <summary>
	/// Only the first row with the user's ID on a board is highlighted and remembered. Both are
	/// reset whenever the general or daily board reloads.
	/// </summary>
	private bool bestUserScoreFound;
	private RectTransform bestUserScorePosition;
	public void HighScoreBtnClicked(){
		highscoreContainer.SetActive(true);
		// homePanel.rect.x*2 equals the step MovePanelsRight subtracts, so the panel arrives at 0.
		highscorePanel.anchoredPosition = new Vector2(homePanel.rect.x *2, 0);
		MovePanelsRight("HighScorePanelVisible");
		highScoreActivity.SetActive(true);

		// Needs both the stored flag and a current non-empty friends list from Social before the
		// selector is offered.
		if(friendsAvailable && Social.localUser.friends != null && Social.localUser.friends.Length > 0){
			currenthighScoreTopOptionIndex = 0;
			friendsMode = friendsOptionsList[currenthighScoreTopOptionIndex];
			friendsOptions.SetActive(true);
			friendsOptionsTxt.text = I18N.Instance.Get("friendsOptions." + friendsOptionsList[currenthighScoreTopOptionIndex]);
			// offsetMax.y is the distance from the top anchor, so -120 leaves room for the
			// selector row and -85 does not.
			highScoreTableWrapper.offsetMax = new Vector2(highScoreTableWrapper.offsetMax.x, -highScoreWrapperFriends);
		}
		else{
			highScoreTableWrapper.offsetMax = new Vector2(highScoreTableWrapper.offsetMax.x, -highScoreWrapperNoFriends);
			currenthighScoreTopOptionIndex = 1;
			friendsMode = friendsOptionsList[currenthighScoreTopOptionIndex];
			friendsOptions.SetActive(false);
		}

		homeActive = false;
	}

	public void ExitHighScore(){
		homeContainer.SetActive(true);
		MovePanelsLeft("ExitHighScoreComplete");
		highScoreActive = false;
	}

	private void ExitHighScoreComplete(){
		highscoreContainer.SetActive(false);
		homeActive = true;
	}

	private void HighScorePanelVisible(){
		homeContainer.SetActive(false);
		// The screen always opens on the general board, whichever board was shown last time.
		LoadGeneralHighScore();
		highScoreActive = true;
	}

	private bool highScoreLoading;
	

	/// <summary>
	/// Yielding one frame and then to end of frame lets the spinner draw before the request starts.
	/// friendsMode decides between the friends board and the global board, and mode selects general
	/// or daily.
	/// </summary>
	private IEnumerator StartLoadHighScore(string mode){
		highScoreLoading = true;
		yield return null;
		highScoreActivity.SetActive(true);

		yield return new WaitForEndOfFrame();

		if(moreDataAvailable){
			if(friendsMode == "friends"){
				HighScoreService.Instance.GetFriendsHighScore(ApplicationModel.UserInfo.UserName, ApplicationModel.UserInfo.Mode, Social.localUser.friends, mode, page, LoadHighScoreCallback);
			}
			else{
				HighScoreService.Instance.GetHighScore(mode, page, LoadHighScoreCallback);
			}
		}
		else{
			// With no more pages, only the loading state is cleared and no request is made.
			highScoreLoading = false;
			highScoreActivity.SetActive(false);
		}
	}

	/// <summary>
	/// page is 1-based, and currentScoreRow is the rank given to the next row added. Both are reset
	/// by the general and daily loaders.
	/// </summary>
	private int page = 1;
	private int currentScoreRow = 1;
	private bool moreDataAvailable = true;

	/// <summary>
	/// Rows are appended and ranks keep counting from currentScoreRow across pages, so page 2 of
	/// 20-row pages starts at rank 21. On failure no rows are added and moreDataAvailable stays
	/// true, so scrolling retries the same page; only a page that arrives moves the page number on.
	/// </summary>
	public void LoadHighScoreCallback(bool success, List<ScoreData> scores){
		if(success){
			page++;
			if(scores.Count > 0){
				for(int i=0; i<scores.Count; i++){
					GameObject scoreRow = Instantiate(highScoreRowPrefab);
					HighScoreRow rowData = scoreRow.GetComponent<HighScoreRow>();
					rowData.rankTxt.text = currentScoreRow + "";
					rowData.aliasTxt.text = scores[i].Alias.ToUpper();
					rowData.pointsTxt.text = scores[i].Points + "";
					scoreRow.transform.SetParent(highScoreTableContainer.transform);
					scoreRow.transform.localScale = Vector2.one;

					if(scores[i].UserID == ApplicationModel.UserInfo.UserID && !bestUserScoreFound){
						bestUserScorePosition = scoreRow.GetComponent<RectTransform>();
						bestUserScoreFound = true;
						rowData.highlight.SetActive(true);
					}

					currentScoreRow++;			
				}
			}
			else{
				moreDataAvailable = false;
			}
		}

		highScoreLoading = false;
		highScoreActivity.SetActive(false);
	}

	/// <summary>
	/// Shows stored local scores in one pass, every row with the current user's alias. Setting mode
	/// to "local" stops scroll paging, and page, moreDataAvailable and the highlight state are left
	/// as they were.
	/// </summary>
	public void LoadLocalHighScore(){

		for(int i=0; i<highScoreTableContainer.transform.childCount; i++){
			Destroy(highScoreTableContainer.transform.GetChild(i).gameObject);
		}
		
		currentScoreRow = 1;

		mode = "local";

		List<int> scores = HighScoreService.Instance.GetLocalHighScores();
		// Sort highest scores first
		scores.Sort( delegate(int a, int b) { return -1 * a.CompareTo(b); } );
		for(int i=0; i<scores.Count; i++){
			GameObject scoreRow = Instantiate(highScoreRowPrefab);
			HighScoreRow rowData = scoreRow.GetComponent<HighScoreRow>();
			rowData.rankTxt.text = currentScoreRow + "";
			rowData.aliasTxt.text = ApplicationModel.UserInfo.Alias;
			rowData.pointsTxt.text = scores[i] + "";
			scoreRow.transform.SetParent(highScoreTableContainer.transform);
			scoreRow.transform.localScale = Vector2.one;
			
			currentScoreRow++;			
		}
	}

	/// <summary>
	/// The paging state must be reset before the coroutine starts, because StartLoadHighScore reads
	/// moreDataAvailable and the request uses page.
	/// </summary>
	public void LoadGeneralHighScore(){
		FlurryAnalytics.logEvent ("Global Highscore - Viewed", false);
		for(int i=0; i<highScoreTableContainer.transform.childCount; i++){
			Destroy(highScoreTableContainer.transform.GetChild(i).gameObject);
		}

		bestUserScoreFound = false;
		bestUserScorePosition = null;
		
		page = 1;
		currentScoreRow = 1;
		moreDataAvailable = true;
		
		mode = "general";
		
		StartCoroutine(StartLoadHighScore(mode));
	}

	public void LoadDailyHighScore(){
		FlurryAnalytics.logEvent ("Daily Highscore - Viewed", false);
		for(int i=0; i<highScoreTableContainer.transform.childCount; i++){
			Destroy(highScoreTableContainer.transform.GetChild(i).gameObject);
		}

		bestUserScoreFound = false;
		bestUserScorePosition = null;

		page = 1;
		currentScoreRow = 1;
		moreDataAvailable = true;
		
		mode = "daily";

		StartCoroutine(StartLoadHighScore(mode));
	}

	/// <summary>
	/// Holds "general", "daily" or "local" and decides paging and which board the friend selector
	/// reloads. It is null until a board is first loaded.
	/// </summary>
	private string mode;

	/// <summary>
	/// Wraps at the end of the list: with the two default entries, index 1 goes to 0. Any mode
	/// other than "daily", including "local", reloads the general board.
	/// </summary>
	public void NextFriendOptionClicked(){
		if(currenthighScoreTopOptionIndex == friendsOptionsList.Count -1){
			currenthighScoreTopOptionIndex = 0;
		}
		else{
			currenthighScoreTopOptionIndex++;
		}
		friendsMode = friendsOptionsList[currenthighScoreTopOptionIndex];
		friendsOptionsTxt.text = I18N.Instance.Get("friendsOptions." + friendsOptionsList[currenthighScoreTopOptionIndex]);
		if(mode == "daily"){
			LoadDailyHighScore();
		}
		else{
			LoadGeneralHighScore();
		}
	}

	/// <summary>
	/// Wraps backwards: index 0 goes to the last entry, then the board reloads as in
	/// NextFriendOptionClicked.
	/// </summary>
	public void PreviousFriendOptionClicked(){
		if(currenthighScoreTopOptionIndex == 0){
			currenthighScoreTopOptionIndex = friendsOptionsList.Count -1;
		}
		else{
			currenthighScoreTopOptionIndex--;
		}
		friendsMode = friendsOptionsList[currenthighScoreTopOptionIndex];
		friendsOptionsTxt.text = I18N.Instance.Get("friendsOptions." + friendsOptionsList[currenthighScoreTopOptionIndex]);
		if(mode == "daily"){
			LoadDailyHighScore();
		}
		else{
			LoadGeneralHighScore();
		}
	}


	#region Scroll

	/// <summary>
	/// Compared against unscaled time, so a zero time scale does not freeze the throttle.
	/// </summary>
	private float nextHighScorePageTime;
	

	public void HighScoreScrollbarValueChanged(){
		// Fires when the scrollbar is within the bottom 20% (vertical value 1 is top, 0 is
		// bottom). highScoreLoading blocks overlapping requests and nextHighScorePageTime allows at
		// most one page request every 2 unscaled seconds. Local scores are one complete list, so
		// they never page.
		if(!highScoreLoading && highScoreScrollRect.verticalScrollbar.value <= 0.2f && mode != "local" && Time.unscaledTime > nextHighScorePageTime ){
			StartCoroutine(StartLoadHighScore(mode));
			nextHighScorePageTime = Time.unscaledTime + 2f;
		}
	}
	
	/// <summary>
	/// Waits 0.1 s for the layout to settle, then tweens the scrollbar from the top (1) to the
	/// row's share of the table height. A row at local y -300 in a 1000-tall table gives 1 -
	/// 300/1000 = 0.7.
	/// </summary>
	IEnumerator ScrollToUserPosition(RectTransform position){
		yield return new WaitForSeconds(0.1f);
		float tableHeight = highScoreTableContainer.GetComponent<RectTransform>().rect.height;
		
		iTween.ValueTo(this.gameObject,iTween.Hash(
			"from", 1f, 
			"to", 1f - (position.localPosition.y *-1) / tableHeight, 
			"onUpdate", "ScrollSmooth",
			"time", 0.5f)
		);
	}
	
	void ScrollSmooth(float value)
	{
		// Canvases are rebuilt before and after setting the value so the scroll rect uses the
		// current layout, and the change shows in the same frame.
		Canvas.ForceUpdateCanvases();
		highScoreScrollRect.verticalScrollbar.value = value;
		Canvas.ForceUpdateCanvases();
	}
	#endregion
	#endregion
	#region Game Start
	/// <summary>
	/// Records dev input, shows the loading overlay with a random message, and initialises the
	/// achievement and card services before loading build index 1 asynchronously.
	/// </summary>
	public void StartGameNormal(){
		FlurryAnalytics.logEvent ("Card Hunt - Started", false);
		HandleDevInput();
		Time.timeScale = 1f;

		SetRandomLoadingText ();

		levelLoadingContainer.SetActive(true);


		if(ApplicationModel.UserInfo != null) {
			AchievementsService.Init(ApplicationModel.UserInfo);
			CardsService.Init(ApplicationModel.UserInfo, false);
		} else {
			// Without a logged-in user, both services get a manual-mode user with ID -1 and no
			// name, so the normal game can still start.
			AchievementsService.Init(new UserInfo(-1, null, UserInfo.LoginMode.Manual, null, false));
			CardsService.Init(new UserInfo(-1, null, UserInfo.LoginMode.Manual, null, false), false);
		}

		ApplicationModel.CurrentGameMode = GameMode.Normal;
		Application.LoadLevelAsync(1);

	}
	#region Daily Run
	/// <summary>
	/// Set only by SocialRegisterFailed when online. It makes the daily start show the name form
	/// instead of launching.
	/// </summary>
	bool openManualUserOverlay;

	public void StartGameDaily(){
		FlurryAnalytics.logEvent ("Daily Run - Started", false);
		if(openManualUserOverlay){
			nameChangeContainer.SetActive(true);
		}
		else{
			StartGameDailyInternal();
		}
	}

	/// <summary>
	/// The game mode is set before the seed coroutine, so it is already DailyRun when the level
	/// loads.
	/// </summary>
	private void StartGameDailyInternal(){
		HandleDevInput();
		Time.timeScale = 1f;

		SetRandomLoadingText ();

		levelLoadingContainer.SetActive(true);
		ApplicationModel.CurrentGameMode = GameMode.DailyRun;

		StartCoroutine (GetDailySeed ());
	}

	private void SetRandomLoadingText()
	{
		// The int overload of Random.Range excludes its maximum, so this picks one of the keys
		// loading_message.1 to loading_message.5.
		loadingDisclaimer.text = I18N.Instance.Get ("loading_message." + UnityEngine.Random.Range(1,6));
	}

	private IEnumerator GetDailySeed(){
		// Waiting one frame lets the loading overlay draw before the seed is requested.
		yield return null;
		ApplicationModel.Seed = UserService.Instance.GetDailySeed(ApplicationModel.UserInfo.UserName, ApplicationModel.UserInfo.Mode.ToString());
		// A null seed means no daily run: the overlay is removed and a connection error is shown,
		// and the level is not loaded.
		if(ApplicationModel.Seed == null){
			levelLoadingContainer.SetActive(false);
			DialogManager.Instance.ShowSubmitDialog (I18N.Instance.Get ("error.title"), I18N.Instance.Get ("error.no_inet_connection"), 
				delegate(bool obj) {
			});
		}
		else{
			Application.LoadLevelAsync(1);
		}
	}
	#endregion
	#endregion
	#region General Container

	/// <summary>
	/// At most one flag is set outside a slide. Show and hide methods clear the old flag at once
	/// and set the new one in their completion method, so all are false while panels move.
	/// </summary>
	private bool homeActive;
	private bool highScoreActive;
	private bool settingsActive;
	private bool startGameActive;
	private bool creditsActive;
	private bool cardsActive;
	
	private void Update(){
		// Exit to android to close the app with back button per esc key
		if(Input.GetKeyDown(KeyCode.Escape)){
			if(homeActive){
				Application.Quit();
			}
			else if(startGameActive){
				HideStartGameCotnainer();
			}
			else if(highScoreActive){
				ExitHighScore();
			}
			else if(settingsActive){
				HideSettingsContainer();
			}
			else if(cardsActive){
				HideCards();
			}
			else if(creditsActive){
				HideCreditsContainer();
			}
		}
	}
	#endregion
	
	#region Settings
	
	/// <summary>
	/// Fills the controls from saved settings each time the panel opens. This matters because
	/// SaveSettings later reads the controls, not the model.
	/// </summary>
	public void ShowSettingsContainer(){
		FlurryAnalytics.logEvent ("Settings - Viewed", false);
		settingsContainer.SetActive(true);
		settingsPanel.anchoredPosition = new Vector2(-panelSize.x *2, 0);
		MovePanelsLeft("ShowSettingsContainerComplete");

		musicVolumeSlider.value = ApplicationModel.Settings.MusicVolume;
		sfxVolumeSlider.value = ApplicationModel.Settings.SfxVolume;

		if(Social.localUser.authenticated){
			settingsGooglePlaySignInOutTxt.text = I18N.Instance.Get("gp_button_logged_in");
		}
		else{
			settingsGooglePlaySignInOutTxt.text = I18N.Instance.Get("gp_button_logged_out");
		}

		if(ApplicationModel.Settings.Controls == ApplicationModel.Settings.ControlType.Direct){
			directToggle.isOn = true;
			relativeToggle.isOn = false;
		}
		else{
			directToggle.isOn = false;
			relativeToggle.isOn = true;
		}

		// Vibrate is stored as an int: 1 means on and any other value shows off.
		if(ApplicationModel.Settings.Vibrate == 1){
			vibrateOnToggle.isOn = true;
			vibrateOffToggle.isOn = false;
		}
		else{
			vibrateOnToggle.isOn = false;
			vibrateOffToggle.isOn = true;
		}

		for(int i=0; i<languageList.Count; i++){
			if(languageList[i].ID == ApplicationModel.Settings.Language){
				languageTxt.text = languageList[i].Name;
				currentLanguageIndex = i;
				break;
			}
		}

		homeActive = false;
	}

	public void ToggleGooglePlaySignIn(){
		// Signing out saves at once. Signing in saves only inside the authentication callback,
		// which may arrive later or report failure and save nothing.
		if(Social.localUser.authenticated){
			PlayGamesPlatform.Instance.SignOut();
			settingsGooglePlaySignInOutTxt.text = I18N.Instance.Get("gp_button_logged_out");
			SaveSettings();
		}
		else{
			Social.localUser.Authenticate((bool success) => {
				if(success){
					settingsGooglePlaySignInOutTxt.text = I18N.Instance.Get("gp_button_logged_in");
					SaveSettings();
				}
			});
		}
		// unselect button color
		settingsContainer.SetActive(false);
		settingsContainer.SetActive(true);
		// The settings flag is restored after the deactivate and reactivate pair so Escape still
		// closes settings.
		settingsActive = true;
	}
	
	private void ShowSettingsContainerComplete(){
		homeContainer.SetActive(false);
		settingsActive = true;
	}
	
	public void HideSettingsContainer(){
		// Saving comes first, while the settings controls still hold the chosen values.
		SaveSettings();

		homeContainer.SetActive(true);
		// A new unicorn line is picked here, so it appears in the language that may just have been
		// chosen.
		unicornSpeechBubbleTxt.text = I18N.Instance.Get("unicorn.conversation." + UnityEngine.Random.Range(1,9));
		MovePanelsRight("HideSettingsContainerComplete");
		settingsActive = false;
	}
	
	private void HideSettingsContainerComplete(){
		settingsContainer.SetActive(false);
		homeActive = true;
	}

	public void MusicVolumeChanged(){
		// Slider values below -28 jump to -80: -30 becomes -80, while -20 stays -20. The change
		// applies live only; SaveSettings repeats the same mapping when it persists.
		float volumeValue = musicVolumeSlider.value;
		if(volumeValue < -28){
			volumeValue = -80;
		}
		musicMixerGroup.audioMixer.SetFloat ("MusicVolume", volumeValue);
	}

	public void SfxVolumeChanged(){
		float volumeValue = sfxVolumeSlider.value;
		if(volumeValue < -28){
			volumeValue = -80;
		}
		sfxMixerGroup.audioMixer.SetFloat ("SfxVolume", volumeValue);
		// Plays the attached AudioSource as a preview of the new level unless it is already
		// playing, so dragging does not restart it each frame.
		if(!GetComponent<AudioSource>().isPlaying){
			GetComponent<AudioSource>().Play();
		}
	}

	public void OnNextLanguageClicked(){
		generalActivityIndicator.SetActive(true);
		// Wraps forward: with seven entries, index 6 goes to 0.
		if(currentLanguageIndex == languageList.Count -1){
			currentLanguageIndex = 0;
		}
		else{
			currentLanguageIndex ++;
		}
		StartCoroutine(ChangeLanguage());
	}

	private IEnumerator ChangeLanguage(){
		// The 0.2 s wait lets the activity indicator appear before the language switch blocks. The
		// language is set before the menu texts, items and droppable cards are rebuilt in it.
		yield return new WaitForSeconds(0.2f);
		languageTxt.text = languageList[currentLanguageIndex].Name;
		I18N.Instance.SetLanguage(languageList[currentLanguageIndex].ID);
		RefreshI18N();
		// Refresh all items because the user may HAS other items now.
		ItemFactory.Init(true);
		CardsService.Instance.LoadDroppableCards();
		generalActivityIndicator.SetActive(false);
	}

	public void OnPreviousLanguageClicked(){
		generalActivityIndicator.SetActive(true);
		if(currentLanguageIndex == 0){
			currentLanguageIndex = languageList.Count -1;
		}
		else{
			currentLanguageIndex --;
		}
		StartCoroutine(ChangeLanguage());
	}

	/// <summary>
	/// Reads the current control states rather than ApplicationModel.Settings and applies the same
	/// below -28 to -80 volume mapping as the live handlers. The language saved is the one at
	/// currentLanguageIndex.
	/// </summary>
	private void SaveSettings(){
		ApplicationModel.Settings.ControlType controlsToSave;
		if(directToggle.isOn){
			controlsToSave = ApplicationModel.Settings.ControlType.Direct;
		}
		else{
			controlsToSave = ApplicationModel.Settings.ControlType.Relative;
		}
		int vibrateToSave;
		if(vibrateOnToggle.isOn){
			vibrateToSave = 1;
		}
		else{
			vibrateToSave = 0;
		}

		float sfxVolumeValue = sfxVolumeSlider.value;
		if(sfxVolumeValue < -28){
			sfxVolumeValue = -80;
		}
		float musicVolumeValue = musicVolumeSlider.value;
		if(musicVolumeValue < -28){
			musicVolumeValue = -80;
		}
		bool googlePlayActivated;
		if(Social.localUser.authenticated){
			googlePlayActivated = true;
		}
		else{
			googlePlayActivated = false;
		}

		ApplicationModel.Settings.Save(musicVolumeValue, sfxVolumeValue, controlsToSave, languageList[currentLanguageIndex].ID, vibrateToSave, googlePlayActivated);
	}

	/// <summary>
	/// Settings are otherwise saved when the panel closes, so only a quit with the panel open needs
	/// a save here.
	/// </summary>
	void OnApplicationQuit(){
		if(settingsContainer.activeSelf){
			SaveSettings();
		}
	}


	public class LanguageEntry{

		/// <summary>
		/// The name is uppercased once here, so the label shows it that way. The ID is kept as
		/// given for comparison with Settings.Language.
		/// </summary>
		public LanguageEntry(string id, string name){
			Name = name.ToUpper ();
			ID = id;
		}

		public string Name{get;set;}
		public string ID{get;set;}
	}

	/// <summary>
	/// Each listed text reloads its string for the current language. A localised text missing from
	/// this list keeps its old language after a change.
	/// </summary>
	public void RefreshI18N(){
		startGameBtnTxt.Refresh();
		startGameHeaderTxt.Refresh();
		startNormalGameBtnTxt.Refresh();
		startNormalGameDescTxt.Refresh();
		startDailyGameBtnTxt.Refresh();
		startDailyGameDescTxt.Refresh();

		highscoreHeaderTxt.Refresh();
		globalBtnTxt.Refresh();
		dailyBtnTxt.Refresh();
		localBtnTxt.Refresh();

		
		settingsHeaderTxt.Refresh();
		settingsVolumeTxt.Refresh();
		settingsMusicTxt.Refresh();
		settingsSFXTxt.Refresh();
		settingsControlsTxt.Refresh();
		settingsControlsAbsoluteTxt.Refresh();
		settingsControlsRelativeTxt.Refresh();
		settingsVibrateTxt.Refresh();
		settingsVibrateOnTxt.Refresh();
		settingsVibrateOffTxt.Refresh();
		settingsLanguageTxt.Refresh();
		moreGamesBtnTxt.Refresh();

		creditsHeaderTxt.Refresh();
		creditsBtnTxt.Refresh();

		cardsHeaterTxt.Refresh();
	}
	#endregion
	public void OnShowAchievementsClicked(){
		FlurryAnalytics.logEvent ("Achievements - Viewed", false);
		// Passes the switch callbacks and FriendsLoaded, so showing achievements can also unlock
		// the buttons and refresh the friends state.
		loginController.HandleShowAchievements(SocialSwitchSuccess, SocialSwitchFailed, FriendsLoaded);
	}
	#region Card Details
	public void HideCardDetails(){
		// CurrentCardDetails must be set before this is called.
		CurrentCardDetails.HideMe();
		FadeOutCardDetails();
	}
	
	public void FadeOutCardDetails(){
		// The overlay button is disabled before the fade so it cannot be clicked again mid-fade.
		// The fade starts from the current alpha.
		cardDetailsPanel.GetComponent<Button>().enabled = false;
		iTween.ValueTo(this.gameObject,iTween.Hash(
			"from", cardDetailsPanelImage.color.a, 
			"to", 0f,
			"time", 0.5f, 
			"onupdate", "FadeCardDetailsPanel",
			"oncomplete", "FadeOutCardDetailsPanelComplete"));
	}
	
	public void FadeInCardDetails(){
		// The image is enabled before fading from 0 to 200/255, about 0.78. Its button is enabled
		// only once the fade completes.
		cardDetailsPanelImage.enabled = true;
		iTween.ValueTo(this.gameObject,iTween.Hash(
			"from", 0f, 
			"to", 200f / 255f,
			"time", 0.5f, 
			"onupdate", "FadeCardDetailsPanel",
			"oncomplete", "FadeInCardDetailsPanelComplete"));
	}
	
	private void FadeCardDetailsPanel(float value)
	{
		// The overlay is always black; only its alpha changes.
		cardDetailsPanelImage.color = new Color (0f, 0f, 0f, value);
	}
	
	public void FadeInCardDetailsPanelComplete(){
		cardDetailsPanel.GetComponent<Button>().enabled = true;
	}
	
	private void FadeOutCardDetailsPanelComplete(){
		// Disabling the fully transparent image at the end stops it from blocking clicks on the
		// cards beneath.
		cardDetailsPanelImage.enabled = false;
	}
	#endregion
}
