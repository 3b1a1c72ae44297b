/*
 * Reads a timer element block, places the object and passes the interval and enabled flag to an
 * added FP_Timer. Timers marked for the translite are moved under TABLE/TRANSLITE/Timers.
 */
using System;
using System.IO;
using UnityEngine;

public class TimerImp : pos_element
{
    public GameObject mask;
    /// <summary>
    /// 250 is used when the block has no timer_interval line.
    /// </summary>
    private int timer_interval = 250;
    private bool started;
    public bool onTranslite;

    void Start()
    {

    }

    public void read(StreamReader reader)
    {
        string buffer;
        while (!(buffer = reader.ReadLine()).Contains("tag end"))
        {
            if (buffer.Contains("wstring name="))
                name = m_importerParams.Parse(elem_params.get_string(buffer, "wstring name="));
            if (buffer.Contains("vector2d position= ["))
                pos = elem_params.get_position(buffer, "vector2d position= [");
            if (buffer.Contains("int timer_interval="))
                timer_interval = elem_params.get_int(buffer, "int timer_interval=");
            if (buffer.Contains("int enabled="))
                started = elem_params.get_boolean(buffer, "int enabled=");
            if (buffer.Contains("int object_appers_on="))
                onTranslite = elem_params.get_boolean2(buffer, "int object_appers_on=");
        }
        position(0);
		// The reparenting happens after position(0), so the Z translate by Globals.tr_wood_size is
		// applied within the translite hierarchy.
		if (onTranslite)
		{
	        transform.parent = GameObject.Find("TABLE/TRANSLITE/Timers").transform;
	        transform.Translate(new Vector3(0, 0, Globals.tr_wood_size));
		}
        FP_Timer fp = gameObject.AddComponent<FP_Timer>();
        fp.started = started;
        fp.timer_interval = timer_interval;
    }
}
