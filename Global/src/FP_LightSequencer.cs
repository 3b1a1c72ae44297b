/*
 * Light sequencer settings with defaults: update interval 10, flasher blink 1, blink interval 60,
 * and translite light included.
 */
using UnityEngine;

public class FP_LightSequencer : MonoBehaviour {

    public string light_list;
    public int update_interval = 10;
    public int flasher_blink = 1;
    public int blink_interval = 60;
    public bool include_translite_light = true;
}
