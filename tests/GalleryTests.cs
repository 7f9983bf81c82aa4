/*
 * Checks the gallery scene, which shows saved drawings on boards and passes a board's picture to
 * clients in chunks. The constructor saves a noise JPEG as slot 3, starts the scene and keeps the
 * board under Spawn3 as server; Client copies the board prefab held by LoadDrawings, and Receive
 * hands that copy one chunk through RpcGetTexture, as a host runs a ClientRpc.
 */
using System;
using System.IO;
using System.Linq;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

public class GalleryTests : Play
{
	SyncImage server;

	// A saved drawing of noise in slot 3, large enough as a JPEG to fill more than one chunk.
	public GalleryTests()
	{
		var noise = new byte[400 * 400 * 3];
		new System.Random(1).NextBytes(noise);
		string path = folder + "/slot3.jpg";
		using (var file = File.Create(path)) new ImageWriter().WriteJpg(noise, 400, 400, ColorComponents.RedGreenBlue, file, 90);
		PlayerPrefs.SetString("path3", path);
		Commands.Start("Gallery");
		Do("wait 0.1");
		server = GameObject.Find("Spawn3").transform.GetChild(0).GetComponent<SyncImage>();
	}

	static SyncImage Client() => UnityEngine.Object.Instantiate(UnityEngine.Object.FindObjectOfType<LoadDrawings>().board).GetComponent<SyncImage>();

	/// <summary>
	/// times is the chunk's 1-based position and size the full JPEG length.
	/// </summary>
	static void Receive(SyncImage client, byte[] chunk, int times, int size) => Engine.Call(client, "RpcGetTexture", chunk, times, size);

	[Fact]
	public void ServerShowsEachSavedPictureAndClientsMoveTheBoards()
	{
		var boards = GameObject.FindGameObjectsWithTag("Finish");
		Assert.Equal(10, boards.Length);
		Assert.Equal(Enumerable.Range(0, 10).Select(i => "Spawn" + i), boards.Select(b => b.transform.parent.name));
		Assert.Equal((400, 400), (server.drawingTex.width, server.drawingTex.height));
		// This test gives a path only for slot 3, so Spawn0's board is expected to stay without a
		// texture.
		Assert.Null(GameObject.Find("Spawn0").transform.GetChild(0).GetComponent<Renderer>().material.mainTexture);

		UnityEngine.Object.Instantiate(UnityEngine.Object.FindObjectOfType<LoadDrawings>().gameObject);
		Do("wait 0.1");
		Assert.All(boards, b => Assert.Equal(new Vector3(4.23f, 1, 3.7f), b.transform.localScale));
	}

	[Fact]
	public void ClientJoinsTheFiveChunksIntoTheSamePicture()
	{
		Assert.InRange(server.texture.Length, 30001, 150000);
		Do("click SyncImage.UpdateBoards", "wait 2.5");
		Assert.Equal(0, server.times);
		var client = Client();
		Do("wait 0.1");
		// split5 is listed twice, so the sixth call repeats the last chunk and the joined bytes
		// must still equal the server's.
		var chunks = new[] { server.split1, server.split2, server.split3, server.split4, server.split5, server.split5 };
		for (int i = 0; i < 6; i++) Receive(client, chunks[i], i + 1, server.texture.Length);
		Assert.Equal(server.texture, client.texture);
		Assert.Same(client.recivedTex, client.GetComponent<Renderer>().material.mainTexture);
		var sent = new Texture2D(1, 1);
		sent.LoadImage(server.texture);
		Assert.Equal((400, 400), (client.recivedTex.width, client.recivedTex.height));
		Assert.Equal(sent.EncodeToJPG(), client.recivedTex.EncodeToJPG());
	}

	[Fact]
	public void ANullChunkEndsTheTransfer()
	{
		var client = Client();
		Do("wait 0.1");
		Receive(client, server.split1, 1, server.texture.Length);
		Receive(client, server.split2, 2, server.texture.Length);
		// After a null third chunk the client holds only the first two chunks joined, and still
		// builds a texture from them.
		Receive(client, null, 3, server.texture.Length);
		Assert.Equal(server.split1.Concat(server.split2), client.texture);
		Assert.NotNull(client.recivedTex);
	}
}
