using System.Collections;
using UnityEngine;

/// <summary>
/// Animation helpers run as coroutines.
/// </summary>
public static class AnimUtils
{
	/// <summary>
	/// Plays the clip to its end at the speed the caller gave its state, then plays it backwards to
	/// its start, playBackSpeed times as fast, and leaves it there at its forward speed. A clip the
	/// animation lacks, or a zero speed, does nothing.
	/// </summary>
	public static IEnumerator PlayAnimAndPlayBack(Animation anim, float playBackSpeed, string clipName)
	{
		AnimationState state = anim[clipName];
		if (state == null)
		{
			yield break;
		}
		float speed = Mathf.Abs(state.speed);
		float backSpeed = speed * Mathf.Abs(playBackSpeed);
		if (speed <= 0f || backSpeed <= 0f)
		{
			yield break;
		}

		state.wrapMode = WrapMode.ClampForever;
		state.speed = speed;
		state.time = 0f;
		anim.Play(clipName);
		yield return new WaitForSeconds(state.length / speed);

		state.speed = -backSpeed;
		state.time = state.length;
		anim.Play(clipName);
		yield return new WaitForSeconds(state.length / backSpeed);

		state.time = 0f;
		state.speed = speed;
		anim.Sample();
		anim.Stop(clipName);
	}
}
