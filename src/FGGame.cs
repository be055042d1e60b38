/*
 * Runs one drift session. It loads the saved car setup and the level for the static mode, then
 * scores drifts, keeps time, pays out and shows the end panel. DelayedUpdate polls the car every
 * 0.05 s: it grows currentDrift while a fast drift lasts, and when the drift stops it starts
 * WaitDriftSeriesCounter, which banks currentDrift into totalDrift. Timer counts down in modes
 * other than 2 and 3. Timer and ButtonNextLevel both end the game through ShowEndGamePanel, which
 * advances the saved level and credits the PlayerPrefs balance. Scores and mode are static and
 * survive scene reloads, so LoadLevel clears the scores at each start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class FGGame : MonoBehaviour
{
	/// <summary>
	/// Sum of banked drift series. currentDrift is the series still in progress; it is added here
	/// when the series ends or the game ends.
	/// </summary>
	public static float totalDrift = 0;
	public static float currentDrift = 0;
	/// <summary>
	/// True from the moment a WaitDriftSeriesCounter is started until the car drifts fast again, so
	/// DelayedUpdate starts at most one counter per pause in drifting.
	/// </summary>
	bool waitDriftSeriesProcess;
	bool IsEndGame;
	/// <summary>
	/// 0 is won by reaching every drift point and 1 by reaching a target score. Modes 2 and 3 have
	/// no timer and pay money per banked series. Awake replaces -1 with sceneMode.
	/// </summary>
	public static int mode;
	/// <summary>
	/// Score thresholds between multiplier tiers; each gap is double the one before it (100, 200,
	/// 400, ...). DelayedUpdate reads up to index 16, so the array needs at least 17 entries.
	/// </summary>
	public float[] driftFactorLimits = new float[] {0f, 50f, 150f, 350f, 750f, 1550f, 3150f, 6350f, 12750f, 25550f, 51150f, 102350f, 204750f, 409550f, 819150f, 1638350f, 3276750f};
	int driftFactor = 1;
	int driftTier = 1;
	public GameObject panelDriftCollect;
	public GameObject panelDriftTarget;
	public GameObject panelTimer;
	public GameObject panelCurrentMoney;
	public int[] levelCounts;
	public AudioSource audioCollect;
	public int levelAwardBase = 1000;
	/// <summary>
	/// One unit of money per 50 drift points; the mode 1 end-of-level pay scales this by a further
	/// 0.2.
	/// </summary>
	float levelDriftPointMoneyFactor = 0.02f;
	/// <summary>
	/// Set to 2 once the level goal is met, which doubles every later drift gain.
	/// </summary>
	int bonusTimeFactor = 1;
	public Text textBonusTime; public Text textBonusTimeFactor;
	public Color orange; public Color red;
	public RCC_CarControllerV3 carController; public RCC_Camera carCamera;
	public bool crashed = false;
	public bool test = false;
	public int testMode;
	public int testLevel;
	public static bool waitingDriftSeries;
	public GameObject panelGame; public GameObject panelPaused; public GameObject panelEndGame; public GameObject panelSettings;
	public GameObject textFaster;
	public int sceneMode;
	public GameObject imageControlTb; public GameObject imageControlSw; public GameObject imageControlGyro;
	public GameObject imageSoundOn; public GameObject imageSoundOff;
	public Text textTotalDrift; public Text textCurrentDrift; public Text textDriftFactor; public Text textTime;
	public Text textLastSeconds;
	public Text textCurrentMoney;
	public Slider sliderDriftFactor;
	public Text textEndTotalDrift; public Text textEndLevelAward; public Text textEndTotalMoney;
	public GameObject buttonNextLevel;
	/// <summary>
	/// Static count of drift points reached. LoadLevel resets it, and it is compared with
	/// driftPointCount to decide a mode 0 win.
	/// </summary>
	public Text textCompletedDriftPoint; public static int completedDriftPoint;
	/// <summary>
	/// Counted from the objects tagged DriftPoint right after the level prefab is spawned.
	/// </summary>
	public int driftPointCount;
	public Text textTargetDriftPoints;
	public int[] targetDriftPoints;
	/// <summary>
	/// Score needed in mode 1, taken from targetDriftPoints at the saved or test level index.
	/// </summary>
	int currentTargetDriftPoints;
	public RectTransform buttonHandbrake;
	//Car Settings
	public GameObject[] spoilers; public Material[] carColors; public Material[] carWindowFilms; public GameObject carBody; public GameObject carGlass; public SpringItem[] springs; public TextMesh[] plate;
	/// <summary>
	/// If mode is still -1 after the sceneMode fallback, no level is loaded and the static scores
	/// are not reset.
	/// </summary>
	void Awake ()
	{
		if (mode == -1)
		mode = sceneMode;
		SetControlType(PlayerPrefs.GetInt("control", 0));
		SetSound(PlayerPrefs.GetInt("sound", 0));
		if (mode != -1)
		LoadLevel();
	}
	/// <summary>
	/// LoadCar must run before LoadSpring, LoadRim and LoadCamber, because they act on the active
	/// player vehicle that LoadCar sets.
	/// </summary>
	void Start ()
	{
		carController.KillOrStartEngine();
		StartCoroutine(DelayedUpdate());
		LoadCar(); LoadSpring(); LoadRim(); LoadCamber(); LoadSpoiler(); LoadColor(); LoadWindowFilm(); LoadPlate();
		// Range(0, 100) yields 0 to 99, so only 51 to 99 turn ads on: 49 chances in 100.
		if (UnityEngine.Random.Range (0, 100) > 50)
		{
			showAd = true;
			Debug.Log("showAd=true");
		}

		// Modes 2 and 3 show ads whatever the roll and repeat one every minute. Only the other
		// modes check whether the rate-us panel should stay.
		if (mode == 2 || mode == 3)//mode collection free
		{
			showAd = true;
			StartCoroutine(FreeModeAdTimer());
			Debug.Log("Free Mode");
		}
		else//any other mode
		{
			LoadRateUsPanel();
		}
		// Values 0 to 39 pick provider 0, a 40 in 100 chance, and the rest pick provider 1. Only
		// the chosen SDK is initialized, and every later show call branches on the same adCompany.
		if (showAd)
		{
			//we also need adcompany variable to show ad
			if (UnityEngine.Random.Range (0, 100) < 40)
			{
				adCompany = 0;
				Debug.Log("adcompany=0");
			}
			else
			{
				adCompany = 1;
				Debug.Log("adcompany=1");
			}
			if (adCompany == 0)
			LoadUnityAds(); else if (adCompany == 1)
			LoadAppLovin();
		}
	}
	//ADS
	bool showAd;
	int adCompany;
	void LoadUnityAds ()
	{
		Advertisement.Initialize("UNITY_ADS_GAME_ID", false);
		Debug.Log("LoadUnityAds");
	}
	void ShowUnityAds () 
	{
		Advertisement.Show();
		Debug.Log("ShowUnityAds");
	}
	void LoadAppLovin ()
	{
		// Any exception from these SDK calls is caught and only logged, so scene setup carries on.
		try{AppLovin.InitializeSdk(); AppLovin.PreloadInterstitial("APPLOVIN_ZONE_ID");}
		catch{Debug.Log("APLOVIN ERROR");}
		Debug.Log("LoadAppLovin");
	}
	void ShowAppLovin ()
	{
		try
		{
			if (AppLovin.HasPreloadedInterstitial("APPLOVIN_ZONE_ID"))
			AppLovin.ShowInterstitialForZoneId ("APPLOVIN_ZONE_ID"); else
			AppLovin.ShowInterstitialForZoneId ("APPLOVIN_ZONE_ID");
		}
		catch{Debug.Log("APLOVIN ERROR");}
		Debug.Log("ShowAppLovin");
	}
	/// <summary>
	/// Runs for as long as the component lives, and requests a new preload after each AppLovin
	/// show.
	/// </summary>
	IEnumerator FreeModeAdTimer ()
	{
		while (true)
		{
			yield return new WaitForSeconds (60f);
			Debug.Log("Showing");
			if (showAd)
			{
				if (adCompany == 0)
				ShowUnityAds(); else if (adCompany == 1)
				{
				ShowAppLovin();
				try{AppLovin.PreloadInterstitial("APPLOVIN_ZONE_ID");}catch{}
				}
			}
		}
	}
	void Update ()
	{
		if (IsEndGame)
		{
		}
	}
	//Rate Us
	public GameObject panelRateUs;
	public void GoLink (string link)
	{
		Application.OpenURL(link);
	}
	/// <summary>
	/// Stores the flag that LoadRateUsPanel checks on later scene loads.
	/// </summary>
	public void GameRated ()
	{
		PlayerPrefs.SetInt("gamerated", 1);
	}
	void LoadRateUsPanel ()
	{
		if (PlayerPrefs.GetInt("gamerated") == 1)
		panelRateUs.SetActive(false);
	}
	//Loadings Settings
	void LoadCar ()
	{
		// Finds the scene object named Car plus the saved index (Car0 by default) and makes it the
		// vehicle that the RCC_Customization calls change.
		RCC_SceneManager.Instance.activePlayerVehicle = GameObject.Find("Car" + PlayerPrefs.GetInt("currentCar", 0)).GetComponent<RCC_CarControllerV3>();
	}
	void LoadSpring ()
	{
		int i = PlayerPrefs.GetInt("spring", 0);
		// A saved index above 2 with a nonzero saved front value uses the stored front and rear
		// targets; otherwise the preset in springs at the saved index applies.
		if (PlayerPrefs.GetInt("spring") > 2 && PlayerPrefs.GetFloat("springf") != 0)//custom setting
		{
			RCC_Customization.SetFrontSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, PlayerPrefs.GetFloat("springf"));
			RCC_Customization.SetRearSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, PlayerPrefs.GetFloat("springr"));
		}
		else
		{
			RCC_Customization.SetFrontSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, springs[i].front);
			RCC_Customization.SetRearSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, springs[i].rear);
		}
	}
	void LoadRim ()
	{
		RCC_Customization.ChangeWheels (RCC_SceneManager.Instance.activePlayerVehicle, RCC_ChangableWheels.Instance.wheels[PlayerPrefs.GetInt("rim", 0)].wheel);
	}
	void LoadCamber ()
	{
		// With nothing saved, the cambers fall back to 4 at the front and 6 at the rear.
		RCC_Customization.SetFrontCambers(RCC_SceneManager.Instance.activePlayerVehicle, PlayerPrefs.GetFloat("frontcamber", 4f));
		RCC_Customization.SetRearCambers(RCC_SceneManager.Instance.activePlayerVehicle, PlayerPrefs.GetFloat("rearcamber", 6f));
	}
	void LoadSpoiler ()
	{
		// -1 means no spoiler; any other saved value indexes the spoiler object to show.
		if (PlayerPrefs.GetInt("spoiler", 0) != -1)
		{
			spoilers[PlayerPrefs.GetInt("spoiler", 0)].SetActive(true);
		}
	}
	void LoadColor ()
	{
		int i = PlayerPrefs.GetInt("color", 0);
		// Renderer.materials returns an array, so the code builds a new one, puts the paint in
		// slot 0 and assigns the whole array back for the change to take effect.
		Material[] newM = new Material[carBody.GetComponent<Renderer>().materials.Length];
 		for (int j = 0; j < carBody.GetComponent<Renderer>().materials.Length; j++) {
 			newM[j] = carBody.GetComponent<Renderer>().materials[j];
 		}
        newM[0] = carColors[i];
        carBody.GetComponent<Renderer>().materials = newM;
	}
	void LoadWindowFilm ()
	{
		// Same slot-0 swap as LoadColor, applied to the glass renderer with the saved window film.
		int i = PlayerPrefs.GetInt("windowfilm", 0);
		Material[] newM = new Material[carGlass.GetComponent<Renderer>().materials.Length];
 		for (int j = 0; j < carGlass.GetComponent<Renderer>().materials.Length; j++) {
 			newM[j] = carGlass.GetComponent<Renderer>().materials[j];
 		}
        newM[0] = carWindowFilms[i];
        carGlass.GetComponent<Renderer>().materials = newM;
	}
	void LoadPlate ()
	{
		// The same three saved strings fill plates 0 to 2 and again 3 to 5, with 34, AIR and 88 as
		// defaults.
		plate[0].text = PlayerPrefs.GetString("citycode", "34");
		plate[1].text = PlayerPrefs.GetString("letter", "AIR");
		plate[2].text = PlayerPrefs.GetString("number", "88");
		plate[3].text = PlayerPrefs.GetString("citycode", "34");
		plate[4].text = PlayerPrefs.GetString("letter", "AIR");
		plate[5].text = PlayerPrefs.GetString("number", "88");
	}
	//Drift Stuff
	IEnumerator DelayedUpdate ()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.05f);
			if (mode == 0)
			{
				// Once the goal is met, the bonus texts appear and bonusTimeFactor becomes 2. The
				// next-level button is offered only while the game has not ended.
				if (completedDriftPoint == driftPointCount)
				{
					textBonusTime.gameObject.SetActive(true);
					textBonusTimeFactor.gameObject.SetActive(true);
					bonusTimeFactor = 2;
					if (!IsEndGame)
					buttonNextLevel.SetActive(true);
				}
			}
			else if (mode == 1)
			{
				// Only banked totalDrift counts toward the mode 1 target; the running currentDrift
				// does not.
				if (currentTargetDriftPoints <= totalDrift)
				{
					textBonusTime.gameObject.SetActive(true);
					textBonusTimeFactor.gameObject.SetActive(true);
					bonusTimeFactor = 2;
					if (!IsEndGame)
					buttonNextLevel.SetActive(true);
				}
			}
			else if (mode == 2)
			{

			}
			// A drift scores only above speed 25 in either direction. A slower drift shows the
			// faster hint, and like no drift or a crash it starts the wait that may end the
			// series.
			if (!crashed && carController.driftingNow && Mathf.Abs(carController.speed) > 25)
			{
				textFaster.SetActive(false);
				if (!textCurrentDrift.gameObject.activeInHierarchy)
				{
					sliderDriftFactor.gameObject.SetActive(true);
					textDriftFactor.gameObject.SetActive(true);
					textCurrentDrift.gameObject.SetActive(true);
				}
				// Each threshold passed raises factor and tier in turn, so the last test that
				// holds wins. For currentDrift 200: above 50 and 150 but not 350, so factor 3 and
				// tier 2.
				driftFactor = 1; driftTier = 0;
				if (currentDrift > driftFactorLimits[1])
				{driftFactor = 2; driftTier = 1;} if (currentDrift > driftFactorLimits[2])
				{driftFactor = 3; driftTier = 2;} if (currentDrift > driftFactorLimits[3])
				{driftFactor = 4; driftTier = 3;} if (currentDrift > driftFactorLimits[4])
				{driftFactor = 5; driftTier = 4;} if (currentDrift > driftFactorLimits[5])
				{driftFactor = 6; driftTier = 5;} if (currentDrift > driftFactorLimits[6])
				{driftFactor = 7; driftTier = 6;} if (currentDrift > driftFactorLimits[7])
				{driftFactor = 8; driftTier = 7;} if (currentDrift > driftFactorLimits[8])
				{driftFactor = 10; driftTier = 8;} if (currentDrift > driftFactorLimits[9])
				{driftFactor = 12; driftTier = 9;} if (currentDrift > driftFactorLimits[10])
				{driftFactor = 15; driftTier = 10;} if (currentDrift > driftFactorLimits[11])
				{driftFactor = 20; driftTier = 11;} if (currentDrift > driftFactorLimits[12])
				{driftFactor = 30; driftTier = 12;} if (currentDrift > driftFactorLimits[13])
				{driftFactor = 50; driftTier = 13;} if (currentDrift > driftFactorLimits[14])
				{driftFactor = 100; driftTier = 14;} if (currentDrift > driftFactorLimits[15])
				{driftFactor = 200; driftTier = 15;}
				// The slider shows progress inside the current tier: for 200 points in tier 2, max
				// is 350 - 150 = 200 and value is 50. Tier stops at 15, so 16 is the highest index
				// read.
				sliderDriftFactor.maxValue = driftFactorLimits[driftTier + 1] - driftFactorLimits[driftTier];
				sliderDriftFactor.value = currentDrift - driftFactorLimits[driftTier];
				// Gain per 0.05 s tick. With angle 30, speed 80, factor 1 and bonus 1: 31 * (0.6 +
				// 1.2) = 55.8 points.
				currentDrift += Mathf.Abs(1 + carController.driftAngle) * (0.6f + 1.2f * Mathf.Abs(carController.speed) / 80f) * driftFactor * bonusTimeFactor;
				// The "0,000" pattern pads to four digits, so 123 would print as 0,123; scores
				// under 1000 therefore use a plain integer, and larger ones get a group separator
				// such as 12,345.
				if (currentDrift < 1000)
				textCurrentDrift.text = ((int)currentDrift).ToString(); else
				textCurrentDrift.text = ((int)currentDrift).ToString("0,000");
				textDriftFactor.text = "" + driftFactor;
				// Clearing the flag lets the next pause start a fresh WaitDriftSeriesCounter.
				waitDriftSeriesProcess = false;
			}
			else if (!crashed && carController.driftingNow)
			{
				textFaster.SetActive(true);
				// Without the flag, every 0.05 s tick would start another counter.
				if (!waitDriftSeriesProcess)
				{
					StartCoroutine(WaitDriftSeriesCounter());
					waitDriftSeriesProcess = true;
				}
			}
			else
			{
				textFaster.SetActive(false);
				if (!waitDriftSeriesProcess)
				{
					StartCoroutine(WaitDriftSeriesCounter());
					waitDriftSeriesProcess = true;
				}
			}
		}
	}
	/// <summary>
	/// Gives a grace of 40 checks 0.02 s apart, about 0.8 s; a fast drift resuming in that time
	/// ends the wait and the series keeps growing. After a crash, currentDrift stays unbanked.
	/// </summary>
	IEnumerator WaitDriftSeriesCounter ()
	{
		waitingDriftSeries = true;
		for (int i=0; i<40; i++)
		{
			if (carController.driftingNow && Mathf.Abs(carController.speed) > 25)//break processing if drift series cont
			{waitingDriftSeries = false; yield break;}
			yield return new WaitForSeconds (0.02f);
		}
		if (!crashed)
		{
			if (!carController.driftingNow || Mathf.Abs(carController.speed) <= 25)//proceed if drift series is done
			{
				totalDrift += currentDrift;
				Debug.Log("Added Current Drift");
				if (mode == 2 || mode == 3)//collentionMod or free mode
				{
					// Modes 2 and 3 pay as each series ends, at 0.02 per point cut to an int:
					// 5,000 points add 100 to the balance.
					PlayerPrefs.SetInt("balance", PlayerPrefs.GetInt("balance", 0) + (int)(currentDrift * levelDriftPointMoneyFactor));
					textCurrentMoney.text = PlayerPrefs.GetInt("balance").ToString("0,000");
				}
				textDriftFactor.text = "1";
				textCurrentDrift.text = "";
				if (totalDrift < 1000)
				textTotalDrift.text = (int)totalDrift + " PTS"; else
				textTotalDrift.text = ((int)totalDrift).ToString("0,000") + " PTS";
				// Zeroing currentDrift sends the next drift back to the lowest multiplier tier.
				currentDrift = 0;
				sliderDriftFactor.gameObject.SetActive(false);
				textDriftFactor.gameObject.SetActive(false);
				textCurrentDrift.gameObject.SetActive(false);
				waitingDriftSeries = false;
				yield break;
			}
		}
		waitingDriftSeries = false;
	}
	/// <summary>
	/// Banks the series like WaitDriftSeriesCounter, but after a single fixed 2 s wait with no
	/// early exit when drifting resumes.
	/// </summary>
	IEnumerator WaitDriftSeries ()
	{
		waitingDriftSeries = true;
		Debug.Log("WaitingDriftSeries");
		yield return new WaitForSeconds(2f);
		if (!crashed)
		{
			if (!carController.driftingNow || Mathf.Abs(carController.speed) <= 25)
			{
				totalDrift += currentDrift;
				Debug.Log("Added Current Drift");
				if (mode == 2 || mode == 3)
				{
					PlayerPrefs.SetInt("balance", PlayerPrefs.GetInt("balance", 0) + (int)(currentDrift * levelDriftPointMoneyFactor));
					textCurrentMoney.text = PlayerPrefs.GetInt("balance").ToString("0,000");
				}
				textDriftFactor.text = "1";
				textCurrentDrift.text = "";
				if (totalDrift < 1000)
				textTotalDrift.text = (int)totalDrift + " PTS"; else
				textTotalDrift.text = ((int)totalDrift).ToString("0,000") + " PTS";
				currentDrift = 0;
				sliderDriftFactor.gameObject.SetActive(false);
				textDriftFactor.gameObject.SetActive(false);
				textCurrentDrift.gameObject.SetActive(false);
				waitingDriftSeries = false;
				yield break;
			}
		}
		waitingDriftSeries = false;
	}
	/// <summary>
	/// Each second it shows seconds - timer, then counts up. With 60 it shows 60 down to 0 and ends
	/// on the tick where timer reaches 61, banking any pending drift first. IsEndGame blocks a
	/// second end after ButtonNextLevel.
	/// </summary>
	IEnumerator Timer (int seconds)
	{
		int timer = 0;
		while (true)
		{
			yield return new WaitForSeconds(1f);
			textTime.text = (seconds - timer).ToString() + " S";
			timer += 1;
			if (timer > seconds && !IsEndGame)
			{
				panelGame.SetActive(false);
				carCamera.cameraMode = RCC_Camera.CameraMode.WHEEL;
				if (currentDrift >= 0)
				{totalDrift += currentDrift; currentDrift = 0;}
				StartCoroutine(ShowEndGamePanel());
				RCC_SceneManager.Instance.recorder.Play();
				IsEndGame = true;
				break;
			}
			// While the recorder is playing back, the tick is undone so the clock holds.
			if (RCC_SceneManager.Instance.recorder.mode == RCC_Recorder.Mode.Play)
			timer -= 1;
			// In the last ten seconds the warning shows, using the first FGLocalizedText
			// translation when language is 1, and the recorder is put into Record if it is not
			// already recording.
			if (seconds - timer <= 10)
			{
				if (FGMenu.language == 1)
				textLastSeconds.text = textLastSeconds.GetComponent<FGLocalizedText>().translate[0] + " " + (seconds - timer).ToString() + " S !"; else
				textLastSeconds.text = "LAST " + (seconds - timer).ToString() + " S !";
				if (RCC_SceneManager.Instance.recorder.mode != RCC_Recorder.Mode.Record)
				RCC_SceneManager.Instance.recorder.Record();
			}
		}
	}
	/// <summary>
	/// Waits 1 s, then decides win or loss for modes 0 and 1; modes 2 and 3 pay nothing here. A win
	/// past the mode's last level flips the static mode, and the award then reads the other mode's
	/// saved level.
	/// </summary>
	IEnumerator ShowEndGamePanel () //level decision greater/less than
	{
		yield return new WaitForSeconds(1f);
		bool levelCompleted = false;
		if (mode == 0)
		{
			if (completedDriftPoint == driftPointCount)
			{
				levelCompleted = true;
				//next level
				int i = PlayerPrefs.GetInt("mod" + mode + "level", 0);
				i += 1;
				// With levelCounts[0] = 5 and saved level 4, i becomes 5, so nothing is saved and
				// mode switches to 1.
				if (i < levelCounts[mode])
				PlayerPrefs.SetInt ("mod" + mode + "level", i); else//Switch To Next Mode
				mode = 1/*target mode*/;
			}
			textEndTotalDrift.text = totalDrift.ToString ("0,000");
			if (levelCompleted)
			{
				// Award is levelAwardBase plus 100 per saved level: base 1000, level 3 and 10,000
				// points give an award of 1,300 and a total of 1,500.
				textEndLevelAward.text = (levelAwardBase + 100 * PlayerPrefs.GetInt("mod" + mode + "level", 0)).ToString("0,000");
				textEndTotalMoney.text = (levelAwardBase + 100 * PlayerPrefs.GetInt("mod" + mode + "level", 0) + (totalDrift * levelDriftPointMoneyFactor)).ToString("0,000");
				PlayerPrefs.SetInt("balance", PlayerPrefs.GetInt("balance", 0) + (int)(levelAwardBase + 100 * PlayerPrefs.GetInt("mod" + mode + "level", 0) + (totalDrift * levelDriftPointMoneyFactor)));
			}
			else
			{
				textEndLevelAward.text = "0";
				textEndTotalMoney.text = (totalDrift * levelDriftPointMoneyFactor).ToString("0,000");
				PlayerPrefs.SetInt("balance", PlayerPrefs.GetInt("balance", 0) + (int)(totalDrift * levelDriftPointMoneyFactor));
			}
		}
		else if (mode == 1)
		{
			if (currentTargetDriftPoints <= totalDrift)
			{
				levelCompleted = true;
				//next level
				int i = PlayerPrefs.GetInt("mod" + mode + "level", 0);
				i += 1;
				if (i < levelCounts[mode])
				PlayerPrefs.SetInt ("mod" + mode + "level", i); else//Switch To Next Mode
				mode = 0;
			}
			textEndTotalDrift.text = totalDrift.ToString ("0,000");
			if (levelCompleted)
			{
				textEndLevelAward.text = (levelAwardBase + 100 * PlayerPrefs.GetInt("mod" + mode + "level", 0)).ToString("0,000");
				// Mode 1 pays drift at a fifth of the mode 0 rate: 10,000 points add 40.
				textEndTotalMoney.text = (levelAwardBase + 100 * PlayerPrefs.GetInt("mod" + mode + "level", 0) + (totalDrift * 0.2f * levelDriftPointMoneyFactor)).ToString("0,000");
				PlayerPrefs.SetInt("balance", PlayerPrefs.GetInt("balance", 0) + (int)(levelAwardBase + 100 * PlayerPrefs.GetInt("mod" + mode + "level", 0) + (totalDrift * 0.2f * levelDriftPointMoneyFactor)));
			}
			else
			{
				textEndLevelAward.text = "0";
				textEndTotalMoney.text = (totalDrift * 0.2f * levelDriftPointMoneyFactor).ToString("0,000");
				PlayerPrefs.SetInt("balance", PlayerPrefs.GetInt("balance", 0) + (int)(totalDrift * 0.2f * levelDriftPointMoneyFactor));
			}
		}
		// Completed levels of both modes make up the progress that the menu shows.
		if (levelCompleted)
		PlayerPrefs.SetInt("level", PlayerPrefs.GetInt("level", 0) + 1);
		panelEndGame.SetActive(true);
		// Shows an interstitial from the provider Start picked, when ads were enabled.
		if (showAd)
		{
			if (adCompany == 0)
			ShowUnityAds(); else if (adCompany == 1)
			ShowAppLovin();
		}
	}
	/// <summary>
	/// Ends the game early: pending drift is banked first, and IsEndGame stops Timer from ending it
	/// again and DelayedUpdate from re-offering the button.
	/// </summary>
	public void ButtonNextLevel()
	{
		buttonNextLevel.SetActive(false);
		if (currentDrift >= 0)
		{totalDrift += currentDrift; currentDrift = 0;}
		IsEndGame = true;
		StartCoroutine(ShowEndGamePanel ());
	}
	/// <summary>
	/// Resets the static totals, then spawns the prefab Resources/Mod{mode}/Level{n} for the saved
	/// or test level.
	/// </summary>
	void LoadLevel ()
	{
		// The scores are static, so without this they would carry over from the previous scene
		// load.
		completedDriftPoint = 0; totalDrift = 0; currentDrift = 0;
		Debug.Log ("mode" + mode);
		if (!test)
		{
			if (mode == 0)
			{
				GameObject levelGo = Instantiate (Resources.Load ("Mod" + mode + "/Level" + PlayerPrefs.GetInt ("mod" + mode + "level", 0))) as GameObject;
				levelGo.name = "Level";
				// Counted after Instantiate so the new level's points are included.
				driftPointCount = GameObject.FindGameObjectsWithTag("DriftPoint").Length;
				SetDriftPointText ();
				panelDriftCollect.SetActive (true);
			}
			else if (mode == 1)
			{
				GameObject levelGo = Instantiate (Resources.Load ("Mod" + mode + "/Level" + PlayerPrefs.GetInt ("mod" + mode + "level", 0))) as GameObject;
				levelGo.name = "Level";
				// Indexed by the saved mode 1 level, so targetDriftPoints needs an entry for every
				// mode 1 level.
				currentTargetDriftPoints = targetDriftPoints[PlayerPrefs.GetInt("mod1level", 0)];
				textTargetDriftPoints.text = currentTargetDriftPoints.ToString("0,000");
				panelDriftTarget.SetActive(true);
				Debug.Log ("mode 1 actived");
			}
			else if (mode == 2 || mode == 3)
			{
				panelCurrentMoney.SetActive(true);
				panelTimer.SetActive(false);
				textCurrentMoney.text = PlayerPrefs.GetInt("balance").ToString("0,000");
			}
		}
		else
		{
			// Test runs override the static mode with testMode and use testLevel instead of the
			// saved level.
			mode = testMode;
			if (mode == 0)
			{
				GameObject levelGo = Instantiate (Resources.Load ("Mod" + mode + "/Level" + testLevel)) as GameObject;
				levelGo.name = "Level";
				driftPointCount = GameObject.FindGameObjectsWithTag("DriftPoint").Length;
				SetDriftPointText ();
				panelDriftCollect.SetActive (true);
			}
			else if (mode == 1)
			{
				GameObject levelGo = Instantiate (Resources.Load ("Mod" + mode + "/Level" + testLevel)) as GameObject;
				levelGo.name = "Level";
				currentTargetDriftPoints = targetDriftPoints[testLevel];
				textTargetDriftPoints.text = currentTargetDriftPoints.ToString("0,000");
				panelDriftTarget.SetActive(true);
			}
			else if (mode == 2 || mode == 3)
			{
				panelCurrentMoney.SetActive(true);
				panelTimer.SetActive(false);
				textCurrentMoney.text = PlayerPrefs.GetInt("balance").ToString("0,000");
			}
		}
		// Modes 2 and 3 run untimed; any other mode gets a 60 s countdown.
		if (mode != 2 && mode != 3)
		StartCoroutine(Timer(60));
	}
	public void SetDriftPointText ()
	{
		textCompletedDriftPoint.text = completedDriftPoint + "/" + driftPointCount;
	}
	public void NextGame ()
	{
		// Reloads the current scene; in Awake, the static mode and the levels saved by
		// ShowEndGamePanel choose the next level.
		SceneManager.LoadScene(SceneManager.GetActiveScene ().name);
	}
	public void PauseResume ()
	{
		// Pausing sets a tiny nonzero time scale and mutes the listener. Any scale other than
		// exactly 1 counts as paused, so this same button resumes from either the paused or the
		// settings panel.
		if (Time.timeScale == 1)
		{
			panelGame.SetActive(false);
			panelPaused.SetActive(true);
			AudioListener.volume = 0f;
			Time.timeScale = 0.00001f;
		}
		else
		{
			panelGame.SetActive(true);
			panelPaused.SetActive(false);
			panelSettings.SetActive(false);
			Time.timeScale = 1f;
			// A saved sound value of 0 means on, as in SetSound.
			AudioListener.volume = PlayerPrefs.GetInt("sound", 0) == 0 ? 1f : 0f;
		}
	}
	public void OpenSettings ()
	{
		panelPaused.SetActive(false);
		panelSettings.SetActive(true);
	}
	public void MainMenu ()
	{
		// Time.timeScale is global and persists across scene loads, so it is reset before leaving
		// a paused game.
		Time.timeScale = 1f;
		SceneManager.LoadScene(0);
	}
	/// <summary>
	/// Hides all three control icons, shows the chosen one, saves it, and moves the handbrake
	/// button to y 390 for the steering wheel or 320 otherwise. An index outside 0 to 2 leaves
	/// every icon hidden and saves nothing.
	/// </summary>
	public void SetControlType (int index)
	{
		imageControlTb.SetActive(false);
		imageControlSw.SetActive(false);
		imageControlGyro.SetActive(false);
		if (index == 0)
		{
		RCC.SetMobileController(RCC_Settings.MobileController.TouchScreen);
		PlayerPrefs.SetInt("control", 0);
		imageControlTb.SetActive(true);
		buttonHandbrake.anchoredPosition = new Vector2(buttonHandbrake.anchoredPosition.x, 320);
		}
		else if (index == 1)
		{
		RCC.SetMobileController(RCC_Settings.MobileController.SteeringWheel);
		PlayerPrefs.SetInt("control", 1);
		imageControlSw.SetActive(true);
		buttonHandbrake.anchoredPosition = new Vector2(buttonHandbrake.anchoredPosition.x, 390);
		}
		else if (index == 2)
		{
		RCC.SetMobileController(RCC_Settings.MobileController.Gyro);
		buttonHandbrake.anchoredPosition = new Vector2(buttonHandbrake.anchoredPosition.x, 320);
		PlayerPrefs.SetInt("control", 2);
		imageControlGyro.SetActive(true);
		}
	}
	/// <summary>
	/// 0 turns sound on and any other value turns it off; the choice is saved as 0 or 1.
	/// </summary>
	public void SetSound (int off)
	{
		if (off == 0)
        {
		AudioListener.volume = 1f;
		PlayerPrefs.SetInt("sound", 0);
		imageSoundOn.SetActive(true);
		imageSoundOff.SetActive(false);
		}
		else
		{
		AudioListener.volume = 0f;
		PlayerPrefs.SetInt("sound", 1);
		imageSoundOn.SetActive(false);
		imageSoundOff.SetActive(true);
		}
	}
}
