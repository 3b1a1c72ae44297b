/*
 * Reads comma-separated lines from a serial port on a background thread and keeps the latest
 * parsed values for GetValue. Awake opens the port and starts the thread. The thread loops on
 * Read, which hands each line to Parse. OnDisable closes the port and stops the thread.
 */
using System.IO.Ports;
using UnityEngine;

public class ComPortDevice : MonoBehaviour
{
	public SerialPort sp;

	double m_timeStamp;
	double m_lastTimeStamp;
	float[] m_v = new float[6];
	float[] m_lastv = new float[6];
	string buf = string.Empty;


	System.Threading.Thread newThread;
	bool running = true;

	public bool m_guiDebug;

	public string m_portName;





	// Use this for initialization
	void Awake () 
	{
		
		m_portName = "COM4";
		sp = new SerialPort(m_portName, 38400);
		// ReadLine gives up after 500 ms, so the loop in Run can check running again instead of
		// blocking indefinitely on a silent port.
		sp.ReadTimeout = 500;
		sp.Open();
		
		newThread = new System.Threading.Thread(Run);
		newThread.Start();
	} 
	
	void Read()
	{
		try
		{
			Parse(sp.ReadLine());
		}
		catch
		{
			// Timeouts and badly formed numbers both end up here, and Run simply goes on to the
			// next line.
			Utils.U3DP_Debug(Utils.DebugType.Error,"Error",1);   
		}
		
		
	}
	
	public float GetValue(int axis = 0)
	{
		// Any axis outside 0 to 5 yields 0 instead of throwing.
		return ((axis < m_v.Length)&&(axis >= 0))?m_v[axis]:0f;
	}
	
	void Run()
	{
		running = true;
		while(running)
		{
			Read();
		}
	}
	
	// make sure unmanaged resources are cleaned up when the app exits
	void OnDisable()
	{
		if(sp.IsOpen)
		{
			sp.Close();
		}
		running = false;
		newThread.Abort();
	}

	private bool Parse(string line)
	{
		string[] words = line.Split(",".ToCharArray());
		if(words.Length != 6)
		{
			// not valid
				return false;
		}

		m_timeStamp = float.Parse(words[0]);
		// Fields 1 to 5 fill m_v[0] to m_v[4], each mapped as 1 - v/128: 0 gives 1, 128 gives 0,
		// 256 gives -1.
		for(int i=1;i<words.Length;i++)
		{
			float.TryParse(words[i],out m_v[i-1]);
			// Convert to same scale as other axis [1,-1]
			m_v[i-1] = 1f - (m_v[i-1] / 128f);
		}

		string str = "Time:"+m_timeStamp+"=>";
		foreach(float f in m_v)
		{
			str += string.Empty+f+",";
		}
		m_lastTimeStamp = m_timeStamp;
		
		// backup previous values to update acceleration
		for(int j=0;j<m_v.Length;j++)
		{
			m_lastv[j] = m_v[j];
		}

		return true;

	}

}
