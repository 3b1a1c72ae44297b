/*
 * Persistent startup object that waits until fullscreen is off, then reads command-line switches
 * into Globals and creates the persistent WindowsManager. It then decides how to open a table. An
 * existing .upt path is loaded as an asset bundle and its scene is added. An .fpt path, or an
 * argument that is missing or unknown, goes to an external extractor.exe. With no usable path,
 * either the minimal launcher or the extractor's chooser runs. The LoadLevel coroutine updates
 * loading_progress, which MessageCallback draws as a bar of dots.
 */
using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class Player : MonoBehaviour
{
	/// <summary>
	/// Table path taken from the command line or the minimal launcher.
	/// </summary>
	private string tablefullpath;
	private bool loading_done = false;
	/// <summary>
	/// True for .upt tables, false for .fpt.
	/// </summary>
	private bool table_is_put = true;
	/// <summary>
	/// Set when an argument before the first existing table file is missing or has another
	/// extension; never cleared afterwards.
	/// </summary>
	private bool badfile = false;
	/// <summary>
	/// Percent value, 0–100, that sets how many light dots are drawn.
	/// </summary>
	private float loading_progress;
	private bool loading = false;
	private Texture darkdot;
	private Texture lightdot;
	private string scene_name;
	private BxWindowsManager m_wm;
	private MinimalLauncher m_minimalLauncher;

	void Awake()
	{
		// Keeps this object through the additive and index-1 scene loads.
		DontDestroyOnLoad(gameObject);
	}

	void Start() {
		EnsureNotFullScreen();
	}

	void EnsureNotFullScreen() {
		if(!Screen.fullScreen) {
			Init();
		} else {
			Screen.fullScreen = false;
			// Retries after about four frames of scaled time; with deltaTime 0.02 and timeScale 1,
			// that is 0.08 s.
			Invoke("EnsureNotFullScreen", Time.deltaTime * 4 / Time.timeScale);
		}
	}

	void Init()
	{
		Utils.DisableRendering();
		Screen.fullScreen = false;
		string[] commandLineArgs = System.Environment.GetCommandLineArgs();
		Globals.g_commandLineArguments = commandLineArgs;

		// Parse options file path from command line arguments, if any
		Global.Paths.s_OptionsFilePath = Global.Paths.ConfigPath() + "/options.ui.puo";
		for (int k = 1; k < commandLineArgs.Length; k++)
		{
			if(commandLineArgs[k].Equals("/config"))
			{
				if (k+1 < commandLineArgs.Length)
				{
					string fpath = commandLineArgs[k+1];
					if (File.Exists(fpath))
					{
						Global.Paths.s_OptionsFilePath = fpath;
					}
					else
					{
						Debug.LogWarning("Specified Configuration file doesn't exist, using default 'Config/options.ui.puo' instead.");
					}
				}
				break;
			}
		}

		gameObject.AddComponent<ScreenManagerWindows>();

		darkdot = Resources.Load("BITMAP/dotdark") as Texture;
		lightdot = Resources.Load("BITMAP/dotlight") as Texture;

		Globals.app_name = Application.loadedLevelName;
		Globals.g_EditorMode = (int)Globals.EditorMode.E_EDITOR_MODE_OFF;
	    Globals.g_minimalLauncherMode = 0;

		// Later flags win: "/minimalLauncher /minimalLauncherW" gives 1000.
		for (int k = 1; k < commandLineArgs.Length; k++)
		{
			if(commandLineArgs[k].Equals("/editor"))
			{
				Globals.g_EditorMode = (int)Globals.EditorMode.E_EDITOR_MODE_DEV;
			}
            else if (commandLineArgs[k].Equals("/minimalLauncher"))
            {
                Globals.g_minimalLauncherMode = 1;
            }
            else if (commandLineArgs[k].Equals("/minimalLauncherW"))
            {
                Globals.g_minimalLauncherMode = 1000;
            }
		}
		for (int k = 1; k < commandLineArgs.Length; k++)
		{
			if (commandLineArgs[k].Equals("/verbose"))
			{
				try {
					// A missing or non-numeric value throws, which is caught and logged. Only the
					// first /verbose is read.
					Globals.s_verbosity = Int32.Parse(commandLineArgs[k+1]);
				} catch {
					Debug.LogError("/verbose commandline argument must be followed by a value from 0(no verbose) to 100(full  verbose)");
				}
				break;
			}
		}

		GameObject wm = new GameObject("WindowsManager");
		DontDestroyOnLoad(wm);
		m_wm = wm.AddComponent<BxWindowsManager>();
		wm.hideFlags = HideFlags.DontSave;

		BxWindowsManager.AddMessageWindowCallback(MessageCallback);
		// Check if gui scene is in cabinet or dt mode
		PlayerOptions.g_cabMode = bool.Parse(Utils.GetXmlElementValue(Global.Paths.s_OptionsFilePath, "//checkbox[@name='camCabinetRB']"));
		if (PlayerOptions.g_cabMode == true)
		{
			wm.AddComponent<CabCalib>();
		}

		bool foundATablePathInComline = false;
		// Argument 0 is the executable and is skipped. Only the first existing .upt or .fpt is
		// taken, and later arguments are ignored.
		for (int k = 1; k < commandLineArgs.Length; k++)
		{
			if (!foundATablePathInComline)
			{
				if (Path.GetExtension(commandLineArgs[k]) == ".upt")
				{
					Utils.U3DP_Debug(Utils.DebugType.Log,".upt-> "+commandLineArgs[k], 10);
					table_is_put = true;
					tablefullpath = commandLineArgs[k];
					if (!File.Exists(tablefullpath))
					{
						badfile = true;
					}
					else
					{
						foundATablePathInComline = true;
					}
				}
				else
					if (Path.GetExtension(commandLineArgs[k]) == ".fpt")
				{
					Utils.U3DP_Debug(Utils.DebugType.Log,".fpt-> "+commandLineArgs[k], 10);
					table_is_put = false;
					tablefullpath = commandLineArgs[k];
					if (!File.Exists(tablefullpath))
					{
						badfile = true;
					}
					else
					{
						foundATablePathInComline = true;
					}
				}
				else
				{
					Utils.U3DP_Debug(Utils.DebugType.Log,"badfile-> "+commandLineArgs[k], 10);
					tablefullpath = commandLineArgs[k];
					badfile = true;
				}
			}
		}

		// With no table file: the minimal launcher runs if its mode is set; otherwise the
		// extractor opens its chooser with -select.
		if (!foundATablePathInComline)
		{
            if (Globals.g_minimalLauncherMode > 0)
            {
                Utils.U3DP_Debug(Utils.DebugType.Log, "No file specified , minimal launcher mode activated", 10);

                m_minimalLauncher = this.gameObject.AddComponent<MinimalLauncher>();
                m_minimalLauncher.Callback = new FileBrowser.FinishedCallback(MinimimalLauncherCallback);
            }
            else
            {
    			Utils.U3DP_Debug(Utils.DebugType.Log, "No file specified , launching Extractor", 10);
    			LaunchExtractor(true, false,string.Empty);
            }
			return;
		}
		if (badfile)
		{
			Utils.U3DP_Debug (Utils.DebugType.Log, tablefullpath + " is not a valid file , launching Extractor whith -badfile param", 10);
			LaunchExtractor(false, true, "\""+tablefullpath+"\"");
			return;
		}
		if (table_is_put)
		{
			FileSelectedCallback (tablefullpath);
		}
		else
		{
			Utils.U3DP_Debug (Utils.DebugType.Log, tablefullpath + " specified , launching Extractor", 10);
			LaunchExtractor(false, false, "\""+tablefullpath+"\"");
			return;
		}
	}

	protected void FileSelectedCallback(string path)
	{
		//did the user hit the cancel button
		if (path.Length == 0) {
			Application.Quit();
			return;
		}


		StartCoroutine (LoadLevel (path, Path.GetFileNameWithoutExtension(path)));
		// Stored in backslash form with a trailing backslash: "D:/tables/a.upt" becomes
		// "D:\tables\".
		Globals.TablePath = Path.GetDirectoryName (path).Replace("/","\\")+"\\";
	}

	private IEnumerator LoadLevel(string path, string scene)
	{
		scene_name = scene;
		loading = true;
		WWW bundleWWW = new WWW("file://"+path);
		while (!bundleWWW.isDone)
		{
			// Converts progress from 0–1 to 0–100, so 0.374 becomes 37.
			loading_progress = Mathf.RoundToInt(bundleWWW.progress * 100);
			yield return null;
		}

		loading_done = true;
		loading = false;

		// Called whether the download failed or not.
		Globals.TableLoadingfinished();
		if(bundleWWW.error != null)
		{
			Utils.U3DP_Debug (Utils.DebugType.Log, "Loading error:" + bundleWWW.error, 10);
		}
		else
		{
			AssetBundle myLoadedAssetBundle = bundleWWW.assetBundle;
			myLoadedAssetBundle.LoadAll();
			Application.LoadLevelAdditive(scene);
			
			Utils.U3DP_Debug (Utils.DebugType.Log, "Loading Completed", 10);
			//add script
			GameObject table = GameObject.Find("TABLE");
			// Waits frame by frame until the additively loaded scene's "TABLE" object exists.
			while (table == null) {
				table = GameObject.Find ("TABLE");
				yield return null;
			}
			// Delete cabinet calibration script (we'll have one per scene instead)
			if (GameObject.Find("WindowsManager").GetComponent<CabCalib>() != null)
			{
				DestroyImmediate(GameObject.Find("WindowsManager").GetComponent<CabCalib>());
			}
			table.AddComponent<AddScript>();
			
			// false keeps the assets already loaded and frees only the bundle.
			myLoadedAssetBundle.Unload(false);
		}
	}

	private void LaunchExtractor(bool opendialog, bool bad, string fpath)
	{ 		

		ProcessStartInfo startInfo = new ProcessStartInfo();
		startInfo.CreateNoWindow = false;
		startInfo.UseShellExecute = true;
		
		startInfo.FileName = "extractor.exe";
		startInfo.WindowStyle = ProcessWindowStyle.Normal;
		// Arguments are -select or "-fpt <path>", and a bad file replaces either with "-badfile
		// <path>".
		if (opendialog)
			startInfo.Arguments = "-select";
		else
			startInfo.Arguments = "-fpt "+fpath;
		if (bad)
			startInfo.Arguments = "-badfile " + fpath;
		string bpath = Application.dataPath + "/../tmp/" ;
		try { 
			using (Process exeProcess = Process.Start(startInfo))
			{
				// Blocks until the extractor exits.
				exeProcess.WaitForExit();
				if (bad)
				{
					Application.Quit();
					return;
				}
				else if (opendialog)
				{
					string s = string.Empty;
					// After -select, the first line of tmp/selected.txt gives the chosen path. A
					// .upt is loaded directly, an .fpt through LoadFpt, and anything else does
					// nothing.
					StreamReader sr = new StreamReader (bpath+"selected.txt",Encoding.Default);
					s = sr.ReadLine ();
					Utils.U3DP_Debug (Utils.DebugType.Log, "SelectedFile:  " + s, 10);
					if (s != string.Empty)
					{
						if (Path.GetExtension(s) == ".upt")
						{
							FileSelectedCallback(s);
						}
						else 
							if (Path.GetExtension(s) == ".fpt")
						{
							LoadFpt(s);
						}
					}
				}
				else if (!opendialog)
				{
					if (bad)
						Application.Quit();
					else
					{
						// After an -fpt run, the table path is used to load scene index 1.
						if (tablefullpath != string.Empty)
						{
							LoadFpt(tablefullpath);
						}
					}
				}
			}
		} 
		catch (Exception ex) {
			// Any failure here, such as the process not starting or the file not opening, quits
			// the application.
			Utils.U3DP_Debug(Utils.DebugType.Log, "Extractor exception:" + ex.Message, 10);
			Application.Quit();
		}
	}

	public void LoadFpt(string path)
	{
		Globals.TablePath = Path.GetDirectoryName (path).Replace("/","\\")+"\\";
		// TablePath is set before scene index 1 loads.
		Application.LoadLevel(1);
	}

	private void MessageCallback(Rect area)
	{

		GUI.skin = Globals.DotSkin;

		if (loading){
			// Draws the same box five times, layering it.
			for (int k = 0; k < 5; k++){
				GUI.Box (area, "");
				
			}
			GUI.Label (new Rect(area.xMin,area.yMin,area.width,50),"Loading");
			// Draws 100 dark dots, each 4 px wide, forming a 400 px bar centred in the area. Light
			// dots then cover the first loading_progress of them, so 37 gives 37 light dots.
			for (int i = 0; i < 100; i++){
				GUI.DrawTexture(new Rect(area.center.x - 200 +4*i,area.yMin +50 ,4, 23),darkdot);
			}
			
			for (int j = 0; j < loading_progress; j++){
				GUI.DrawTexture(new Rect(area.center.x - 200 +4*j,area.yMin +50 ,4, 23),lightdot);
			}
			GUI.Label (new Rect(area.xMin,area.yMax - 70,area.width,50),scene_name);
		}
	}
	private void OnApplicationQuit()
	{
		// Destroys the persistent manager created in Init.
		DestroyImmediate (GameObject.Find ("WindowsManager"));
	}

    private void MinimimalLauncherCallback(string path){

        if (m_minimalLauncher)
        {
            // Removes the launcher before the chosen file is handled.
            Destroy(m_minimalLauncher);
        }

        this.tablefullpath = path;

        // A .upt loads directly; any other extension goes to the extractor with -fpt.
        if (Path.GetExtension(path) == ".upt")
        {
            this.FileSelectedCallback(path);
        }
        else
        {
            Utils.U3DP_Debug(Utils.DebugType.Log, path + " specified , launching Extractor", 10);
            LaunchExtractor(false, false, "\""+path+"\"");
        }
    }
}
