/// <summary>
/// Effects a music channel applies through Global.Sound.EffectMusic and MusicPlayer.SetEffect; None
/// means no fade is running.
/// </summary>
public enum MusicEffect
{
	None,
	SetVolume,
	FadeVolume,
	PlayAndFadeIn,
	FadeOutAndPause,
	FadeOutAndStop,
	Pause,
	ResumePlaying,
	SetFrequency
}
