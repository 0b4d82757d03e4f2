/*
 * Plays clips on the attached legacy Animation.
 */
using UnityEngine;

public class PlayAnimation : JALTAVELMonoBehaviour {

    public void Animate() {
        animation.Play();
    }

    /// <summary>
    /// Skips empty names and clips already playing. The clip starts at myTime, cross-fading over
    /// 0.15 seconds if another clip is playing, and the game manager is told which clip started.
    /// </summary>
    public void Animate(string anim, float myTime) {
		if (string.IsNullOrEmpty(anim)) return;
		if (animation.IsPlaying(anim)) return;
		
		animation[anim].time = myTime;
		
		if (animation.isPlaying){
		    animation.CrossFade(anim, 0.15f);
		} else {
			animation.Play(anim);
		}

        gameManager.NotifyPlayAnimation(anim);
    }

    /// <summary>
    /// Each clip is queued to start after the clips before it have finished.
    /// </summary>
    public void MultiAnimate (string[] animations) {

        if (animations.Length == 0) return;

        foreach (string acceptedKey in animations) {
            animation.PlayQueued(acceptedKey, QueueMode.CompleteOthers);
        }
    }

    public void StopAnimation() {
        if (animation.isPlaying) animation.Stop();
    }
}
