/*
 * Draws an IMGUI color editor: a shared 130x50 palette texture plus one R, G, B, A slider row per
 * channel. The constructor builds the palette once, and `ColorPick` draws it every GUI pass. Each
 * pass returns either the slider-edited color or, while the left mouse button is held over the
 * palette, the palette pixel under the cursor with the slider alpha kept.
 */
using UnityEngine;

public class BxColorPicker {

    public Color col;

    public static Texture2D tex;

    private static GUIStyle style;
    
    public static Texture2D colorPickerHue = null;

    // Use this for initialization
    public BxColorPicker () {

        // The texture and style are static, so only the first instance builds them; later
        // instances reuse them.
        if(colorPickerHue==null) {
            colorPickerHue = new Texture2D(130, 50);

            
            for(int i=0; i<colorPickerHue.height; i++) {
                for(int j=0; j<colorPickerHue.width; j++) {

                    // The left 100 columns use hue from j/100, so j=50 gives hue 0.5. Saturation
                    // is 1 at the middle row and falls toward the top and bottom edges. Brightness
                    // rises from 0 at row 0 to 1 at the middle and stays 1 above it. For example,
                    // i=10 gives saturation 1-(25-10)/25 = 0.4 and brightness 10/25 = 0.4.
                    if(j<colorPickerHue.width-30) {
                        float h = j/(float)(colorPickerHue.width-30);
                        float sat = (i>colorPickerHue.height*0.5f) ? 1.0f-((i-colorPickerHue.height*0.5f)/(colorPickerHue.height*0.5f)) : 1.0f-((colorPickerHue.height*0.5f -i)/(colorPickerHue.height*0.5f));

                        float bright = (i>colorPickerHue.height*0.5f) ? 1.0f : (i/(colorPickerHue.height*0.5f));
                        HSBColor c = new HSBColor(h, sat, bright);
                        colorPickerHue.SetPixel(j, i, c.ToColor());
                    
                    } else {
                        // The right 30 columns form a gray ramp from black at row 0 toward white
                        // at the top row.
                        float c = i/(float)colorPickerHue.height ;
                        colorPickerHue.SetPixel(j, i, new Color(c, c, c));
                    }
                    

                }
            }

            // Uploads the SetPixel writes to the GPU; without it the drawn texture would not show
            // them.
            colorPickerHue.Apply();

            style = new GUIStyle();
            style.border = new RectOffset(0, 0, 0, 0);
            style.contentOffset = Vector2.zero;
        }
    }

    protected float RGBASlider(string label, float v)
    {
        float newVal = v;

        // GUI.skin is shared by all GUI code, so the font sizes are saved here and restored before
        // returning.
        int save = GUI.skin.label.fontSize;
        int save1 = GUI.skin.button.fontSize;
        GUI.skin.label.fontSize = 10;
        GUI.skin.button.fontSize = 12;

        GUILayout.BeginHorizontal();
        GUILayout.Label(label, GUILayout.Width(12));
        if (GUILayout.Button("-", GUILayout.Width(18), GUILayout.Height(15)))
        {
            // Each button moves one step of 1/255, and the clamp keeps the result inside 0..1.
            newVal -= 1.0f / 255;
        }
        if (GUILayout.Button("+", GUILayout.Width(18), GUILayout.Height(15)))
        {
            newVal += 1.0f / 255;
        }

        newVal = Mathf.Clamp01(newVal);

        newVal = GUILayout.HorizontalSlider(newVal, 0.0f, 1.0f, GUILayout.ExpandWidth(true));

        Rect r = GUILayoutUtility.GetLastRect();
        r.height = 15;
        // Overlays the 0..255 value on the slider, truncated, so 0.5 shows as 127.
        GUI.Label(r, "" + (int)(newVal * 255.0f));

        GUILayout.EndHorizontal();

        GUI.skin.label.fontSize = save;
        GUI.skin.button.fontSize = save1;

        return newVal;
    }


    public Color ColorPick(Color c, int width = -1, int height = -1) {
        // A negative width or height falls back to the palette texture size, 130x50.
        int w = (width < 0) ? colorPickerHue.width : width;
        int h = (height < 0) ? colorPickerHue.height : height;

        Vector2 offset = Vector2.zero;
        GUILayout.BeginHorizontal();

        if (tex == null) {
            tex = new Texture2D(1, 1);
        }

        tex.SetPixel(1, 1, c);
        tex.Apply();

        GUILayout.Label("", style, GUILayout.Width(h+20), GUILayout.Height(h+20));
        Rect r = GUILayoutUtility.GetLastRect();
        GUI.DrawTexture(r, tex);


        GUILayout.BeginVertical();
        GUILayout.Label("",style, GUILayout.Width(w), GUILayout.Height(h));
        Rect r1 = GUILayoutUtility.GetLastRect();
        GUI.DrawTexture(new Rect(r1.x+120, r1.y, 30, 30), tex);
        GUI.DrawTexture(r1, colorPickerHue);

        float newR = RGBASlider("R", c.r);
        float newG = RGBASlider("G", c.g);
        float newB = RGBASlider("B", c.b);
        float newA = RGBASlider("A", c.a);

        GUILayout.EndVertical();

        GUILayout.EndHorizontal();


        c.r = newR;
        c.g = newG;
        c.b = newB;
        c.a = newA;

        // Picking reacts only during Repaint while the left button is held inside the palette. A
        // pick replaces any slider edits made in this pass.
        if(Event.current.type==EventType.Repaint && r1.Contains(Event.current.mousePosition)) {
            if(Input.GetMouseButton(0)) {
                offset = Event.current.mousePosition;

                int x = (int)((offset.x-r1.xMin)*colorPickerHue.width/r1.width);
                // GUI y grows downward but texture rows grow upward, so y is flipped. A click on
                // the top edge maps to row 50-1 = 49.
                int y = (int)((r1.yMax-offset.y)*colorPickerHue.height/r1.height)-1;

                Color pix = colorPickerHue.GetPixel(x,y);
                pix.a = newA;
                Utils.U3DP_Debug(Utils.DebugType.Log, pix.ToString(), 10);
                return pix;
                
            }
        }   

        return c;
    }
}
