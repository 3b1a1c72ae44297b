/*
 * A debug window, docked right and hidden at start, that edits the PhysicMaterial of a selected
 * collider and the shared ball material. Every edit is sent to the ColliderPhysicsManager on the
 * TABLE object, so the save button can write it out. The nested undo token snapshots a material
 * and can merge runs of edits into one undo step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ColliderPhysicsEditor : MonoBehaviour {

	public BxWindow m_window;
	private Vector2 sv = Vector2.zero;
	public Collider m_collider = null;

	private string m_lastModifiedField = string.Empty;

	private ColliderPhysicsManager m_man;

	/// <summary>
	/// True only while the ball section is being drawn, so ColliderPhysicsParameterChanged knows
	/// which material an edit came from.
	/// </summary>
	private bool ballMod = false;
	private bool m_lastModifiedBall = false;

	void Start () 
	{
		// Requires an object named TABLE with a ColliderPhysicsManager, or the next uses of m_man
		// fail.
		m_man = GameObject.Find("TABLE").GetComponent<ColliderPhysicsManager>();
		m_window = BxWindowsManager.CreateWindow("Collider Physics Editor",DrawContentsCB);
		BxWindowsManager.DockRight(m_window,350);
		m_window.Hide();
	}

	void DrawPhysicMaterialOptions(PhysicMaterial mat,string title)
	{
		GUILayout.BeginVertical(GUI.skin.FindStyle("Box"));
		
		GUILayout.Box(title);

		// Bouciness
		GUILayout.BeginHorizontal();
		GUILayout.Label("Bouciness",GUILayout.Width(160));
		float b = GUILayout.HorizontalSlider(mat.bounciness,0,1,GUILayout.ExpandWidth(true));
		// The 0.001 threshold keeps a slider that returns nearly the same value from being
		// reported as a change every frame.
		if(Mathf.Abs(b - mat.bounciness) > 0.001f)
		{
			mat.bounciness = b;
			ColliderPhysicsParameterChanged("Bouciness",b);
		}

		mat.bounciness = b;
		GUILayout.EndHorizontal();

		// Combine
		GUILayout.BeginHorizontal();
		GUILayout.Label("Bounciness Combine",GUILayout.Width(160));
		// The combo box works on enum names, so the current value is passed as text and the chosen
		// name is parsed back to the enum.
		PhysicMaterialCombine mc = (PhysicMaterialCombine)Enum.Parse(typeof(PhysicMaterialCombine),Utils.ComboBox(Enum.GetNames(typeof(PhysicMaterialCombine)),""+mat.bounceCombine));
		if(mc != mat.bounceCombine)
		{
			mat.bounceCombine = mc;
			ColliderPhysicsParameterChanged("Bounciness Combine",mc);
		}

		mat.bounceCombine = mc;
		GUILayout.EndHorizontal();

		// dynamics friction
		GUILayout.BeginHorizontal();
		GUILayout.Label("Dynamic Friction",GUILayout.Width(160));
		float v = GUILayout.HorizontalSlider(mat.dynamicFriction,0,1,GUILayout.ExpandWidth(true));
		if(Mathf.Abs(v - mat.dynamicFriction) > 0.001f)
		{
			mat.dynamicFriction = v;
			ColliderPhysicsParameterChanged("Dynamic Friction",v);
		}

		mat.dynamicFriction = v;
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Static Friction",GUILayout.Width(160));
		// Static friction has a range of 0–20, while the other sliders run from 0 to 1.
		v = GUILayout.HorizontalSlider(mat.staticFriction,0,20,GUILayout.ExpandWidth(true));
		if(Mathf.Abs(v - mat.staticFriction) > 0.001f)
		{
			mat.staticFriction = v;
			ColliderPhysicsParameterChanged("Static Friction",v);
		}

		mat.staticFriction = v;
		GUILayout.EndHorizontal();

		// fric combine
		GUILayout.BeginHorizontal();
		GUILayout.Label("Friction Combine",GUILayout.Width(160));
		mc = (PhysicMaterialCombine)Enum.Parse(typeof(PhysicMaterialCombine),Utils.ComboBox(Enum.GetNames(typeof(PhysicMaterialCombine)),""+mat.frictionCombine));
		if(mc != mat.frictionCombine)
		{
			mat.frictionCombine = mc;
			ColliderPhysicsParameterChanged("Friction Combine",mc);
		}
		mat.frictionCombine = mc;
		GUILayout.EndHorizontal();
		
		
		GUILayout.EndVertical();
	}

	// BxWindowsManager callback
	void DrawContentsCB(Rect area)
	{
		// The count in the title is the number of materials the manager currently holds as
		// modified.
		m_window.m_title = "Collider Physics Editor (" + m_man.m_modifiedMats.Count + ")";
		GUILayout.BeginArea(area);
		GUILayout.BeginVertical();

		if(GUILayout.Button("Save Collider Physics"))
			m_man.SaveModified();

		if(m_collider != null && m_collider.material != null)
			DrawPhysicMaterialOptions(m_collider.material,m_collider.material.name);

		if(BxBall.g_ballPhysicMaterial != null)
		{
			// The flag is cleared right after the ball section, so later edits are routed to the
			// collider again.
			ballMod = true;
			DrawPhysicMaterialOptions(BxBall.g_ballPhysicMaterial,"Ball Physics (" + BxBall.g_ballPhysicMaterial.name + ")");
			ballMod = false;
		}

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	public void ColliderPhysicsParameterChanged(string field,object v)
	{
		if(ballMod)
		{
			BallModifiedCallBack();
		}
		else
		{
			ColliderModifiedCallBack(m_collider);
			// This call and ColliderModifiedCallBack both store a fresh copy of the same material
			// under the collider's path.
			m_man.SetModifiedmat(m_collider.gameObject,m_collider.material);
		}

		m_lastModifiedField = field;
		m_lastModifiedBall = ballMod;
	}

	void ColliderModifiedCallBack(Collider c)
	{
		m_man.SetModifiedmat(c.gameObject,c.material);
	}
	void BallModifiedCallBack()
	{
		// Each Ball-tagged object has its current material destroyed and replaced by the shared
		// ball material, so all balls pick up the edit.
		foreach(GameObject o in GameObject.FindGameObjectsWithTag("Ball"))
		{
			if(o.collider != null)
			{
				UnityEngine.Object.Destroy(o.collider.material);
				o.collider.material = BxBall.g_ballPhysicMaterial;
			}
		}
		// The ball is recorded under the manager's fixed ball key and not an object path.
		m_man.SetModifiedmat(null,BxBall.g_ballPhysicMaterial,true);	
	}


	public class ColliderPhysicsChangeToken : BxUndo.Token
	{
		private Collider m_c = null;
		private bool m_ball;
		private ColliderPhysicsEditor m_cpe;

		private PhysicMaterial m_old;
		private PhysicMaterial m_new;

		public ColliderPhysicsChangeToken(Collider c,bool ball,ColliderPhysicsEditor cpe) : base("Trafo") 
		{
			m_ball = ball;
			m_c = c;
			m_cpe = cpe;
			// Both snapshots start as copies of the current material, so the first Do changes
			// nothing. m_new only diverges once TryCompressInto merges later edits.
			m_old = Instantiate(m_ball?BxBall.g_ballPhysicMaterial:c.material) as PhysicMaterial;
			m_new = Instantiate(m_ball?BxBall.g_ballPhysicMaterial:c.material) as PhysicMaterial;

			Do();
		}
		private void Apply(PhysicMaterial mat)
		{
			if(m_ball)
			{
				BxBall.g_ballPhysicMaterial.bounciness = mat.bounciness;
				BxBall.g_ballPhysicMaterial.bounceCombine = mat.bounceCombine;
				BxBall.g_ballPhysicMaterial.dynamicFriction = mat.dynamicFriction;
				BxBall.g_ballPhysicMaterial.staticFriction = mat.staticFriction;
				BxBall.g_ballPhysicMaterial.frictionCombine = mat.frictionCombine;
			}
			else
			{
				m_c.material.bounciness = mat.bounciness;
				m_c.material.bounceCombine = mat.bounceCombine;
				m_c.material.dynamicFriction = mat.dynamicFriction;
				m_c.material.staticFriction = mat.staticFriction;
				m_c.material.frictionCombine = mat.frictionCombine;
			}
		}
		public override void Do()
		{
			if(m_ball)
			{
				Apply(m_new);
				m_cpe.BallModifiedCallBack();
			}
			else
			{
				m_cpe.m_collider = m_c;
				Apply(m_new);
				m_cpe.ColliderModifiedCallBack(m_c);
			}
		}
		public override void Undo()
		{
			if(m_ball)
			{
				Apply(m_old);
				m_cpe.BallModifiedCallBack();
			}
			else
			{
				m_cpe.m_collider = m_c;
				Apply(m_old);
				m_cpe.ColliderModifiedCallBack(m_c);
			}
		}
		public override void Destroy()
		{
			UnityEngine.Object.Destroy(m_old);
			UnityEngine.Object.Destroy(m_new);

		}
		/// <summary>
		/// This merges into t only when t targets the same material, either both ball or the same
		/// collider. t then takes on this token's new values and reapplies them, so a drag becomes
		/// one undo step that keeps t's original m_old.
		/// </summary>
		public override bool TryCompressInto(BxUndo.Token t)
		{
			ColliderPhysicsChangeToken cpct = t as ColliderPhysicsChangeToken;
			if(cpct == null)
				return false;
			if(m_ball != cpct.m_ball)
				return false;
			if(!m_ball && m_c != cpct.m_c)
				return false;

			BxUndo.CopyTo(m_new,cpct.m_new);

			cpct.Do();

			return true;
		}
	}
}
