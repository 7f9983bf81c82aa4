/*
 * Turns mouse or touch drags on the local player's board into LineRenderer strokes. Draw runs
 * every 0.05 s. A press that raycasts onto a child named "Cube" under a "Drawable" root named
 * localName enables drawing, and each later held sample adds the hit's local position to the
 * current stroke. A stroke ends after 100 points or when the pointer is released, and the next one
 * is a fresh prefab instance with its own material copy and a higher render queue. Update handles
 * undo, pinch and scroll width, and the brush preview size. DrawControl writes localName and
 * finishedDrawing and reads isDrawing and drawPos.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DrawTrail : MonoBehaviour
{
    public GameObject paintPrefab;
    public Transform drawTable;

    public LineRenderer lineRender;

    /// <summary>
    /// Number of points in the current stroke; the canInst block resets it to 0 when a new stroke
    /// begins.
    /// </summary>
    public int positions;
    Vector3 lastPos;
    Vector3 secPos;
    float dist;
    public Vector3 scale;

    public float width = 0.5f;

    public Material mat;
    /// <summary>
    /// Counts strokes; it is added to each new material's queue so later strokes render over
    /// earlier ones.
    /// </summary>
    public int renderQueue;
    public bool canDraw;
    public bool isDrawing;
    public bool finishedDrawing;
    public Transform drawPos;

    public CUIColorPicker colorPicker;
    public RectTransform result;

    /// <summary>
    /// Strokes in creation order; undo removes from the end.
    /// </summary>
    public List<GameObject> myDrawings;
    /// <summary>
    /// True means the next sample starts a new stroke; it is set on release and after 100 points.
    /// </summary>
    public bool canInst = true;

    public string localName;

    private void Start()
    {
        if (result == null)
        {
            result = GameObject.Find("Result").GetComponent<RectTransform>();
        }
        colorPicker = FindObjectOfType<CUIColorPicker>();

        // Drawing runs on a fixed 0.05 s tick rather than every frame, so points are spaced in
        // time and not by distance.
        InvokeRepeating("Draw", 0, 0.05f);
    }
    private void Update()
    {
        // Undo: removes and destroys the newest stroke, then reapplies every remaining stroke's
        // stored points to its LineRenderer.
        if (CnControls.CnInputManager.GetButtonDown("U"))
        {
            if (myDrawings.Count > 0)
            {
                GameObject lastDraw = myDrawings[myDrawings.Count - 1];
                myDrawings.RemoveAt(myDrawings.Count - 1);

                if (lastDraw != null)
                {
                    Destroy(lastDraw);
                }

                for (int i = 0; i < myDrawings.Count; i++)
                {
                    if (myDrawings[i] != null)
                    {
                        StoreLineRenderValues store = myDrawings[i].GetComponent<StoreLineRenderValues>();
                        myDrawings[i].GetComponent<LineRenderer>().SetVertexCount(store.positions.Count);
                        myDrawings[i].GetComponent<LineRenderer>().SetPositions(store.positions.ToArray());
                    }
                }
            }

        }
        if (lineRender != null)
        {
            scale = lineRender.transform.lossyScale;
        }

        if (result != null)
        {
            // The preview grows with brush width, e.g. width 0.05 gives a scale of 0.05*8+0.3 =
            // 0.7.
            result.localScale = new Vector3(width * 8 + 0.3f, width * 8 + 0.3f, 0);
        }

        dist = (lastPos - secPos).magnitude;
        if (Input.touchCount == 2)
        {

            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (Input.GetTouch(1).phase == TouchPhase.Moved)
                {

                    Vector2 touchDistance = Input.GetTouch(0).position - Input.GetTouch(1).position;
                    // Each touch's previous position is its current position minus deltaPosition,
                    // so this is last frame's finger separation.
                    Vector2 lastTouchDistance = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);


                    float magnitudeDifference = touchDistance.magnitude - lastTouchDistance.magnitude;

                    // Spreading the fingers by 30 px in one frame at 60 fps adds 30/5*0.0167 = 0.1
                    // before the clamp.
                    width += magnitudeDifference / 5 * Time.deltaTime;

                }

            }
        }

        // A scroll axis value of 0.1 adds 0.02 to the width.
        width += Input.GetAxis("Mouse ScrollWheel") / 5;

        width = Mathf.Clamp(width, 0.01f, 0.1f);
    }

    void Draw()
    {
        if (lineRender == null)
        {
            lineRender = FindObjectOfType<LineRenderer>();
        }

        // && binds tighter than ||, so this is either a stationary first touch or a mouse press
        // during this tick.
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // Only a child named "Cube" of this player's own Drawable board enables drawing;
                // other boards are ignored.
                if (hit.transform.root.tag == "Drawable" && hit.transform.name == "Cube" && hit.transform.root.name == localName)
                {
                    canDraw = true;
                }
            }
        }

        // Once DrawControl sets finishedDrawing, nothing below runs.
        if (!finishedDrawing)
        {
            if (canDraw)
            {
                if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetMouseButton(0))
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {
                        if (hit.transform.root.tag == "Drawable" && hit.transform.name == "Cube" && hit.transform.root.name == localName)
                        {
                            drawPos = hit.transform;
                            isDrawing = true;
                            lastPos = hit.point;
                            // The drawer moves to the hit and becomes a child of the board root,
                            // so transform.localPosition below is in board space.
                            transform.position = hit.point;
                            transform.parent = hit.transform.root;
                            if (lastPos != secPos)
                            {
                                secPos = lastPos;
                            }
                            // dist is computed in Update from lastPos and secPos; since secPos was
                            // just set to lastPos, dist is near zero once an Update has run.
                            if (dist < 0.0001f)
                            {
                                positions++;

                                if (lineRender == null)
                                {
                                    GameObject drawPrefab = Instantiate(paintPrefab, paintPrefab.transform.position, Quaternion.identity);
                                    lineRender = drawPrefab.GetComponent<LineRenderer>();
                                } // safe that it can't be null

                                // Reapplies each stored stroke's points to its LineRenderer on
                                // every sample.
                                for (int i = 0; i < myDrawings.Count; i++)
                                {
                                    if (myDrawings[i] != null)
                                    {
                                        StoreLineRenderValues store = myDrawings[i].GetComponent<StoreLineRenderValues>();
                                        myDrawings[i].GetComponent<LineRenderer>().SetVertexCount(store.positions.Count);
                                        myDrawings[i].GetComponent<LineRenderer>().SetPositions(store.positions.ToArray());
                                    }
                                }

                                if (positions != 0)
                                {
                                    lineRender.SetVertexCount(positions);
                                }

                                // Starting a stroke resets positions to 0, so this tick adds no
                                // point. With canInst set at 100 points, the next tick raises
                                // positions to 101, and the vertex count is set to 101 and then
                                // 100, leaving the old stroke with 100 points.
                                if (canInst)
                                {
                                    transform.position = lastPos;
                                    renderQueue++;
                                    canInst = false;
                                    lineRender.SetVertexCount(positions - 1);
                                    GameObject newDraw = Instantiate(paintPrefab, transform.localPosition, Quaternion.identity);
                                    myDrawings.Add(newDraw);
                                    // The material is copied for each stroke so a color change
                                    // leaves earlier strokes as they were.
                                    Material newMat = Instantiate(mat);
                                    newMat.color = colorPicker.Color;
                                    newMat.name = colorPicker.Color + " Paint";
                                    newDraw.GetComponent<Renderer>().material = newMat;
                                    newDraw.GetComponent<Renderer>().material.renderQueue += renderQueue;
                                    lineRender = newDraw.GetComponent<LineRenderer>();
                                    lineRender.SetWidth(width, width);
                                    newDraw.transform.SetParent(hit.transform.root);
                                    newDraw.name = "Painter" + renderQueue;
                                    newDraw.tag = "Finish";
                                    newDraw.layer = LayerMask.NameToLayer("DrawBoard");
                                    lineRender.SetVertexCount(0);
                                    positions = 0;
                                    var store = lineRender.GetComponent<StoreLineRenderValues>();
                                    // The stored value is the material's queue after the counter
                                    // is added.
                                    store.renderQueue = newDraw.GetComponent<Renderer>().material.renderQueue;
                                    store.width = width;
                                    store.positions.Clear();
                                    SaveDrawings.boardScale = scale.magnitude;
                                }

                                Vector3 local = transform.localPosition;

                                if (positions != 0)
                                {
                                    // On the 100th point canInst is set, so the following tick
                                    // starts a new stroke.
                                    if (positions > 99)
                                    {
                                        canInst = true;
                                    }

                                    lineRender.GetComponent<StoreLineRenderValues>().theColor = colorPicker.Color;

                                    lineRender.SetPosition(positions - 1, local);

                                    lineRender.GetComponent<StoreLineRenderValues>().positions.Add(local);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Releasing the pointer or touch ends the stroke; the next drag starts a new
                    // one.
                    canInst = true;
                }
            }
        }
    }

}
