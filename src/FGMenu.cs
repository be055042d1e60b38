/*
 * Runs the main menu and garage. It stores language, control type, sound, owned and selected
 * parts, suspension, camber, plate text and balance in PlayerPrefs, and applies them to the car
 * that LoadCar makes the active RCC vehicle. Start runs the Load methods in a set order:
 * LoadDefault first seeds first-run ownership and money, and LoadCar then picks the vehicle the
 * later calls change. Each Show method previews a part at once. If the part's owned flag is 1 it
 * saves the part as selected; otherwise it records the part through ShowPanelPurchase so that
 * BuyItem can mark it owned, select it and deduct the price. The AirSuspension coroutine runs
 * alongside and moves the ride height while the air panel is open.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
     
/// <summary>
/// Serializable, so Unity shows and saves instances in the inspector when they are used as fields.
/// </summary>
[System.Serializable]
public class MenuCameraPosition
{
    public Vector2 rotation;
    public float distance;
}
        
public class FGMenu : MonoBehaviour
{
    /// <summary>
    /// Static, so it keeps its value across scene loads; -1 means no language is chosen yet, and
    /// LoadLanguage shows the picker in that case.
    /// </summary>
    public static int language = -1;
    public int platePrice = 250;
    public int totalLevel = 100;

    public Item[] rims;
    public Spoiler[] spoilers;
    public ColorItem[] carColors;
    public ColorItem[] windowFilms;
    public SpringItem[] springs;
    public TextMesh[] plate;
    public InputField[] inputPlate;

    int currentCar = 0, currentRim = 0, currentSpoiler = 0, currentSpring = 0;

    public GameObject UIMenu;
    public GameObject UICustomize;
    public GameObject UILanguage;
    public GameObject UIModes;
    public GameObject UILoading;

    public GameObject[] customizePanels;
    public GameObject[] selectedImages;
    public GameObject panelPurchase, panelConfirmPurchase, panelNotEnoughMoney, panelSaved, panelAirSuspension, panelCoilover;
    public static bool freeMode = false;
    /// <summary>
    /// Indexed by the mode passed to StartGame: modes 0 and 1 both load build index 1, mode 2 loads
    /// 2 and mode 3 loads 3.
    /// </summary>
    public int[] modeSceneIds = { 1, 1, 2, 3 };
    public Text textBalance, textProgress, textPrice, textBalanceInCustomize;
    public Slider sliderSpringF, sliderSpringR;
    /// <summary>
    /// The current heights are shared by the sliders, the air coroutine and SaveSuspension; the
    /// signals set the direction and rate of each compressor tick.
    /// </summary>
    float signalFront, signalRear, currentFrontSpring, currentRearSpring;
    /// <summary>
    /// True means that axle's compressor is idle, so AirSuspension leaves that axle alone.
    /// </summary>
    bool stopAirCompressorFront = true, stopAirCompressorRear = true;
    public Slider sliderFrontCamber, sliderRearCamber;
    string showingItemName;//rim, spoiler, color, spring
    int showingItemId;//which rim, spoiler, color, spring
    int showingItemPrice;//price of item purchasing
    public Text textMode1CurrentLevel, textMode2CurrentLevel;
    public GameObject panelSettings, imageControlTb, imageControlSw, imageControlGyro, imageSoundOn, imageSoundOff;

    public FGMenuCamera menuCamera;
     
    /// <summary>
    /// Runs before Start, so language, controls and sound are set before any part is loaded; the
    /// saved control and sound values are also written back.
    /// </summary>
    void Awake()
    {
        LoadLanguage();

        SetControlType(PlayerPrefs.GetInt("control", 0));
        SetSound(PlayerPrefs.GetInt("sound", 0));
    }

    /// <summary>
    /// Order matters: LoadDefault must seed the keys before the readers run, and LoadCar must set
    /// activePlayerVehicle and currentCar before spring, rim, camber, color and film use them.
    /// </summary>
    void Start()
    {
        LoadDefault();
        LoadLevel();
        LoadCar();
        LoadBalance();
        LoadProgress();
        LoadSpring();
        LoadRim();
        LoadCamber();
        LoadSpoiler();
        LoadColor();
        LoadWindowFilm();
        LoadPlate();

        StartCoroutine(AirSuspension());
    }

    void Update()
    {
    }

    void LoadLanguage()
    {
        // A Turkish, English, Spanish or Portuguese system language replaces the saved value; any
        // other system language keeps what SelectLanguage stored.
        int _language = PlayerPrefs.GetInt("language", -1);

        if (Application.systemLanguage == SystemLanguage.Turkish)
        {
            _language = 1;
            PlayerPrefs.GetInt("language", 1);
        }
        else if (Application.systemLanguage == SystemLanguage.English || Application.systemLanguage == SystemLanguage.Spanish || Application.systemLanguage == SystemLanguage.Portuguese)
        {
            _language = 0;
            PlayerPrefs.GetInt("language", 0);
        }

        if (_language == -1)
        {
            UIMenu.SetActive(false);
            UILanguage.SetActive(true);
        }
        else
        {
            UIMenu.SetActive(true);
            UILanguage.SetActive(false);
            language = _language;
        }
    }

    /// <summary>
    /// Reloading the active scene runs Awake again, so LoadLanguage reads the new choice.
    /// </summary>
    public void SelectLanguage(int id)
    {
        PlayerPrefs.SetInt("language", id);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    void LoadDefault()
    {
        // The default flag makes this happen once: spring 4, rim 0, spoiler 0, color 0 and film 0
        // become owned, spring 4 is selected, and the player starts with 1000.
        if (PlayerPrefs.GetInt("default", 0) == 0)
        {
            PlayerPrefs.SetInt("spring4", 1);
            PlayerPrefs.SetInt("spring", 4);
            PlayerPrefs.SetInt("rim0", 1);
            PlayerPrefs.SetInt("spoiler0", 1);
            PlayerPrefs.SetInt("color0", 1);
            PlayerPrefs.SetInt("windowfilm0", 1);
            PlayerPrefs.SetInt("balance", 1000);
            PlayerPrefs.SetInt("default", 1);
        }
    }

    void LoadLevel()
    {
        // Saved levels count from zero, so a stored mod0level of 4 shows as 5/20.
        textMode1CurrentLevel.text = (PlayerPrefs.GetInt("mod0level", 0) + 1).ToString() + "/20";
        textMode2CurrentLevel.text = (PlayerPrefs.GetInt("mod1level", 0) + 1).ToString() + "/20";
    }

    void LoadCar()
    {
        currentCar = PlayerPrefs.GetInt("currentCar", 0);
        // The car is found by the name "Car" plus the saved index, so index 2 needs a scene object
        // named Car2 with an RCC_CarControllerV3.
        RCC_SceneManager.Instance.activePlayerVehicle = GameObject.Find("Car" + currentCar).GetComponent<RCC_CarControllerV3>();
    }

    void LoadBalance()
    {
        // The "0,000" format gives 1500 as 1,500.
        textBalance.text = PlayerPrefs.GetInt("balance", 0).ToString("0,000");
        textBalanceInCustomize.text = PlayerPrefs.GetInt("balance", 0).ToString("0,000");
    }

    void LoadProgress()
    {
        if (language == 1)
        {
            // The cast to float stops integer division: level 25 with totalLevel 100 gives 0.25 ×
            // 100 = 25, where int division would give 0. Language 1 reads the first translate
            // entry.
            textProgress.text = textProgress.GetComponent<FGLocalizedText>().translate[language - 1] + (int)((float)PlayerPrefs.GetInt("level", 0) / totalLevel * 100f);
        }
        else
        {
            textProgress.text = "Progress %" + (int)((float)PlayerPrefs.GetInt("level", 0) / totalLevel * 100f);
        }
    }

    public void OpenModes()
    {
        freeMode = false;
        UIModes.SetActive(true);
        UIMenu.SetActive(false);
    }

    public void OpenModesForFreeMode()
    {
        freeMode = true;
        UIModes.SetActive(true);
        UIMenu.SetActive(false);
    }

    public void OpenCustomize()
    {
        UIMenu.SetActive(false);
        UICustomize.SetActive(true);
        menuCamera.MoveMenuCamera(0);
    }

    public void BackMenu()
    {
        UIModes.SetActive(false); UICustomize.SetActive(false);
        UIMenu.SetActive(true);
        menuCamera.MoveMenuCameraDefault();
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// FGGame.mode is static, so the chosen mode survives the scene change.
    /// </summary>
    public void StartGame(int mode)
    {
        UIModes.SetActive(false);
        UILoading.SetActive(true);
        FGGame.mode = mode;

        StartCoroutine(LoadScene(modeSceneIds[mode]));
    }

    public Slider sliderLoading;
    private AsyncOperation async;
    /// <summary>
    /// Copies the load progress into the loading slider once per frame until the new scene replaces
    /// this one.
    /// </summary>
    IEnumerator LoadScene(int sceneId)
    {
        async = SceneManager.LoadSceneAsync(sceneId);

        while (!async.isDone)
        {
            sliderLoading.value = async.progress;
            yield return null;
        }
    }

    /// <summary>
    /// Panels, tab highlights and camera positions share one index, so customizePanels and
    /// selectedImages must be in the same order.
    /// </summary>
    public void ShowCustomizePanel(int id)
    {
        foreach (GameObject go in customizePanels)
        {
            go.SetActive(false);
        }
        foreach (GameObject go in selectedImages)
        {
            go.SetActive(false);
        }
        selectedImages[id].SetActive(true);
        customizePanels[id].SetActive(true);
        panelPurchase.SetActive(false);
        panelSaved.SetActive(false);

        menuCamera.MoveMenuCamera(id);
    }

    void LoadRim()
    {
        currentRim = PlayerPrefs.GetInt("rim", 0);
        // The saved rim id indexes RCC_ChangableWheels directly, so the rims array must match that
        // list.
        RCC_Customization.ChangeWheels(RCC_SceneManager.Instance.activePlayerVehicle, RCC_ChangableWheels.Instance.wheels[currentRim].wheel);
    }

    /// <summary>
    /// Ownership lives in a key per item, such as rim3, set to 1 when owned; the rim key itself
    /// holds the selected id.
    /// </summary>
    public void ShowRim(int id)
    {
        RCC_Customization.ChangeWheels(RCC_SceneManager.Instance.activePlayerVehicle, RCC_ChangableWheels.Instance.wheels[id].wheel);

        //Purchase
        if (PlayerPrefs.GetInt("rim" + id, 0) == 0)
        {
            showingItemId = id;
            showingItemName = "rim";
            // The preview stays on the car but is not saved until BuyItem runs.
            ShowPanelPurchase(rims[id].price);
        }
        else
        {
            PlayerPrefs.SetInt("rim", id);
            panelPurchase.SetActive(false);
            panelNotEnoughMoney.SetActive(false);
            // Turning the saved panel off and on re-enables it even if it is already showing, so
            // anything it runs on enable runs again.
            panelSaved.SetActive(false);
            panelSaved.SetActive(true);
        }
    }

    void LoadCamber()
    {
        // Front camber defaults to 4 and rear camber to 6 until SaveCamber has stored slider
        // values.
        RCC_Customization.SetFrontCambers(RCC_SceneManager.Instance.activePlayerVehicle, PlayerPrefs.GetFloat("frontcamber", 4f));
        RCC_Customization.SetRearCambers(RCC_SceneManager.Instance.activePlayerVehicle, PlayerPrefs.GetFloat("rearcamber", 6));
    }

    /// <summary>
    /// Previews camber only; nothing is stored until SaveCamber, and camber costs nothing.
    /// </summary>
    public void SetCamberBySlider()
    {
        RCC_Customization.SetFrontCambers(RCC_SceneManager.Instance.activePlayerVehicle, sliderFrontCamber.value);
        RCC_Customization.SetRearCambers(RCC_SceneManager.Instance.activePlayerVehicle, sliderRearCamber.value);
    }

    public void SaveCamber()
    {
        PlayerPrefs.SetFloat("frontcamber", sliderFrontCamber.value);
        PlayerPrefs.SetFloat("rearcamber", sliderRearCamber.value);
        panelSaved.SetActive(false);
        panelSaved.SetActive(true);
    }

    void LoadSpoiler()
    {
        // A saved value of -1 means no spoiler, so no model is shown.
        currentSpoiler = PlayerPrefs.GetInt("spoiler", 0);
        if (currentSpoiler != -1)
        {
            spoilers[currentSpoiler].model.SetActive(true);
        }
    }

    /// <summary>
    /// currentSpoiler follows the preview even when the spoiler is not owned, so the next call
    /// hides the right model.
    /// </summary>
    public void ShowSpoiler(int id)
    {
        if (currentSpoiler != -1)
        {
            spoilers[currentSpoiler].model.SetActive(false);
        }

        if (id != -1)
        {
            spoilers[id].model.SetActive(true);
            currentSpoiler = id;

            //Purchase
            if (PlayerPrefs.GetInt("spoiler" + id, 0) == 0)
            {
                showingItemId = id;
                showingItemName = "spoiler";
                ShowPanelPurchase(spoilers[id].price);
            }
            else
            {
                PlayerPrefs.SetInt("spoiler", id);
                panelPurchase.SetActive(false);
                panelNotEnoughMoney.SetActive(false);
                panelSaved.SetActive(false);
                panelSaved.SetActive(true);
            }
        }
        else
        {
            if (currentSpoiler != -1)
            {
                spoilers[currentSpoiler].model.SetActive(false);
            }
            // Choosing no spoiler is saved at once and never goes through a purchase.
            PlayerPrefs.SetInt("spoiler", id);
            panelPurchase.SetActive(false);
        }
    }

    void LoadColor()
    {
        int id = PlayerPrefs.GetInt("color", 0);

        // Renderer.materials hands back a copy of the array, so the code builds a full array,
        // swaps slot 0 for the color material and assigns the array back for the change to apply.
        Material[] materials = new Material[carColors[id].model[currentCar].GetComponent<Renderer>().materials.Length];
        for (int i = 0; i < carColors[id].model[currentCar].GetComponent<Renderer>().materials.Length; i++)
        {
            materials[i] = carColors[id].model[currentCar].GetComponent<Renderer>().materials[i];
        }
        materials[0] = carColors[id].material;
        carColors[id].model[currentCar].GetComponent<Renderer>().materials = materials;
    }

    public void ShowColor(int id)
    {
        Material[] materials = new Material[carColors[id].model[currentCar].GetComponent<Renderer>().materials.Length];
        for (int i = 0; i < carColors[id].model[currentCar].GetComponent<Renderer>().materials.Length; i++)
        {
            materials[i] = carColors[id].model[currentCar].GetComponent<Renderer>().materials[i];
        }
        materials[0] = carColors[id].material;
        carColors[id].model[currentCar].GetComponent<Renderer>().materials = materials;

        //Purchase
        if (PlayerPrefs.GetInt("color" + id, 0) == 0)
        {
            showingItemId = id;
            showingItemName = "color";
            ShowPanelPurchase(carColors[id].price);
        }
        else
        {
            PlayerPrefs.SetInt("color", id);
            panelPurchase.SetActive(false);
            panelNotEnoughMoney.SetActive(false);
            panelSaved.SetActive(false);
            panelSaved.SetActive(true);
        }
    }

    /// <summary>
    /// Works like LoadColor: only material slot 0 of the current car's model is replaced by the
    /// film material.
    /// </summary>
    void LoadWindowFilm()
    {
        int id = PlayerPrefs.GetInt("windowfilm", 0);

        Material[] materials = new Material[windowFilms[id].model[currentCar].GetComponent<Renderer>().materials.Length];
        for (int i = 0; i < windowFilms[id].model[currentCar].GetComponent<Renderer>().materials.Length; i++)
        {
            materials[i] = windowFilms[id].model[currentCar].GetComponent<Renderer>().materials[i];
        }
        materials[0] = windowFilms[id].material;
        windowFilms[id].model[currentCar].GetComponent<Renderer>().materials = materials;
    }

    public void ShowWindowFilm(int id)
    {
        Material[] materials = new Material[windowFilms[id].model[currentCar].GetComponent<Renderer>().materials.Length];
        for (int i = 0; i < windowFilms[id].model[currentCar].GetComponent<Renderer>().materials.Length; i++)
        {
            materials[i] = windowFilms[id].model[currentCar].GetComponent<Renderer>().materials[i];
        }
        materials[0] = windowFilms[id].material;
        windowFilms[id].model[currentCar].GetComponent<Renderer>().materials = materials;

        //Purchase
        if (PlayerPrefs.GetInt("windowfilm" + id, 0) == 0)
        {
            showingItemId = id;
            showingItemName = "windowfilm";
            ShowPanelPurchase(windowFilms[id].price);
        }
        else
        {
            PlayerPrefs.SetInt("windowfilm", id);
            panelPurchase.SetActive(false);
            panelNotEnoughMoney.SetActive(false);
            panelSaved.SetActive(false);
            panelSaved.SetActive(true);
        }
    }

    void LoadSpring()
    {
        int _springId = PlayerPrefs.GetInt("spring", 0);
        Debug.Log("Current Spring:" + _springId);

        // Spring ids 3 and 4 are the adjustable coilover and air types; once a custom front height
        // has been saved, those heights replace the preset. On first run springf is 0, so the
        // preset for spring 4 is used.
        if (PlayerPrefs.GetInt("spring", 0) > 2 && PlayerPrefs.GetFloat("springf", 0f) != 0f)
        {
            Debug.Log("Spring 3 or 4 and springf not zero");
            RCC_Customization.SetFrontSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, PlayerPrefs.GetFloat("springf", 0f));
            RCC_Customization.SetRearSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, PlayerPrefs.GetFloat("springr", 0f));
        }
        else
        {
            RCC_Customization.SetFrontSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, springs[_springId].front);
            RCC_Customization.SetRearSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, springs[_springId].rear);
        }
    }

    /// <summary>
    /// Applies the preset first, then stops both compressors and hides both adjustment panels, so
    /// only the panel for the new type can reopen.
    /// </summary>
    public void ShowSpring(int id)
    {
        RCC_Customization.SetFrontSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, springs[id].front);
        RCC_Customization.SetRearSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, springs[id].rear);

        panelCoilover.SetActive(false);
        panelAirSuspension.SetActive(false);
        stopAirCompressorFront = true;
        stopAirCompressorRear = true;
        if (id == 3) //If coilover
        {
            panelCoilover.SetActive(true);

            // Coilover and air both start from the saved custom heights, defaulting to 0.2, which
            // replace the preset just applied.
            currentFrontSpring = PlayerPrefs.GetFloat("springf", 0.2f);
            currentRearSpring = PlayerPrefs.GetFloat("springr", 0.2f);
            RCC_Customization.SetFrontSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, currentFrontSpring);
            RCC_Customization.SetRearSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, currentRearSpring);
            // Setting the sliders keeps them in line with the heights just loaded.
            sliderSpringF.value = currentFrontSpring;
            sliderSpringR.value = currentRearSpring;
        }
        else if (id == 4) //If air suspension
        {
            // Showing this panel is what lets the AirSuspension inner loop start on its next
            // one-second check.
            panelAirSuspension.SetActive(true);
            currentFrontSpring = PlayerPrefs.GetFloat("springf", 0.2f);
            currentRearSpring = PlayerPrefs.GetFloat("springr", 0.2f);
            RCC_Customization.SetFrontSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, currentFrontSpring);
            RCC_Customization.SetRearSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, currentRearSpring);
        }

        //Purchase
        if (PlayerPrefs.GetInt("spring" + id, 0) == 0)
        {
            showingItemId = id;
            showingItemName = "spring";
            ShowPanelPurchase(springs[id].price);
        }
        else
        {
            PlayerPrefs.SetInt("spring", id);
            panelPurchase.SetActive(false);
            panelNotEnoughMoney.SetActive(false);
            panelSaved.SetActive(false);
            panelSaved.SetActive(true);
        }
    }

    /// <summary>
    /// Also updates the shared heights, so SaveSuspension stores what the sliders show.
    /// </summary>
    public void SetSpringBySlider()
    {
        currentFrontSpring = sliderSpringF.value; currentRearSpring = sliderSpringR.value;
        RCC_Customization.SetFrontSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, sliderSpringF.value);
        RCC_Customization.SetRearSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, sliderSpringR.value);
    }

    /// <summary>
    /// The signal's sign and size set the direction and rate of each tick; the compressor runs
    /// until SetSpringByButtonStopFront or ShowSpring stops it.
    /// </summary>
    public void SetSpringByButtonFront(float signal_)
    {
        signalFront = signal_;
        stopAirCompressorFront = false;
    }

    public void SetSpringByButtonRear(float signal_)
    {
        signalRear = signal_;
        stopAirCompressorRear = false;
    }

    public void SetSpringByButtonStopFront()
    {
        stopAirCompressorFront = true;
    }

    public void SetSpringByButtonStopRear()
    {
        stopAirCompressorRear = true;
    }

    /// <summary>
    /// Stores only the heights; the spring type itself is saved by ShowSpring or BuyItem.
    /// </summary>
    public void SaveSuspension()
    {
        PlayerPrefs.SetFloat("springf", currentFrontSpring);
        PlayerPrefs.SetFloat("springr", currentRearSpring);
        panelSaved.SetActive(false);
        panelSaved.SetActive(true);
    }

    /// <summary>
    /// Runs for the object's whole life: it checks once a second whether the air panel is open,
    /// then ticks every 0.025 s while it stays open.
    /// </summary>
    IEnumerator AirSuspension()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);

            //loop while panel air suspension is active
            while (panelAirSuspension.activeInHierarchy)
            {
                yield return new WaitForSeconds(0.025f);

                if (stopAirCompressorFront == false)
                {
                    // At signal 1 each tick adds 0.01, about 0.4 per second, so going from 0.2 to
                    // the 0.95 cap takes 75 ticks, roughly 1.9 s.
                    currentFrontSpring += 0.01f * signalFront;
                    // Heights are clamped to the 0.03 to 0.95 range before they reach the vehicle.
                    if (currentFrontSpring <= 0.03f)
                    {
                        currentFrontSpring = 0.03f;
                    }
                    if (currentFrontSpring >= 0.95f)
                    {
                        currentFrontSpring = 0.95f;
                    }
                    RCC_Customization.SetFrontSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, currentFrontSpring);
                }
                if (stopAirCompressorRear == false)
                {
                    currentRearSpring += 0.01f * signalRear;
                    if (currentRearSpring <= 0.03f)
                    {
                        currentRearSpring = 0.03f;
                    }
                    if (currentRearSpring >= 0.95f)
                    {
                        currentRearSpring = 0.95f;
                    }
                    RCC_Customization.SetRearSuspensionsTargetPos(RCC_SceneManager.Instance.activePlayerVehicle, currentRearSpring);
                }
            }
        }
    }

    void LoadPlate()
    {
        // Entries 0 to 2 and 3 to 5 are two plates that show the same city code, letters and
        // number.
        plate[0].text = PlayerPrefs.GetString("citycode", "34");
        plate[1].text = PlayerPrefs.GetString("letter", "AIR");
        plate[2].text = PlayerPrefs.GetString("number", "88");

        plate[3].text = PlayerPrefs.GetString("citycode", "34");
        plate[4].text = PlayerPrefs.GetString("letter", "AIR");
        plate[5].text = PlayerPrefs.GetString("number", "88");
    }

    /// <summary>
    /// Previews the typed plate on both plates; only BuyItem stores the text. showingItemId is left
    /// unchanged for plates.
    /// </summary>
    public void SetPlate()
    {
        plate[0].text = inputPlate[0].text;
        plate[1].text = inputPlate[1].text;
        plate[2].text = inputPlate[2].text;

        plate[3].text = inputPlate[0].text;
        plate[4].text = inputPlate[1].text;
        plate[5].text = inputPlate[2].text;

        showingItemName = "plate";

        ShowPanelPurchase(platePrice);
    }

    /// <summary>
    /// The price and item are recorded only when the player can afford them, so the purchase panel,
    /// and through it BuyItem, appear only for an affordable item.
    /// </summary>
    void ShowPanelPurchase(int price)
    {
        panelPurchase.SetActive(false);
        panelNotEnoughMoney.SetActive(false);
        panelSaved.SetActive(false);

        int _balance = PlayerPrefs.GetInt("balance", 1500);
        if (_balance >= price)
        {
            panelPurchase.SetActive(true);
            // Below 1000 the padded "0,000" format would give 250 as 0,250, so the plain number is
            // shown instead.
            if (price < 1000)
            {
                textPrice.text = price.ToString();
            }
            else
            {
                textPrice.text = price.ToString("0,000");
            }
            showingItemPrice = price;
        }
        else
        {
            panelNotEnoughMoney.SetActive(true);
        }
    }

    /// <summary>
    /// Depends on the last ShowPanelPurchase: for example, with rim 2 costing 250 and a balance of
    /// 1000, it sets rim2 to 1, sets rim to 2 and leaves 750.
    /// </summary>
    public void BuyItem()
    {
        if (showingItemName == "rim")
        {
            PlayerPrefs.SetInt("rim" + showingItemId, 1);
            PlayerPrefs.SetInt("rim", showingItemId);
        }
        if (showingItemName == "spoiler")
        {
            PlayerPrefs.SetInt("spoiler" + showingItemId, 1);
            PlayerPrefs.SetInt("spoiler", showingItemId);
        }
        if (showingItemName == "color")
        {
            PlayerPrefs.SetInt("color" + showingItemId, 1);
            PlayerPrefs.SetInt("color", showingItemId);
        }
        if (showingItemName == "spring")
        {
            PlayerPrefs.SetInt("spring" + showingItemId, 1);
            PlayerPrefs.SetInt("spring", showingItemId);
        }
        if (showingItemName == "windowfilm")
        {
            PlayerPrefs.SetInt("windowfilm" + showingItemId, 1);
            PlayerPrefs.SetInt("windowfilm", showingItemId);
        }
        // Plates have no owned flag; buying stores the input text that LoadPlate reads back.
        if (showingItemName == "plate")
        {
            PlayerPrefs.SetString("citycode", inputPlate[0].text);
            PlayerPrefs.SetString("letter", inputPlate[1].text);
            PlayerPrefs.SetString("number", inputPlate[2].text);
        }

        panelPurchase.SetActive(false);
        panelSaved.SetActive(false);
        panelSaved.SetActive(true);
        // The price is deducted whatever the item type, then both balance labels are refreshed.
        PlayerPrefs.SetInt("balance", PlayerPrefs.GetInt("balance") - showingItemPrice);
        LoadBalance();
    }

    public void GoLink(string link)
    {
        Application.OpenURL(link);
    }

    /// <summary>
    /// All three indicators are hidden first; an index outside 0 to 2 leaves them all hidden and
    /// changes no setting.
    /// </summary>
    public void SetControlType(int index)
    {
        imageControlTb.SetActive(false);
        imageControlSw.SetActive(false);
        imageControlGyro.SetActive(false);

        switch (index)
        {
            case 0:
                RCC.SetMobileController(RCC_Settings.MobileController.TouchScreen);
                PlayerPrefs.SetInt("control", 0);
                imageControlTb.SetActive(true);
                break;

            case 1:
                RCC.SetMobileController(RCC_Settings.MobileController.SteeringWheel);
                PlayerPrefs.SetInt("control", 1);
                imageControlSw.SetActive(true);
                break;

            case 2:
                RCC.SetMobileController(RCC_Settings.MobileController.Gyro);
                PlayerPrefs.SetInt("control", 2);
                imageControlGyro.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// 0 means sound on; any other value mutes and is stored as 1. AudioListener.volume is global,
    /// so this affects every source.
    /// </summary>
    public void SetSound(int off)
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

    public void OpenCloseSettings()
    {
        // Uses activeInHierarchy, so a panel under an inactive parent counts as closed and is
        // switched on.
        if (!panelSettings.activeInHierarchy)
        {
            panelSettings.SetActive(true);
        }
        else
        {
            panelSettings.SetActive(false);
        }
    }
}
