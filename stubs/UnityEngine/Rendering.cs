// Stand-in for the Unity engine: cameras, renderers, particles, sprites, textures, audio and canvases, which keep state only.
namespace UnityEngine;

public sealed class Camera : Behaviour
{
    [field: SerializeField] public float fieldOfView { get; set; } = 60f;

    public int pixelWidth => Engine.ScreenWidth;

    public int pixelHeight => Engine.ScreenHeight;

    // The first enabled camera tagged "MainCamera" on an active object.
    public static Camera main
    {
        get
        {
            foreach (GameObject go in Engine.live)
            {
                if (!go.destroyed && go.CompareTag("MainCamera") && go.activeInHierarchy)
                {
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled)
                    {
                        return cam;
                    }
                }
            }
            return null;
        }
    }

    // A ray from the camera's position through the screen point; fieldOfView is vertical.
    public Ray ScreenPointToRay(Vector3 pos)
    {
        float tan = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        float aspect = (float)pixelWidth / pixelHeight;
        var local = new Vector3((2f * pos.x / pixelWidth - 1f) * tan * aspect, (2f * pos.y / pixelHeight - 1f) * tan, 1f);
        return new Ray(transform.position, transform.rotation * local);
    }
}

public class Renderer : Component
{
    [field: SerializeField] public Material material { get; set; }
}

public sealed class MeshRenderer : Renderer
{
}

public sealed class Material : Object
{
}

public sealed class Sprite : Object
{
}

public sealed class Texture2D : Object
{
    public Texture2D(int width, int height)
    {
    }
}

public sealed class ParticleSystem : Component
{
    bool playing;

    public bool isPlaying => playing;

    public void Play() => playing = true;

    public void Clear()
    {
    }
}

public sealed class AudioClip : Object
{
    float seconds;

    AudioClip()
    {
    }

    public float length => seconds;

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new AudioClip { name = name, seconds = (float)lengthSamples / frequency };
}

public sealed class AudioSource : Behaviour
{
    bool playing;
    double startedAt;

    [field: SerializeField] public AudioClip clip { get; set; }
    [field: SerializeField] public bool loop { get; set; }
    [field: SerializeField] public float volume { get; set; } = 1f;

    // Playing from Play until Stop, or until the clip's length has passed in unscaled time when not looping.
    public bool isPlaying => playing && clip != null && (loop || Engine.unscaledTime - startedAt < clip.length);

    public void Play()
    {
        if (!isActiveAndEnabled)
        {
            Debug.LogWarning("Can not play a disabled audio source");
            return;
        }
        playing = clip != null;
        startedAt = Engine.unscaledTime;
    }

    public void Stop() => playing = false;
}

public sealed class Canvas : Behaviour
{
    // No layout engine: nothing to update.
    public static void ForceUpdateCanvases()
    {
    }
}

public sealed class CanvasGroup : Behaviour
{
    [field: SerializeField] public float alpha { get; set; } = 1f;
}
