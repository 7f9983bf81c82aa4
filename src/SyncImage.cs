/*
 * Sends a board's drawing texture from the server to clients in JPG pieces. Start encodes the
 * material's texture and cuts it into five 30000-byte slices. UpdateBoards then sends one slice
 * every 0.4 seconds through a command and a client RPC. On the sixth tick, clients join the
 * slices, trim them to the sent length and decode the result into their material.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;
using System;

public class SyncImage : NetworkBehaviour
{

    public int drawingMat;
    public Texture2D drawingTex;
    public Texture2D recivedTex;
    public Byte[] texture;

    public Byte[] split1, split2, split3, split4, split5;

    public int size;
    public int times;

    void Start()
    {
        drawingTex = GetComponent<Renderer>().materials[drawingMat].mainTexture as Texture2D;
        if (drawingTex != null)
        {
            texture = drawingTex.EncodeToJPG();
            // A 70000-byte JPG gives slices of 30000, 30000 and 10000 bytes, with the last two
            // empty; bytes past 150000 are never sent.
            split1 = texture.Take(30000).ToArray();
            split2 = texture.Skip(30000).Take(30000).ToArray();
            split3 = texture.Skip(60000).Take(30000).ToArray();
            split4 = texture.Skip(90000).Take(30000).ToArray();
            split5 = texture.Skip(120000).Take(30000).ToArray();

        }

    }

    public void UpdateBoards()
    {
        InvokeRepeating("SendIt", 0, 0.4f);
    }

    void SendIt()
    {
        times++;
        // On tick 6 the timer stops and the fifth slice is resent with index 6, which triggers the
        // merge on clients. The counter then returns to 0, so the next UpdateBoards starts again
        // at slice 1.
        if(times == 6)
        {
            CancelInvoke();
        }
        if (isServer && texture.Length > 0)
        {
            if (times == 1)
            {
                CmdSendTexture(split1, times, texture.Length);
            }
            if (times == 2)
            {
                CmdSendTexture(split2, times, texture.Length);
            }
            if (times == 3)
            {
                CmdSendTexture(split3, times, texture.Length);
            }
            if (times == 4)
            {
                CmdSendTexture(split4, times, texture.Length);
            }
            if (times == 5)
            {
                CmdSendTexture(split5, times, texture.Length);
            }

            if (times == 6)
            {
                CmdSendTexture(split5, times, texture.Length);
            }

        }
        if (times == 6)
        {
            times = 0;
        }

    }
    [Command(channel = 1)]
    void CmdSendTexture(byte[] _texByte, int _times, int _size)
    {
        RpcGetTexture(_texByte, _times, _size);
    }

    [ClientRpc(channel = 1)]
    void RpcGetTexture(byte[] _texByte, int _times, int _size)
    {
        if (!isServer)
        {
            size = _size;
            // A null slice is treated as the last tick, so clients merge with whatever slices they
            // already hold.
            if(_texByte == null)
            {
                _times = 6;
            }
            if(_times == 1)
            {
                split1 = _texByte;
            }
            if (_times == 2)
            {
                split2 = _texByte;
            }
            if (_times == 3)
            {
                split3 = _texByte;
            }
            if (_times == 4)
            {
                split4 = _texByte;
            }
            if (_times == 5)
            {
                split5 = _texByte;
            }
                if (_times == 6)
                {
                    MergeBytes();
                    Texture2D tex = new Texture2D(1, 1);

                    tex.LoadImage(texture);
                    tex.Apply();
                    // Destroying the previous received texture keeps repeated updates from piling
                    // up textures.
                    if (recivedTex != null) Destroy(recivedTex);
                    recivedTex = tex;
                    GetComponent<Renderer>().materials[drawingMat].mainTexture = recivedTex;

                }
            

        }
    }

    void MergeBytes()
    {
        texture = split1.Concat(split2).Concat(split3).Concat(split4).Concat(split5).ToArray();
        // Cuts the joined bytes to the JPG length the sender reported in size.
        texture = texture.Take(size).ToArray();
    }

}
