/*
 * Plays the Game scene through input commands and checks walking, the follow camera, placing a
 * board, drawing, undo, sharing lines and saving the board as a JPEG. StartGame logs in as ali
 * with a chosen character, so the player and its board are found as "ali" and "Boardali"; drawing
 * tests call StartGame, then PlaceBoard, then Stroke, in that order. Trail and Lines search the
 * scene on every read.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : Play
{
	static readonly Vector3 Start = Vector3.zero;

	static void StartGame(int character = 0)
	{
		PlayerPrefs.SetString("user", "ali");
		PlayerPrefs.SetInt("Char", character);
		Commands.Start("Game");
	}

	static DrawTrail Trail => Object.FindObjectOfType<DrawTrail>();
	static GameObject[] Lines => Object.FindObjectsOfType<LineRenderer>().Select(l => l.gameObject).ToArray();

	/// <summary>
	/// The first Jump shows the preview and the second places the board, as
	/// JumpPreviewsThenPlacesTheBoard checks.
	/// </summary>
	static void PlaceBoard() => Do("press Jump", "wait 0.2", "press Jump", "wait 1");

	// Clicks until a drawing call sees the press (the trail draws every 0.05 s), then draws one stroke.
	static void Stroke(int x = 640, int y = 400)
	{
		for (int i = 0; i < 5 && !Trail.canDraw; i++) Do($"mouse {x} {y} down", $"mouse {x} {y} up");
		// Press, hold 0.3 s, drag 30 pixels along y and release, so the trail samples enough
		// points for a positionCount above 5.
		Do($"mouse {x} {y} down", "wait 0.3", $"mouse {x} {y + 30}", "wait 0.2", $"mouse {x} {y + 30} up", "wait 0.1");
	}

	[Fact]
	public void LocalPlayerWalksRunsTurnsAndWaves()
	{
		StartGame();
		var player = GameObject.Find("ali");
		var control = player.GetComponent<PlayerControl>();
		Do("axis Vertical 1", "wait 1");
		float walked = player.transform.position.z;
		Do("hold LeftShift", "wait 1", "release LeftShift", "axis Vertical 0", "wait 0.5");
		// Running with LeftShift for 1 s, plus 0.5 s after, must cover more than twice the walk:
		// after walking 1.5 units the player must end past z 4.5.
		Assert.True(walked > 1 && player.transform.position.z - walked > 2 * walked, "walked " + walked + ", then " + player.transform.position);
		Do("axis Mouse X 5", "wait 0.5", "axis Mouse X 0", "wait 1");
		Assert.InRange(player.transform.eulerAngles.y, 255, 261);
		Do("press T");
		Assert.StartsWith("waving", player.GetComponent<Animator>().state);
		Assert.Same(control.sounds[0], control.footstep.clip);
		// The footstep clip follows the floor's tag: sounds[0] before, sounds[1] once Floor is
		// tagged Metal.
		GameObject.Find("Floor").tag = "Metal";
		Do("wait 0.1");
		Assert.Same(control.sounds[1], control.footstep.clip);
	}

	[Fact]
	public void FollowCameraStaysBehindAndIsPulledInByTheWall()
	{
		StartGame();
		var rig = Object.FindObjectOfType<SmoothFollowClip>().transform;
		var player = GameObject.Find("ali").transform;
		Do("wait 0.1");
		Assert.Same(player, rig.parent);
		Do("wait 2");
		Assert.Null(rig.parent);
		Assert.InRange(rig.position.z, -3.3f, -3.1f);
		Do("axis Vertical -1", "wait 1.3", "axis Vertical 0", "wait 2");
		// Walking back 1.3 s puts the spot 3.2 behind the player past z -6, beyond the wall; the
		// rig is expected between -5.8 and -5.2 instead.
		Assert.True(player.position.z - 3.2f < -6, "the wall is between the player and where the camera would be");
		Assert.InRange(rig.position.z, -5.8f, -5.2f);
	}

	[Fact]
	public void JumpPreviewsThenPlacesTheBoard()
	{
		StartGame();
		Do("press Jump", "wait 0.2");
		var preview = GameObject.Find("Boardali");
		Assert.Equal("Untagged", preview.tag);
		Assert.Equal("Preview", GameObject.Find("Cube").GetComponent<Renderer>().material.name);
		// The preview's Cube carries the Preview material and a disabled collider, which raycasts
		// skip.
		Assert.False(GameObject.Find("Cube").GetComponent<BoxCollider>().enabled);
		Do("press Jump", "wait 0.1");
		var board = GameObject.Find("Boardali");
		Assert.NotSame(preview, board);
		// The placed board is a new object and the preview must be destroyed, tested through its
		// truth value.
		Assert.False(preview);
		Assert.Equal("Drawable", board.tag);
		Assert.Equal(0, board.transform.position.y, 3);
		Assert.True(GameObject.Find("Cube").GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void DrawingOnOnesBoardMakesLinesInThePickersColour()
	{
		StartGame();
		PlaceBoard();
		Stroke();
		var line = GameObject.Find("Painter1");
		Assert.Same(GameObject.Find("Boardali").transform, line.transform.parent);
		Assert.Equal(new Color(0, 0, 1), line.GetComponent<Renderer>().material.color);
		Assert.True(line.GetComponent<LineRenderer>().positionCount > 5);
	}

	[Fact]
	public void UndoTakesBackTheLastLineAndWidthStaysInBounds()
	{
		StartGame();
		PlaceBoard();
		Stroke();
		Stroke(600, 380);
		Assert.Equal(2, Trail.myDrawings.Count);
		Do("press U", "wait 0.1");
		Assert.Single(Trail.myDrawings);
		Assert.Null(GameObject.Find("Painter2"));
		Assert.NotNull(GameObject.Find("Painter1"));
		Do("axis Mouse ScrollWheel 1", "wait 0.1");
		// Scrolling by ±1 in one step stops width at its bounds, 0.1 and 0.01.
		Assert.Equal(0.1f, Trail.width);
		Do("axis Mouse ScrollWheel -1", "wait 0.1");
		Assert.Equal(0.01f, Trail.width);
	}

	[Fact]
	public void NoDrawingOnAnotherPlayersBoard()
	{
		StartGame();
		PlaceBoard();
		// Renamed for another user, the board is no longer ali's, so five clicks must neither arm
		// nor start drawing.
		GameObject.Find("Boardali").name = "Boardsara";
		for (int i = 0; i < 5; i++) Do("mouse 640 400 down", "mouse 640 400 up");
		Assert.False(Trail.canDraw || Trail.isDrawing);
		Assert.Empty(Trail.myDrawings);
	}

	[Fact]
	public void EnterFinishesSharesAndTheCameraGoesBack()
	{
		StartGame();
		PlaceBoard();
		Stroke();
		var rig = Object.FindObjectOfType<SmoothFollowClip>();
		Assert.False(rig.enabled);
		// While drawing, the follow rig is off and its camera renders only the DrawBoard layer.
		Assert.Equal(1 << Scenes.DrawBoard, rig.cam.cullingMask);
		Do("press Enter", "wait 1.5");
		var paint = GameObject.Find("Paint 1");
		Assert.Equal("Boardali", paint.transform.parent.name);
		Assert.True(paint.GetComponent<StoreLineRenderValues>().savedPos.Length > 5);
		// After Enter only the finished line, now Paint 1, is a LineRenderer, and the camera
		// renders every layer again (-1).
		Assert.Single(Lines);
		Assert.True(rig.enabled && GameObject.Find("ali").GetComponent<PlayerControl>().controlable);
		Assert.Equal(-1, rig.cam.cullingMask);

		// Another player's copy of ali rebuilds the lines that UpdateDraw sends under the named board.
		Object.Instantiate(UnityEngine.Networking.NetworkManager.singleton.playerPrefab);
		Do("wait 0.1", "click DrawControl.UpdateDraw");
		Assert.Contains("[DrawControl]Downloaded to: Boardali's Board :)", console.ToString());
		var copy = Lines.Single(l => l != paint);
		Assert.Equal(("Paint 0", "Boardali"), (copy.name, copy.transform.parent.name));
		Assert.Equal(paint.GetComponent<LineRenderer>().points, copy.GetComponent<LineRenderer>().points);
	}

	[Fact]
	public void DrawingServerResendsAndRemovesALineDrawnTwice()
	{
		StartGame();
		PlaceBoard();
		Stroke();
		Stroke(600, 380);
		Do("press Enter", "wait 1", "click DrawingServer.UpdateDraw", "wait 0.2");
		Assert.Contains("Sent 2 drawing lines to everyone", console.ToString());
		var twice = Object.Instantiate(GameObject.Find("Paint 2"));
		// A line like Paint 1 in all but where it lies is another drawing, and stays.
		var moved = Object.Instantiate(GameObject.Find("Paint 1")).GetComponent<StoreLineRenderValues>();
		moved.savedPos = moved.savedPos.Select(p => p + Vector3.up).ToArray();
		Do("click DrawingServer.RemoveDublicated");
		Assert.Equal(3, Lines.Length);
		// Of the four lines RemoveDublicated keeps three: Paint 1, the shifted copy and one of
		// Paint 2 and its exact duplicate.
		Assert.True(GameObject.Find("Paint 1") && moved && (GameObject.Find("Paint 2") || twice));
	}

	[Fact]
	public void KSavesTheBoardAsAJpeg()
	{
		// With drawCount 4 the K save takes number 5: key path5, file suffix _5, and drawCount
		// becomes 5.
		PlayerPrefs.SetInt("drawCount", 4);
		StartGame();
		PlaceBoard();
		Stroke();
		Stroke(600, 380);
		Do("press K", "wait 0.1");
		var save = Object.FindObjectOfType<SaveDrawings>();
		string path = PlayerPrefs.GetString("path5");
		Assert.Equal(Application.persistentDataPath + "/screenshots/screen_" + save.resWidth + "x" + save.resHeight + "_5.jpg", path);
		Assert.Equal(5, PlayerPrefs.GetInt("drawCount"));
		// For example, a boardScale of 3 gives divisors RoundToInt(2.9) = 3 and RoundToInt(2) = 2,
		// so a third of the screen width and half its height.
		Assert.Equal((Screen.width / Mathf.RoundToInt(SaveDrawings.boardScale - 0.1f), Screen.height / Mathf.RoundToInt(SaveDrawings.boardScale - 1)), (save.resWidth, save.resHeight));
		var picture = LoadDrawings.LoadPNG(path);
		Assert.Equal((save.resWidth, save.resHeight), (picture.width, picture.height));

		// A board as small as scale 1 still saves (the height's divisor rounds to 0), at the screen's size.
		SaveDrawings.boardScale = 1;
		Do("press K", "wait 0.1");
		// The count reached 5 before, so this save lands under path6; the width's divisor is
		// RoundToInt(0.9) = 1.
		var small = LoadDrawings.LoadPNG(PlayerPrefs.GetString("path6"));
		Assert.Equal((Screen.width, Screen.height), (small.width, small.height));
	}

	[Fact]
	public void TheRomanCharacterWalksPlacesAndDraws()
	{
		StartGame(1);
		var player = GameObject.Find("ali");
		Assert.IsType<RomanControl>(player.GetComponent<PlayerControl>());
		Do("axis Vertical 1", "wait 1", "axis Vertical 0", "wait 0.5");
		Assert.True(player.transform.position.z > 1);
		PlaceBoard();
		Stroke();
		// Drawing turns off the Roman follow rig, and finishing turns it and the player's control
		// back on.
		Assert.False(Object.FindObjectOfType<RomanSmoothFollow>().enabled);
		Do("press Enter", "wait 1.5");
		Assert.Equal("Boardali", GameObject.Find("Paint 1").transform.parent.name);
		Assert.True(Object.FindObjectOfType<RomanSmoothFollow>().enabled && player.GetComponent<RomanControl>().controlable);
	}
}
