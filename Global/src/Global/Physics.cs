using UnityEngine;

namespace Global
{
	/**
	* This class encapsulates most of the reponsive global physics parameters. 
	*/
	public static class Physics 
	{
		// All forces are fixed number you put in this class timed with a force multiplier.

		public static float g_GeneralForceMultiplier		=  1.0f;  // Applied to all forces (only for magnets ???).
		/// <summary>
		/// Multiplier for the manual plunger; every force in this class is a fixed base value times
		/// a multiplier like this one.
		/// </summary>
		public static float g_PlungerForceMultiplier		= 13.0f;  // Applied to manual plunger.
		public static float g_AutoPlungerForceMultiplier	= 80.0f;  // Auto plunger force multiplier is Coil.
		public static float g_FlipperForceMultiplier		= 1000.0f;// Ref force at EOS. Will be applied to flipper control target speed : higher is -> quantity of energy flipper add to ball is higher.
		/// <summary>
		/// Multiplier on the flipper's control target speed, kept apart from the force multiplier
		/// above.
		/// </summary>
		public static float g_FlipperSpeedTargetMultiplier	= 2e+006f;
		public static float g_FlipperWeight					= 20.0f;  // Unit is Gramm applied to flipper joint.
		public static float g_AdditionalFlipperReboundMultiplier = 0.0f;

		public static float g_VerticalKickerForceMultiplier	=  500.0f;// Triggers the player code to apply forces to the ball
		public static float g_OrientedKickerForceMultiplier	=  300.0f;// Unit is none.
		public static float g_EMkickerKickerForceMultiplier =  500.0f;// Applied to ball. See also SetForceFromCoil() in EMKicker.cs
		public static float g_BumperKickForceMultiplier		= 1000.0f;// Triggers the player code to apply forces to the ball
		public static float g_SlingshotForceMultiplier		= 200.0f; // Triggers the player code to apply forces to the ball
		public static float g_SlingshotThresholdForce		= 20.0f;  // Will trigger sling tilt.
		public static float g_SpinDiskForceMultiplier		= 10.0f;  // Triggers the player code to apply forces to the ball
		public static float g_NudgeForceMultiplierX			= 4.0f;
		public static float g_NudgeForceMultiplierY			= 4.0f;
		public static float g_DiverterForceMultiplier		= 1500.0f;// Could be applied to flipper control target speed. cf commetn in physics EOS in UpdateLive()
		public static float g_DebugShotForceMultiplier		=  200.0f;
		public static float g_CoilMagnetForceMultiplier		=    5.5f;// Unit ??? framework apply specific scale factors so unit is maybe int'nal


		// Diameter of ball
		public static float g_BallDiameter					= 26.5f * Globals.g_Scale; // Physical Ball radius size is 13mm (Can we narrow for specific player(VR))

		// Optional speed limit of ball
		public static float g_BallSpeedLimit				= -1.0f; // Take action in OnCollision if speed is higher

		// Max acceleration of the ball
		public static float g_BallAccelLimit				= -1.0f; // Take action in OnCollision if acceleration is higher

		/// <summary>
		/// Flag for the air-drag curve in g_FunAirBall; it does nothing on its own.
		/// </summary>
		public static bool g_AirBall = false;

		/// <summary>
		/// Air-drag curve over FunAirBall on a 0..400 by 0..5000 range, with parameters {30, 17,
		/// 4}. FunAirBall reads only p[0] as the speed threshold and p[1] as the slope, so the
		/// third value is unused there.
		/// </summary>
		public static Function g_FunAirBall = new Function (FunAirBall,
		                                                    new Rect (0f, 0f, 400f, 5000f),
		                                                    new float[] { 30f, 17f, 4f},500);



		// SCALABLE properties

		public static float g_BallDrag
		{
			// Reads the Rigidbody of /Player/Shop/ball, and gives 0 if that object is not found.
			get
			{
				return GetBallDrag();
			}
			// Writes the template ball and every object tagged "Ball", so balls already spawned
			// stay in step.
			set
			{
				SetBallDrag(value);
			}
		}
		public static float g_BallAngularDrag
		{
			get
			{
				return GetBallAngularDrag();
			}
			set
			{
				SetBallAngularDrag(value);
			}
		}

		public static float g_BallMass
		{
			get
			{
				return GetBallMass();
			}
			set
			{
				SetBallMass(value);
			}
		}

