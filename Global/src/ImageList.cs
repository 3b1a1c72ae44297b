/*
 * Holds a named list of textures and shows one at a time on this object's renderer. read collects
 * the textures of IMAGES children named in a text block. next and prev wrap around the list, and
 * play or play_rev repeat a step every interval seconds until stop cancels both.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

public class ImageList : MonoBehaviour
{
    public List<Texture2D> images;
    public int current;
    public float interval;

    public void read(StreamReader reader)
    {
        for (string l = reader.ReadLine(); !l.Contains("tag end"); l = reader.ReadLine())
        {
            if (l.Contains("string name="))
            {
                // "string name=" sets the object name. Any other non-empty line, except the
                // "stringlist items" header, is taken as an image name.
                name = l.Replace("string name=", string.Empty).Trim();
            }
            else
                if (!l.Contains("stringlist items") & l != string.Empty)
                {
                    // get the image from IMAGES object
                    Texture2D tex = new Texture2D(2, 2);
                    // Image names are trimmed and lowercased before lookup. A missing IMAGES child
                    // is skipped without a log, while a found child with no texture is logged.
                    GameObject imobj = GameObject.Find("IMAGES/" + l.TrimStart().TrimEnd().ToLower());

                    if (imobj != null)
                    {
                        tex = ((Images)imobj.GetComponent("Images")).texture;
                        if (tex != null)
                        {
                            images.Add(tex);
                        }
                        else
                        {
                            Utils.U3DP_Debug(Utils.DebugType.Log, "pbme image:" + l.Trim(), 10);
                        }
                    }
                }
        }

        //fixing parent
        gameObject.transform.parent = GameObject.Find("IMAGELISTS").transform;
    }

    /// <summary>
    /// current changes only when a renderer exists, so stepping without one leaves the index where
    /// it was.
    /// </summary>
    public void set_current(int texture)
    {
        if (gameObject.renderer != null)
        {
            gameObject.renderer.material.mainTexture = images[texture];
            current = texture;
        }
    }

    public void next()
    {
        // Stepping wraps at both ends. With 3 images, next from 2 goes to 0, and prev from 0 goes
        // to 2.
        if (current == images.Count - 1)
        {
            current = 0;
        }
        else
        {
            current++;
        }

        set_current(current);
    }

    public void prev()
    {
        if (current == 0)
        {
            current = images.Count - 1;
        }
        else
        {
            current--;
        }

        set_current(current);
    }

    public void play()
    {
        InvokeRepeating("next", 0f, interval);
    }

    public void play_rev()
    {
        InvokeRepeating("prev", 0f, interval);
    }

    public void stop()
    {
        CancelInvoke("next");
        CancelInvoke("prev");
    }
}
