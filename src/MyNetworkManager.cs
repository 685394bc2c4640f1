/*
 * Runs two-player online matches through Unity's matchmaker, relays moves and player names between
 * the host and the joining client, and shows interstitial ads between scenes. StartProcess lists
 * matches, and OnMatchList either joins an open match whose name equals appVersionName or calls
 * StartMyServer to create one. The host then polls in WaitForOtherPlayers until a second
 * connection appears, delists the match, broadcasts the play-game message and switches to the
 * "Game" scene. Moves and names travel as "---"-separated strings: a client sends them to the
 * server on the "send" ids, and the server rebroadcasts them to every client on the paired ids.
 * matchCreated marks this instance as host and chooses the send path, the teardown branch in
 * StopProcess and the connection passed to ClientScene.Ready. The object survives scene loads and
 * looks up the Menu or Game script again each time scene 0 or 1 loads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;
using GoogleMobileAds.Api;

public class MyNetworkManager : NetworkManager
{
	public string player1NameString = "";
	public string player2NameString = "";
	/// <summary>
	/// Set only by a successful OnMatchCreate on this instance and cleared in StopProcess, so it is
	/// true only on the host.
	/// </summary>
	private bool matchCreated = false;
	/// <summary>
	/// Holds the running polling coroutine so StopProcess can stop it; it is reassigned each time
	/// WaitForOtherPlayers restarts itself.
	/// </summary>
	IEnumerator waitForOtherPlayers;
    private Game gameScript;
    private Menu menuScript;

    /// <summary>
    /// Ids 52/53 and 54/55 form client-to-server and server-to-all pairs for names and tiles; 51
    /// only goes from server to clients.
    /// </summary>
    short playGameMsgId = 51;
    short sendPlayerNameMsgId = 52;
    short playerNameMsgId = 53;
    short sendTileMsgId = 54;
    short tileMsgId = 55;
    
    /// <summary>
    /// Also serves as the match name and as the filter in OnMatchList, so only instances with
    /// exactly this string find each other.
    /// </summary>
    string appVersionName = "Robot Checkers v1.4.1";

    public override void OnStartClient(NetworkClient mClient)
    {
        base.OnStartClient(mClient);

        mClient.RegisterHandler(playGameMsgId, OnRecievePlayGame);
        mClient.RegisterHandler(playerNameMsgId, OnRecievePlayerName);
        mClient.RegisterHandler(tileMsgId, OnRecieveTile);
    }

    public override void OnStartServer()
    {
        base.OnStartServer();

        NetworkServer.RegisterHandler(sendPlayerNameMsgId, OnRecieveSendPlayerName);
        NetworkServer.RegisterHandler(sendTileMsgId, OnRecieveSendTile);
    }

    /// <summary>
    /// The host broadcasts directly, which also reaches its own local client. A joining client
    /// sends to the server on clientMsgId, and the server handler calls back into SendTile or
    /// SendPlayerName, where matchCreated makes it broadcast. Both players, including the sender,
    /// therefore receive each message.
    /// </summary>
    void SendNetworkMessage(MessageBase msg, short networkMsgId, short clientMsgId)
    {
        if (matchCreated)
        {
            NetworkServer.SendToAll(networkMsgId, msg);
        }
        else
        {
            ClientScene.readyConnection.Send(clientMsgId, msg);
        }
    }

    public void SendTile(string tiles)
    {
        SendNetworkMessage(new StringMessage(tiles), tileMsgId, sendTileMsgId);
    }

    /// <summary>
    /// Server side of the tile relay: unwraps the client's string and rebroadcasts it unchanged.
    /// </summary>
    void OnRecieveSendTile(NetworkMessage netMsg)
    {
        SendTile(netMsg.ReadMessage<StringMessage>().value);
    }

    void OnRecieveTile(NetworkMessage netMsg)
    {
        string value = netMsg.ReadMessage<StringMessage>().value;
        if (value == null)
        {
            return;
        }

        // For example "3---5---1" gives x=3, y=5, i=1. A message with fewer than three parts or a
        // non-integer part is dropped.
        string[] str = value.Split(new string[] { "---" }, System.StringSplitOptions.None);
        int i, x, y;
        if (str.Length < 3 || !int.TryParse(str[2], out i) || !int.TryParse(str[0], out x) || !int.TryParse(str[1], out y))
        {
            return;
        }

        // Because every move is echoed to both sides, the tag decides who applies it. A move
        // tagged 1 is applied only where GetIsServer() is false, and a move tagged 2 only where it
        // is true, so exactly one side plays it.
        if ((i == 1 && !gameScript.GetIsServer()) || (i == 2 && gameScript.GetIsServer()))
        {
            gameScript.NetworkTilePressed(x, y);
        }
    }

    void SendPlayerName(string name)
    {
        SendNetworkMessage(new StringMessage(name), playerNameMsgId, sendPlayerNameMsgId);
    }

    void OnRecievePlayGame(NetworkMessage netMsg)
    {
        // Each side answers the play-game message with its slot, "1" from the host and "2" from
        // the joining client, followed by the locally stored name.
        SendPlayerName((matchCreated ? "1" : "2") + "---" + PlayerPrefs.GetString("Player1Name"));
        menuScript.PlayGame(true);
    }

    void OnRecievePlayerName(NetworkMessage netMsg)
    {
        SetPlayerName(netMsg.ReadMessage<StringMessage>().value);
    }

    void SetPlayerName(string name)
    {
        if (name == null)
        {
            return;
        }

        // Only parts[1] is kept, so a name that itself contains "---" is cut at that separator.
        // Any slot number other than 1 fills player 2.
        string[] parts = name.Split(new string[] { "---" }, System.StringSplitOptions.None);
        int i;
        if (parts.Length < 2 || !int.TryParse(parts[0], out i))
        {
            return;
        }

        string s = parts[1];

        if (i == 1)
        {
            // If a name equals the localized default of the other slot (ignoring case), it is
            // replaced with its own slot's default. This stops both players from showing as the
            // same default name.
            if (s.ToLower().Equals(LanguageHelper.GetTextValue("player 2").ToLower()))
            {
                s = LanguageHelper.GetTextValue("player 1");
            }

            player1NameString = s;
        }
        else
        {
            if (s.ToLower().Equals(LanguageHelper.GetTextValue("player 1").ToLower()))
            {
                s = LanguageHelper.GetTextValue("player 2");
            }

            player2NameString = s;
        }
    }

    void OnRecieveSendPlayerName(NetworkMessage netMsg)
    {
        SendPlayerName(netMsg.ReadMessage<StringMessage>().value);
    }

    public void MenuButtonPressed()
	{
		GetComponent<AudioSource>().Play();
		
		StartCoroutine(GoBack(0.25f));
	}

	public IEnumerator GoBack(float f)
	{
		// Total wait is 0.1 + f seconds before scene 0 loads and the session is torn down. From
		// MenuButtonPressed that is 0.35 s, during which the click sound plays.
		yield return new WaitForSeconds(0.1f);

		yield return new WaitForSeconds(f);

		SceneManager.LoadScene(0);
		StopProcess();
	}

	void Awake()
	{
		// The matchmaker starts up front and the object is kept across scene loads; OnDestroy
		// removes this handler again.
		SceneManager.sceneLoaded += OnLevelLoaded;
		menuScript = GameObject.Find("Menu").GetComponent<Menu>();
		StartMatchMaker();
		DontDestroyOnLoad(transform.gameObject);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	public void StartMyServer()
	{
		if(matchMaker == null)
		{
			StartMatchMaker();
		}

		// Creates a public two-player match with no password; the result arrives in OnMatchCreate.
		matchMaker.CreateMatch(appVersionName, 2, true, "", "", "", 0, 0, OnMatchCreate);
	}

	IEnumerator WaitForOtherPlayers()
	{
		yield return new WaitForSeconds(0.25f);

		// Runs every 0.25 s while the host is on the menu scene. A connection count of 1 means
		// only the host's own local connection exists, so it schedules itself again.
		if(SceneManager.GetActiveScene().buildIndex == 0 && matchCreated)
		{
			if(NetworkServer.connections.Count == 1)
			{
				StartCoroutine(waitForOtherPlayers = WaitForOtherPlayers());
			}
			else
			{
                // Delists the match so other searches no longer see it once two players are in.
                matchMaker.SetMatchAttributes(matchInfo.networkId, false, 0, OnChangeGameAttributes);

                menuScript.SetMessage(LanguageHelper.GetTextValue("connected"));
                
                NetworkServer.SendToAll(playGameMsgId, new IntegerMessage());

                // The 2.25 s delay in StartGame leaves the "connected" message visible before the
                // server changes scene.
                StartCoroutine(StartGame());
			}
		}
	}

    void OnChangeGameAttributes(bool success, string extendedInfo)
    {
        if (success)
        {
            Debug.Log("Match delisted");
        }
    }

	IEnumerator StartGame()
	{
		yield return new WaitForSeconds(2.25f);
		ServerChangeScene("Game");
    }
	
	void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnLevelLoaded;
	}
	
	private void OnLevelLoaded(Scene scene, LoadSceneMode mode)
	{
		// Returning to the menu shows the ad loaded during the game. menuScript is fetched again
		// because the scene load replaced the Menu object.
		if(scene.buildIndex == 0)
		{
			ShowInterstitial();
			menuScript = GameObject.Find("Menu").GetComponent<Menu>();
		}
		else if(scene.buildIndex == 1)
		{
			// Entering the game scene requests the next ad and takes gameScript from the Canvas's
			// Offline component.
			RequestInterstitial();
			gameScript = GameObject.Find("Canvas").GetComponent<Offline>().gameScript;
		}

        // Online only: on the game scene the host spawns network objects, then each side readies
        // its own connection, the host's local one or the client's.
        if(PlayerPrefs.GetInt("GameMode") == 2)
        {
            if(scene.buildIndex == 1)
            {
                if (matchCreated)
                {
                    NetworkServer.SpawnObjects();
                }

                ClientScene.Ready(matchCreated ? NetworkServer.localConnections[0] : client.connection);
            }
        }
	}

    public void OnMatchDropConnection(bool success, string extendedInfo)
    {

    }

    void LeaveGame()
    {
        // In online mode Offline leaves the game object inactive, so it is activated before
        // LeaveGame is called on it.
        if (!gameScript.gameObject.activeInHierarchy)
        {
            gameScript.gameObject.SetActive(true);
        }

        gameScript.LeaveGame();
    }

    /// <summary>
    /// Either side losing its peer drops the relay connection and, if a game is running, leaves it.
    /// </summary>
    public override void OnServerDisconnect(NetworkConnection conn)
    {
        if (matchMaker != null)
        {
            matchMaker.DropConnection(matchInfo.networkId, matchInfo.nodeId, 0, OnMatchDropConnection);
        }

        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            LeaveGame();
        }
    }

    public override void OnClientDisconnect(NetworkConnection conn)
    {
        if (matchMaker != null)
        {
            matchMaker.DropConnection(matchInfo.networkId, matchInfo.nodeId, 0, OnMatchDropConnection);
        }

        StopClient();

        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            LeaveGame();
        }
    }

    /// <summary>
    /// matchInfo is stored for the later DropConnection and DestroyMatch calls. If StartHost
    /// throws, the session is torn down and an error is shown.
    /// </summary>
    public override void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
	{
		if(success)
		{
			Debug.Log ("Create match succeeded");
			this.matchCreated = true;
			this.matchInfo = matchInfo;

			try
			{
				StartHost(matchInfo);

                menuScript.SetMessage(LanguageHelper.GetTextValue("waiting for another player"));
                
                StartCoroutine(waitForOtherPlayers = WaitForOtherPlayers());
            }
            catch(System.Exception)
			{
				ShowErrorMessage();
			}
		}
		else
		{
			ShowErrorMessage();
		}
	}

	/// <summary>
	/// Tears down the session in every case, but shows the error only while the menu scene is
	/// active.
	/// </summary>
	void ShowErrorMessage()
	{
		StopProcess();
        
        if(SceneManager.GetActiveScene().buildIndex == 0)
        {
            menuScript.ShowMultiPlayerError();
        }
	}
	
	public override void OnMatchList (bool success, string extendedInfo, List<MatchInfoSnapshot> matches)
	{
		// A failed listing tears down the session and reports no connection instead of creating a
		// match.
		if(!success || matches == null)
		{
            StopProcess();
            
            menuScript.ShowNoConnection();

            return;
		}

		MatchInfoSnapshot m = null;
		// Keeps the last listed match that has the same name and fewer than two players. If none
		// is found, this instance becomes the host.
		for(int i = 0; i < matches.Count; i++)
		{
			if(matches[i].name.Equals(appVersionName) && matches[i].currentSize < 2)
			{
				m = matches[i];
			}
		}

		if(m == null)
		{
			StartMyServer();
		}
		else
		{
			matchMaker.JoinMatch(m.networkId, "", "", "", 0, 0, OnMatchJoined);
		}
	}

	public override void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
	{
		if(success)
		{
			Debug.Log("Join match succeeded");

			// An instance that already created its own match ignores the join.
			if(matchCreated)
			{
                Debug.LogWarning("Match already set up, aborting...");
				return;
			}

            this.matchCreated = false;
			this.matchInfo = matchInfo;

			try
			{
				StartClient(matchInfo);

                menuScript.SetMessage(LanguageHelper.GetTextValue("connected"));
            }
            catch(System.Exception)
			{
				ShowErrorMessage();
			}
		}
		else
		{
			ShowErrorMessage();
		}
	}

	public void OnConnected(NetworkMessage msg)
	{
		Debug.Log("client connected!");
    }
	
	void OnMatchDestroy(bool success, string extendedInfo)
	{
		
	}

	public void StartProcess()
	{
        menuScript.SetMessage(LanguageHelper.GetTextValue("searching for players"));

		if(matchMaker == null)
		{
			StartMatchMaker();
		}
		// Requests the first page of up to 50 public matches; the result arrives in OnMatchList.
		matchMaker.ListMatches(0, 50, "", true, 0, 0, OnMatchList);
    }
	
	public void StopProcess()
	{
		// Teardown works for either role. The host stops polling, disconnects its local client and
		// every remote connection (index 0, its own, is skipped), destroys the match and stops
		// hosting. A client disconnects and stops its client.
		if(matchMaker != null && matchInfo != null)
		{
			matchMaker.DropConnection(matchInfo.networkId, matchInfo.nodeId, 0, OnMatchDropConnection);
		}

		if (matchCreated)
		{
			StopCoroutine(waitForOtherPlayers);

			if (ClientScene.readyConnection != null)
			{
				ClientScene.readyConnection.Disconnect();
			}

			for (int i = 1; i < NetworkServer.connections.Count; i++)
			{
				if (NetworkServer.connections[i] != null)
				{
					NetworkServer.connections[i].Disconnect();
				}
            }

            matchMaker.DestroyMatch(matchInfo.networkId, 0, OnMatchDestroy);
            StopHost();
			matchCreated = false;
		}
		else
		{
			if (ClientScene.readyConnection != null)
			{
				ClientScene.readyConnection.Disconnect();
			}

			StopClient();
		}
	}

    void OnApplicationPause(bool pauseStatus)
    {
        // When the app is paused during an online game, the session ends and the game is left; on
        // other scenes the menu handles it as a back press.
        if (pauseStatus)
        {
            if (SceneManager.GetActiveScene().buildIndex == 1)
            {
                if (PlayerPrefs.GetInt("GameMode") == 2)
                {
                    StopProcess();

                    if (matchCreated)
                    {
                        StopHost();
                    }

                    LeaveGame();
                }
            }
            else
            {
                menuScript.BackPressed();
            }
        }
    }

    void OnApplicationQuit()
    {
        DestroyInterstitial();
        StopProcess();

        if (matchCreated)
        {
            StopHost();
        }
    }

    //AdMob
    private InterstitialAd interstitial;

    private void DestroyInterstitial()
    {
        if (interstitial != null)
        {
            interstitial.Destroy();
            interstitial = null;
        }
    }

    /// <summary>
    /// Each request replaces the previous ad. It is requested on entering the game so it can be
    /// shown on the return to scene 0.
    /// </summary>
    private void RequestInterstitial()
    {
        string adUnitId = "YOUR_AD_UNIT_ID";

        // Clean up interstitial before using it
        DestroyInterstitial();

        // Create an interstitial.
        interstitial = new InterstitialAd(adUnitId);

        // Load an interstitial ad
        interstitial.LoadAd(new AdRequest.Builder()
            .AddTestDevice("YOUR_TEST_DEVICE_ID_1")
            .AddTestDevice("YOUR_TEST_DEVICE_ID_2")
            .Build());
    }

    /// <summary>
    /// Nothing is shown if no ad has finished loading.
    /// </summary>
    private void ShowInterstitial()
    {
        if (interstitial != null && interstitial.IsLoaded())
        {
            interstitial.Show();
        }
    }
}
