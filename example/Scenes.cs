/*
 * Builds each scene in code. Register defines layers 8 and 9 and adds the builders to Engine in
 * order, and Engine.Load later calls one after clearing the previous scene. The builders create
 * objects through Obj and Ui and wire script fields by hand. Game and Gallery mark hierarchies as
 * prefabs, which stay out of the live scene until cloned, and start a NetworkManager host.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UPersian.Components;

/// <summary>
/// The three scenes of the build, made in code with just what the scripts look up, read or are handed.
/// Art is a blank placeholder.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Layer indexes; the masks built from them are 1 &lt;&lt; 8 = 256 for DrawBoard and 1 &lt;&lt;
	/// 9 = 512 for Wall, each selecting that one layer.
	/// </summary>
	public const int DrawBoard = 8, Wall = 9;

	public static void Register()
	{
		Engine.DefineLayer("DrawBoard", DrawBoard);
		Engine.DefineLayer("Wall", Wall);
		// Adding order fixes the build indexes: Menu 0, Game 1, Gallery 2, which a numeric scene
		// argument selects.
		Engine.AddScene("Menu", Menu);
		Engine.AddScene("Game", Game);
		Engine.AddScene("Gallery", Gallery);
	}

	/// <summary>
	/// Passing typeof(RectTransform) makes the transform a RectTransform. A new object starts at
	/// the world origin and SetParent keeps its world position, so a child starts wherever the
	/// origin lies in its parent; the builders set localPosition afterwards.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, string tag = "Untagged", params Type[] types)
	{
		var g = new GameObject(name, types) { tag = tag };
		g.transform.SetParent(parent);
		return g;
	}

	/// <summary>
	/// UI elements get a RectTransform first, then the wanted component, which is returned.
	/// </summary>
	static T Ui<T>(string name, Transform parent = null) where T : Component => Obj(name, parent, "Untagged", typeof(RectTransform)).AddComponent<T>();

	// What Unity's scene file does for a private [SerializeField].
	static void Set(object target, string field, object value) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

	static void Menu()
	{
		var cam = Obj("Main Camera", null, "MainCamera");
		var camera = cam.AddComponent<Camera>();
		var intro = cam.AddComponent<CameraControl>();
		// Kept disabled, so Engine.Frame sends OnAnimatorIK to no script on the camera.
		intro.anim = cam.AddComponent<Animator>();
		intro.anim.enabled = false;
		intro.white = Obj("White").AddComponent<GUITexture>();
		intro.white2 = Obj("White2").AddComponent<GUITexture>();
		// Both overlays start fully transparent, with alpha 0.
		intro.white.color = intro.white2.color = new Color(1, 1, 1, 0);
		intro.speed = 0.02f;
		intro.goWhiteAfter = 6;
		intro.camF = camera;

		var menu = Obj("MenuControl").AddComponent<MenuControl>();
		menu.loginPanel = Obj("Login");
		menu.mainPanel = Obj("Main");
		menu.mainPanel.SetActive(false);
		var login = Obj("BacktoryLogin").AddComponent<BacktoryLogin>();
		var panel = menu.loginPanel.transform;
		login.menuControl = menu;
		login.stats = Ui<Text>("Stats");
		login.loginLogout = Ui<Text>("LoginLogout");
		login.loading = Obj("Loading", null, "Untagged", typeof(RectTransform)).transform as RectTransform;
		login.loadingPng = Ui<Image>("LoadingPng");
		// These fields sit under the Login panel, so they drop out of Find, FindObjectsOfType and
		// the text and focus commands while that panel is inactive.
		login.fnIn = Ui<InputField>("FirstName", panel);
		login.lnIn = Ui<InputField>("LastName", panel);
		login.unIn = Ui<InputField>("UserName", panel);
		login.emIn = Ui<InputField>("Email", panel);
		login.pasIn = Ui<InputField>("Password", panel);
		login.unLogIn = Ui<InputField>("LoginUserName", panel);
		login.passLogIn = Ui<InputField>("LoginPassword", panel);

		var ip = Obj("BacktoryGetIp").AddComponent<BacktoryGetIp>();
		ip.input = Ui<InputField>("ServerIp");
		ip.up = Ui<Image>("Up");
		ip.down = Ui<Image>("Down");
		ip.loading = Obj("IpLoading", null, "Untagged", typeof(RectTransform)).transform as RectTransform;
		ip.loadingPng = Ui<Image>("IpLoadingPng");

		Obj("ChangeToScene").AddComponent<ChangeToScene>();
		var title = Obj("Title");
		title.AddComponent<TextMesh>();
		// Set writes the private field upText by reflection; GetField finds no such field if the
		// name changes, and then the call throws.
		Set(title.AddComponent<UPersianTextExample>(), "upText", Ui<RtlText>("RtlText"));
	}

	static void Game()
	{
		var floor = Obj("Floor").AddComponent<BoxCollider>();
		floor.transform.position = new Vector3(0, -0.5f, 0);
		floor.size = new Vector3(100, 1, 100);
		var wall = Obj("Wall").AddComponent<BoxCollider>();
		wall.gameObject.layer = Wall;
		wall.transform.position = new Vector3(0, 2, -6);
		wall.size = new Vector3(20, 4, 0.5f);

		var paint = Obj("Paint");
		// Paint is a prefab that DrawTrail receives; when it is cloned, the material is not part
		// of the copied hierarchy, so every clone keeps this same Material instance.
		paint.AddComponent<LineRenderer>().material = new Material { name = "Paint" };
		paint.AddComponent<StoreLineRenderValues>();
		Engine.MakePrefab(paint);
		var drawer = Obj("Drawer").AddComponent<DrawTrail>();
		drawer.paintPrefab = paint;
		drawer.mat = new Material { name = "Paint" };
		// Starts blue rather than the picker's red default.
		Obj("ColorPicker").AddComponent<CUIColorPicker>().Color = new Color(0, 0, 1);
		Obj("Result", null, "Untagged", typeof(RectTransform));
		Obj("DrawingServer").AddComponent<DrawingServer>();
		var save = Obj("SaveDrawings").AddComponent<SaveDrawings>();
		(save.resWidth, save.resHeight, save.mask) = (640, 360, 1 << DrawBoard);
		Obj("Controls").AddComponent<CanvasGroup>();
		Obj("Exit").AddComponent<CanvasGroup>();

		var board = Obj("Board", null, "Drawable");
		var cube = Obj("Cube", board.transform);
		cube.layer = DrawBoard;
		// Cube, scaled 2x2x0.1, is a thin panel centered 0.9 above the board root and the only
		// part with a collider.
		cube.transform.localPosition = new Vector3(0, 0.9f, 0);
		cube.transform.localScale = new Vector3(2, 2, 0.1f);
		cube.AddComponent<BoxCollider>();
		cube.AddComponent<MeshRenderer>().material = new Material { name = "Board" };
		Obj("Shadow", board.transform).AddComponent<MeshRenderer>().material = new Material { name = "Shadow" };
		// The Light is added disabled, so show lists it under off=.
		Obj("Light", board.transform).AddComponent<Light>().enabled = false;
		Engine.MakePrefab(board);

		var net = Obj("NetworkManager").AddComponent<NetworkManager>();
		// A missing or unparsable "Char" value reads as 0 and gives the default Player.
		net.playerPrefab = PlayerPrefs.GetInt("Char") == 1 ? Player<RomanControl, RomanSmoothFollow>("Roman") : Player<PlayerControl, SmoothFollowClip>("Player");
		// The board prefab sits at index 2, after two empty slots.
		net.spawnPrefabs = new List<GameObject> { null, null, board };
		net.StartHost();
	}

	/// <summary>
	/// Builds one player prefab for either character; the constraints let RomanControl and
	/// RomanSmoothFollow take their base classes' places.
	/// </summary>
	static GameObject Player<TControl, TFollow>(string name) where TControl : PlayerControl where TFollow : SmoothFollowClip
	{
		var player = Obj(name, null, "Player");
		player.AddComponent<CharacterController>();
		player.AddComponent<Animator>();
		var control = player.AddComponent<TControl>();
		control.aimPoint = Obj("AimPoint", player.transform).transform;
		control.aimPoint.localPosition = new Vector3(0, 1.5f, 1);
		control.footstep = player.AddComponent<AudioSource>();
		control.sounds = new[] { new AudioClip { name = "Wooden" }, new AudioClip { name = "Metal" } };
		var draw = player.AddComponent<DrawControl>();
		draw.drawMask = 1 << DrawBoard;
		// -1 sets every bit, so this mask takes all 32 layers.
		draw.normalMask = -1;
		player.AddComponent<SpawnBoard>().previewMat = new[] { new Material { name = "Preview" }, new Material { name = "Placed" } };

		var follow = Obj("CameraRig", player.transform).AddComponent<TFollow>();
		// The rig follows and faces the player root; CamOcclusion holds only the Wall layer, 512.
		follow.target = follow.faceTo = player.transform;
		follow.playerControl = control;
		follow.CamOcclusion = 1 << Wall;
		follow.distAway = 2;
		// Game builds no other camera, so the camera in each spawned player is the one carrying
		// the MainCamera tag.
		follow.cam = Obj("Camera", follow.transform, "MainCamera").AddComponent<Camera>();
		follow.cam.transform.localPosition = new Vector3(0, 1.5f, 0);
		follow.cam.transform.localRotation = Quaternion.Euler(15, 0, 0);
		// Marked after wiring, so the whole tree stays out of the live scene; clones get these
		// references remapped to their own copies.
		Engine.MakePrefab(player);
		return player;
	}

	static void Gallery()
	{
		// Ten Spawn points along x at 0, 3, ..., 27, each 1 up and 5 ahead.
		for (int i = 0; i < 10; i++) Obj("Spawn" + i, null, "Spawn").transform.position = new Vector3(i * 3, 1, 5);
		var board = Obj("GalleryBoard", null, "Finish");
		board.AddComponent<MeshRenderer>().material = new Material { name = "GalleryBoard" };
		// GalleryBoard, tagged Finish, is a prefab handed to LoadDrawings as board.
		board.AddComponent<SyncImage>();
		Engine.MakePrefab(board);
		var load = Obj("LoadDrawings").AddComponent<LoadDrawings>();
		load.board = board;
		load.mat = new Material { name = "Drawing" };
		Obj("Main Camera", null, "MainCamera").AddComponent<Camera>();
		Obj("NetworkManager").AddComponent<NetworkManager>().StartHost();
	}
}
