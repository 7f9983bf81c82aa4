// Stand-in of the Unity engine (UnityEngine.Networking, UNet) as a host with no remote client: a Command or
// ClientRpc call runs in place, as UNet runs it on a host.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class CommandAttribute : Attribute { public int channel; }
	public class ClientRpcAttribute : Attribute { public int channel; }
	public class SyncVarAttribute : Attribute { }
	public class NetworkConnection { }

	public class NetworkBehaviour : MonoBehaviour
	{
		[field: NonSerialized] public bool isServer { get; internal set; }
		[field: NonSerialized] public bool isLocalPlayer { get; internal set; }
		[field: NonSerialized] public NetworkConnection connectionToClient { get; internal set; }
	}

	public static class NetworkServer
	{
		/// <summary>
		/// Only marks the object's NetworkBehaviours as server-side; UNet's Spawn also creates the
		/// object on clients and gives it a network id.
		/// </summary>
		public static void Spawn(GameObject obj) { foreach (var b in obj.GetComponentsInChildren<NetworkBehaviour>()) b.isServer = true; }
		public static void SpawnWithClientAuthority(GameObject obj, NetworkConnection conn) => Spawn(obj);
	}

	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;
		public GameObject playerPrefab;
		public List<GameObject> spawnPrefabs = new List<GameObject>();

		public void StartHost()
		{
			singleton = this;
			foreach (var b in FindObjectsOfType<NetworkBehaviour>()) b.isServer = true;
			if (!playerPrefab) return;
			var player = Instantiate(playerPrefab);
			NetworkServer.Spawn(player);
			foreach (var b in player.GetComponentsInChildren<NetworkBehaviour>()) { b.isLocalPlayer = true; b.connectionToClient = new NetworkConnection(); }
		}
	}
}

namespace UnityEngine.AI
{
	public static class NavMesh { }
}
