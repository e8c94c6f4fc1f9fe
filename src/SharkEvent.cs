/*
 * Exposes public methods that forward to the referenced Chaser, ending its follow or toggling its
 * attack, and to the audio manager, playing the chomp and water-splash sounds.
 */
using UnityEngine;

public class SharkEvent : MonoBehaviour
{
    public Chaser chaser;

    public void BiteEvent()
    {
    }

    public void EndFollow()
    {
        chaser.follow = false;
    }

    public void BeginAttack()
    {
        chaser.EnableAttack(true);
    }

    public void EndAttack()
    {
        chaser.EnableAttack(false);
    }

    public void PlayChompSound()
    {
        Common.Audio.AudioManager.Instance.PlaySFX(Common.Audio.AudioId.Chomp);
    }

    public void PlaySplashSound()
    {
        Common.Audio.AudioManager.Instance.PlaySFX(Common.Audio.AudioId.WaterSplash);
    }
}
