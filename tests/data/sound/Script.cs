// Table script for the sound tests (tests/data/sound): SoundTable, a BxTableManager, sets the table up
// (Init loads the table's sounds and the default sounds) and then drives the elements and the music
// channels from keys. Each frame it draws what the audio sources hold as labels, read with `screen`:
//   "sound NAME: clip C length L"                 the clips under SOUNDS
//   "element NAME: on C off D playing P"          the solenoid sounds of the flipper and the kicker
//   "hit Trigger1: clip C playing P"              the trigger's hit sound
//   "music N: clip C playing P volume V pitch F"  the nine music channels (once the first one plays)
// Keys (F1-F6 are the driver's): Keypad1 flipper coil on, Keypad2 off, Keypad3 kicker coil pulse;
// music on channel 0 unless said: F7 PlayMusic theme at 0.8, F8 SetVolume 0.6, F9 FadeVolume to 0.2
// in 1000 ms, F10 Pause, F11 ResumePlaying at 1, F12 FadeOutAndPause to 0 in 500 ms, F13
// PlayAndFadeIn to 1 in 1000 ms, F14 FadeOutAndStop in 500 ms, F15 SetFrequency 50 %, Keypad4
// StopMusic, Keypad5 all nine channels play, Keypad7 FadeVolume to 0.5 in 0 ms.
using UnityEngine;

public class Script
{
	public void Init()
	{
		GameObject.Find("TABLE").AddComponent<SoundTable>().Setup();
	}
}

public class SoundTable : BxTableManager
{
	const int solFlipper = 1, solKicker = 2, swTrigger = 20;

	BxSolenoid m_flipper;
	BxSolenoid m_kicker;

	public void Setup()
	{
		Init();
		InitArrays(4, 4, 1, 64);
		m_flipper = (BxSolenoid)AddSolenoid("LeftFlipper", solFlipper, "BxBasicFlip");
		m_kicker = (BxSolenoid)AddSolenoid("Kicker1", solKicker, "BxKicker");
		AddSwitch("Trigger1", swTrigger, "BxTriggerSwitch");
		// A ball for `touch`: the trigger plays its hit sound when a ball enters it.
		Utils.CreateBall();
		PostInit();
		Debug.Log("Script: sound table ready");
	}

	public override void Update()
	{
		base.Update();
		if (Input.GetKeyDown(KeyCode.Keypad1)) SetSolenoid(solFlipper, true);
		if (Input.GetKeyDown(KeyCode.Keypad2)) SetSolenoid(solFlipper, false);
		if (Input.GetKeyDown(KeyCode.Keypad3)) PulseSolenoid(solKicker, 50);
		if (Input.GetKeyDown(KeyCode.F7)) Global.Sound.PlayMusic(0, "theme", true, 0.8f);
		if (Input.GetKeyDown(KeyCode.F8)) Global.Sound.EffectMusic(0, MusicEffect.SetVolume, 0.6f);
		if (Input.GetKeyDown(KeyCode.F9)) Global.Sound.EffectMusic(0, MusicEffect.FadeVolume, 0.2f, 1000);
		if (Input.GetKeyDown(KeyCode.F10)) Global.Sound.EffectMusic(0, MusicEffect.Pause);
		if (Input.GetKeyDown(KeyCode.F11)) Global.Sound.EffectMusic(0, MusicEffect.ResumePlaying, 1f);
		if (Input.GetKeyDown(KeyCode.F12)) Global.Sound.EffectMusic(0, MusicEffect.FadeOutAndPause, 0f, 500);
		if (Input.GetKeyDown(KeyCode.F13)) Global.Sound.EffectMusic(0, MusicEffect.PlayAndFadeIn, 1f, 1000);
		if (Input.GetKeyDown(KeyCode.F14)) Global.Sound.EffectMusic(0, MusicEffect.FadeOutAndStop, 0f, 500);
		if (Input.GetKeyDown(KeyCode.F15)) Global.Sound.EffectMusic(0, MusicEffect.SetFrequency, 1f, 50);
		if (Input.GetKeyDown(KeyCode.Keypad4)) Global.Sound.StopMusic(0);
		if (Input.GetKeyDown(KeyCode.Keypad5)) {
			for (int i = 0; i < 9; i++) {
				Global.Sound.PlayMusic(i, i % 2 == 0 ? "theme" : "bell", true, 0.1f * (i + 1));
			}
		}
		if (Input.GetKeyDown(KeyCode.Keypad7)) Global.Sound.EffectMusic(0, MusicEffect.FadeVolume, 0.5f, 0);
	}

	void OnGUI()
	{
		int y = 0;
		foreach (FP_Sound s in GameObject.Find("SOUNDS").GetComponentsInChildren<FP_Sound>()) {
			AudioClip c = s.audio.clip;
			Label(ref y, "sound " + s.name + ": clip " + (c != null ? c.name + " length " + c.length.ToString("0.00") : "none"));
		}
		Label(ref y, Element(m_flipper));
		Label(ref y, Element(m_kicker));
		AudioSource hit = ((FP_Trigger)GameObject.Find("Trigger1").GetComponent("FP_Trigger")).WhenHit;
		Label(ref y, "hit Trigger1: clip " + Name(hit != null ? hit.clip : null) + " playing " + (hit != null && hit.isPlaying));
		GameObject translite = GameObject.Find("TRANSLITE");
		if (translite != null && translite.GetComponent<MusicPlayer>() != null) {
			AudioSource[] channels = translite.GetComponents<AudioSource>();
			for (int i = 0; i < channels.Length; i++) {
				AudioSource a = channels[i];
				Label(ref y, "music " + i + ": clip " + Name(a.clip) + " playing " + a.isPlaying + " volume " + a.volume.ToString("0.00") + " pitch " + a.pitch.ToString("0.00"));
			}
		}
	}

	static string Element(BxSolenoid s)
	{
		if (s == null) {
			return "element missing";
		}
		return "element " + s.name + ": on " + Name(s.m_soundOn) + " off " + Name(s.m_soundOff)
			+ " playing " + (s.m_audioOn != null && s.m_audioOn.isPlaying);
	}

	static string Name(AudioClip c)
	{
		return c != null ? c.name : "none";
	}

	static void Label(ref int y, string text)
	{
		GUI.Label(new Rect(0, y, 600, 20), text);
		y += 20;
	}
}
