/*
 * Builds a gallery of saved drawings across the network. Start collects every object tagged Spawn
 * as an anchor. The server then creates a board at each of the first ten anchors, gives it a
 * texture loaded from the file path stored under the PlayerPrefs keys path0 to path9, and spawns
 * it to clients. Clients instead take the boards tagged Finish and snap them onto the same
 * anchors.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;

public class LoadDrawings : NetworkBehaviour
{
    public GameObject board;
    public Material mat;
    public Transform[] positions;
    public int drawCount;


    void Start ()
    {

        GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("Spawn");
        positions = new Transform[spawnPoints.Length];
        for (int i = 0; i < spawnPoints.Length; i++)
        {
            positions[i] = spawnPoints[i].transform;
		}

        if (isServer)
        {
            // Needs at least ten Spawn anchors.
            for (int j = 0; j < 10; j++)
            {
                
                    string path = PlayerPrefs.GetString("path" + j);
                    GameObject instantiatedObj = Instantiate(board, positions[j].position, positions[j].rotation);
                    instantiatedObj.transform.SetParent(positions[j]);
                    // Giving each board its own material copy keeps its texture from changing the
                    // shared asset or the other boards.
                    Material _mat = Instantiate(mat);
                    _mat.mainTexture = LoadPNG(path);
                    instantiatedObj.GetComponent<Renderer>().material = _mat;
                    NetworkServer.Spawn(instantiatedObj);
                
            }
        }
        if (!isServer)
        {
            GameObject[] boardCov = GameObject.FindGameObjectsWithTag("Finish");
            // Needs ten objects tagged Finish.
            for (int k = 0; k < 10; k++)
            {
                boardCov[k].transform.parent = positions[k];
                boardCov[k].transform.localRotation = Quaternion.identity;
                boardCov[k].transform.localPosition = Vector3.zero;
                boardCov[k].transform.localScale = new Vector3(4.23f, 1f, 3.7f);
            }
        }
    }

    public static Texture2D LoadPNG(string filePath)
    {
        Texture2D tex = null;
        // Returns null when no file exists at the path.
        if (File.Exists(filePath))
        {
            byte[] fileData = File.ReadAllBytes(filePath);
            tex = new Texture2D(2, 2);
            tex.LoadImage(fileData); // This will auto-resize the texture dimensions.
        }
        return tex;

    }
}
