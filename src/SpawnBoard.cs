/*
 * Lets the local player place one drawing board with two presses of Jump. The first press builds a
 * local preview from spawn prefab 2. While takePos is set, each frame moves the preview to where
 * the camera looks. The second press discards the preview and calls CmdSpawn with the last aimed
 * pose. The server spawns the real board with this client's authority, and an RPC names it on
 * every client.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SpawnBoard : NetworkBehaviour
{

    public LayerMask layer;
    public Material[] previewMat;

    public GameObject[] boardPrefab;
    Vector3 pos;
    GameObject obj;

    Renderer[] objMats;

    public bool takePos = false;
    public bool isMoving = false;
    public bool spawned;

    bool spawnOnce = false;
    DrawControl drawControl;
    void Start()
    {

        drawControl = GetComponent<DrawControl>();
        // Overrides the inspector value, and index 2 is used below, so at least three spawn
        // prefabs must be registered.
        boardPrefab = NetworkManager.singleton.spawnPrefabs.ToArray();

    }
    public bool doOnce;
    void Update()
    {
        // On WebGL, once, the object named player1 loses its character controller, its movement
        // script and all of its renderers.
        if (Application.platform == RuntimePlatform.WebGLPlayer && !doOnce)
        {
            GameObject player = GameObject.Find("player1");
            player.GetComponent<CharacterController>().enabled = false;
            if (player.GetComponent<RomanControl>())
                player.GetComponent<RomanControl>().enabled = false;
            else
                player.GetComponent<PlayerControl>().enabled = false;

            Renderer[] rendPlayer = player.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in rendPlayer)
            {
                r.enabled = false;
            }
            doOnce = true;
        }

        if (transform.position.y > 30 || transform.position.y < -30)
        {
            transform.position = new Vector3(0, 4, 0);
        }

        // spawnOnce is never cleared, so each player places at most one board.
        if (SceneManager.GetActiveScene().name == "Game" && isLocalPlayer && !spawnOnce && !drawControl.drawTrail.finishedDrawing)
        {
            if (!isMoving)
            {
                if (CnControls.CnInputManager.GetButtonDown("Jump"))
                {
                    takePos = true;
                    isMoving = true;
                        // pos still holds the last aimed point, and the takePos block later in
                        // this Update moves the preview to the new aim in the same frame.
                        obj = Instantiate(boardPrefab[2], pos, Quaternion.identity);

                        objMats = obj.GetComponentsInChildren<Renderer>();
                        foreach (Renderer r in objMats)
                        {

                            if (r.name != "Shadow")
                                r.material = previewMat[0];

                        }

                        // Physics.Raycast skips disabled colliders, so the preview cannot block
                        // the aim ray.
                        Collider[] collList = obj.GetComponentsInChildren<Collider>();
                        foreach (Collider c in collList)
                        {
                            c.enabled = false;
                        }

                        obj.name = "Board" + transform.name;
                        obj.tag = "Untagged";
                        obj.GetComponentInChildren<Light>().enabled = true;
                }
            }
            else
            {
                if (takePos)
                {
                    if (CnControls.CnInputManager.GetButtonDown("Jump"))
                    {
                            objMats = obj.GetComponentsInChildren<Renderer>();
                            foreach (Renderer r in objMats)
                            {
                                r.material = previewMat[1];
                            }

                            Collider[] collList = obj.GetComponentsInChildren<Collider>();
                            foreach (Collider c in collList)
                            {
                                c.enabled = true;
                            }

                            Destroy(obj.GetComponentInChildren<Light>());
                            Vector3 toPlayer = transform.position - pos;
                            toPlayer.y = 0;
                            obj.name = "Board" + transform.name;
                            obj.tag = "Drawable";
                            // The real board comes from the server, and pos is from the last frame
                            // the ray hit.
                            Destroy(obj);
                            CmdSpawn(pos, Quaternion.LookRotation(-toPlayer), transform.name);
                            takePos = false;
                            isMoving = false;
                            spawned = true;
                            spawnOnce = true;


                    }
                }

            }
        }

        if (takePos)
        {
            Transform camPos = Camera.main.transform;
            Vector3 dir = camPos.forward;
            RaycastHit hit;

            // Looks 25 units along the view, ignoring the layers in layer, and forces the hit
            // height to 0. On a miss the preview stays where it was.
            if (Physics.Raycast(camPos.position, dir, out hit, 25f, ~layer))
            {
                pos = new Vector3(hit.point.x, 0, hit.point.z);
                obj.transform.position = pos;

                Vector3 toPlayer = transform.position - pos;
                toPlayer.y = 0;
                // -toPlayer points from the player to the board, so the board faces away from the
                // player: a player at the origin and a board at (0,0,5) give forward +z.
                obj.transform.rotation = Quaternion.LookRotation(-toPlayer);
            }
        }



    }

    /// <summary>
    /// Runs on the server, where SpawnWithClientAuthority ties the board to the client that owns
    /// this player.
    /// </summary>
    [Command]
    void CmdSpawn(Vector3 _pos, Quaternion _rot, string _name)
    {
        obj = Instantiate(boardPrefab[2], _pos, _rot);
        obj.name = "Board" + _name;
        NetworkServer.SpawnWithClientAuthority(obj, connectionToClient);
        print(obj.name + " instantiated by " + transform.name);
        RpcChangeObject(obj, _name);
    }

    [ClientRpc]
    void RpcChangeObject(GameObject _obj, string _name)
    {
        _obj.name = "Board" + _name;
        // isLocalPlayer is true only on the placing player's client, so every other client clears
        // the tag.
        if (!isLocalPlayer)
        {

            _obj.tag = "Untagged";
        }

    }
    void OnGUI()
    {


    }
}
