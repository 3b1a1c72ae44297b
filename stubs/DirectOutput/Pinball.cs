// Stand-in for the DirectOutput cabinet-toy library: there are no toys here, so the table's outputs are written to the log.
namespace DirectOutput
{
	/// <summary>
	/// Receives the table's element changes (a type letter such as 'L' lamp, 'S' solenoid, 'G'
	/// general illumination, 'W' switch, the element's number and its new value) and logs each one.
	/// </summary>
	public class Pinball
	{
		private bool m_initialized = false;

		public void Init(string globalConfigFilename, string tableFilename, string romName)
		{
			Log.Write("Init config=" + globalConfigFilename + " table=" + tableFilename + " rom=" + romName);
			m_initialized = true;
		}

		public void ReceiveData(char tableElementTypeChar, int number, int value)
		{
			Log.Write("Data " + tableElementTypeChar + number + "=" + value + (m_initialized ? string.Empty : " (before Init)"));
		}

		public void Finish()
		{
			Log.Write("Finish");
			m_initialized = false;
		}
	}
}
