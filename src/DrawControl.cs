/*
 * Runs on each player object: it moves the local player's camera onto the drawing board while the
 * shared DrawTrail is drawing, puts it back afterwards, and sends finished strokes to other
 * clients. Update reads DrawTrail's flags every frame. While drawing, it eases the camera toward
 * the board, switches the culling mask and turns off movement for the selected character. When
 * drawing ends, it eases the camera back to the saved pose and calls BackToPos one second later.
 * Pressing Enter calls Draw, which sends each stroke from a coroutine through CmdDraw on the
 * server and then RpcDrawLines on the clients.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using CnControls;

public class DrawControl : NetworkBehaviour
{
    /// <summary>
    /// Character index read from PlayerPrefs "Char"; 0 and 1 choose which controller and
    /// camera-follow pair gets toggled, and any other value toggles neither.
    /// </summary>
    int currentChar = 0;
    /// <summary>
    /// Set once DrawTrail reports drawing; the camera logic in Update only runs after that and
    /// BackToPos clears it.
    /// </summary>
    bool started = false;
    public DrawTrail drawTrail;
    public DrawingServer drawingServer;

    SpawnBoard board;
    public Transform drawPos;
    public Transform cam;

    /// <summary>
    /// Latches after the first drawing frame so lastPos/lastRot hold the camera pose from that
    /// moment; nothing here clears it, so later sessions reuse that first pose.
    /// </summary>
    bool savePos;
    Vector3 lastPos;
    Quaternion lastRot;

    bool backToPos;
    /// <summary>
    /// Keeps the BackToPos Invoke from being scheduled again on every frame of the return lerp.
    /// </summary>
    bool once;

    public LayerMask drawMask;
    public LayerMask normalMask;

    private void Start()
    {
        board = GetComponent<SpawnBoard>();
        currentChar = PlayerPrefs.GetInt("Char");
        drawTrail = GameObject.Find("Drawer").GetComponent<DrawTrail>();
        drawingServer = FindObjectOfType<DrawingServer>();
    }

    /// <summary>
    /// Called by Invoke one second after drawing stops, giving the 4x lerp time to bring the camera
    /// most of the way back before the follow script takes over again.
    /// </summary>
    void BackToPos()
    {
        backToPos = true;
        started = false;
        if (isLocalPlayer)
        {
            if (currentChar == 0)
            {
                GetComponent<PlayerControl>().controlable = true;
                cam.GetComponent<SmoothFollowClip>().enabled = true;
            }
            else if (currentChar == 1)
            {
                GetComponent<RomanControl>().controlable = true;
                cam.GetComponent<RomanSmoothFollow>().enabled = true;
            }
        }
    }

    void Update()
    {
        if (isLocalPlayer)
        {
            // Tells DrawTrail which board root it may paint on; its raycast checks compare the hit
            // root's name with this value.
            drawTrail.localName = "Board" + transform.name;
        }
        if (isLocalPlayer)
        {
            if (drawTrail.isDrawing)
            {
                started = true;
            }
            else
            {
                if (drawTrail.result != null)
                {
                    drawTrail.colorPicker.gameObject.SetActive(false);
                }
            }
            // The camera is looked up lazily from whichever follow component matches the
            // character, because Start does not assign it.
            if (cam == null)
            {
                if (currentChar == 0)
                {
                    cam = FindObjectOfType<SmoothFollowClip>().transform;
                }
                else if (currentChar == 1)
                {
                    cam = FindObjectOfType<RomanSmoothFollow>().transform;
                }
            }
            if (drawTrail.drawPos != null)
            {
                drawPos = drawTrail.drawPos;
            }
            if (started)
            {
                if (drawTrail.isDrawing)
                {
                    drawTrail.colorPicker.gameObject.SetActive(true);
                    // Child 0 of the camera rig is taken to hold the Camera; drawMask limits what
                    // it renders while drawing.
                    cam.GetChild(0).GetComponent<Camera>().cullingMask = drawMask;

                    Vector3 normalized = (drawPos.position - cam.position).normalized;
                    // A lerp factor of 2 * deltaTime at 60 fps is about 0.033, so each frame
                    // covers roughly 3% of the remaining turn.
                    cam.rotation = Quaternion.Lerp(cam.rotation, Quaternion.LookRotation(normalized), 2 * Time.deltaTime);

                    // The target sits in front of the board at a distance scaled by its size, e.g.
                    // localScale (3, 2, 0.1) has magnitude about 3.61, giving a point about 2.4
                    // units back along -forward.
                    cam.position = Vector3.Lerp(cam.position, drawPos.position - drawPos.forward * drawPos.localScale.magnitude / 1.5f, 2 * Time.deltaTime);

                    // Control and follow are switched off every drawing frame so the follow script
                    // does not fight the lerp above.
                    if (currentChar == 0)
                    {
                        GetComponent<PlayerControl>().controlable = false;
                        cam.GetComponent<SmoothFollowClip>().enabled = false;
                    }
                    else if (currentChar == 1)
                    {
                        GetComponent<RomanControl>().controlable = false;
                        cam.GetComponent<RomanSmoothFollow>().enabled = false;
                    }

                }
                else
                {
                    drawTrail.colorPicker.gameObject.SetActive(false);
                    if (!backToPos)
                    {
                        cam.GetChild(0).GetComponent<Camera>().cullingMask = normalMask;

                        cam.position = Vector3.Lerp(cam.position, lastPos, 4 * Time.deltaTime);
                        cam.rotation = Quaternion.Lerp(cam.rotation, lastRot, 4 * Time.deltaTime);

                        if (!once)
                        {
                            once = true;
                            Invoke("BackToPos", 1);
                        }
                    }
                }
                // This runs after the first lerp step of the frame, so the saved pose already sits
                // slightly toward the board.
                if (drawTrail.isDrawing && !savePos)
                {
                    lastPos = cam.position;
                    lastRot = cam.rotation;

                    savePos = true;
                }
            }
        }
    }

    void Draw()
    {
        // Every LineRenderer in the scene is collected, not just this player's, including
        // DrawTrail's templates.
        LineRenderer[] allLines = FindObjectsOfType<LineRenderer>();

        StartCoroutine(SendDrawings(allLines));
    }

    IEnumerator SendDrawings(LineRenderer[] lines)
    {
        for (int i = 0; i < lines.Length; i++)
        {
            // Each stroke is cloned under its board root and the original destroyed; Destroy takes
            // effect at end of frame, so lines[i] can still be read in the CmdDraw call below.
            GameObject paints = Instantiate(lines[i].gameObject, lines[i].transform.position, Quaternion.identity);
            StoreLineRenderValues store = paints.GetComponent<StoreLineRenderValues>();
            store.SavePositions();
            store.positions.Clear();

            paints.GetComponent<LineRenderer>().SetPositions(store.positions.ToArray());

            paints.GetComponent<LineRenderer>().material.color = store.theColor;
            paints.GetComponent<LineRenderer>().material.name = store.theColor + " Paint";
            paints.transform.SetParent(lines[i].transform.root);
            paints.name = "Paint " + i;

            Destroy(lines[i].gameObject);

            // The board is identified by its root object's name, and receivers look it up with
            // GameObject.Find.
            CmdDraw(store.savedPos, i, lines[i].transform.root.name, store.theColor, store.renderQueue, store.width);

            // The 0.05 s wait spaces the commands out, so 20 strokes take about one second to
            // send.
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Runs on the server and only relays the stroke data to every client.
    /// </summary>
    [Command]void CmdDraw(Vector3[] _position, int _index, string _target, Color _color, int _renderQueue, float _size)
    {
        RpcDrawLines(_position, _index, _target, _color, _renderQueue, _size);
    }

    [ClientRpc]void RpcDrawLines(Vector3[] _position, int _index, string _target, Color _color, int _renderQueue, float _size)
    {
        // The sender already has its own copy, so only the other clients rebuild the stroke.
        if (!isLocalPlayer)
        {
            // Any existing LineRenderer object serves as the template for the rebuilt stroke.
            GameObject drawPrefab = FindObjectOfType<LineRenderer>().gameObject;
            GameObject paints = Instantiate(drawPrefab, drawPrefab.transform.position, Quaternion.identity);
            // The rebuilt stroke gets its own material copy, so the received color and render
            // queue stay on this stroke.
            Material mat = Instantiate(paints.GetComponent<LineRenderer>().material);
            mat.color = _color;
            mat.name = _color + " Paint";
            mat.renderQueue = _renderQueue;
            paints.GetComponent<LineRenderer>().material = mat;
            paints.GetComponent<StoreLineRenderValues>().theColor = _color;
            paints.GetComponent<StoreLineRenderValues>().renderQueue = _renderQueue;
            paints.GetComponent<StoreLineRenderValues>().width = _size;
            paints.GetComponent<StoreLineRenderValues>().savedPos = _position;
            paints.GetComponent<LineRenderer>().SetVertexCount(_position.Length);
            paints.GetComponent<LineRenderer>().SetPositions(_position);
            paints.GetComponent<LineRenderer>().SetWidth(_size, _size);

            print("[DrawControl]Downloaded to: " + _target + "'s Board :)");

            // If no object carries the received board name, target is null and reparenting throws.
            GameObject target = GameObject.Find(_target);
            paints.transform.SetParent(target.transform);

            paints.name = "Paint " + _index;
        }
    }


    /// <summary>
    /// Resends every stroke that has stored values right away, with no delay and no cloning; the
    /// index is the stroke's position in this search result.
    /// </summary>
    public void UpdateDraw()
    {
        LineRenderer[] allLines = FindObjectsOfType<LineRenderer>();
        for (int i = 0; i < allLines.Length; i++)
        {
            if (allLines[i] && allLines[i].GetComponent<StoreLineRenderValues>())
            {
                StoreLineRenderValues store = allLines[i].GetComponent<StoreLineRenderValues>();
                CmdDraw(store.savedPos, i, allLines[i].transform.root.name, store.theColor, store.renderQueue, store.width);
            }
        }
    }
    private void OnGUI()
    {
        if (isLocalPlayer)
        {
            // Enter is accepted only after this player's board has spawned and while a drawing is
            // in progress.
            if (board.spawned && drawTrail.isDrawing)
            {
                if (CnInputManager.GetButtonDown("Enter"))
                {
                    Draw();
                    // finishedDrawing stops DrawTrail from adding points, and clearing isDrawing
                    // makes Update start returning the camera.
                    drawTrail.finishedDrawing = true;
                    drawTrail.isDrawing = false;
                }
            }
        }   
    }
}
