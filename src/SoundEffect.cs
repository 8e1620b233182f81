/*
 * A sound asset with clip variants, one picked at random per call so repeated effects vary. Play
 * assigns the clip at full volume, while PlayOneShot fires it as a one-shot. Both first stop
 * whatever the source was playing, and an empty list only logs a warning.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SoundEffect", menuName = "CustomScriptableObject/SoundEffect")]
public class SoundEffect : ScriptableObject {
    public List<AudioClip> effectVariants;

    public void Play(AudioSource source)
    {
        if(effectVariants.Count > 0)
        {
            if (source.isPlaying)
            {
                source.Stop();
                source.clip = null;
            }

            source.volume = 1;
            // The int overload of Random.Range excludes its upper bound, so the index runs from 0
            // to Count-1.
            int randomIndex = Random.Range(0, effectVariants.Count);
            source.clip = effectVariants[randomIndex];
            source.Play();
        }
        else
        {
            Debug.LogWarning("No sound effect to play.");
        }
    }

    public void PlayOneShot(AudioSource source)
    {
        if(effectVariants.Count > 0)
        {
            if (source.isPlaying)
            {
                source.Stop();
                source.clip = null;
            }

            int randomIndex = Random.Range(0, effectVariants.Count);
            source.PlayOneShot(effectVariants[randomIndex]);
        }
        else
        {
            Debug.LogWarning("No sound effect to play.");
        }
    }
}
