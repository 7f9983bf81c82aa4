/*
 * Relays strokes at scene level, apart from the player-owned DrawControl. UpdateDraw passes every
 * LineRenderer to a coroutine, which sends them through CmdDraw 0.05 s apart. RpcDrawLines then
 * rebuilds each stroke on every non-server client under the object named after the sender's board
 * root. RemoveDublicated compares every pair of stored strokes and destroys the earlier one of any
 * pair that matches exactly.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class DrawingServer : NetworkBehaviour
{
    private void Start()
    {
    
    }
    [Command]void CmdDraw(Vector3[] _position, int _index, string _target, Color _color, int _renderQueue, float _size)
    {
        RpcDrawLines(_position,_index,_target, _color, _renderQueue, _size);
    }

    [ClientRpc]void RpcDrawLines(Vector3[] _position, int _index, string _target, Color _color, int _renderQueue, float _size)
    {
        // The host already holds the strokes, so only remote clients rebuild them.
        if (!isServer)
        {
            // An existing LineRenderer is cloned as the template, and the received color, queue
            // and width replace its values.
            GameObject drawPrefab = FindObjectOfType<LineRenderer>().gameObject;
            GameObject paints = Instantiate(drawPrefab, drawPrefab.transform.position, Quaternion.identity);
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
            paints.GetComponent<LineRenderer>().SetWidth(_size,_size);

            GameObject target = GameObject.Find(_target);
            paints.transform.SetParent(target.transform);

            paints.name = "Paint " + _index;
        }
    }

    public void UpdateDraw()
    {
        LineRenderer[] allLines = FindObjectsOfType<LineRenderer>();
            StartCoroutine(SendDrawings(allLines));
    }

    IEnumerator SendDrawings(LineRenderer[] lines)
    {
        for (int i = 0; i < lines.Length; i++)
        {
            StoreLineRenderValues store = lines[i].GetComponent<StoreLineRenderValues>();
            // Index 0 is skipped, and sending only happens on an object that is not the local
            // player.
            if (i >0 && !isLocalPlayer)
            {
                CmdDraw(store.savedPos, i, lines[i].transform.root.name, store.theColor, store.renderQueue, store.width);
                print("Sent " + lines.Length + " drawing lines to everyone");
                yield return new WaitForSeconds(0.05f);
            }
        }
    }

    public void RemoveDublicated()
    {
        // Every stroke is compared with each stroke after it in the array, so a pair is checked
        // only once.
        StoreLineRenderValues[] allLines = FindObjectsOfType<StoreLineRenderValues>();
        for (int i = 0; i < allLines.Length; i++)
        {
            if (allLines[i] != null)
            {
                for (int j = i + 1; j < allLines.Length; j++)
                {
                    StoreLineRenderValues pastStore = allLines[j];
                    StoreLineRenderValues store = allLines[i];

                    // Destroy is deferred to the end of the frame, so allLines[i] stays non-null
                    // for the rest of this call.
                    if (allLines[i] != null)
                    {
                        // The cheap checks come first, and SequenceEqual runs only when color,
                        // length, width and queue all match.
                        if (store.savedPos.Length > 0 && pastStore.savedPos.Length > 0)
                        {
                            if (store.theColor == pastStore.theColor)
                            {
                                if (store.savedPos.Length == pastStore.savedPos.Length)
                                {
                                    if (store.width == pastStore.width)
                                    {
                                        if (store.renderQueue == pastStore.renderQueue)
                                        {
                                            if (store.savedPos.SequenceEqual(pastStore.savedPos))
                                            {


                                                // The earlier entry is removed, e.g. two 3-point
                                                // strokes with equal color, width and queue and the
                                                // same points leave only the later one.
                                                Destroy(store.gameObject);
                                                print(store.name + " Destroyed (it was dublicated)");
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
