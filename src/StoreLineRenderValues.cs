/*
 * Holds a line's render settings and points. SavePositions copies the list into savedPos once, and
 * later calls do nothing while saved stays true.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class StoreLineRenderValues : MonoBehaviour
{
    public int renderQueue;
    public float width;
    public Color theColor;
    public List<Vector3> positions;
    public Vector3[] savedPos;
    public bool saved;

   
    public void SavePositions()
    {
        if (!saved)
        {
            savedPos = new Vector3[positions.Count];
            for (int i = 0; i < positions.Count; i++)
            {
                savedPos[i] = positions[i];
            }
            saved = true;
        }
    }
    void Update () {
        // Each frame undoes any movement or rotation relative to the parent.
        transform.localPosition = new Vector3(0, 0, -0.01f);
        transform.localRotation = Quaternion.identity;
        
    }
}
