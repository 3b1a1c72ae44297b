/*
 * Imports a table from text dumps in a tmp folder beside the data path into the TABLE scene
 * hierarchy, then builds the cabinet, translite and calibration points and removes itself. Start
 * reads the expected resource and element totals from infos.txt and launches the go coroutine. go
 * makes two passes over table.txt: the first reads table data, images, models, sounds, surfaces
 * and walls, and the second reads image lists, light lists and every other element kind. Each
 * chunk goes to a component whose read method consumes its lines from the shared reader, so the
 * reader's position is the state passed between steps. Afterwards the coroutine cuts holes into
 * the playfield and surface meshes, tilts the table, builds the cabinet, and
 * AttachElementsAndRemoveImporters strips the importer components, while MessageCallback draws
 * counters that the coroutine advances one frame at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text; 
using UnityEngine;
using Table_Outliner_3D;

/// <summary>
/// Lives only for one import: go ends by destroying its TableData and then this component itself.
/// </summary>
public class FPTReader : MonoBehaviour
{
	/// <summary>
	/// Shared by go and the read method of every importer component; each read call moves it past
	/// its own chunk, so the loop in go resumes at the line after that chunk.
	/// </summary>
	protected StreamReader reader;
    public TableData tabledata;
	/// <summary>
	/// Names of walls that Wall.read may add during the first pass; the list is created only when
	/// the table_data chunk is seen, and after the first pass each name is walked to stack walls on
	/// what they sit on.
	/// </summary>
	public List<string> walls;
	/// <summary>
	/// Counts every element component created in either pass; it is logged against nbe once both
	/// passes are done.
	/// </summary>
	public int nbelem;
	protected Cabinet cabinet;
	
	/// <summary>
	/// Elements created so far, shown as the second counter once all resources are in; set to nbe
	/// after the second pass.
	/// </summary>
	private int progress;
	/// <summary>
	/// Resources read so far (images, models, sounds, music), compared with nbr to switch the
	/// progress display; set to nbr after the first pass.
	/// </summary>
	private int progr;
	public string appdir;
	
	private string tempdir;
	/// <summary>
	/// Expected resource and element totals read from infos.txt in Start, used only for the
	/// progress display and the final log line.
	/// </summary>
	private int nbr, nbe;
	/// <summary>
	/// Passed to Kicker.read during the second pass and then used to cut holes in the playfield
	/// mesh.
	/// </summary>
	private List<Kicker> holes;
	/// <summary>
	/// Surface names passed to Kicker.read; each name ends up with its own holed mesh and collider
	/// after the second pass.
	/// </summary>
	public List<string> sfholes;
	/// <summary>
	/// Becomes true once a loading texture has been produced, so the texture lookup is retried
	/// after each image only until it first succeeds.
	/// </summary>
	private bool imloadok;
	/// <summary>
	/// Keeps the progress panel drawn; cleared near the end of go.
	/// </summary>
	public bool loading = true;
	/// <summary>
	/// Class name of a component added to TABLE once the table is built; when left empty, nothing
	/// is added.
	/// </summary>
	public string m_tableManagerClassName = String.Empty;
	public bool m_fancyTableLights = true;
	
	/// <summary>
	/// infos.txt must hold a line nbr=N and then a line nbe=M, in that order, because each line is
	/// parsed as an int after its prefix is removed; a missing or non-numeric line makes int.Parse
	/// throw before go is started.
	/// </summary>
	private void Start()
	{
		m_window = BxWindowsManager.CreateWindow("Importing", new BxWindow.DrawWindowContent(DrawWindowContent));
		BxWindowsManager.Maximize(m_window);
		BxWindowsManager.AddMessageWindowCallback(new BxWindow.DrawWindowContent(MessageCallback));
		holes=new List<Kicker>();
		sfholes=new List<string>();
		Application.backgroundLoadingPriority=ThreadPriority.High;
		// Both infos.txt and table.txt are read from this folder, one level above the data path,
		// using the system default encoding.
		tempdir=Application.dataPath+"/../tmp/";
		StreamReader sr=new StreamReader(tempdir+"infos.txt",System.Text.Encoding.Default);
		nbr=int.Parse(sr.ReadLine().Replace("nbr=",string.Empty));
		nbe=int.Parse(sr.ReadLine().Replace("nbe=",string.Empty));
		Globals.fancyTableLights = m_fancyTableLights;
		// go hands this FP_Globals to TableData and fills its fields at the end, so an object
		// named TABLE must already exist in the scene.
		fpg = GameObject.Find("TABLE").AddComponent<FP_Globals>();

		// go runs across many frames; Start returns right after scheduling it.
		StartCoroutine("go");
	}

	/// <summary>
	/// Holds the last chunklist header seen, shown as the lower label while resources are still
	/// being read.
	/// </summary>
	protected string debugMsg=string.Empty;

	private static Vector2 scrollPosition;

	private void DrawWindowContent(Rect area)
	{
		// Nothing is drawn until an image chunk has produced the loading texture.
		if(tabledata.loadingtex!=null)
		{
			GUI.DrawTexture(area,tabledata.loadingtex,ScaleMode.ScaleToFit);
		}
	}

	private void MessageCallback(Rect area)
	{
		GUI.skin=Globals.DotSkin;
		if(loading)
		{
			// The same empty box is drawn five times over the area before the labels go on top.
			for(int i=0;i<5;i++)
			{
				GUI.Box(area,string.Empty);
			}
			GUI.Label(new Rect(area.xMin,area.yMin,area.width,50),progr.ToString()+"/"+nbr.ToString()+" Resources");
			// The lower label switches from the last header to element progress once progr equals
			// nbr: with nbr=12, after twelve resources it reads 12/12 Resources and then, say,
			// 3/80 Elements.
			if(progr==nbr)
			{
				GUI.Label(new Rect(area.xMin,area.yMax-100,area.width,50),progress.ToString()+"/"+nbe.ToString()+" Elements");
			}
			else
			{
				GUI.Label(new Rect(area.xMin,area.yMax-100,area.width,50),debugMsg);
			}
		}
	}

	private BxWindow m_window;
	
	private FP_Globals fpg;

	/// <summary>
	/// Surfaces and walls are read in the first pass so that wall heights can be resolved against
	/// them before the second pass. The file is then reopened for the second pass because a
	/// StreamReader only moves forward.
	/// </summary>
	public IEnumerator go()
	{
		reader=new StreamReader(tempdir+"table.txt",System.Text.Encoding.Default);
		progress=0;
		// Created for this import only and destroyed near the end of go, after its fpg link and
		// loading texture have been used.
		tabledata=gameObject.AddComponent<TableData>();
		tabledata.fpg = fpg;
		// Seeded with a non-null value so the loop starts; the loop ends when ReadLine returns
		// null at end of file.
		string tex=" ";
		while(tex!=null)
		{
			tex=reader.ReadLine();
			// Every chunklist header, whatever its kind, becomes the progress message.
			if(tex!=null && tex.Contains("chunklist"))
			{
				debugMsg=tex;
			}

			//Data************************************
			if(tex!=null && tex.Contains("chunklist table_data"))
			{
				// Consumes the table data chunk from the shared reader; the walls list is created
				// here, so the wall branch below relies on table_data coming before any wall
				// element.
				tabledata.read(reader);
				walls=new List<string>();
			}

			//Images**********************************
			if(tex!=null && tex.Contains("chunklist image") && !tex.Contains("chunklist imagelist"))
			{
				// The image test excludes imagelist because "chunklist imagelist" also contains
				// "chunklist image"; image lists are left for the second pass.
				Utils.read_image(reader);
				progr++;
				if(!imloadok)
				{
					// The loading texture is tried again after each image until one call returns
					// non-null; after that it is never replaced.
					tabledata.loadingtex=Utils.set_texture(tabledata.ltex);
					if(tabledata.loadingtex!=null)
					{
						imloadok=true;
					}
				}
				yield return null;
			}

			//Models**********************************
			if(tex!=null && tex.Contains("chunklist pinmodel"))
			{
				Utils.read_model(reader);
				progr+=1;
				yield return null;
			}

			//Sounds**********************************
			if(tex!=null && tex.Contains("chunklist sound"))
			{
				Utils.read_sound(reader);
				progr+=1;
				yield return null;
			}

			//Music***********************************
			if(tex!=null && tex.Contains("chunklist music"))
			{
				// Music chunks use the same reader as sounds and count toward nbr like any other
				// resource.
				Utils.read_sound(reader);
				progr+=1;
				yield return null;
			}

			//Surfaces--------------------------------
			if((tex!=null) && (tex.Contains("chunklist table_element")))
			{
				// The line after a table_element header carries the element's type tag in
				// parentheses; the matching component's read then consumes the rest of the chunk.
				// A chunk whose tag matches neither branch is left for the outer loop to skip line
				// by line.
				tex=reader.ReadLine();
				if(tex.Contains("(0x00000002)"))
				{
					GameObject go=new GameObject();
					Surface s=(Surface)go.AddComponent("Surface");
					s.transform.parent=GameObject.Find("TABLE/Surfaces").transform;
					// The surface is parented before read is called, under TABLE/Surfaces, the
					// path that recurse_wall and the hole pass later search by name.
					s.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-------------------------------------
				//Walls------------------------------
				if(tex.Contains("(0x00000010)"))
				{
					GameObject go=new GameObject();
					Wall w=(Wall)go.AddComponent("Wall");
					w.transform.parent=GameObject.Find("TABLE/Walls").transform;
					// Wall.read also receives the walls list, whose names drive the stacking loop
					// after this pass.
					w.read(reader,walls);
					nbelem+=1;
					progress+=1;
				}
				// One frame is yielded per table_element chunk, including chunks of kinds this
				// pass does not create.
				yield return null;
			}
		}
		// Each listed name is looked up under TABLE/Walls; names with no object or no Wall
		// component are skipped.
		int cptwa=0;
		while(cptwa<walls.Count)
		{
			GameObject go=GameObject.Find("TABLE/Walls/"+walls[cptwa]);
			if(go!=null)
			{
				Wall w=(Wall)go.GetComponent("Wall");
				if(w!=null)
				{
					recurse_wall(w,null);
				}
			}
			cptwa++;
		}
		// Forces the resource counter to complete so the panel switches to element progress even
		// if fewer than nbr resources were read.
		progr=nbr;
		yield return null;
		reader.Close();
		// Second pass from the start of the file; chunks already handled in the first pass match
		// none of the tests below and are skipped line by line.
		reader=new StreamReader(tempdir+"table.txt",System.Text.Encoding.Default);
		tex=" ";
		while(tex!=null)
		{
			tex=reader.ReadLine();
			//Image List--------------------------------
			if(tex!=null && tex.Contains("chunklist imagelist"))
			{
				GameObject go=new GameObject();
				ImageList iml=(ImageList)go.AddComponent("ImageList");
				// The images list is created before read is called.
				iml.images=new List<Texture2D>();
				iml.read(reader);
				yield return null;
			}
			//------------------------------------------
			//Light list--------------------------------
			if(tex!=null && tex.Contains("chunklist lightlist"))
			{
				GameObject go=new GameObject();
				LightList ll=(LightList)go.AddComponent("LightList");
				ll.read(reader);
				yield return null;
			}
			//------------------------------------------
			if((tex!=null) && (tex.Contains("chunklist table_element")))
			{
				// As in the first pass, the tag line is consumed here; a tag matching none of the
				// branches creates nothing and only costs a yield.
				tex=reader.ReadLine();
				//Ornements--------------------------------
				if(tex.Contains("(0x0000000F)"))
				{
					GameObject go=new GameObject();
					// No parent is set here, unlike most kinds; AttachElementsAndRemoveImporters
					// later looks for ornaments under TABLE/Ornaments.
					Ornament o=(Ornament)go.AddComponent("Ornament");
					o.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Pegs-------------------------------------
				if(tex.Contains("(0x00000006)"))
				{
					GameObject go=new GameObject();
					Peg p=(Peg)go.AddComponent("Peg");
					p.transform.parent=GameObject.Find("TABLE/Pegs").transform;
					p.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Bulbs------------------------------------
				if(tex.Contains("(0x0000001D)"))
				{
					GameObject go=new GameObject();
					Bulb b=(Bulb)go.AddComponent("Bulb");
					b.transform.parent=GameObject.Find("TABLE/Bulbs").transform;
					b.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Lamps------------------------------------
				if(tex.Contains("(0x00000003)"))
				{
					GameObject go=new GameObject();
					Lamp lr=(Lamp)go.AddComponent("Lamp");
					// Tags 0x00000003 and 0x00000004 both create a Lamp under TABLE/Lamps and
					// differ only in the round flag, which is set before read is called.
					lr.round=true;
					lr.transform.parent=GameObject.Find("TABLE/Lamps").transform;
					lr.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Lampss-----------------------------------
				if(tex.Contains("(0x00000004)"))
				{
					GameObject go=new GameObject();
					Lamp ls=(Lamp)go.AddComponent("Lamp");
					ls.round=false;
					ls.transform.parent=GameObject.Find("TABLE/Lamps").transform;
					ls.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Decal------------------------------------
				if(tex.Contains("(0x00000012)"))
				{
					GameObject go=new GameObject();
					Decal d=(Decal)go.AddComponent("Decal");
					d.transform.parent=GameObject.Find("TABLE/Decals").transform;
					d.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Wire Guides--------------------
				if(tex.Contains("(0x00000018)"))
				{
					GameObject go=new GameObject();
					Wguide wg=(Wguide)go.AddComponent("Wguide");
					wg.transform.parent=GameObject.Find("TABLE/Wguides").transform;
					wg.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Wire Ramp element------------
				if(tex.Contains("(0x00000035)"))
				{
					GameObject go=new GameObject();
					Wramp wr=(Wramp)go.AddComponent("Wramp");
					wr.transform.parent=GameObject.Find("TABLE/Wramps").transform;
					wr.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//RampModel--------------------
				if(tex.Contains("(0x00000033)"))
				{
					GameObject go=new GameObject();
					RampModel rm=(RampModel)go.AddComponent("RampModel");
					rm.transform.parent=GameObject.Find("TABLE/RampModels").transform;
					rm.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Hole-------------------------------------
				if(tex.Contains("(0x00000013)"))
				{
					GameObject go=new GameObject();
					Kicker h=(Kicker)go.AddComponent("Kicker");
					h.transform.parent=GameObject.Find("TABLE/Kickers").transform;
					// Kicker.read gets the holes and sfholes lists; what it adds there decides
					// where the playfield and the surfaces get holes after this pass.
					h.read(reader,holes,sfholes);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Toys------------------------------------
				if(tex.Contains("(0x00000021)"))
				{
					GameObject go=new GameObject();
					Toy t=(Toy)go.AddComponent("Toy");
					t.transform.parent=GameObject.Find("TABLE/Toys").transform;
					t.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------

				//Rubbers--------------------------------
				if(tex.Contains("(0x0000000D)"))
				{
					GameObject go=new GameObject();
					Rubber rb=(Rubber)go.AddComponent("Rubber");
					rb.transform.parent=GameObject.Find("TABLE/Rubbers").transform;
					rb.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//SRubbers--------------------------------
				if(tex.Contains("(0x0000000E)"))
				{
					GameObject go=new GameObject();
					SRubber srb=(SRubber)go.AddComponent("SRubber");
					srb.transform.parent=GameObject.Find("TABLE/SRubbers").transform;
					srb.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
                //Model Rubber-----------------------------
                if (tex.Contains("(0x00000015)"))
                {
                    GameObject go = new GameObject();
                    ModelRubber mrb = (ModelRubber)go.AddComponent("ModelRubber");
                    mrb.transform.parent = GameObject.Find("TABLE/ModelRubbers").transform;
                    mrb.read(reader);
                    nbelem += 1;
                    progress += 1;
                }
                //-----------------------------------------
                //Triggers---------------------------------
                if (tex.Contains("(0x00000016)"))
				{
					GameObject go=new GameObject();
					Trigger tr=(Trigger)go.AddComponent("Trigger");
					tr.transform.parent=GameObject.Find("TABLE/Triggers").transform;
					tr.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Optos------------------------------------
				if(tex.Contains("(0x0000003D)"))
				{
					GameObject go=new GameObject();
					TriggerOpto tro=(TriggerOpto)go.AddComponent("TriggerOpto");
					tro.transform.parent=GameObject.Find("TABLE/TriggerOptos").transform;
					tro.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Diverters--------------------------------
				if(tex.Contains("(0x0000002B)"))
				{
					GameObject go=new GameObject();
					Diverter di=(Diverter)go.AddComponent("Diverter");
					di.transform.parent=GameObject.Find("TABLE/Diverters").transform;
					di.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Gates------------------------------------
				if(tex.Contains("(0x0000001E)"))
				{
					GameObject go=new GameObject();
					Gate ga=(Gate)go.AddComponent("Gate");
					ga.transform.parent=GameObject.Find("TABLE/Gates").transform;
					ga.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//DropTargets-------------------------------
				if(tex.Contains("(0x0000000B)"))
				{
					GameObject go=new GameObject();
					DropTarget dt=(DropTarget)go.AddComponent("DropTarget");
					dt.transform.parent=GameObject.Find("TABLE/DropTargets").transform;
					dt.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//LeafTargets------------------------------
				if(tex.Contains("(0x0000000A)"))
				{
					GameObject go=new GameObject();
					LeafTarget lt=(LeafTarget)go.AddComponent("LeafTarget");
					lt.transform.parent=GameObject.Find("TABLE/LeafTargets").transform;
					lt.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Flippers---------------------------------
				if(tex.Contains("(0x00000007)"))
				{
					GameObject go=new GameObject();
					Flipper fl=(Flipper)go.AddComponent("Flipper");
					fl.transform.parent=GameObject.Find("TABLE/Flippers").transform;
					fl.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Plungers---------------------------------
				if(tex.Contains("(0x0000000C)"))
				{
					GameObject go=new GameObject();
					Plunger pl=(Plunger)go.AddComponent("Plunger");
					pl.transform.parent=GameObject.Find("TABLE/Plungers").transform;
					pl.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//AutoPlungers---------------------------------
				if(tex.Contains("(0x0000002E)"))
				{
					GameObject go=new GameObject();
					AutoPlunger apl=(AutoPlunger)go.AddComponent("AutoPlunger");
					// AutoPlungers share TABLE/Plungers with plain plungers, and
					// AttachElementsAndRemoveImporters handles both from that group.
					apl.transform.parent=GameObject.Find("TABLE/Plungers").transform;
					apl.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Flashers---------------------------------
				if(tex.Contains("(0x00000017)"))
				{
					GameObject go=new GameObject();
					Flasher f=(Flasher)go.AddComponent("Flasher");
					f.transform.parent=GameObject.Find("TABLE/Flashers").transform;
					f.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Lane Guides---------------------------------
				if(tex.Contains("(0x00000014)"))
				{
					GameObject go=new GameObject();
					LaneGuide lg=(LaneGuide)go.AddComponent("LaneGuide");
					lg.transform.parent=GameObject.Find("TABLE/LaneGuides").transform;
					lg.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Popups---------------------------------
				if(tex.Contains("(0x00000032)"))
				{
					GameObject go=new GameObject();
					Popup p=(Popup)go.AddComponent("Popup");
					p.transform.parent=GameObject.Find("TABLE/Popups").transform;
					p.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------

				//Overlay-------------------------------
				if(tex.Contains("(0x0000001B)"))
				{
					GameObject go=new GameObject();
					// Like ornaments, overlays get no parent here; they are later looked up under
					// TABLE/Overlays.
					Overlay d=(Overlay)go.AddComponent("Overlay");
					d.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Bumpers-------------------------------
				if(tex.Contains("(0x00000008)"))
				{
					GameObject go=new GameObject();
					Bumper b=(Bumper)go.AddComponent("Bumper");
					b.transform.parent=GameObject.Find("TABLE/Bumpers").transform;
					b.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Ramps---------------------------------
				if(tex.Contains("(0x00000037)"))
				{
					GameObject go=new GameObject();
					Ramp ra=(Ramp)go.AddComponent("Ramp");
					ra.transform.parent=GameObject.Find("TABLE/Ramps").transform;
					ra.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Spinners---------------------------------
				if(tex.Contains("(0x0000001F)"))
				{
					GameObject go=new GameObject();
					Spinner spi=(Spinner)go.AddComponent("Spinner");
					spi.transform.parent=GameObject.Find("TABLE/Spinners").transform;
					spi.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Spindisks--------------------------------
				if(tex.Contains("(0x00000038)"))
				{
					GameObject go=new GameObject();
					SpinDisk spd=(SpinDisk)go.AddComponent("SpinDisk");
					spd.transform.parent=GameObject.Find("TABLE/SpinDisks").transform;
					spd.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//VariTargets--------------------------------
				if(tex.Contains("(0x0000003E)"))
				{
					GameObject go=new GameObject();
					VariTarget vt=(VariTarget)go.AddComponent("VariTarget");
					vt.transform.parent=GameObject.Find("TABLE/VariTargets").transform;
					vt.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//LightSequencer--------------------------------
				if(tex.Contains("(0x00000022)"))
				{
					GameObject go=new GameObject();
					LightSequencer ls=(LightSequencer)go.AddComponent("LightSequencer");
					ls.transform.parent=GameObject.Find("TABLE/LightSequencers").transform;
					ls.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//TimerImp--------------------------------
				if(tex.Contains("(0x00000011)"))
				{
					GameObject go=new GameObject();
					TimerImp t=(TimerImp)go.AddComponent("TimerImp");
					t.transform.parent=GameObject.Find("TABLE/Timers").transform;
					t.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//EMreels--------------------------------
				if(tex.Contains("(0x00000019)"))
				{
					GameObject go=new GameObject();
					EMreel em=(EMreel)go.AddComponent("EMreel");
					em.transform.parent=GameObject.Find("TABLE/EMreels").transform;
					em.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//Segments--------------------------------
				if(tex.Contains("(0x00000025)"))
				{
					GameObject go=new GameObject();
					Segment s=(Segment)go.AddComponent("Segment");
					s.transform.parent=GameObject.Find("TABLE/Segments").transform;
					s.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//STAs--------------------------------
				if(tex.Contains("(0x0000002C)"))
				{
					GameObject go=new GameObject();
					STA sta=(STA)go.AddComponent("STA");
					sta.transform.parent=GameObject.Find("TABLE/STAs").transform;
					sta.read(reader);
					nbelem+=1;
					progress+=1;
				}
				//-----------------------------------------
				//EMkicker--------------------------------
				if(tex.Contains("(0x0000003A)"))
				{
					GameObject go=new GameObject();
					EMkicker emk=(EMkicker)go.AddComponent("EMkicker");
					emk.transform.parent=GameObject.Find("TABLE/EMkickers").transform;
					emk.read(reader);
					nbelem+=1;
					progress+=1;
				}
				yield return null;
			}
		}
		// Forces the element counter to complete; nbelem may differ from nbe, and the difference
		// only shows in the log.
		progress=nbe;
		yield return null;
		
		//-------------------------------------------
		//phpf (Playfield) ---------------------------------------
		GameObject phpf=GameObject.Find("TABLE/Phpf");
		MeshFilter mef;
		// TABLE/Phpf must exist with a MeshFilter. Its mesh is replaced by a rectangle from (0,0)
		// to (table_width, table_height) with the kicker holes cut out; for a 20 by 40 table the
		// corners run (0,0), (20,0), (20,40), (0,40).
		mef=(MeshFilter)phpf.GetComponent("MeshFilter");
		Vector2[] pfv=new Vector2[4];
		pfv[0].x=0.0f;
		pfv[0].y=0.0f;
		pfv[1].x=Globals.table_width;
		pfv[1].y=0.0f;
		pfv[2].x=Globals.table_width;
		pfv[2].y=Globals.table_height;
		pfv[3].x=0.0f;
		pfv[3].y=Globals.table_height;
		mef.mesh=Utils.CutHolesInShape(pfv,holes);
		MeshCollider mcl=phpf.AddComponent <MeshCollider>();
		// Each collider gets its own instantiated copy of the Metal physic material loaded from
		// Resources.
		mcl.material = (PhysicMaterial)Instantiate(Resources.Load("PhysicMaterials/Metal") as PhysicMaterial);
		mcl.smoothSphereCollisions=true;
		
		//-------------------------------------------

		//Surfaces physic Visual shapes-----------
		int cph=0;
		// Each surface named in sfholes gets its outline rebuilt with its own holes on its sfph
		// object, plus a collider set up like the playfield's; every name must resolve to an
		// object under TABLE/Surfaces that has a Surface component.
		while(cph < sfholes.Count)
		{
			GameObject sf=GameObject.Find("TABLE/Surfaces/"+sfholes[cph]);
			Surface tmpsf=(Surface)sf.GetComponent("Surface");
			mef=tmpsf.sfph.AddComponent <MeshFilter>();
			mef.mesh=Utils.CutHolesInShape(tmpsf.listpts.ToArray(),tmpsf.holes);
			mcl=tmpsf.sfph.AddComponent <MeshCollider>();
			mcl.smoothSphereCollisions=true;
			mcl.material = (PhysicMaterial)Instantiate(Resources.Load("PhysicMaterials/Metal") as PhysicMaterial);
			cph++;
		}
		// ---------------------------------------

		tabledata.set_texture();
		tabledata.set_cabinet_texture();
		tabledata.set_trans_texture();
		
		Utils.U3DP_Debug(Utils.DebugType.Log,nbelem.ToString()+" elements sur "+nbe.ToString(),10);
		// Only these six groups are turned, by -90 degrees about x and 180 about y, and each group
		// turns as a whole.
		GameObject.Find("TABLE/Surfaces").transform.Rotate(new Vector3(-90.0f,180,0));
		GameObject.Find("TABLE/Walls").transform.Rotate(new Vector3(-90.0f,180,0));
		GameObject.Find("TABLE/Lamps").transform.Rotate(new Vector3(-90.0f,180,0));
		GameObject.Find("TABLE/Wguides").transform.Rotate(new Vector3(-90.0f,180,0));
		GameObject.Find("TABLE/Rubbers").transform.Rotate(new Vector3(-90.0f,180,0));
		GameObject.Find("TABLE/SRubbers").transform.Rotate(new Vector3(-90.0f,180,0));
		
		// Destroy takes effect at the end of the frame, so MODELS and SHAPES still exist when
		// GC.Collect runs.
		UnityEngine.GameObject.Destroy(UnityEngine.GameObject.Find("MODELS"));
		UnityEngine.GameObject.Destroy(UnityEngine.GameObject.Find("SHAPES"));
		GC.Collect();
		AttachElementsAndRemoveImporters();

		//Cabinet--------------------------------
		Utils.U3DP_Debug(Utils.DebugType.Log,"cab texture:"+Globals.cabinet_tex,10);
		// position_points runs before TABLE is tilted by Globals.slope, and set_cab_points and the
		// build calls run after the tilt.
		cabinet=GameObject.Find("Cabinet").AddComponent<Cabinet>();
		cabinet.Init();
		cabinet.position_points();
		//------------------------------------
		GameObject.Find("TABLE").transform.Rotate(new Vector3(Globals.slope,0,0));
		cabinet.set_cab_points();
		cabinet.create_cab();
		cabinet.create_trans_woods();

		// The cabinet is turned 270 degrees about y, its child a is moved under it, and the whole
		// cabinet becomes a child of TABLE; this makes the paths TABLE/Cabinet/a and
		// TABLE/Cabinet/a/b used below resolvable.
		cabinet.gameObject.transform.Rotate(new Vector3(0,270,0));
		cabinet.a.transform.parent=cabinet.gameObject.transform;
		cabinet.gameObject.transform.parent=GameObject.Find("TABLE").transform;
		// The first rotation turns the translite back by the table slope and the second turns it
		// 90 degrees about x. The x position centres table_width inside twidth and is offset by
		// -twidth: with twidth 30 and table_width 20 it is -30 + 5 = -25, y sits two wood sizes
		// above rgh, and z is one wood size.
		Globals.translite.transform.Rotate(new Vector3(-Globals.slope,0,0));
		Globals.translite.transform.Rotate(new Vector3(90,0,0));
		Globals.translite.transform.position=new Vector3(-Globals.twidth+(Globals.twidth-Globals.table_width)/2 ,(float)(Globals.rgh+Globals.tr_wood_size*2),(float)Globals.tr_wood_size);
		//repoint rear_inside to y==0
		cabinet.rear_inside.transform.position=new Vector3(cabinet.rear_inside.transform.position.x,0.0f,0.0f);
		//Adding VirtualWindow object
		GameObject virtualWindow = new GameObject("VirtualWindow");
		// The four calib points are anchor a, a shifted by -table_width along x, anchor b shifted
		// the same way, and b itself, in that order.
		virtualWindow.transform.parent = GameObject.Find("Cabinet").transform;
		{
			GameObject[] vwPoint = new GameObject[4];
			{
				for (int i = 0; i < 4; i++)
				{
					vwPoint[i] = new GameObject("calib" + i);
					vwPoint[i].transform.parent = virtualWindow.transform;
				}
			}
			
			Vector3 v_cab = GameObject.Find("TABLE/Cabinet/a").transform.position;
			Vector3 v_table = GameObject.Find("TABLE/Cabinet/a/b").transform.position;
			Vector3 translation = new Vector3(Globals.table_width, 0f, 0f);
			vwPoint[0].transform.position = v_cab;
			vwPoint[1].transform.position = v_cab - translation;
			vwPoint[2].transform.position = v_table - translation;
			vwPoint[3].transform.position = v_table;
		}
		//Adding VirtualWindow object for translite
		GameObject trlVirtualWindow = new GameObject("VirtualWindow");
		GameObject translite = GameObject.Find("TRANSLITE");
		trlVirtualWindow.transform.parent = translite.transform;
		{
			GameObject[] vwPoint = new GameObject[4];
			{
				for (int i = 0; i < 4; i++)
				{
					vwPoint[i] = new GameObject("calib" + i);
					vwPoint[i].transform.parent = trlVirtualWindow.transform;
				}
			}
			
			MeshFilter mf = translite.GetComponent<MeshFilter>();
			Mesh m = mf.mesh;
			// The translite VirtualWindow needs a four-vertex mesh; any other count only logs an
			// error, and the four calib points then stay at the world origin where they were
			// created.
			if (m.vertexCount != 4)
			{
				Utils.U3DP_Debug(Utils.DebugType.Error, "Translite mesh dos have " + m.vertexCount + " vertices instead of 4!", 1);
			}
			else
			{
				for (int i = 0; i < 4; ++i)
				{
					// Point i takes vertex (i+2) mod 4, so points 0 to 3 use vertices 2, 3, 0, 1,
					// each converted to world space through the translite transform.
					vwPoint[i].transform.position = translite.transform.TransformPoint(m.vertices[(i+2) % 4]);
				}
			}
		}

		//Add the user machine script
		if (!m_tableManagerClassName.Equals(String.Empty))
		{
			// The table manager is added by class name only after TABLE is fully built, tilted and
			// calibrated.
			GameObject.Find("TABLE").AddComponent(m_tableManagerClassName);
		}

		// Clearing loading stops the progress panel from drawing; Globals is told loading is
		// finished before the material dump and before FP_Globals receives its values.
		loading=false;
		Globals.TableLoadingfinished();

		//Save materials xml
		MaterialsManager mm = GameObject.Find("TABLE").AddComponent<MaterialsManager>();
		mm.Save("materials.xml");
		DestroyImmediate(mm);

		gameObject.AddComponent<AddScript>();

		fpg.TableWidth = Globals.table_width;
		fpg.TableHeight = Globals.table_height;
		fpg.FlipperLine = Globals.flipper_line;
		fpg.LoadingTexture = tabledata.loadingtex;
        // The Cible helper goes half the table width to negative x and three quarters down the
        // height: for a 20 by 40 table its local position is (-10, 0, 30).
        float trans_x = (-fpg.TableWidth / 2.0F);
        
		float trans_z = (fpg.TableHeight*3)/4.0F;
		//Help to move the cible 
		GameObject.Find("TABLE/HELPERS/Cible").transform.localPosition = new Vector3(trans_x, 0, trans_z);

		// Teardown removes TableData, hides the window, drops the message callback and finally
		// removes this component.
		Destroy(tabledata);

		if(m_window != null)
		{
			m_window.Hide();
		}
		BxWindowsManager.DeleteMessageWindowCallback(new BxWindow.DrawWindowContent(MessageCallback));
		Destroy(this);
	}

	public Camera cam;
	
	/// <summary>
	/// Raises a wall along its local z by the top heights of what it stands on. The first call
	/// looks up mywall.surface; when that name is another wall rather than a surface, the wall is
	/// raised by that wall's topheight and the call repeats with precwall set, so the next lookup
	/// uses precwall.surface. The walk ends at the first surface found or at a name matching
	/// nothing: wall A on wall B (topheight 2) on surface S (topheight 5) moves up 2 and then 5, 7
	/// in total.
	/// </summary>
	public void recurse_wall(Wall mywall,Wall precwall)
	{
		// Walls with an empty surface name stay where they are; this test checks mywall even in
		// recursive calls.
		if(mywall.surface!=string.Empty)
		{
			GameObject go=null;
			if(precwall==null)
			{
				go=GameObject.Find("TABLE/Surfaces/"+mywall.surface);
			}
			else
			{
				go=GameObject.Find("TABLE/Surfaces/"+precwall.surface);
			}
			
			// A surface match ends the walk; a wall of that name is tried only when no surface has
			// it.
			if(go!=null)
			{
				Surface s=(Surface)go.GetComponent("Surface");
				if(s!=null)
				{
					mywall.gameObject.transform.Translate(0,0,s.topheight);
				}
			}
			else
			{
				if(precwall==null)
				{
					go=GameObject.Find("TABLE/Walls/"+mywall.surface);
				}
				else
				{
					go=GameObject.Find("TABLE/Walls/"+precwall.surface);
				}
				if(go!=null)
				{
					Wall w=(Wall)go.GetComponent("Wall");
					if(w!=null)
					{
						mywall.gameObject.transform.Translate(0,0,w.topheight);
						recurse_wall(mywall,w);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// For each element kind, passes the element's surface name, its object and a kind label to
	/// Utils.attach_to, removes the importer component and then destroys the group object; Surface
	/// and Wall only lose their components, and their groups stay. Every group looked up here must
	/// exist, because each Find result is used without a null check.
	/// </summary>
	private void AttachElementsAndRemoveImporters()
	{
		Surface[] ssurf=GameObject.Find("TABLE/Surfaces").GetComponentsInChildren<Surface>();
		foreach(Surface ss in ssurf)
		{
			// Destroy on a component is deferred to the end of the frame, and the arrays are
			// snapshots, so the removals do not disturb these loops.
			Destroy(ss);
		}
		
		Wall[] swalls=GameObject.Find("TABLE/Walls").GetComponentsInChildren<Wall>();
		foreach(Wall ww in swalls)
		{
			Destroy(ww);
		}
		
		//Ornaments
		Ornament[] sornames=GameObject.Find("TABLE/Ornaments").GetComponentsInChildren<Ornament>();
		foreach(Ornament ws in sornames)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Ornament");
			Destroy(ws);
		}
		// Destroying a group also destroys whatever is still parented under it when the frame
		// ends.
		Destroy(GameObject.Find("TABLE/Ornaments"));
		//Pegs
		Peg[] spegs=GameObject.Find("TABLE/Pegs").GetComponentsInChildren<Peg>();
		foreach(Peg ws in spegs)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Peg");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Pegs"));
		//Bulbs
		Bulb[] sbulbs=GameObject.Find("TABLE/Bulbs").GetComponentsInChildren<Bulb>();
		foreach(Bulb ws in sbulbs)
		{
			// Kinds that can appear on the translite also pass onTranslite; their copies under
			// TABLE/TRANSLITE only lose the component, and those groups are kept.
			Utils.attach_to(ws.surface,ws.gameObject,"Bulb",ws.onTranslite);
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Bulbs"));
		//Translite Bulbs
		sbulbs=GameObject.Find("TABLE/TRANSLITE/Bulbs").GetComponentsInChildren<Bulb>();
		foreach(Bulb ws in sbulbs)
		{
			Destroy(ws);
		}
		//Flasher
		Flasher[] sflasher=GameObject.Find("TABLE/Flashers").GetComponentsInChildren<Flasher>();
		foreach(Flasher ws in sflasher)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Flasher");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Flashers"));
		
		//Lamps
		Lamp[] slamps=GameObject.Find("TABLE/Lamps").GetComponentsInChildren<Lamp>();
		foreach(Lamp ws in slamps)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Lamp");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Lamps"));
		//Translite Lamps
		slamps=GameObject.Find("TABLE/TRANSLITE/Lamps").GetComponentsInChildren<Lamp>();
		foreach(Lamp ws in slamps)
		{
			Destroy(ws);
		}
		
		//Wire guides
		Wguide[] swguides=GameObject.Find("TABLE/Wguides").GetComponentsInChildren<Wguide>();
		foreach(Wguide ws in swguides)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Wguide");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Wguides"));
		
		//Bumpers
		Bumper[] sbumpers=GameObject.Find("TABLE/Bumpers").GetComponentsInChildren<Bumper>();
		foreach(Bumper ws in sbumpers)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Bumper");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Bumpers"));
		
		//Decals
		Decal[] sdecals=GameObject.Find("TABLE/Decals").GetComponentsInChildren<Decal>();
		foreach(Decal ws in sdecals)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Decal");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Decals"));
		
		//Overlays
		Overlay[] soverlays=GameObject.Find("TABLE/Overlays").GetComponentsInChildren<Overlay>();
		foreach(Overlay ws in soverlays)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Overlay",ws.onTranslite);
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Overlays"));
		soverlays=GameObject.Find("TABLE/TRANSLITE/Overlays").GetComponentsInChildren<Overlay>();
		foreach(Overlay ws in soverlays)
		{
			
			Destroy(ws);
		}
		
		//Ramps
		Ramp[] sramps=GameObject.Find("TABLE/Ramps").GetComponentsInChildren<Ramp>();
		foreach(Ramp ws in sramps)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Ramp");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Ramps"));
		
		//Wramps
		Wramp[] swramps=GameObject.Find("TABLE/Wramps").GetComponentsInChildren<Wramp>();
		foreach(Wramp ws in swramps)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Wramp");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Wramps"));

		//RampModels
		RampModel[] srmodels=GameObject.Find("TABLE/RampModels").GetComponentsInChildren<RampModel>();
		foreach(RampModel ws in srmodels)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"RampModel");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/RampModels"));

		//AutoPlungers
		AutoPlunger[] saplungers=GameObject.Find("TABLE/Plungers").GetComponentsInChildren<AutoPlunger>();
		// AutoPlungers are handled first because both kinds live under TABLE/Plungers, which is
		// destroyed only after the plain plunger loop.
		foreach(AutoPlunger ws in saplungers)
		{	
			Utils.attach_to(ws.surface,ws.gameObject,"AutoPlunger");
			Destroy(ws);
		}

		//Plungers
		Plunger[] splungers=GameObject.Find("TABLE/Plungers").GetComponentsInChildren<Plunger>();
		foreach(Plunger ws in splungers)
		{	
			Utils.attach_to(ws.surface,ws.gameObject,"Plunger");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Plungers"));

		//Flippers
		Flipper[] sflippers=GameObject.Find("TABLE/Flippers").GetComponentsInChildren<Flipper>();
		foreach(Flipper ws in sflippers)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Flipper");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Flippers"));

		//Kickers
		Kicker[] skickers=GameObject.Find("TABLE/Kickers").GetComponentsInChildren<Kicker>();
		foreach(Kicker ws in skickers)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Kicker");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Kickers"));
		
		//Triggers
		Trigger[] striggers=GameObject.Find("TABLE/Triggers").GetComponentsInChildren<Trigger>();
		foreach(Trigger ws in striggers)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Trigger");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Triggers"));
		
		//Opto Triggers
		TriggerOpto[] sotriggers=GameObject.Find("TABLE/TriggerOptos").GetComponentsInChildren<TriggerOpto>();
		foreach(TriggerOpto ws in sotriggers)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"TriggerOpto");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/TriggerOptos"));
		
		//Leaftargets
		LeafTarget[] sltargets=GameObject.Find("TABLE/LeafTargets").GetComponentsInChildren<LeafTarget>();
		foreach(LeafTarget ws in sltargets)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"LeafTarget");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/LeafTargets"));
		
		//Gates
		Gate[] sgates=GameObject.Find("TABLE/Gates").GetComponentsInChildren<Gate>();
		foreach(Gate ws in sgates)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Gate");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Gates"));
		
		//Toys
		Toy[] stoys=GameObject.Find("TABLE/Toys").GetComponentsInChildren<Toy>();
		foreach(Toy ws in stoys)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Toy");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Toys"));
		
		//LaneGuides
		LaneGuide[] slaneguides=GameObject.Find("TABLE/LaneGuides").GetComponentsInChildren<LaneGuide>();
		foreach(LaneGuide ws in slaneguides)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"LaneGuide");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/LaneGuides"));
		
		//DropTargets
		DropTarget[] sdtargets=GameObject.Find("TABLE/DropTargets").GetComponentsInChildren<DropTarget>();
		foreach(DropTarget ws in sdtargets)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"DropTarget");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/DropTargets"));
		
		//Popups
		Popup[] spopups=GameObject.Find("TABLE/Popups").GetComponentsInChildren<Popup>();
		foreach(Popup ws in spopups)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Popup");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Popups"));
		
		//Diverters
		Diverter[] sdiverters=GameObject.Find("TABLE/Diverters").GetComponentsInChildren<Diverter>();
		foreach(Diverter ws in sdiverters)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Diverter");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Diverters"));
		
		//EMkickers
		EMkicker[] semkickers=GameObject.Find("TABLE/EMkickers").GetComponentsInChildren<EMkicker>();
		foreach(EMkicker ws in semkickers)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Emkicker");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/EMkickers"));
		
		//Rubbers
		Rubber[] srubbers=GameObject.Find("TABLE/Rubbers").GetComponentsInChildren<Rubber>();
		foreach(Rubber ws in srubbers)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Rubber");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Rubbers"));
		
		//SRubbers
		SRubber[] ssrubbers=GameObject.Find("TABLE/SRubbers").GetComponentsInChildren<SRubber>();
		foreach(SRubber ws in ssrubbers)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"SRubber");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/SRubbers"));

        //Model Rubbers
        ModelRubber[] modelrubbers = GameObject.Find("TABLE/ModelRubbers").GetComponentsInChildren<ModelRubber>();
        foreach (ModelRubber ws in modelrubbers)
        {
            Utils.attach_to(ws.surface, ws.gameObject, "ModelRubber");
            Destroy(ws);
        }
        Destroy(GameObject.Find("TABLE/ModelRubbers"));

        //Spinners
        Spinner[] sspinners=GameObject.Find("TABLE/Spinners").GetComponentsInChildren<Spinner>();
		foreach(Spinner ws in sspinners)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Spinner");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Spinners"));

		//Magnets
		//Pseudo lamps
		Lamp[] smagnets=GameObject.Find("TABLE/Magnets").GetComponentsInChildren<Lamp>();
		foreach(Lamp ws in smagnets)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Magnet");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Magnets"));
		
		//Spindisks
		SpinDisk[] ssdisks=GameObject.Find("TABLE/SpinDisks").GetComponentsInChildren<SpinDisk>();
		foreach(SpinDisk ws in ssdisks)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"SpinDisk");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/SpinDisks"));
		
		//VariTargets
		VariTarget[] svtargets=GameObject.Find("TABLE/VariTargets").GetComponentsInChildren<VariTarget>();
		foreach(VariTarget ws in svtargets)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"VariTarget");
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/VariTargets"));
		
		//LightSequencers
		LightSequencer[] slseqs=GameObject.Find("TABLE/LightSequencers").GetComponentsInChildren<LightSequencer>();
		foreach(LightSequencer ws in slseqs)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"LightSequencer",ws.onTranslite);
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/LightSequencers"));
		//Remove Translite Lightsequencers
		slseqs=GameObject.Find("TABLE/TRANSLITE/LightSequencers").GetComponentsInChildren<LightSequencer>();
		foreach(LightSequencer ws in slseqs)
		{
			
			Destroy(ws);
		}
		
		//TimerImps
		TimerImp[] sticks=GameObject.Find("TABLE/Timers").GetComponentsInChildren<TimerImp>();
		foreach(TimerImp ws in sticks)
		{
			// TimerImp elements are attached under the label Timer.
			Utils.attach_to(ws.surface,ws.gameObject,"Timer",ws.onTranslite);
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Timers"));
		//Remove Translite Timers
		sticks=GameObject.Find("TABLE/TRANSLITE/Timers").GetComponentsInChildren<TimerImp>();
		foreach(TimerImp ws in sticks)
		{
			
			Destroy(ws);
		}
		
		//EMreels
		EMreel[] semreels=GameObject.Find("TABLE/EMreels").GetComponentsInChildren<EMreel>();
		foreach(EMreel ws in semreels)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"EMreel",ws.onTranslite);
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/EMreels"));

		//Remove Translite EMreels
		semreels=GameObject.Find("TABLE/TRANSLITE/EMreels").GetComponentsInChildren<EMreel>();
		foreach(EMreel ws in semreels)
		{
			
			Destroy(ws);
		}
		
		//Segments
		Segment[] ssegments=GameObject.Find("TABLE/Segments").GetComponentsInChildren<Segment>();
		foreach(Segment ws in ssegments)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"Segment",ws.onTranslite);
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/Segments"));
		//Remove Translite Segments
		ssegments=GameObject.Find("TABLE/TRANSLITE/Segments").GetComponentsInChildren<Segment>();
		foreach(Segment ws in ssegments)
		{
			
			Destroy(ws);
		}
		
		//STAs
		STA[] sstas=GameObject.Find("TABLE/STAs").GetComponentsInChildren<STA>();
		foreach(STA ws in sstas)
		{
			Utils.attach_to(ws.surface,ws.gameObject,"STA",ws.onTranslite);
			Destroy(ws);
		}
		Destroy(GameObject.Find("TABLE/STAs"));
		//Remove Translite STAs
		sstas=GameObject.Find("TABLE/TRANSLITE/STAs").GetComponentsInChildren<STA>();
		foreach(STA ws in sstas)
		{
			
			Destroy(ws);
		}

		//Destroy FPM_Special_Value
		FPM_Special_Value[] special_value_components = GameObject.Find("TABLE").GetComponentsInChildren<FPM_Special_Value>();
		// FPM_Special_Value components anywhere under TABLE are removed as well.
		foreach(FPM_Special_Value special in special_value_components)
		{
			Destroy(special);
		}

		// CabCalib is removed from WindowsManager only if present, but an object named
		// WindowsManager must exist for either call.
		if(GameObject.Find("WindowsManager").GetComponent<CabCalib>()!=null)
		{
			Destroy(GameObject.Find("WindowsManager").GetComponent<CabCalib>());
		}

	}
}
