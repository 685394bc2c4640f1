/*
 * Runs a checkers match on an 8x8 grid of Tile objects carrying robot pieces. It supports three
 * modes: one player against the computer, two players on one device, or two networked peers where
 * the server plays player 1 (red). Awake reads the settings and lays out the UI, and Start places
 * the robots and runs the intro, which unlocks the board. A press goes through TilePressed, which
 * selects a robot via SelectRobot and CheckMoveTile and then starts a step or capture. RobotMoved,
 * which relies on both selected tiles, commits the move and then crowns, continues a capture
 * chain, declares a win, or calls SwitchPlayer, which counts the next side's moves in
 * FindAvailableJumps. The selected tiles, the valid tile lists, robotsWithJumps, cantDeselect and
 * boardLocked are shared state that these calls read and reset in that order.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Derives from NetworkBehaviour so isServer tells which peer this is; the server takes player 1's
/// turns and the client player 2's.
/// </summary>
public class Game : NetworkBehaviour
{

    public GameObject robotPrefab;

    /// <summary>
    /// Start gives each robot selectedRedMat or selectedBlueMat by colour; yellowMat marks an
    /// accepted destination tile and redMat a refused empty one.
    /// </summary>
    public Material selectedRedMat, selectedBlueMat, yellowMat, redMat, highlightTileMat;

    public GameObject star, camMount;

    public RectTransform messagePanel, messageText;
    public RectTransform menuButton;

    public Image screen;

    public TextMesh name;

    public Transform camPos1, board;

    /// <summary>
    /// selectedTile1 holds the selected robot's tile and selectedTile2 the destination of the move
    /// in progress; RobotMoved needs both set.
    /// </summary>
    Tile selectedTile1, selectedTile2;

    /// <summary>
    /// Rebuilt by SelectRobot for the selected robot: empty diagonal neighbours, and landing tiles
    /// of possible captures.
    /// </summary>
    System.Collections.Generic.List<Tile> validMoveTiles, validAttackTiles;
    /// <summary>
    /// Each entry is {jumped tile, landing tile}, in step with validAttackTiles, so GetPairedTile
    /// can find the captured tile from the landing.
    /// </summary>
    System.Collections.Generic.List<object[]> attackTilePairs;
    /// <summary>
    /// Robots of the side to move that can capture, rebuilt in FindAvailableJumps and cut to one
    /// robot during a capture chain.
    /// </summary>
    System.Collections.Generic.List<Robot> robotsWithJumps;
    /// <summary>
    /// True while the selection is forced (a single robot can capture, or a chain continues); it
    /// blocks deselecting, switching robots outside the forced-jump branch, and simple moves.
    /// </summary>
    bool cantDeselect = false;

    private AudioSource endSound, click, yesbeep, nobeep, introSound;

    private bool forcedJumps, isAttack, oneplayer, networkGame, gameFinished;
    private string player1NameString, player2NameString;
    private int difficulty;
    private bool finishIntro = false;
    public Font normal, thai, hindi;
    private Font f;

    SmartLocalization.LanguageManager lm;

    MyNetworkManager networkManager;

    /// <summary>
    /// Indexed [column, row]; entries may be null where the board object has no Tile component.
    /// </summary>
    Tile[,] tiles = new Tile[8, 8];
    /// <summary>
    /// Starts locked; DoIntro unlocks it, and it locks again while a move animates and when the
    /// game ends. A forced TilePressed ignores it.
    /// </summary>
    private bool boardLocked = true;
    private bool player1Turn = true;

    private void Awake()
    {
        networkManager = GameObject.Find("NetworkManager").GetComponent<MyNetworkManager>();

        // Easy, medium and difficult map to 1, 3 and 5, which go to Engine.MiniMax; any other
        // stored value leaves 0.
        string difficultyString = PlayerPrefs.GetString("difficulty");
        if (difficultyString.Equals("easy")) difficulty = 1;
        if (difficultyString.Equals("medium")) difficulty = 3;
        if (difficultyString.Equals("difficult")) difficulty = 5;

        // GameMode 0 is against the computer and 2 is networked; any other value means two players
        // on one device.
        oneplayer = PlayerPrefs.GetInt("GameMode") == 0;
        networkGame = PlayerPrefs.GetInt("GameMode") == 2;
        forcedJumps = PlayerPrefs.GetInt("ForcedJumps") == 1;

        lm = SmartLocalization.LanguageManager.Instance;

        lm.ChangeLanguage(PlayerPrefs.GetString("language"));

        if (networkGame)
        {
            player1NameString = networkManager.player1NameString;
            player2NameString = networkManager.player2NameString;
        }
        else
        {
            player1NameString = PlayerPrefs.GetString("Player1Name");
            player2NameString = oneplayer ? LanguageHelper.GetTextValue("computer") :
                PlayerPrefs.GetString("Player2Name");
        }

        // A fontSize of -1 leaves text size alone, so only the message text and menu button get a
        // size of 6% of screen height.
        SetRectTransform(screen.GetComponent<RectTransform>(), new Vector2(Screen.width, Screen.height), Vector2.zero, -1);
        SetRectTransform(messagePanel, new Vector2(Screen.width * 0.85f, Screen.height * 0.2f), new Vector2(0f, Screen.height * -0.2f), -1);
        SetRectTransform(messageText, messagePanel.sizeDelta, Vector2.zero, (int)(Screen.height * 0.06f));
        SetRectTransform(menuButton, new Vector2(Screen.width * 0.15f, Screen.height * 0.1f),
            new Vector2(Screen.height * -0.01f, Screen.height * -0.01f), (int)(Screen.height * 0.06f));

        messagePanel.gameObject.SetActive(false);
        menuButton.gameObject.SetActive(false);
        // Scale zero hides the turn name until ShowName(true) tweens it in.
        name.transform.localScale = Vector3.zero;

        Camera.main.transform.position = camPos1.position;
        Camera.main.transform.rotation = camPos1.rotation;


        // Pairs a localisation key with the Text it fills; the loop below walks its single row.
        object[,] tuples = { { "menu", menuButton.GetComponent<Text>() } };

        f = normal;

        if (PlayerPrefs.GetString("language").Equals("th"))
            f = thai;
        else if (PlayerPrefs.GetString("language").Equals("hi"))
            f = hindi;

        for (int i = 0; i < 1; i++)
        {
            string s = LanguageHelper.GetTextValue((string)tuples[i, 0]);
            Text ui = (Text)tuples[i, 1];

            // English keeps the Text's own font; other languages take the font chosen above, the
            // Thai or Hindi one where needed.
            bool keepFont = false;
            string[] except = { "en" };
            foreach (string code in except)
                if (code.Equals(PlayerPrefs.GetString("language")))
                    keepFont = true;
            if (!keepFont)
                ui.font = f;

            ui.text = s;
        }

        // A TextMesh draws with its renderer's material, so the font's material is set along with
        // the font.
        if (!PlayerPrefs.GetString("language").Equals("en"))
        {
            Font tmpFont = normal;
            if (PlayerPrefs.GetString("language").Equals("th"))
                tmpFont = thai;
            else if (PlayerPrefs.GetString("language").Equals("hi"))
                tmpFont = hindi;

            name.font = tmpFont;
            name.GetComponent<Renderer>().material = tmpFont.material;
        }
    }

    public void MenuButtonDown()
    {
        menuButton.GetComponent<Text>().color = Color.yellow;
    }

    public void MenuButtonUp()
    {
        menuButton.GetComponent<Text>().color = Color.white;
    }

    public void MenuButtonClick()
    {
        // Marking the game finished keeps LeaveGame from showing its message while leaving.
        gameFinished = true;
        menuButton.gameObject.SetActive(false);
        name.gameObject.SetActive(false);
        // The screen fades to opaque over 2 s; GoToMenu waits 2.1 s so the scene changes only
        // after the fade.
        screen.CrossFadeAlpha(1f, 2f, false);
        StartCoroutine(GoToMenu());
    }

    IEnumerator GoToMenu()
    {
        yield return new WaitForSeconds(2.1f);

        // A network session is stopped before scene 0 loads.
        if (networkGame)
            networkManager.StopProcess();

        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// pos is the anchored position; a fontSize of -1 skips the Text lookup, so rects without a
    /// Text can be passed.
    /// </summary>
    void SetRectTransform(RectTransform rect, Vector2 size, Vector2 pos, int fontSize)
    {
        rect.sizeDelta = size;
        rect.anchoredPosition = pos;

        if (fontSize != -1)
            rect.GetComponent<Text>().fontSize = fontSize;
    }

    void ShowName(bool b)
    {
        // Shows whose turn it is: player 1 in red, player 2 in blue.
        name.text = player1Turn ? player1NameString : player2NameString;
        name.color = player1Turn ? new Color(1f, 0.25f, 0.25f) : new Color(0.25f, 0.5f, 1f);

        // 0.004 is the shown scale; back easing overshoots when appearing and pulls back before
        // vanishing.
        float scale = b ? 0.004f : 0f;
        iTween.ScaleTo(name.gameObject, iTween.Hash("x", scale, "y", scale, "time", 0.5f,
            "easetype", b ? iTween.EaseType.easeOutBack : iTween.EaseType.easeInBack));
    }

    void Update()
    {
        // Only while DoIntro holds finishIntro true, the intro sound eases toward silence; at 60
        // fps the factor is about 0.025, so volume 1 drops to about 0.975 after one frame.
        if (finishIntro)
            introSound.volume = Mathf.Lerp(introSound.volume, 0f, Time.deltaTime * 1.5f);
    }

    IEnumerator DoIntro()
    {
        // Two camera shots, each panning 3 units along x over 4 s: the screen clears over 1.5 s,
        // then at 2 s fades back to black so the cut is hidden.
        screen.CrossFadeAlpha(0f, 1.5f, false);
        iTween.MoveBy(Camera.main.gameObject, iTween.Hash("x", 3, "time", 4f, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(2f);

        screen.CrossFadeAlpha(1f, 1.5f, false);
        yield return new WaitForSeconds(2.01f);

        screen.CrossFadeAlpha(0f, 1.5f, false);

        // The second shot negates x and z of the first position, a half turn about the vertical
        // axis, and faces the camera 180 degrees round.
        Camera.main.transform.position = new Vector3(-camPos1.position.x, camPos1.position.y, -camPos1.position.z);
        Camera.main.transform.rotation = Quaternion.Euler(33, 180, 0);
        iTween.MoveBy(Camera.main.gameObject, iTween.Hash("x", 3, "time", 4f, "easetype", iTween.EaseType.linear));

        yield return new WaitForSeconds(2f);

        screen.CrossFadeAlpha(1f, 1.5f, false);
        yield return new WaitForSeconds(2.01f);

        // Starts the music fade in Update while the final view appears.
        finishIntro = true;

        screen.CrossFadeAlpha(0f, 1.5f, false);
        Vector3 pos = GameObject.Find("CamPos4").transform.position;
        // The network client views from the far side, with CamPos4 mirrored in z and turned 180
        // degrees; every other case uses CamPos4 as it is.
        if (networkGame && !isServer)
        {
            Camera.main.transform.position = new Vector3(pos.x, pos.y, -pos.z);
            Camera.main.transform.rotation = Quaternion.Euler(57.5f, 180, 0);
        }
        else
        {
            Camera.main.transform.position = pos;
            Camera.main.transform.rotation = Quaternion.Euler(57.5f, 0, 0);
        }

        menuButton.gameObject.SetActive(true);

        // The board opens for the first move except on a network client, whose side moves second.
        boardLocked = networkGame && !isServer;

        ShowName(true);

        // Keeps the music fade running for 4 s before Update stops touching the volume.
        yield return new WaitForSeconds(4f);

        finishIntro = false;
    }

    bool possible_square(int i, int j) {
        return (i + j) % 2 == 0;
    }

    public void SetPlayerName(string name)
    {
        // Expects 'player---name'; e.g. '2---Guest' sets player 2's name to 'Guest'. Only the
        // second segment is kept, a non-numeric player part makes int.Parse throw, and any number
        // other than 1 sets player 2.
        int player = int.Parse(name.Split(new string[] { "---" }, System.StringSplitOptions.None)[0]);
        string player_name = name.Split(new string[] { "---" }, System.StringSplitOptions.None)[1];

        if (player == 1)
            player1NameString = player_name;
        else
            player2NameString = player_name;
    }

    void Start()
    {
        // Network games always force jumps, whatever the stored setting.
        if (networkGame)
            forcedJumps = true;

        // Set back to 'no' in OnApplicationQuit.
        PlayerPrefs.SetString("playing", "yes");

        // Needs at least five AudioSources on this object, in the order intro, end, click, yes
        // beep, no beep.
        AudioSource[] sounds = GetComponents<AudioSource>();
        introSound = sounds[0];
        endSound = sounds[1];
        click = sounds[2];
        yesbeep = sounds[3];
        nobeep = sounds[4];

        robotsWithJumps = new System.Collections.Generic.List<Robot>();

        // Board children are named 1 to 64 row by row; name n lands in tiles[(n-1)%8, (n-1)/8],
        // e.g. name 10 goes to tiles[1, 1].
        int j = 1;
        for (int i = 0; i < 8; i++)
            for (int k = 0; k < 8; k++)
            {
                Tile tmpTile = board.Find((j++).ToString()).GetComponent<Tile>();

                // j has already been incremented, so tile name n is tested as n+1: names 1 to 23
                // get red robots and names 42 to 64 blue ones, only where a Tile component exists.
                if((j < 25 || j > 42) && tmpTile)
                {
                    tmpTile.robot =
                    Instantiate(robotPrefab, tmpTile.transform.position, Quaternion.identity)
                    .GetComponent<Robot>();

                    // Red robots belong to player 1, since turns compare robot.red with
                    // player1Turn.
                    tmpTile.robot.red = j < 25;

                    tmpTile.robot.selectedMat = tmpTile.robot.red ? selectedRedMat : selectedBlueMat;

                    tmpTile.robot.currentTile = tmpTile;
                }

                tiles[k, i] = tmpTile;
            }

        

        // The client sees the board from the blue side from the start.
        if (networkGame && !isServer)
            GameObject.Find("Main Camera").transform.rotation = Quaternion.Euler(57.5f, 180f, 0f);

        StartCoroutine(DoIntro());
    }

    public void LeaveGame()
    {
        if (!gameFinished)
        {
            // On the server it is the client (player 2) who left, and on the client the server
            // (player 1).
            messageText.GetComponent<Text>().text = (isServer ? player2NameString : player1NameString) + " " + LanguageHelper.GetTextValue("left the game");
            // Locks the board and shows the message centred, with a menu button 1.2 times larger
            // and its font at 12% of screen height.
            boardLocked = true;
            name.gameObject.SetActive(false);
            messagePanel.gameObject.SetActive(true);
            messagePanel.anchoredPosition = Vector2.zero;

            SetRectTransform(menuButton, menuButton.sizeDelta * 1.2f,
                menuButton.anchoredPosition, (int)(Screen.height * 0.12f));
        }
    }

    /// <summary>
    /// Checks the row of selectedTile2, the current move's destination, against the far row for the
    /// robot's colour: 7 for red, 0 for blue.
    /// </summary>
    public bool IsOnLastRow(Robot robot)
    {
        if (getPos(selectedTile2).y == (robot.red ? 7 : 0))
            return true;
        else
            return false;
    }

    /// <summary>
    /// Linear search returning (column, row) to match tiles[x, y]; gives (0,0) when no entry
    /// matches.
    /// </summary>
    Vector2 getPos(Tile tile)
    {
        for (int i = 0; i < 8; i++)
            for (int j = 0; j < 8; j++)
                if (tiles[j, i] == tile)
                    return new Vector2(j, i);
        return Vector2.zero;
    }

    /// <summary>
    /// Expects player1Turn to name the winner: robots of that colour get DoWin(true), the rest
    /// DoWin(false).
    /// </summary>
    void GameWon()
    {
        gameFinished = true;
        boardLocked = true;
        name.gameObject.SetActive(false);

        for (int i = 0; i < 8; i++)
            for (int j = 0; j < 8; j++)
                if (tiles[j, i] && tiles[j, i].robot)
                    tiles[j, i].robot.DoWin(tiles[j, i].robot.red == player1Turn);

        star.SetActive(true);
        endSound.Play();

        messageText.GetComponent<Text>().text = (player1Turn ? player1NameString : player2NameString) + " " + LanguageHelper.GetTextValue("won the game");
        messagePanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Entry point for a tile sent by the other peer; coordinates outside the grid or on a missing
    /// tile are ignored, and the press is forced so the local lock does not block it.
    /// </summary>
    public void NetworkTilePressed(int x, int y)
    {
        if (x < 0 || x >= tiles.GetLength(0) || y < 0 || y >= tiles.GetLength(1))
            return;
        if (!tiles[x, y])
            return;
        TilePressed(tiles[x, y], true);
    }

    /// <summary>
    /// ovveride is true for presses from the computer or the other peer; those skip the board lock.
    /// </summary>
    public void TilePressed(Tile tile, bool ovveride)
    {
        if (!ovveride && boardLocked)
            return;
        Vector2 pos = getPos(tile);
        // Only the peer whose turn it is forwards its press as 'x---y---player', so a press
        // replayed from the other peer is not sent back.
        if (networkGame)
        {
            if ((isServer && player1Turn) || (!isServer && !player1Turn))
                networkManager.SendTile(((int)pos.x).ToString() + "---" + ((int)pos.y).ToString() + "---" + (isServer ? "1" : "2"));
        }

        if (!selectedTile1)
        {//nothing is selected
            // Only the side to move can select; with forced jumps pending, only a robot that can
            // capture is accepted, and its landing tiles replace the robot highlights.
            if (tile.robot && tile.robot.red == player1Turn)
            {
                if (robotsWithJumps.Count > 0 && forcedJumps)
                {
                    if (robotsWithJumps.Contains(tile.robot))
                    {
                        SelectRobot(tile);
                        // Highlights show only for the local human whose turn it is: player 1
                        // against the computer, both players on one device, or the peer owning the
                        // turn.
                        if (oneplayer && player1Turn || (!oneplayer && !networkGame) || (networkGame && player1Turn == isServer))
                            foreach (Tile t in validAttackTiles)
                                t.Highlight(true);
                        foreach (Robot r in robotsWithJumps)
                            r.currentTile.Highlight(false);
                    }
                }
                else
                {
                    SelectRobot(tile);
                }
            }
        }
        else
        {//something is selected
            if (selectedTile1 == tile)
            {//selected robot
                // Deselecting, unless the selection is forced, puts the highlights back on every
                // robot that must capture.
                if (!cantDeselect)
                {
                    click.Play();
                    selectedTile1.robot.selected = false;

                    selectedTile1.ShowSelected(false);

                    selectedTile1 = null;

                    if (robotsWithJumps.Count > 0 && forcedJumps)
                    {
                        if (oneplayer && player1Turn || (!oneplayer && !networkGame) || (networkGame && player1Turn == isServer))
                        {
                            foreach (Tile t in validAttackTiles)
                                t.Highlight(false);
                            foreach (Robot r in robotsWithJumps)
                                r.currentTile.Highlight(true);
                        }
                    }
                }
            }
            else
            {//selected another, but the same color robot
                // Switching to another own robot: under forced jumps only to one that can capture,
                // after clearing the old selection's landing highlights.
                if (tile.robot && tile.robot.red == player1Turn)
                {
                    if (robotsWithJumps.Count > 0 && forcedJumps)
                    {
                        if (robotsWithJumps.Contains(tile.robot))
                        {
                            foreach (Tile t in validAttackTiles)
                                t.Highlight(false);
                            selectedTile1.robot.selected = false;
                            selectedTile1.ShowSelected(false);
                            SelectRobot(tile);

                            if (oneplayer && player1Turn || (!oneplayer && !networkGame) || (networkGame && player1Turn == isServer))
                                foreach (Tile t in validAttackTiles)
                                    t.Highlight(true);
                            foreach (Robot r in robotsWithJumps)
                                r.currentTile.Highlight(false);
                        }
                    }
                    else
                    {
                        if (!cantDeselect)
                        {
                            selectedTile1.robot.selected = false;
                            selectedTile1.ShowSelected(false);

                            SelectRobot(tile);
                        }
                    }

                }
                else if (validMoveTiles.Contains(tile) && !cantDeselect)
                {//move one spot
                    // A simple move while a capture is pending is refused: the tile turns red and
                    // the no beep plays.
                    if (robotsWithJumps.Count > 0 && forcedJumps)
                    {
                        if (tile.robot == null)
                        {
                            tile.GetComponent<MeshRenderer>().material = redMat;
                            nobeep.Play();
                        }
                    }
                    else
                    {
                        // Accepted move: locks the board until RobotMoved runs and records the
                        // destination; isAttack tells RobotMoved whether a capture chain may
                        // continue.
                        boardLocked = true;
                        selectedTile2 = tile;
                        isAttack = false;

                        selectedTile1.robot.DoJump(selectedTile2.transform);
                        selectedTile1.ShowSelected(false);
                        tile.GetComponent<MeshRenderer>().material = yellowMat;

                        yesbeep.Play();
                    }
                }
                else if (validAttackTiles.Contains(tile))
                {
                    boardLocked = true;
                    selectedTile2 = tile;
                    isAttack = true;

                    // The robot is given the jumped tile, found through GetPairedTile, and the
                    // landing tile.
                    selectedTile1.robot.DoAttack(GetPairedTile(selectedTile2).transform, selectedTile2.transform);

                    foreach (Robot r in robotsWithJumps)
                        r.currentTile.Highlight(false);
                    foreach (Tile t in validAttackTiles)
                        t.Highlight(false);
                    selectedTile1.ShowSelected(false);
                    tile.GetComponent<MeshRenderer>().material = yellowMat;

                    yesbeep.Play();
                }
                else
                if (tile.robot == null)
                {
                    // An empty tile that is neither a move nor a landing is refused in red;
                    // pressing an opponent's robot does nothing.
                    tile.GetComponent<MeshRenderer>().material = redMat;
                    nobeep.Play();
                }

                // For forced presses the tile's ResetMat runs right after, whichever branch was
                // taken.
                if (ovveride)
                    tile.ResetMat();
            }
        }
    }

    /// <summary>
    /// Returns the jumped tile for a landing tile from attackTilePairs, or null when the tile is
    /// not a listed landing.
    /// </summary>
    Tile GetPairedTile(Tile tile)
    {
        foreach (object[] tilePair in attackTilePairs)
            if (((Tile)tilePair[1]) == tile)
                return (Tile)tilePair[0];
        return null;
    }

    /// <summary>
    /// Plays the blue side against the computer. The board becomes Checkers codes, red as
    /// WHITE/WKING and blue as BLACK/BKING, and Engine.MiniMax searches with Checkers.BLACK and the
    /// difficulty; result then holds origin column and row, then destination column and row.
    /// </summary>
    IEnumerator MakeComputerMove()
    {
        // When the robot is already forced (cantDeselect), the first pause is skipped.
        if (!cantDeselect)
            yield return new WaitForSeconds(.5f);

        int[,] positions = new int[8, 8];
        for (int i = 0; i < 8; i++)
            for (int j = 0; j < 8; j++)
            {
                if (!tiles[j, i])
                    positions[j, i] = Checkers.EMPTY;
                else if (!tiles[j, i].robot)
                    positions[j, i] = Checkers.EMPTY;
                else if (tiles[j, i].robot.red)
                    positions[j, i] = tiles[j, i].robot.isCrowned ? Checkers.WKING : Checkers.WHITE;
                else
                    positions[j, i] = tiles[j, i].robot.isCrowned ? Checkers.BKING : Checkers.BLACK;
            }

        // counter is a one-element array so MiniMax can update it; result receives the chosen
        // move.
        int[] counter = new int[1];
        counter[0] = 0;
        int[] result = new int[4];
        Engine.MiniMax(positions, 0, difficulty, result, Checkers.BLACK, counter);

        Tile blueRobotTile = null;
        // A result origin of (0,0) is taken as a real move only when tile (0,0) holds a blue
        // robot. Otherwise the first blue robot found, scanning row by row, that may move (one with
        // a jump while a jump is forced) makes a random move instead.
        if (result[0] == 0 && result[1] == 0)
        {
            if (tiles[0, 0].robot == null || tiles[0, 0].robot.red)
                for (int i = 0; i < 8; i++)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        if (tiles[j, i])
                            if (tiles[j, i].robot)
                                if (!tiles[j, i].robot.red && (robotsWithJumps.Count > 0 && forcedJumps ? robotsWithJumps.Contains(tiles[j, i].robot) : GetNoOfAvailableMoves(tiles[j, i]) > 0))
                                {
                                    blueRobotTile = tiles[j, i];
                                    break;
                                }
                    }
                    if (blueRobotTile)
                        break;
                }
        }

        // A forced robot is already selected; otherwise the chosen origin, or the fallback robot,
        // is selected after another pause.
        if (!cantDeselect)
        {
            yield return new WaitForSeconds(.5f);
            SelectRobot(blueRobotTile == null ? tiles[result[0], result[1]] : blueRobotTile);
        }

        // After a last pause the move is pressed with override; a destination coordinate above 7
        // is taken modulo 10, e.g. 13 becomes 3.
        yield return new WaitForSeconds(.5f);
        // A jump in progress goes on with the selected robot, whichever capture the search chose.
        if (cantDeselect && tiles[result[0], result[1]] != selectedTile1)
            TilePressed(validAttackTiles[0], true);
        else if (blueRobotTile == null)
            TilePressed(tiles[result[2] > 7 ? result[2] % 10 : result[2], result[3] > 7 ? result[3] % 10 : result[3]], true);
        else
        {
            // Fallback move: steps are rebuilt from the robot's position, toward row 0 first and
            // both ways if crowned. validMoveTiles is remade here while validAttackTiles keeps the
            // entries SelectRobot made, and CheckMoveTile adds to them.
            Vector2 pos1 = getPos(blueRobotTile);
            validMoveTiles = new System.Collections.Generic.List<Tile>();
            Vector2 movePos1 = new Vector2(pos1.x - 1, pos1.y + 1);
            Vector2 movePos2 = new Vector2(pos1.x + 1, pos1.y + 1);
            Vector2 movePos3 = new Vector2(pos1.x - 1, pos1.y - 1);
            Vector2 movePos4 = new Vector2(pos1.x + 1, pos1.y - 1);
            Vector2 attackPos1 = new Vector2(pos1.x - 2, pos1.y + 2);
            Vector2 attackPos2 = new Vector2(pos1.x + 2, pos1.y + 2);
            Vector2 attackPos3 = new Vector2(pos1.x - 2, pos1.y - 2);
            Vector2 attackPos4 = new Vector2(pos1.x + 2, pos1.y - 2);

            CheckMoveTile(movePos3, attackPos3);
            CheckMoveTile(movePos4, attackPos4);

            if (blueRobotTile.robot.isCrowned)
            {
                CheckMoveTile(movePos1, attackPos1);
                CheckMoveTile(movePos2, attackPos2);
            }

            // Random.Range with ints excludes the upper bound, so the index stays valid. A jump is
            // taken when one is forced or the robot has no simple move.
            System.Collections.Generic.List<Tile> pressTiles = validMoveTiles.Count == 0 || (robotsWithJumps.Count > 0 && forcedJumps) ? validAttackTiles : validMoveTiles;
            TilePressed(pressTiles[Random.Range(0, pressTiles.Count)], true);
        }
    }

    /// <summary>
    /// Hides the current name, flips the turn, and on a shared device turns the camera mount to the
    /// new player's side over 1 s.
    /// </summary>
    IEnumerator SwitchPlayer()
    {
        ShowName(false);
        player1Turn = !player1Turn;
        if (!oneplayer && !networkGame)
        {
            iTween.RotateTo(camMount.gameObject, iTween.Hash("y", player1Turn ? 0 : 180, "time", 1f, "easetype", iTween.EaseType.easeInOutSine));
            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return new WaitForSeconds(0.65f);
        }

        // A count of zero means the new side cannot move, so the turn is flipped back and the
        // player who just moved wins.
        if (FindAvailableJumps() > 0)
        {
            // The board opens for the next move, but stays locked for the computer's turn and on
            // the peer not owning the turn.
            boardLocked = false;
            if (oneplayer && !player1Turn)
            {
                boardLocked = true;
                StartCoroutine(MakeComputerMove());
            }
            else if (networkGame)
                boardLocked = (player1Turn && !isServer) || (!player1Turn && isServer);
            ShowName(true);
        }
        else
        {
            player1Turn = !player1Turn;
            GameWon();
        }
    }

    /// <summary>
    /// Rebuilds robotsWithJumps for the side to move and returns its total move count, each step or
    /// capture counting 1; e.g. an uncrowned robot with both forward diagonals empty adds 2.
    /// </summary>
    int FindAvailableJumps()
    {
        int no_of_moves = 0;
        robotsWithJumps = new System.Collections.Generic.List<Robot>();
        for (int i = 0; i < 8; i++)
            for (int j = 0; j < 8; j++)
                if (tiles[j, i] && tiles[j, i].robot && tiles[j, i].robot.red == player1Turn)
                {
                    if (RobotHasAvailableJumps(tiles[j, i]))
                        robotsWithJumps.Add(tiles[j, i].robot);
                    no_of_moves += GetNoOfAvailableMoves(tiles[j, i]);
                }

        // With forced jumps and exactly one capturing robot, it is selected and locked in place;
        // with several, their tiles are highlighted for the local human; with none, nothing
        // changes.
        if (forcedJumps)
        {
            if (robotsWithJumps.Count == 1)
            {
                SelectRobot(robotsWithJumps[0].currentTile);
                if (oneplayer && player1Turn || (!oneplayer && !networkGame) || (networkGame && player1Turn == isServer))
                    foreach (Tile t in validAttackTiles)
                        t.Highlight(true);
                cantDeselect = true;
            }
            else if (oneplayer && player1Turn || (!oneplayer && !networkGame) || (networkGame && player1Turn == isServer))
                foreach (Robot r in robotsWithJumps)
                    r.currentTile.Highlight(true);
        }

        return no_of_moves;
    }

    /// <summary>
    /// Player 1 moves toward higher rows and player 2 toward lower; crowned robots check all four
    /// diagonals.
    /// </summary>
    int GetNoOfAvailableMoves(Tile tile)
    {
        int no_moves = 0;
        Vector2 pos = getPos(tile);
        Vector2 movePos1 = new Vector2(pos.x - 1, pos.y + 1);
        Vector2 movePos2 = new Vector2(pos.x + 1, pos.y + 1);
        Vector2 movePos3 = new Vector2(pos.x - 1, pos.y - 1);
        Vector2 movePos4 = new Vector2(pos.x + 1, pos.y - 1);
        Vector2 attackPos1 = new Vector2(pos.x - 2, pos.y + 2);
        Vector2 attackPos2 = new Vector2(pos.x + 2, pos.y + 2);
        Vector2 attackPos3 = new Vector2(pos.x - 2, pos.y - 2);
        Vector2 attackPos4 = new Vector2(pos.x + 2, pos.y - 2);
        if (player1Turn)
        {
            no_moves += GetMoves(movePos1, attackPos1);
            no_moves += GetMoves(movePos2, attackPos2);
            if (tile.robot.isCrowned)
            {
                no_moves += GetMoves(movePos3, attackPos3);
                no_moves += GetMoves(movePos4, attackPos4);
            }
        }
        else
        {
            no_moves += GetMoves(movePos3, attackPos3);
            no_moves += GetMoves(movePos4, attackPos4);
            if (tile.robot.isCrowned)
            {
                no_moves += GetMoves(movePos1, attackPos1);
                no_moves += GetMoves(movePos2, attackPos2);
            }
        }

        return no_moves;
    }

    /// <summary>
    /// Returns 1 if the diagonal is empty, or if it holds an opponent's robot with an empty landing
    /// beyond inside the grid; otherwise 0.
    /// </summary>
    int GetMoves(Vector3 movePos, Vector3 attackPos)
    {
        if (movePos.x >= 0 && movePos.x < 8 && movePos.y >= 0 && movePos.y < 8)
            if (tiles[(int)movePos.x, (int)movePos.y].robot == null)
            {
                return 1;
            }
            else if (tiles[(int)movePos.x, (int)movePos.y].robot.red == !player1Turn)
                if (attackPos.x >= 0 && attackPos.x < 8 && attackPos.y >= 0 && attackPos.y < 8 && tiles[(int)attackPos.x, (int)attackPos.y].robot == null)
                    return 1;
        return 0;
    }

    /// <summary>
    /// True as soon as one allowed direction has a capture, using the same directions as
    /// GetNoOfAvailableMoves.
    /// </summary>
    bool RobotHasAvailableJumps(Tile tile)
    {
        Vector2 pos = getPos(tile);
        Vector2 movePos1 = new Vector2(pos.x - 1, pos.y + 1);
        Vector2 movePos2 = new Vector2(pos.x + 1, pos.y + 1);
        Vector2 movePos3 = new Vector2(pos.x - 1, pos.y - 1);
        Vector2 movePos4 = new Vector2(pos.x + 1, pos.y - 1);
        Vector2 attackPos1 = new Vector2(pos.x - 2, pos.y + 2);
        Vector2 attackPos2 = new Vector2(pos.x + 2, pos.y + 2);
        Vector2 attackPos3 = new Vector2(pos.x - 2, pos.y - 2);
        Vector2 attackPos4 = new Vector2(pos.x + 2, pos.y - 2);

        if (player1Turn)
        {
            if (CheckJumpAvailable(movePos1, attackPos1))
                return true;
            if (CheckJumpAvailable(movePos2, attackPos2))
                return true;
            if (tile.robot.isCrowned)
            {
                if (CheckJumpAvailable(movePos3, attackPos3))
                    return true;
                if (CheckJumpAvailable(movePos4, attackPos4))
                    return true;
            }
        }
        else
        {
            if (CheckJumpAvailable(movePos3, attackPos3))
                return true;
            if (CheckJumpAvailable(movePos4, attackPos4))
                return true;
            if (tile.robot.isCrowned)
            {
                if (CheckJumpAvailable(movePos1, attackPos1))
                    return true;
                if (CheckJumpAvailable(movePos2, attackPos2))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Needs an opponent's robot on the in-grid diagonal and an empty in-grid landing beyond it.
    /// </summary>
    bool CheckJumpAvailable(Vector3 movePos, Vector3 attackPos)
    {
        if (movePos.x >= 0 && movePos.x < 8 && movePos.y >= 0 && movePos.y < 8 &&
            tiles[(int)movePos.x, (int)movePos.y].robot != null &&
            tiles[(int)movePos.x, (int)movePos.y].robot.red == !player1Turn &&
            attackPos.x >= 0 && attackPos.x < 8 && attackPos.y >= 0 && attackPos.y < 8 &&
            tiles[(int)attackPos.x, (int)attackPos.y].robot == null)
            return true;
        return false;
    }

    /// <summary>
    /// Makes tile the selection and rebuilds all three move lists from it; directions follow whose
    /// turn it is, not the robot's colour.
    /// </summary>
    void SelectRobot(Tile tile)
    {
        click.Play();
        selectedTile1 = tile;
        selectedTile1.robot.selected = true;
        selectedTile1.ShowSelected(true);
        Vector2 pos = getPos(tile);
        validMoveTiles = new System.Collections.Generic.List<Tile>();
        validAttackTiles = new System.Collections.Generic.List<Tile>();
        attackTilePairs = new System.Collections.Generic.List<object[]>();
        Vector2 movePos1 = new Vector2(pos.x - 1, pos.y + 1);
        Vector2 movePos2 = new Vector2(pos.x + 1, pos.y + 1);
        Vector2 movePos3 = new Vector2(pos.x - 1, pos.y - 1);
        Vector2 movePos4 = new Vector2(pos.x + 1, pos.y - 1);
        Vector2 attackPos1 = new Vector2(pos.x - 2, pos.y + 2);
        Vector2 attackPos2 = new Vector2(pos.x + 2, pos.y + 2);
        Vector2 attackPos3 = new Vector2(pos.x - 2, pos.y - 2);
        Vector2 attackPos4 = new Vector2(pos.x + 2, pos.y - 2);
        if (player1Turn)
        {
            CheckMoveTile(movePos1, attackPos1);
            CheckMoveTile(movePos2, attackPos2);
            if (tile.robot.isCrowned)
            {
                CheckMoveTile(movePos3, attackPos3);
                CheckMoveTile(movePos4, attackPos4);
            }
        }
        else
        {
            CheckMoveTile(movePos3, attackPos3);
            CheckMoveTile(movePos4, attackPos4);
            if (tile.robot.isCrowned)
            {
                CheckMoveTile(movePos1, attackPos1);
                CheckMoveTile(movePos2, attackPos2);
            }
        }
    }

    /// <summary>
    /// Adds an empty diagonal to validMoveTiles, or, when it holds an opponent's robot and the
    /// landing is empty, adds the landing to validAttackTiles and the pair to attackTilePairs.
    /// </summary>
    void CheckMoveTile(Vector3 movePos, Vector3 attackPos)
    {
        if (movePos.x >= 0 && movePos.x < 8 && movePos.y >= 0 && movePos.y < 8)
            if (tiles[(int)movePos.x, (int)movePos.y].robot == null)
            {
                validMoveTiles.Add(tiles[(int)movePos.x, (int)movePos.y]);
            }
            else if (tiles[(int)movePos.x, (int)movePos.y].robot.red == !player1Turn)
                if (attackPos.x >= 0 && attackPos.x < 8 && attackPos.y >= 0 && attackPos.y < 8 && tiles[(int)attackPos.x, (int)attackPos.y].robot == null)
                {
                    validAttackTiles.Add(tiles[(int)attackPos.x, (int)attackPos.y]);
                    attackTilePairs.Add(new object[] { tiles[(int)movePos.x, (int)movePos.y], tiles[(int)attackPos.x, (int)attackPos.y] });
                }
    }

    /// <summary>
    /// Clears any forced selection and passes the turn, so crowning ends the turn even after a
    /// capture.
    /// </summary>
    public void FinishedCrowning()
    {
        cantDeselect = false;
        StartCoroutine(SwitchPlayer());
    }

    /// <summary>
    /// True when either colour has no robot left; checked right after a move, so player1Turn still
    /// names the mover, who wins.
    /// </summary>
    bool PlayerHasWon()
    {
        bool red = false, blue = false;
        for (int i = 0; i < 8; i++)
            for (int j = 0; j < 8; j++)
                if (tiles[j, i] && tiles[j, i].robot)
                {
                    if (tiles[j, i].robot.red)
                        red = true;
                    if (!tiles[j, i].robot.red)
                        blue = true;
                }
        return !red || !blue;
    }

    /// <summary>
    /// Commits the move chosen in TilePressed: the robot goes from selectedTile1 to selectedTile2,
    /// and selectedTile1 is cleared.
    /// </summary>
    public void RobotMoved()
    {
        selectedTile1.robot.selected = false;
        selectedTile2.robot = selectedTile1.robot;
        selectedTile1.robot = null;
        selectedTile1 = null;


        selectedTile2.robot.currentTile = selectedTile2;

        if (PlayerHasWon())
        {
            GameWon();
        }
        else
        {
            // Reaching the far row uncrowned starts crowning instead of switching turns.
            if (getPos(selectedTile2).y == (selectedTile2.robot.red ? 7 : 0) && !selectedTile2.robot.isCrowned)
            {
                selectedTile2.robot.DoCrowning();
            }
            else
            {
                // A capture chain continues only when this turn had capturing robots, the move was
                // a capture and the landed robot can capture again; it then stays selected as the
                // only allowed robot.
                if (robotsWithJumps.Count > 0 && isAttack && RobotHasAvailableJumps(selectedTile2))
                {
                    SelectRobot(selectedTile2);
                    cantDeselect = true;
                    if (oneplayer && player1Turn || (!oneplayer && !networkGame) || (networkGame && player1Turn == isServer))
                        foreach (Tile t in validAttackTiles)
                            t.Highlight(true);
                    robotsWithJumps = new System.Collections.Generic.List<Robot>();
                    robotsWithJumps.Add(selectedTile2.robot);

                    // The board reopens for the robot's owner: always off-network, else only on
                    // the peer owning the turn; the computer continues through MakeComputerMove
                    // instead.
                    if (!networkGame)
                        boardLocked = false;
                    else if ((isServer && player1Turn) || (!isServer && !player1Turn))
                        boardLocked = false;

                    if (oneplayer && !player1Turn)
                    {
                        boardLocked = true;
                        StartCoroutine(MakeComputerMove());
                    }
                }
                else
                {
                    cantDeselect = false;
                    StartCoroutine(SwitchPlayer());
                }
            }
        }
    }

    /// <summary>
    /// Marks the game as no longer playing, matching the 'yes' set in Start.
    /// </summary>
    void OnApplicationQuit()
    {
        PlayerPrefs.SetString("playing", "no");
    }

    /// <summary>
    /// Exposes isServer to other objects.
    /// </summary>
    public bool GetIsServer()
    {
        return isServer;
    }
}
