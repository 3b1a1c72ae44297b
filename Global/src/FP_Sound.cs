/*
 * Loads an audio clip from disk into the attached audio source. It tries a path under the data
 * folder first, then the table's sounds folder if the sound is external.
 */
using UnityEngine;
using System.IO;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class FP_Sound : MonoBehaviour {

    public bool is_external = false;

	public string path = string.Empty;

	// Check if the file is somewhere in the "Sounds" directory
	public string external_path = string.Empty;

    public void reload(){
        if (File.Exists(Application.dataPath + "/" + path)) {
            WWW www = new WWW("file://" + Application.dataPath + "/" + path);
            // Spins until loading finishes so the clip is ready before it is read.
            while(!www.isDone){}
            audio.clip = www.GetAudioClip(false,false);
            audio.clip.name = gameObject.name;
            audio.playOnAwake = false;
        }else if( is_external && File.Exists(Globals.TablePath + "sounds\\" + external_path.Replace("/","\\"))){
            WWW www = new WWW("file://" + Globals.TablePath + "sounds\\" + external_path.Replace("/","\\"));
            while(!www.isDone){}
            audio.clip = www.GetAudioClip(false,false);
            audio.clip.name = gameObject.name;
            audio.playOnAwake = false;
        }else{
            // Also reached when is_external is false.
            Utils.U3DP_Debug(Utils.DebugType.Warning,"External Sound not found:" + Globals.TablePath + "sounds\\" + external_path.Replace("/","\\"),5);
        }
    }
}
