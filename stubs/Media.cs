// Stand-in for Unity's audio, input, camera and render-side parts (UnityEngine). There is no
// audio device and no screen: sounds print a line, renderers only hold their values.
using System;
using System.Linq;

namespace UnityEngine;

public class AudioClip : Object
{
    public float length = 1;
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool loop;
    public float volume = 1;
    float playingUntil;
    public bool isPlaying => Time.time < playingUntil;

    public void Play()
    {
        playingUntil = loop ? float.PositiveInfinity : Time.time + clip.length;
        Debug.Log("♪ " + clip.name);
    }

    public void PlayOneShot(AudioClip oneShot)
    {
        playingUntil = Math.Max(playingUntil, Time.time + oneShot.length);
        Debug.Log("♪ " + oneShot.name);
    }

    public void Stop() => playingUntil = 0;
}

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

public struct Touch
{
    public Vector2 position;
    public TouchPhase phase;
    public int fingerId;
}

public static class Input
{
    /// <summary>Set by the host for each frame.</summary>
    public static Touch[] touches = new Touch[0];
}

/// <summary>An orthographic camera over a 1920×1080 screen centred on its position.</summary>
public class Camera : Behaviour
{
    public Color backgroundColor;
    public float orthographicSize = 5;
    /// <summary>
    /// Takes the first object with any Camera, ignoring tags and whether it is active. Unity picks
    /// an enabled camera tagged MainCamera.
    /// </summary>
    public static Camera main => GameObject.all.Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null);

    public Vector3 ScreenToWorldPoint(Vector3 p)
    {
        float unit = 2 * orthographicSize / 1080;
        return transform.position + new Vector3((p.x - 960) * unit, (p.y - 540) * unit, p.z);
    }
}

public class Sprite : Object { }

public class SpriteRenderer : Component
{
    public Sprite sprite;
    public int sortingOrder;
    public Color color = Color.white;
}

public class LineRenderer : Component
{
    Vector3[] points = new Vector3[0];
    public float startWidth;

    public int positionCount
    {
        get => points.Length;
        set => Array.Resize(ref points, value);
    }

    public void SetPosition(int index, Vector3 position) => points[index] = position;
    public Vector3 GetPosition(int index) => points[index];
}

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
}

public class CanvasGroup : Component
{
    public float alpha = 1;
    public bool blocksRaycasts = true;
}
