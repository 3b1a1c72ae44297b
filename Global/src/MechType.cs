/// <summary>
/// Player-side flags of BxMech.m_MType, in bits above the emulator's mech type flags (the vpmMech*
/// constants of BxMech). MT_SPINNER_4X polls the emulator's mech four times a frame, for fast
/// spinning mechs.
/// </summary>
public enum MechType
{
	MT_SPINNER_4X = 0x1000
}