		/// <summary>
		/// Only the y part of Unity's global gravity is shown here; x and z keep their values.
		/// </summary>
		public static float g_Gravity
		{
			get
			{
				return UnityEngine.Physics.gravity.y;
			}
			set
			{
				// Copy, change, assign back: Physics.gravity is a struct, so setting .y on it in
				// place would have no effect.
				Vector3 vect = UnityEngine.Physics.gravity;
				vect.y = value;
				UnityEngine.Physics.gravity = vect;
			}
		}
		public static float g_BounceThreshold
		{
			get
			{
				return UnityEngine.Physics.bounceThreshold;
			}
			set
			{
				UnityEngine.Physics.bounceThreshold = value;
			}
		}
		public static float g_MinPenetration
		{
			get
			{
				return UnityEngine.Physics.minPenetrationForPenalty;
			}
			set
			{
				UnityEngine.Physics.minPenetrationForPenalty = value;
			}
		}
		/// <summary>
		/// This changes Unity's global time scale, which slows or speeds all scaled time, not just
		/// physics.
		/// </summary>
		public static float g_TimeScale
		{
			get
			{
				return Time.timeScale;
			}
			set
			{
				Time.timeScale = value;
			}
		}
		/// <summary>
		/// Length of the fixed physics step in seconds. A smaller value means more steps per second
		/// and more CPU use.
		/// </summary>
		public static float g_TimeStep
		{
			get
			{
				return Time.fixedDeltaTime;
			}
			set
			{
				Time.fixedDeltaTime = value;
			}
		}
		public static float g_MaxTimeStep
		{
			get
			{
				return Time.maximumDeltaTime;
			}
			set
			{
				Time.maximumDeltaTime = value;
			}
		}

		/// <summary>
		/// Scales the ball by diameter times g_Scale on all three axes. Returns false and logs a
		/// warning if "Shop/ball" is not found, because the null result throws inside the try.
		/// </summary>
		public static bool SetBallDiameter(float d)
		{
			try
			{
				// g_BallDiameter is set before the lookup, so it keeps the new value even when the
				// call returns false.
				g_BallDiameter = d * Globals.g_Scale;
				// This is a relative path, unlike the absolute "/Player/Shop/ball" used by the
				// drag and mass accessors.
				GameObject.Find("Shop/ball").transform.localScale = new UnityEngine.Vector3(g_BallDiameter,g_BallDiameter,g_BallDiameter);
			}
			catch
			{
				Utils.U3DP_Debug(Utils.DebugType.Warning,"Error while trying to set ball diameter to "+d,5);
				return false;
			}
			return true;
		}

		
		/// <summary>
		/// Returns 0 when the ball or its rigidbody is missing, so callers cannot tell a missing
		/// ball from a real 0 drag.
		/// </summary>
		private static float GetBallDrag() 
		{
			try
			{
				return GameObject.Find("/Player/Shop/ball").rigidbody.drag;
			}
			catch{}
			return 0f;
		}
		
		private static void SetBallDrag(float v) 
		{
			try
			{
				GameObject.Find("/Player/Shop/ball").rigidbody.drag = v;
				// If one tagged ball has no rigidbody, the exception stops the loop, and the balls
				// after it keep their old value.
				GameObject[] found = GameObject.FindGameObjectsWithTag("Ball");
				foreach(GameObject j in found)
				{
					j.rigidbody.drag = v;
				}
			}
			catch
			{
				Utils.U3DP_Debug(Utils.DebugType.Warning,"Error while trying to set ball drag to "+v,5);
			}
		}
		
		private static float GetBallAngularDrag() 
		{
			try
			{
				return GameObject.Find("/Player/Shop/ball").rigidbody.angularDrag;
			}
			catch{}
			return 0f;
		}
		
		private static void SetBallAngularDrag(float v) 
		{
			try
			{
				GameObject.Find("/Player/Shop/ball").rigidbody.angularDrag = v;
				GameObject[] found = GameObject.FindGameObjectsWithTag("Ball");
				foreach(GameObject j in found)
				{
					j.rigidbody.angularDrag = v;
				}
			}
			catch
			{
				Utils.U3DP_Debug(Utils.DebugType.Warning,"Error while trying to set ball angularDrag to "+v,5);
			}
		}
		
		private static float GetBallMass()
		{
			try
			{
				return GameObject.Find("/Player/Shop/ball").rigidbody.mass;
			}
			catch{}
			return 0f;
		}
		
		private static void SetBallMass(float v) 
		{
			try
			{
				GameObject.Find("/Player/Shop/ball").rigidbody.mass = v;
				GameObject[] found = GameObject.FindGameObjectsWithTag("Ball");
				foreach(GameObject j in found)
				{
					j.rigidbody.mass = v;
				}
			}
			catch
			{
				Utils.U3DP_Debug(Utils.DebugType.Warning,"Error while trying to set ball mass to "+v,5);
			}
		}

		// Ball friction physics computation
		public static float FunAirBall(float speed,  float[] p)
		{
			if(speed < p[0])
			{
				return 0f;
			}

			return (speed - p[0]) * p[1];

		}
	}


}
