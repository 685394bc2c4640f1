/*
 * Builds and runs the game's main menu. Awake restores saved settings from PlayerPrefs, picks a
 * language and fills in the language list. Start then sizes and places every menu element from the
 * screen height and tweens the panel in. The three first buttons call OptionPressed, which shows
 * the name inputs, the forced-jumps toggle or the difficulty picker. StartPressed then either
 * hands off to MyNetworkManager or calls PlayGame to fade out and load the "Game" scene.
 * PlayerPrefs keys (language, difficulty, ForcedJumps, GameMode, player names, rate counters) are
 * the state shared between these handlers and later scene loads, and setTexts must run again after
 * any language change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using UnityEngine.SceneManagement;
using System.Collections;
public class Menu : MonoBehaviour
{
    /// <summary>
    /// Instantiated by Start only when no object named "NetworkManager" is found in the scene.
    /// </summary>
    public GameObject netManagerPrefab;
    /// <summary>
    /// Indices 0 to 2 are the mode buttons; Start, OptionPressed and BackPressed all loop over
    /// exactly three entries.
    /// </summary>
    public GameObject[] firstButtons;
    /// <summary>
    /// Its scale is tweened between 0 and 1 through UpdateScale, and most element sizes in Start
    /// are fractions of its side length.
    /// </summary>
    public RectTransform panel;
    /// <summary>
    /// Full-screen image whose alpha is faded to cover or reveal the menu during scene transitions.
    /// </summary>
    public RectTransform screen;
    /// <summary>
    /// Shown and hidden by setting its scale to 1 or 0 rather than by deactivating it.
    /// </summary>
    public RectTransform languagesScreen;
    public RectTransform rateButton;
    public RectTransform langB;
    public GameObject player1Input, player2Input;
    public GameObject loadingText;
    public GameObject noconnection;
    public GameObject player1Label, player2Label;
    public GameObject startButton;
    public GameObject difficultyLabel,  difficultyValueLabel;
    public GameObject LeftArrow, RightArrow;
    public GameObject backButton;
    public GameObject forcedJumpsLabel, forcedJumpsImage;
    public Image loadingIndicator;
    public Image languageButtonImage;
    /// <summary>
    /// Update cycles through indices 0 to 7, so this array needs at least eight sprites.
    /// </summary>
    public Sprite[] loadingSprites;
    public Font normal;
    public Font hindi;
    public Font thai;
    public Font other;
    public Sprite ticked;
    public Sprite unticked;
    /// <summary>
    /// Index of the next spinner sprite; always kept between 0 and 7 by Update.
    /// </summary>
    private int loadingCounter;
    private float loadingTimer;
    /// <summary>
    /// Gates the spinner animation in Update; set by StartPressed in network mode and cleared by
    /// BackPressed, ShowNoConnection and ShowMultiPlayerError.
    /// </summary>
    private bool loading;
    /// <summary>
    /// One seventh of the panel height, set in Start and reused by OptionPressed to reposition the
    /// player-one row.
    /// </summary>
    private float labelHeight;
    private LanguageManager lm;
    /// <summary>
    /// Each row holds the scene object name of a language button, the text shown on it, and the
    /// code passed to LanguageManager; the loops over it assume exactly 38 rows.
    /// </summary>
    private string[,] languages;
    /// <summary>
    /// Mirrors the ForcedJumps pref, where 1 means on and 0 means off.
    /// </summary>
    private bool forcedJumps;
    private MyNetworkManager networkManager;
    private void Awake()
    {
        // Defaults are written in Awake so that Start, setTexts and OptionPressed always find
        // these keys set.
        if (!PlayerPrefs.HasKey("difficulty"))
            PlayerPrefs.SetString("difficulty", "medium");
        if (!PlayerPrefs.HasKey("ForcedJumps"))
            PlayerPrefs.SetInt("ForcedJumps", 1);
        forcedJumps = PlayerPrefs.GetInt("ForcedJumps") == 1;
        // The checkbox sprite is set here so it matches the stored value before the menu is first
        // drawn.
        forcedJumpsImage.GetComponent<Image>().sprite = forcedJumps ? ticked : unticked;
        languages = new string[,]{{"English", "English", "en"}, {"Spanish", "español", "es"}, {"French", "français", "fr"}, {"German", "Deutsch", "de"},
                            {"Italian", "italiano", "it"}, {"Arabic", "العربية", "ar"}, {"Portuguese", "português", "pt"}, {"Farsi", "فارسی", "fa"},
                            {"Chinese", "中国的", "zh-CHS"}, {"Japanese", "日本の", "ja"}, {"Korean", "한국의", "ko"}, {"Vietnamese", "Việt", "vi"},
                            {"Turkish", "Türk", "tr"}, {"Hindi", "हिंदी", "hi"}, {"Thai", "ภาษาไทย", "th"}, {"Russian", "русский", "ru"},
                            {"Swahili", "Kiswahili", "sw"}, {"Romanian", "român", "ro"}, {"Malaysian", "Melayu", "ms"}, {"Greek", "ελληνικά", "el"},
                            {"Indonesian", "Indonesia", "id"}, {"Polish", "polski", "pl"}, {"Dutch", "Nederlands", "nl"}, {"Belarusian", "беларускі", "be"},
                            {"Danish", "dansk", "da"}, {"Hungarian", "magyar", "hu"}, { "Latvian", "Latvijas", "lv"}, { "Lithuanian", "Lietuvos", "lt"},
                            {"Norwegian", "norsk", "no"}, { "Slovak", "slovenská", "sk"}, { "Slovenian", "slovenščina", "sl"}, { "Ukrainian", "Український", "uk"},
                            {"Swedish", "Svenska", "sv"}, { "Bulgarian", "български", "bg"}, {"Czech", "čeština", "cs"}, { "Croatian", "hrvatski", "hr"},
                            {"Finnish", "suomalainen", "fi"}, { "Estonian", "eesti", "et"}};
        // GameObject.Find returns only active objects, so every language button must be active
        // when Awake runs; each button needs a child named "name" with a Text.
        for (int i = 0; i < 38; i++)
        {
            GameObject.Find(languages[i, 0]).transform.Find("name").GetComponent<Text>().text = languages[i, 1];
        }
        // ArabicFixer.Fix reshapes right-to-left letters so Unity's Text component draws them
        // joined and in order; only the Arabic and Farsi buttons go through it.
        GameObject.Find("Arabic").transform.Find("name").GetComponent<Text>().text
            = ArabicSupport.ArabicFixer.Fix(GameObject.Find("Arabic").transform.Find("name").GetComponent<Text>().text);
        GameObject.Find("Farsi").transform.Find("name").GetComponent<Text>().text
            = ArabicSupport.ArabicFixer.Fix(GameObject.Find("Farsi").transform.Find("name").GetComponent<Text>().text);
   
        lm = LanguageManager.Instance;
        // On first launch, the device language is applied and saved only if the localization set
        // supports it. Otherwise nothing is stored and LanguageManager keeps its current language.
        if (!PlayerPrefs.HasKey("language"))
        {
            string sys = lm.GetSupportedSystemLanguage().languageCode;
            if (lm.IsLanguageSupported(sys))
            {
                lm.ChangeLanguage(sys);
                PlayerPrefs.SetString("language", sys);
            }
        }
        else
        {
            lm.ChangeLanguage(PlayerPrefs.GetString("language"));
        }
        // Runs once here so labels are localized before Start; Start calls it again after
        // resizing.
        setTexts();
    }
    public void RateButtonPressed()
    {
        // Setting Rated stops Start from counting launches or showing this button again.
        rateButton.gameObject.SetActive(false);
        PlayerPrefs.SetInt("Rated", 1);
        Application.OpenURL("market://details?id=com.evladex.robotcheckers");
    }
    /// <summary>
    /// Steps difficulty down one level: difficult to medium, medium to easy; at easy nothing
    /// changes.
    /// </summary>
    public void LeftArrowClicked()
    {
        if (PlayerPrefs.GetString("difficulty").Equals("medium"))
            PlayerPrefs.SetString("difficulty", "easy");
        else if (PlayerPrefs.GetString("difficulty").Equals("difficult"))
            PlayerPrefs.SetString("difficulty", "medium");
        DoDifficulty();
    }
    /// <summary>
    /// Hides the arrow that would step past either end and shows the localized name of the stored
    /// level.
    /// </summary>
    private void DoDifficulty()
    {
        LeftArrow.SetActive(!PlayerPrefs.GetString("difficulty").Equals("easy"));
        RightArrow.SetActive(!PlayerPrefs.GetString("difficulty").Equals("difficult"));
        difficultyValueLabel.GetComponent<Text>().text = LanguageHelper.GetTextValue(PlayerPrefs.GetString("difficulty"));
    }
    /// <summary>
    /// Steps difficulty up one level, mirroring LeftArrowClicked; at difficult nothing changes.
    /// </summary>
    public void RightArrowClicked()
    {
        if (PlayerPrefs.GetString("difficulty").Equals("easy"))
            PlayerPrefs.SetString("difficulty", "medium");
        else if (PlayerPrefs.GetString("difficulty").Equals("medium"))
            PlayerPrefs.SetString("difficulty", "difficult");
        DoDifficulty();
    }
    public void ForcedJumpsPressed()
    {
        // The field, the checkbox sprite and the pref are updated together so they stay in step.
        forcedJumps = !forcedJumps;
        forcedJumpsImage.GetComponent<Image>().sprite = forcedJumps ? ticked : unticked;
        PlayerPrefs.SetInt("ForcedJumps", forcedJumps ? 1 : 0);
    }
    public void ForcedJumpsUp()
    {
        forcedJumpsImage.GetComponent<Image>().color = Color.white;
        forcedJumpsLabel.GetComponent<Text>().color = Color.white;
    }
    /// <summary>
    /// Press highlight: yellow while held; ForcedJumpsUp restores white.
    /// </summary>
    public void ForcedJumpsDown()
    {
        forcedJumpsImage.GetComponent<Image>().color = Color.yellow;
        forcedJumpsLabel.GetComponent<Text>().color = Color.yellow;
    }
    /// <summary>
    /// Applies the current language to the menu: the language button icon, the localized label
    /// strings, the fonts, and font sizes derived from each label's height.
    /// </summary>
    private void setTexts()
    {
        for (int i = 0; i < 38; i++)
        {
            // Copies the icon of the matching language button onto the main language button; if
            // the stored code matches no row, the icon is left unchanged.
            if (languages[i, 2].Equals(PlayerPrefs.GetString("language")))
            {
                languageButtonImage.sprite = GameObject.Find(languages[i, 0]).GetComponent<Image>().sprite;
            }
        }
        // Pairs of localization key and target Text. The last key is the stored difficulty itself,
        // so its label shows the localized current level.
        var texts = new object[,] { { "searching for players", loadingText.GetComponent<Text>() }, { "no internet connection", noconnection.GetComponent<Text>() },
                                    {"player 1", player1Label.GetComponent<Text>()}, {"player 2", player2Label.GetComponent<Text>()},
                                    {"start", startButton.transform.Find("Text").GetComponent<Text>()}, {"forced jumps", forcedJumpsLabel.GetComponent<Text>()},
                                    {"difficulty", difficultyLabel.GetComponent<Text>()}, {PlayerPrefs.GetString("difficulty"), difficultyValueLabel.GetComponent<Text>()}
                                   };
        // Thai and Hindi get their own fonts; every other language starts with the normal font.
        Font f = normal;
        if (PlayerPrefs.GetString("language").Equals("th"))
            f = thai;
        else if (PlayerPrefs.GetString("language").Equals("hi"))
            f = hindi;
        // Eight is the row count of the texts table.
        for (int i = 0; i < 8; i++)
        {
            string text = LanguageHelper.GetTextValue((string)texts[i, 0]);
            Text textObject = (Text)texts[i, 1];
            bool isSmallFont = false;
            // Only "en" is listed. When it matches, f becomes the other font and keeps that value
            // for the rest of the loop.
            string[] smallFont = { "en" };
            for (int j = 0; j < smallFont.Length; j++)
                if (smallFont[j].Equals(PlayerPrefs.GetString("language")))
                    isSmallFont = true;
            if (isSmallFont)
                f = other;
            // Unity's implicit bool check skips a missing or destroyed Text component.
            if (textObject)
            {
                // The searching and no-connection messages never use the other font; they pick the
                // Thai, Hindi or normal font directly.
                if (!((string)texts[i, 0]).Equals("no internet connection") && !((string)texts[i, 0]).Equals("searching for players"))
                    textObject.font = f;
                else if (PlayerPrefs.GetString("language").Equals("th"))
                    textObject.font = thai;
                else if (PlayerPrefs.GetString("language").Equals("hi"))
                    textObject.font = hindi;
                else
                    textObject.font = normal;
                // Font size is the label's rect height times a per-key factor. With a 1400 px tall
                // screen, labelHeight is 190, so a non-English player label gets
                // (int)(190*0.32)=60, Arabic or Farsi gets 85, and English (0.42) gets 79.
                if (!PlayerPrefs.GetString("language").Equals("en"))
                {
                    float _height = 0;
                    // The Arabic and Farsi player labels get a larger factor than the other
                    // non-English languages.
                    if (((string)texts[i, 0]).Equals("player 1") || ((string)texts[i, 0]).Equals("player 2"))
                    {
                        _height = 0.32f;
                        if (PlayerPrefs.GetString("language").Equals("ar") || PlayerPrefs.GetString("language").Equals("fa"))
                            _height = 0.45f;
                    }
                    else if (((string)texts[i, 0]).Equals("searching for players"))
                    {
                        _height = 0.65f;
                    }
                    else if (((string)texts[i, 0]).Equals("no internet connection"))
                    {
                        _height = 0.75f;
                        if (PlayerPrefs.GetString("language").Equals("th"))
                            _height = 0.7f;
                    }
                    else if (((string)texts[i, 0]).Equals("forced jumps"))
                    {
                        _height = 0.32f;
                    }
                    else if (((string)texts[i, 0]).Equals("difficulty"))
                    {
                        _height = 0.42f;
                    }
                    else if (((string)texts[i, 0]).Equals("easy") || ((string)texts[i, 0]).Equals("medium") || ((string)texts[i, 0]).Equals("difficult"))
                    {
                        _height = 0.42f;
                    }
                    // The start button's Text has its size set by SetupRect in Start; its factor
                    // stays 0 and is never applied.
                    if (!((string)texts[i, 0]).Equals("start"))
                        textObject.fontSize = (int)(textObject.GetComponent<RectTransform>().sizeDelta.y * _height);
                }
                else
                {
                    // English uses larger factors for most labels than the other languages do.
                    float _height = 0;
                    if (((string)texts[i, 0]).Equals("player 1") || ((string)texts[i, 0]).Equals("player 2"))
                    {
                        _height = 0.42f;
                    }
                    else if (((string)texts[i, 0]).Equals("searching for players"))
                    {
                        _height = 0.75f;
                    }
                    else if (((string)texts[i, 0]).Equals("no internet connection"))
                    {
                        _height = 0.85f;
                    }
                    else if (((string)texts[i, 0]).Equals("forced jumps"))
                    {
                        _height = 0.52f;
                    }
                    else if (((string)texts[i, 0]).Equals("difficulty"))
                    {
                        _height = 0.42f;
                    }
                    else if (((string)texts[i, 0]).Equals("easy") || ((string)texts[i, 0]).Equals("medium") || ((string)texts[i, 0]).Equals("difficult"))
                    {
                        _height = 0.42f;
                    }
                    if (!((string)texts[i, 0]).Equals("start"))
                        textObject.fontSize = (int)(textObject.GetComponent<RectTransform>().sizeDelta.y * _height);
                }
                textObject.text = text;
            }
        }
        // The name input fields use the other font for English and the Thai, Hindi or normal font
        // for all other languages.
        Font g = other;
        if (!PlayerPrefs.GetString("language").Equals("en"))
        {
            if (PlayerPrefs.GetString("language").Equals("th"))
                g = thai;
            else if (PlayerPrefs.GetString("language").Equals("hi"))
                g = hindi;
            else
                g = normal;
        }
        player1Input.transform.Find("Text").GetComponent<Text>().font = g;
        player2Input.transform.Find("Text").GetComponent<Text>().font = g;
        // Names already saved are kept. Otherwise the defaults are replaced with the localized
        // player labels on each language change.
        if (!PlayerPrefs.HasKey("Player1Name"))
            player1Input.GetComponent<InputField>().text = LanguageHelper.GetTextValue("player 1");
        if (!PlayerPrefs.HasKey("Player2Name"))
            player2Input.GetComponent<InputField>().text = LanguageHelper.GetTextValue("player 2");
    }
    public void LanguageButtonPressed()
    {
        // A scale of 1 shows the overlay; LanguageUp hides it again with a scale of 0.
        languagesScreen.localScale = new Vector3(1, 1, 1);
    }
    /// <summary>
    /// t is the Text on a language button, and its parent's name is matched against the first
    /// column of languages. On a match the language is changed and saved, then setTexts refreshes
    /// the menu.
    /// </summary>
    public void LanguageUp(Text t)
    {
        t.color = Color.white;
        // The overlay is hidden by scaling it to zero so the buttons stay active and
        // GameObject.Find in setTexts can still reach them.
        languagesScreen.localScale = new Vector3(0, 0, 1);
        for (int i = 0; i < 38; i++)
        {
            if (languages[i, 0].Equals(t.transform.parent.name))
            {
                lm.ChangeLanguage(languages[i, 2]);
                PlayerPrefs.SetString("language", languages[i, 2]);
                setTexts();
            }
        }
    }
    public void LanguageDown(Text t)
    {
        t.color = Color.yellow;
    }
    void Update()
    {
        // While loading, the spinner advances one sprite each time more than 0.15 s has built up.
        // At 60 fps that is about every tenth frame, and after sprite 7 the counter wraps to 0.
        if (loading)
        {
            if ((loadingTimer += Time.deltaTime) > 0.15f)
            {
                loadingIndicator.sprite = loadingSprites[loadingCounter++];
                loadingCounter = loadingCounter > 7 ? 0 : loadingCounter;
                loadingTimer = 0;
            }
        }
    }
    /// <summary>
    /// Writes the status line directly, without localization.
    /// </summary>
    public void SetMessage(string message)
    {
        loadingText.GetComponent<Text>().text = message;
    }
    void Start()
    {

        // Reuses an existing network manager if one is found; otherwise it is created from the
        // prefab.
        if (GameObject.Find("NetworkManager") == null)
        {
            GameObject go = Instantiate(netManagerPrefab);
            // Removing "(Clone)" makes the new object's name match "NetworkManager", so the Find
            // above locates it on later loads of this scene.
            go.name = go.name.Replace("(Clone)", string.Empty);
            networkManager = go.GetComponent<MyNetworkManager>();
        }
        else
        {
            networkManager = GameObject.Find("NetworkManager").GetComponent<MyNetworkManager>();
        }
        
        // isPlaying picks between the two entry animations further down.
        bool isPlaying = false;
        if (PlayerPrefs.HasKey("playing") && PlayerPrefs.GetString("playing").Equals("yes"))
            isPlaying = true;
        // The language overlay covers the whole screen.
        languagesScreen.sizeDelta = new Vector2(Screen.width, Screen.height);
        // Screen.height/14 is integer division. With a 1400x2000 screen, button size is 100, label
        // width 300 and gap 33.33, so one grid column is 433.33 wide.
        float menuButtonWidth = Screen.height / 14;
        float labelWidth = (menuButtonWidth * 3) * (3f / 3f);
        float verticalGap = (menuButtonWidth * 3) / 9f;
        // Centers four columns: with a width of 2000, four columns plus the half-button and
        // half-gap margins take 1800, leaving a gap of 100 on each side.
        float gap = (Screen.width - (4 * (menuButtonWidth + labelWidth + verticalGap) + menuButtonWidth / 2 + verticalGap / 2)) / 2;
        string[] languageNames = new string[]{"English", "Spanish", "French", "German", "Italian", "Arabic", "Portuguese", "Farsi", "Chinese", "Japanese",
        "Korean", "Vietnamese", "Turkish", "Hindi", "Thai", "Russian", "Swahili", "Romanian", "Malaysian", "Greek",
        "Indonesian", "Polish", "Dutch", "Belarusian", "Danish", "Hungarian", "Latvian", "Lithuanian", "Norwegian", "Slovak", "Slovenian",
        "Ukrainian", "Swedish", "Bulgarian", "Czech", "Croatian", "Finnish", "Estonian"};
        int countX = 0;
        int countY = 0;
        for (int i = 0; i < languageNames.Length; i++)
        {
            RectTransform t = languagesScreen.Find(languageNames[i]).GetComponent<RectTransform>();
            t.sizeDelta = new Vector2(menuButtonWidth, menuButtonWidth);
            // x is column*433.33 + 50 + 16.67 + 100, so the first column starts at 166.67. y runs
            // 0 to -50 for row 0 and -183.33 for row 1, with rows growing downward.
            t.anchoredPosition = new Vector2(countX * (menuButtonWidth + labelWidth + verticalGap) + menuButtonWidth / 2 + verticalGap / 2 + gap,
                countY * menuButtonWidth - menuButtonWidth / 2 + countY * verticalGap);
            t = t.Find("name").GetComponent<RectTransform>();
            t.sizeDelta = new Vector2(labelWidth, menuButtonWidth);
            t.anchoredPosition = new Vector2(menuButtonWidth + verticalGap / 2, 0f);
            t.GetComponent<Text>().fontSize = (int)(menuButtonWidth * 0.5f);
            // Four buttons per row, so 38 languages fill nine full rows and two buttons on a tenth
            // row.
            if (++countX == 4)
            {
                countY--;
                countX = 0;
            }
        }
        // Language button is one tenth of screen height square, inset by a quarter of its size.
        langB.sizeDelta = new Vector2(Screen.height / 10, Screen.height / 10);
        langB.anchoredPosition = new Vector2(langB.sizeDelta.x * 0.25f, -langB.sizeDelta.x * 0.25f);
        rateButton.sizeDelta = new Vector2(Screen.height / 6, Screen.height / 6);
        rateButton.anchoredPosition = new Vector2(rateButton.sizeDelta.x * -0.125f, -rateButton.sizeDelta.x * 0.125f);
        rateButton.gameObject.SetActive(false);
        // The first Start stores RateCount 1, and each later Start adds 1 until it reaches 10.
        // From the tenth Start on, the button is shown each time until Rated is set.
        if (!PlayerPrefs.HasKey("Rated"))
        {
            if (PlayerPrefs.HasKey("RateCount"))
            {
                if (PlayerPrefs.GetInt("RateCount") < 10)
                {
                    PlayerPrefs.SetInt("RateCount", PlayerPrefs.GetInt("RateCount") + 1);
                }
                if (PlayerPrefs.GetInt("RateCount") >= 10)
                {
                    rateButton.gameObject.SetActive(true);
                }
            }
            else
            {
                PlayerPrefs.SetInt("RateCount", 1);
            }
        }
        // The overlay starts hidden; LanguageButtonPressed reveals it.
        languagesScreen.localScale = new Vector3(0, 0, 1);
        // verticalGap is reused here as a margin of 1/40 of screen height. At 1400 px that margin
        // is 35, giving a 1330 px square panel.
        verticalGap = Screen.height / 40;
        panel.sizeDelta = new Vector2(Screen.height - 2 * verticalGap, Screen.height - 2 * verticalGap);
        // The panel starts at zero scale so the tween below can grow it to full size.
        panel.localScale = Vector3.zero;
        if (isPlaying)
        {
            // When isPlaying is set, the covering screen image fades out over 2 s while the panel
            // grows after a 0.5 s delay. Otherwise the cover is made transparent at once and the
            // panel grows over 1.5 s.
            screen.GetComponent<Image>().CrossFadeAlpha(0, 2, false);
            // iTween calls UpdateScale by name each frame with the tweened value from 0 to 1.
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "onupdate", "UpdateScale", "time", 1f, "delay", 0.5f, "easetype", iTween.EaseType.easeOutExpo));
        }
        else
        {
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "onupdate", "UpdateScale", "time", 1.5f, "easetype", iTween.EaseType.easeOutExpo));
            screen.GetComponent<Image>().canvasRenderer.SetAlpha(0f);
        }
        // Each mode button is one third of the panel height tall and 1.28 times that wide, stacked
        // at y = 0, -h and -2h.
        float firstButtonSize = panel.sizeDelta.y / 3f;
        float buttonHeight = firstButtonSize * 1.28f;
        for (int i = 0; i < 3; i++)
        {
            RectTransform rect = firstButtons[i].GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(buttonHeight, firstButtonSize);
            rect.anchoredPosition = new Vector2(0, -i * firstButtonSize);
        }
        float backButtonSize = panel.sizeDelta.y / 10;
        backButton.SetActive(false);
        labelHeight = panel.sizeDelta.y / 7;
        // Half of the panel width left over after three back-button widths; the name labels and
        // inputs are sized from it.
        float labelWidth1 = (panel.sizeDelta.x - backButtonSize * 3) / 2;
        loadingIndicator.gameObject.SetActive(false);
        loadingText.SetActive(false);
        noconnection.SetActive(false);
        // A font size of -1 leaves the existing font size unchanged for non-button elements.
        SetupRect(backButton, panel.sizeDelta.y / 10, panel.sizeDelta.y / 10, backButtonSize, -backButtonSize, false, -1);
        SetupRect(loadingText, labelHeight, labelHeight / 2, 0, -(labelHeight * 0.5f), false, (int)((labelHeight / 2) * 0.75f));
        SetupRect(loadingIndicator.gameObject, labelHeight * 1.5f, labelHeight * 1.5f, 0, 0, false, -1);
        SetupRect(noconnection, labelHeight, labelHeight / 2, 0, 0, false, (int)((labelHeight / 2) * 0.9f));
        SetupRect(player1Label, labelWidth1 * 0.5f, labelHeight, -(backButtonSize / 2) - labelWidth1 * 0.5f, labelHeight * 1.6f, false, (int)(labelHeight * 0.4f));
        SetupRect(player2Label, labelWidth1 * 0.5f, labelHeight, -(backButtonSize / 2) - labelWidth1 * 0.5f, labelHeight * 0.4f, false, (int)(labelHeight * 0.4f));
        SetupRect(player1Input, labelWidth1 * 1.5f, labelHeight, backButtonSize / 2 - labelWidth1 * 0.5f, labelHeight * 1.6f, true, (int)(labelHeight * 0.5f));
        SetupRect(player2Input, labelWidth1 * 1.5f, labelHeight, backButtonSize / 2 - labelWidth1 * 0.5f, labelHeight * 0.4f, true, (int)(labelHeight * 0.5f));
        SetupRect(startButton, labelWidth1 * 1.25f, labelHeight, 0, backButtonSize, true, (int)(labelHeight * 0.45f));
        SetupRect(forcedJumpsLabel, panel.sizeDelta.x * 0.8f, labelHeight * 1.1f, -panel.sizeDelta.x * 0.2f, -labelHeight * 0.8f, false, (int)(labelHeight * 0.5f));
        SetupRect(forcedJumpsImage, labelHeight * 0.75f, labelHeight * 0.75f, panel.sizeDelta.x * 0.22500f, -labelHeight * 0.6f, false, -1);
        SetupRect(LeftArrow, labelHeight * 0.5f, labelHeight * 0.5f, panel.sizeDelta.x * 0.4f, panel.sizeDelta.y * 0.035f, false, -1);
        SetupRect(RightArrow, labelHeight * 0.5f, labelHeight * 0.5f, panel.sizeDelta.x - backButtonSize / 2, panel.sizeDelta.y * 0.035f, false, -1);
        // The difficulty label's width and x come from LeftArrow's position, so LeftArrow must be
        // placed on the line above first.
        SetupRect(difficultyLabel, LeftArrow.GetComponent<RectTransform>().anchoredPosition.x - backButtonSize / 4, labelHeight, LeftArrow.GetComponent<RectTransform>().anchoredPosition.x - backButtonSize / 6, panel.sizeDelta.y * 0.035f, false, (int)(labelHeight * 0.75f));
        SetupRect(difficultyValueLabel, panel.sizeDelta.x * 0.6f, labelHeight, panel.sizeDelta.x * 0.675f, panel.sizeDelta.y * 0.035f, false, (int)(labelHeight * 0.75f));
        // Saved names take precedence over localized defaults.
        string p1 = LanguageHelper.GetTextValue("player 1");
        string p2 = LanguageHelper.GetTextValue("player 2");
        if (PlayerPrefs.HasKey("Player1Name"))
            p1 = PlayerPrefs.GetString("Player1Name");
        if (PlayerPrefs.HasKey("Player2Name"))
            p2 = PlayerPrefs.GetString("Player2Name");
        player1Input.GetComponent<InputField>().text = p1;
        player2Input.GetComponent<InputField>().text = p2;
        // All second-level controls start hidden; OptionPressed reveals the ones its mode needs.
        player1Label.SetActive(false);
        player2Label.SetActive(false);
        player1Input.SetActive(false);
        player2Input.SetActive(false);
        startButton.SetActive(false);
        forcedJumpsLabel.SetActive(false);
        forcedJumpsImage.SetActive(false);
        LeftArrow.SetActive(false);
        RightArrow.SetActive(false);
        difficultyLabel.SetActive(false);
        difficultyValueLabel.SetActive(false);
        // Runs again now that rect heights are set, because setTexts derives font sizes from
        // sizeDelta.y.
        setTexts();
    }
    public void ShowMultiPlayerError()
    {
        // Stops the spinner but leaves the status line visible to show the message.
        loading = false;
        loadingIndicator.gameObject.SetActive(false);
        loadingText.GetComponent<Text>().text = "There was an error!";
    }
    private void UpdateScale(float f)
    {
        // The z scale is set to 0; only x and y affect the panel's appearance.
        panel.localScale = new Vector3(f, f, 0f);
    }
    void OnApplicationQuit()
    {
        // Resets the flag that Start reads to choose the entry animation.
        PlayerPrefs.SetString("playing", "no");
    }
    /// <summary>
    /// Sets size and anchored position. For a button, the font size goes to its child named "Text";
    /// otherwise it goes to the object's own Text unless the size is -1.
    /// </summary>
    private void SetupRect(GameObject g, float width, float height, float x, float y, bool button, int fontsize)
    {
        RectTransform r = g.GetComponent<RectTransform>();
        r.sizeDelta = new Vector2(width, height);
        r.anchoredPosition = new Vector2(x, y);
        if (button)
        {
            r.Find("Text").GetComponent<Text>().fontSize = fontsize;
        }
        else
        {
            if (fontsize != -1)
                r.GetComponent<Text>().fontSize = fontsize;
        }
    }
    /// <summary>
    /// Returns to the three mode buttons, hides every second-level control and stops the spinner.
    /// </summary>
    public void BackPressed()
    {
        for (int i = 0; i < 3; i++)
            firstButtons[i].SetActive(true);
        noconnection.SetActive(false);
        backButton.SetActive(false);
        player1Label.SetActive(false);
        player2Label.SetActive(false);
        player1Input.SetActive(false);
        player2Input.SetActive(false);
        startButton.SetActive(false);
        forcedJumpsLabel.SetActive(false);
        forcedJumpsImage.SetActive(false);
        loadingIndicator.gameObject.SetActive(false);
        loadingText.SetActive(false);
        LeftArrow.SetActive(false);
        RightArrow.SetActive(false);
        difficultyLabel.SetActive(false);
        difficultyValueLabel.SetActive(false);
        loading = false;
        // Network mode (2) must stop the manager's process before GameMode is reset to -1.
        if (PlayerPrefs.GetInt("GameMode") == 2)
        {
            networkManager.StopProcess();
        }
        PlayerPrefs.SetInt("GameMode", -1);
    }
    /// <summary>
    /// p becomes GameMode. Mode 1 shows two name rows, mode 2 shows one name row without the
    /// forced-jumps toggle, and any other value shows one name row with the difficulty picker.
    /// </summary>
    public void OptionPressed(int p)
    {
        PlayerPrefs.SetInt("GameMode", p);
        player1Label.GetComponent<Text>().text = p == 2 ? LanguageHelper.GetTextValue("name") : LanguageHelper.GetTextValue("player 1");
        for (int i = 0; i < 3; i++)
            firstButtons[i].SetActive(false);
        backButton.SetActive(true);
        player1Label.SetActive(true);
        player1Input.SetActive(true);
        player2Label.SetActive(p == 1);
        player2Input.SetActive(p == 1);
        forcedJumpsLabel.SetActive(p!=2);
        forcedJumpsImage.SetActive(p != 2);
        if (p == 1)
        {
            // Each mode moves player one's row to its own height; 1.6 labelHeight matches the
            // position Start gives it.
            player1Label.GetComponent<RectTransform>().anchoredPosition = new Vector2(player1Label.GetComponent<RectTransform>().anchoredPosition.x, labelHeight * 1.6f);
            player1Input.GetComponent<RectTransform>().anchoredPosition = new Vector2(player1Input.GetComponent<RectTransform>().anchoredPosition.x, labelHeight * 1.6f);
            startButton.SetActive(true);
           
        }
        else if (p == 2)
        {
            // In mode 2 player one's row is hidden before it is moved and shown again afterwards.
            player1Label.SetActive(false);
            player1Input.SetActive(false);
            player1Label.GetComponent<RectTransform>().anchoredPosition = new Vector2(player1Label.GetComponent<RectTransform>().anchoredPosition.x, labelHeight * 0.5f);
            player1Input.GetComponent<RectTransform>().anchoredPosition = new Vector2(player1Input.GetComponent<RectTransform>().anchoredPosition.x, labelHeight * 0.5f);
            startButton.SetActive(true);
            player1Label.SetActive(true);
            player1Input.SetActive(true);
            noconnection.SetActive(false);
        }
        else
        {
            player1Label.GetComponent<RectTransform>().anchoredPosition = new Vector2(player1Label.GetComponent<RectTransform>().anchoredPosition.x, labelHeight * 1.5f);
            player1Input.GetComponent<RectTransform>().anchoredPosition = new Vector2(player1Input.GetComponent<RectTransform>().anchoredPosition.x, labelHeight * 1.5f);
            startButton.SetActive(true);
            // Arrow visibility follows the stored level, using the same rule as DoDifficulty.
            LeftArrow.SetActive(!PlayerPrefs.GetString("difficulty").Equals("easy"));
            RightArrow.SetActive(!PlayerPrefs.GetString("difficulty").Equals("difficult"));
            difficultyLabel.SetActive(true);
            difficultyValueLabel.SetActive(true);
        }
    }
    /// <summary>
    /// Reads the names shown in the input fields, replaces empty ones with the localized defaults
    /// and saves both.
    /// </summary>
    public void StartPressed()
    {
        string p1 = player1Input.transform.Find("Text").GetComponent<Text>().text;
        string p2 = player2Input.transform.Find("Text").GetComponent<Text>().text;
        if (p1.Length == 0)
            p1 = LanguageHelper.GetTextValue("player 1");
        if (p2.Length == 0)
            p2 = LanguageHelper.GetTextValue("player 2");
        PlayerPrefs.SetString("Player1Name", p1);
        PlayerPrefs.SetString("Player2Name", p2);
        // Network mode shows the spinner and hands control to the network manager; every other
        // mode starts the local game right away.
        if (PlayerPrefs.GetInt("GameMode") == 2)
        {
            startButton.SetActive(false);
            player1Label.SetActive(false);
            player1Input.SetActive(false);
            loadingIndicator.gameObject.SetActive(true);
            loadingText.SetActive(true);
            loading = true;
            networkManager.StartProcess();
        }
        else
        {
            PlayGame(false);
        }
    }
    public void ShowNoConnection()
    {
        // Swaps the spinner and status line for the no-connection message.
        loadingIndicator.gameObject.SetActive(false);
        loadingText.SetActive(false);
        loading = false;
        noconnection.SetActive(true);
    }
    public void PlayGame(bool multiplayer)
    {
        rateButton.gameObject.SetActive(false);
        // The panel shrinks from 1 to 0 over 1 s while the coroutine fades the cover in.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "onupdate", "UpdateScale", "time", 1f, "easetype", iTween.EaseType.easeInExpo));
        StartCoroutine(StartGame(multiplayer));
    }
    private IEnumerator StartGame(bool multiplayer)
    {
        // The cover starts fading in after 0.5 s and reaches full opacity about 2 s after
        // PlayGame, just before the scene loads at about 2.1 s.
        yield return new WaitForSeconds(0.5f);
        screen.GetComponent<Image>().CrossFadeAlpha(1f, 1.5f, false);
        // For multiplayer only the fade runs here; this coroutine does not load a scene.
        if (!multiplayer)
        {
            yield return new WaitForSeconds(1.6f);
            SceneManager.LoadScene("Game");
        }
    }
    /// <summary>
    /// Moves the panel horizontally to the tweened value with y held at 0.
    /// </summary>
    private void tweenOnUpdateCallBack(float newValue)
    {
        panel.anchoredPosition = new Vector2(newValue, 0f);
    }
    /// <summary>
    /// Moves the screen image horizontally to the tweened value with y held at 0.
    /// </summary>
    private void tweenOnUpdateCallBack2(float newValue)
    {
        screen.anchoredPosition = new Vector2(newValue, 0f);
    }
}
