/*
 * Plays a looping music clip on a given AudioSource with a 0.2-second DOTween fade-in, and fades
 * it out before stopping it. Stop acts only when that source is playing this asset's own clip, so
 * stopping one BGM does not cut off another.
 */
using DG.Tweening;
using UnityEngine;

[CreateAssetMenu(fileName = "BGM", menuName = "CustomScriptableObject/BGM")]
public class BGM : ScriptableObject {
    public AudioClip bgm;

    public void Play(AudioSource source)
    {
        if(bgm != null)
        {
            if (source.isPlaying)
            {
                source.Stop();
                source.clip = null;
            }

            source.clip = bgm;
            source.loop = true;
            // Volume starts at zero so that the tween below can raise it to full over 0.2 seconds.
            source.volume = 0;
            source.Play();

            DOTween.To(()=> source.volume, value => source.volume = value, 1, 0.2f);
        }
        else
        {
            Debug.LogWarning("No sound effect to play.");
        }
    }

    public async void Stop(AudioSource source)
    {
        if (bgm != null && source.isPlaying == true && source.clip == bgm)
        {
            await DOTween.To(()=> source.volume, value => source.volume = value, 0, 0.2f).AsyncWaitForCompletion();
            
            source.Stop();
            // Volume goes back to 1 after the fade-out so the shared source is not left silent for
            // later sounds.
            source.volume = 1;
        }
    }
}
