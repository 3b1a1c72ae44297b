/*
 * After the base Overlay parsing, sets up the overlay as a w by h plane, shifts it by its own size
 * in its own space, gives it render queue 1000 and files it under the translite or table group.
 */
using System.IO;
using UnityEngine;

public class STA : Overlay
{
    public STA()
    {
    }

    public override void read(StreamReader reader)
    {
        base.read(reader);
        this.GetComponent<MeshFilter>().mesh = Utils.create_plane(this.w, this.h, true);
        this.transform.Translate(new Vector3((float)this.w, (float)this.h, -2f), this.transform);

        if (this.renderer != null)
            this.renderer.material.renderQueue = 1000;

        if (this.onTranslite)
            this.transform.parent = GameObject.Find("TABLE/TRANSLITE/STAs").transform;
        else
            this.transform.parent = GameObject.Find("TABLE/STAs").transform;
    }
}
