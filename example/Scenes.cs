/*
 * Builds each scene's objects in code and fills the fields that Menu, Game, Offline, Robot and the
 * other scripts read. Make creates and parents an object, Ui adds a RectTransform, WithText adds a
 * child "Text", and RobotBody adds an Animator and a "Robot" child with a SkinnedMeshRenderer.
 * BuildMenu wires the menu's panels, buttons, the language list and two menu robots. BuildGame
 * wires an inactive Game holder under Offline, an 8 × 8 board, the camera points, a star, and the
 * robot and wreck objects handed to StandIn.Prefab.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the two scenes in code, as the engine would load them: 0 "Menu" and 1 "Game". Blank
/// materials, sprites and fonts stand for the art.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// 38 names; each becomes a child of LanguagesScreen with that name, a flag sprite and a "name"
	/// Text, in this order.
	/// </summary>
	public static readonly string[] Languages = {"English", "Spanish", "French", "German", "Italian", "Arabic", "Portuguese", "Farsi", "Chinese", "Japanese",
		"Korean", "Vietnamese", "Turkish", "Hindi", "Thai", "Russian", "Swahili", "Romanian", "Malaysian", "Greek",
		"Indonesian", "Polish", "Dutch", "Belarusian", "Danish", "Hungarian", "Latvian", "Lithuanian", "Norwegian", "Slovak", "Slovenian",
		"Ukrainian", "Swedish", "Bulgarian", "Czech", "Croatian", "Finnish", "Estonian"};

	static GameObject Make(string name, GameObject parent, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		// With worldPositionStays false the new object keeps its local position relative to the
		// parent; a null parent leaves it at the root.
		go.transform.SetParent(parent ? parent.transform : null, false);
		return go;
	}

	static GameObject Ui(string name, GameObject parent, params Type[] components)
	{
		// RectTransform is appended after the given components.
		return Make(name, parent, components.Append(typeof(RectTransform)).ToArray());
	}

	/// <summary>A UI object with a child "Text", as a button or an input field has; a button's art is a blank label.</summary>
	static GameObject WithText(string name, GameObject parent, params Type[] components)
	{
		GameObject go = Ui(name, parent, components);
		// The label is found by path under its owner, as "Canvas/Panel/StartButton/Text".
		Ui("Text", go, typeof(Text));
		return go;
	}

	static T Get<T>(GameObject go) { return go.GetComponent<T>(); }

	static Material[] Materials(string name, int count)
	{
		// Names run from name0 to the count less one: Materials("robot", 3) gives robot0, robot1
		// and robot2.
		return Enumerable.Range(0, count).Select(i => new Material(name + i)).ToArray();
	}

	/// <summary>A robot body as the menu and the board use it: the model "Robot" with its three materials.</summary>
	static GameObject RobotBody(string name, GameObject parent, params Type[] components)
	{
		// The Animator comes first, then the given components in order.
		GameObject robot = Make(name, parent, new[] { typeof(Animator) }.Concat(components).ToArray());
		Get<SkinnedMeshRenderer>(Make("Robot", robot, typeof(SkinnedMeshRenderer))).materials = Materials("robot", 3);
		return robot;
	}

	public static void BuildMenu()
	{
		GameObject canvas = Ui("Canvas", null);
		// The Menu object is a root of its own, not under the canvas.
		Menu menu = Get<Menu>(Make("Menu", null, typeof(Menu)));
		menu.screen = Ui("Screen", canvas, typeof(Image)).transform as RectTransform;
		GameObject panel = Ui("Panel", canvas);
		menu.panel = panel.transform as RectTransform;
		// The three first buttons are kept in this order in menu.firstButtons.
		menu.firstButtons = new[] { WithText("OnePlayerButton", panel), WithText("TwoPlayersButton", panel), WithText("OnlineButton", panel) };
		menu.backButton = WithText("BackButton", panel);
		menu.player1Label = Ui("Player1Label", panel, typeof(Text));
		menu.player2Label = Ui("Player2Label", panel, typeof(Text));
		menu.player1Input = WithText("Player1Input", panel, typeof(InputField));
		menu.player2Input = WithText("Player2Input", panel, typeof(InputField));
		menu.loadingText = Ui("LoadingText", panel, typeof(Text));
		menu.noconnection = Ui("NoConnection", panel, typeof(Text));
		menu.loadingIndicator = Get<Image>(Ui("LoadingIndicator", panel, typeof(Image)));
		menu.startButton = WithText("StartButton", panel);
		menu.difficultyLabel = Ui("DifficultyLabel", panel, typeof(Text));
		menu.difficultyValueLabel = Ui("DifficultyValueLabel", panel, typeof(Text));
		menu.LeftArrow = WithText("LeftArrow", panel);
		menu.RightArrow = WithText("RightArrow", panel);
		menu.forcedJumpsLabel = Ui("ForcedJumpsLabel", panel, typeof(Text));
		menu.forcedJumpsImage = Ui("ForcedJumpsImage", panel, typeof(Image));
		GameObject languages = Ui("LanguagesScreen", canvas);
		menu.languagesScreen = languages.transform as RectTransform;
		foreach (string language in Languages)
		{
			Get<Image>(Ui(language, languages, typeof(Image))).sprite = new Sprite(language + " flag");
			// The flag was just made under LanguagesScreen with this name, so Find returns it and
			// "name" goes under that flag.
			Ui("name", languages.transform.Find(language).gameObject, typeof(Text));
		}
		GameObject languageButton = Ui("LanguageButton", canvas, typeof(Image));
		menu.langB = languageButton.transform as RectTransform;
		menu.languageButtonImage = Get<Image>(languageButton);
		menu.rateButton = WithText("RateButton", canvas).transform as RectTransform;
		// Eight loading frames, loading0 to loading7.
		menu.loadingSprites = Enumerable.Range(0, 8).Select(i => new Sprite("loading" + i)).ToArray();
		menu.ticked = new Sprite("ticked");
		menu.unticked = new Sprite("unticked");
		menu.normal = new Font("normal");
		menu.hindi = new Font("hindi");
		menu.thai = new Font("thai");
		menu.other = new Font("other");
		// Menu keeps the object StandIn.Prefab returns, with an AudioSource and MyNetworkManager
		// on it.
		menu.netManagerPrefab = StandIn.Prefab(Make("NetworkManager", null, typeof(AudioSource), typeof(MyNetworkManager)));

		// MenuRobot1 stands still at x = -4.
		RobotBody("MenuRobot1", null, typeof(AudioSource), typeof(MenuRobot)).transform.position = new Vector3(-4, 0, 0);
		GameObject moving = RobotBody("MenuRobot2", null, typeof(AudioSource), typeof(MenuRobot));
		moving.transform.position = new Vector3(4, 0, 0);
		MenuRobot mover = Get<MenuRobot>(moving);
		// Only MenuRobot2 moves, between the two waypoints at z = 3 and z = -3 on its own x of 4.
		mover.moving = true;
		mover.waypoints = new[] { Make("Waypoint1", null).transform, Make("Waypoint2", null).transform };
		mover.waypoints[0].position = new Vector3(4, 0, 3);
		mover.waypoints[1].position = new Vector3(4, 0, -3);
	}

	public static void BuildGame()
	{
		GameObject canvas = Ui("Canvas", null, typeof(Offline));
		// The Game holder carries five AudioSources.
		GameObject gameHolder = Make("Game", null, typeof(Game), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource));
		// The holder starts inactive; Offline reaches it through its game field.
		gameHolder.SetActive(false);
		Offline offline = Get<Offline>(canvas);
		offline.game = gameHolder;
		Game game = offline.gameScript = Get<Game>(gameHolder);
		game.screen = Get<Image>(Ui("Screen", canvas, typeof(Image)));
		game.messagePanel = Ui("MessagePanel", canvas, typeof(Image)).transform as RectTransform;
		game.messageText = Ui("MessageText", game.messagePanel.gameObject, typeof(Text)).transform as RectTransform;
		game.menuButton = Ui("MenuButton", canvas, typeof(Text)).transform as RectTransform;
		// The "Name" TextMesh stands at z = 8, beyond the last board row at z = 7.
		game.name = Get<TextMesh>(Make("Name", null, typeof(TextMesh), typeof(MeshRenderer)));
		game.name.transform.position = new Vector3(3.5f, 2, 8);
		game.normal = new Font("normal");
		game.thai = new Font("thai");
		game.hindi = new Font("hindi");
		// game0 to game4 go to the five fields in the order below.
		Material[] mats = Materials("game", 5);
		game.selectedRedMat = mats[0];
		game.selectedBlueMat = mats[1];
		game.yellowMat = mats[2];
		game.redMat = mats[3];
		game.highlightTileMat = mats[4];

		GameObject board = Make("Board", null);
		game.board = board.transform;
		Material tileMat = new Material("tile");
		for (int row = 0; row < 8; row++)
			for (int col = 0; col < 8; col++)
			{
				// The name row × 8 + col + 1 is what Program.Show looks up; the tile sits at (col,
				// 0, row), so rows run along z.
				GameObject tile = Make((row * 8 + col + 1).ToString(), board);
				tile.transform.localPosition = new Vector3(col, 0, row);
				// Only squares whose row plus column is even get a renderer and a Tile: row 0,
				// column 0 ("1") does, row 0, column 1 ("2") does not, giving 32 tiles.
				if ((row + col) % 2 == 0)
				{
					tile.AddComponent<MeshRenderer>().material = tileMat;
					tile.AddComponent<Tile>();
				}
			}

		game.camMount = Make("CamMount", null);
		// (3.5, 0, 3.5) is the middle of columns and rows 0 to 7.
		game.camMount.transform.position = new Vector3(3.5f, 0, 3.5f);
		Make("Main Camera", game.camMount, typeof(Camera));
		game.camPos1 = Make("CamPos1", null).transform;
		game.camPos1.position = new Vector3(1, 3, -2);
		game.camPos1.rotation = Quaternion.Euler(33, 0, 0);
		// CamPos4 is put in no field; it is in the scene only under its name.
		Make("CamPos4", null).transform.position = new Vector3(3.5f, 8, -2.5f);
		game.star = Make("Star", null, typeof(Star));
		game.star.transform.position = new Vector3(3.5f, 3, 3.5f);
		// The star starts inactive.
		game.star.SetActive(false);

		GameObject destroyed = StandIn.Prefab(Make("RobotDestroyed", null, typeof(RobotDestroyed)));
		// Eighteen parts spread by i: i = 1 sits at (0, 0.1, 0.1) and i = 2 at (0.2, 0.2, -0.1);
		// each part has two materials.
		Get<RobotDestroyed>(destroyed).parts = Enumerable.Range(1, 18).Select(i =>
		{
			GameObject part = Make("Part" + i, destroyed, typeof(MeshRenderer));
			part.transform.localPosition = new Vector3((i % 3 - 1) * 0.2f, 0.1f * (i % 6), (i % 2 - 0.5f) * 0.2f);
			Get<MeshRenderer>(part).materials = Materials("part", 2);
			return part.transform;
		}).ToArray();

		// The robot carries four AudioSources and Robot after the Animator that RobotBody puts
		// first.
		GameObject robotObject = StandIn.Prefab(RobotBody("Robot", null, typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(Robot)));
		Robot robot = Get<Robot>(robotObject);
		robot.crown = Make("Crown", robotObject);
		// The crown starts hidden.
		robot.crown.SetActive(false);
		robot.muzzleFlash = new[] { Get<ParticleSystem>(Make("MuzzleFlash1", robotObject, typeof(ParticleSystem))), Get<ParticleSystem>(Make("MuzzleFlash2", robotObject, typeof(ParticleSystem))) };
		robot.metalImpact = Get<ParticleSystem>(Make("MetalImpact", robotObject, typeof(ParticleSystem)));
		robot.powerup = Get<ParticleSystem>(Make("PowerUp", robotObject, typeof(ParticleSystem)));
		// Each robot made from this one points at the wreck object built above.
		robot.destroyedPrefab = destroyed;
		robot.blueRobotMat = new Material("blue robot");
		robot.blueVisorMat = new Material("blue visor");
		robot.redCrownedMat = new Material("red crowned");
		robot.blueCrownedMat = new Material("blue crowned");
		game.robotPrefab = robotObject;
	}
}
