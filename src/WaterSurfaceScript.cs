/*
 * Switches between above-water and underwater effects each frame by comparing this object's height
 * with YFogMax. Above that height it scales fog with height and plays the dive sound once per
 * descent. LastY holds the previous frame's height to detect descending.
 */
using UnityEngine;

public class WaterSurfaceScript : MonoBehaviour
{
	public float YSurface = 204.1f; // The surface height
    public float YFogMax = 200.0f; // Fog max reach (prevent extreme anti-aliasing effect)
    private float Fogdensity = 1.0f;

    public AudioSource Dive;
    public AudioSource Underwater;
    private float LastY;
    private bool Dived;

	// Use this for initialization
	void Start ()
	{
        Fogdensity = RenderSettings.fogDensity;
        // MaxValue makes the first frame count as descending.
        LastY = float.MaxValue;
	}

    // Update is called once per frame
    void Update()
    {
        if (transform.position.y > YFogMax)
        {
            // Above water
            particleEmitter.enabled = false;
            // Linear from 1 at YFogMax to 0 at YSurface: with the defaults, y 202.05 gives 0.5,
            // and above the surface the negative value is clamped to 0.
            float density = (YSurface - transform.position.y) / (YSurface - YFogMax);
            density = Mathf.Max(0.0f, density);
            RenderSettings.fogDensity = Fogdensity * density;

            if (transform.position.y < LastY)
            {
                Dive.pitch = 1.0f;

                if (!Dive.isPlaying && !Dived)
                {
                    Dive.Play();
                    Dived = true;
                }
            }
            
            if (Underwater.isPlaying)
            {
                Underwater.Stop();
            }

            audio.volume = Mathf.Min(density, 0.5f);
        }
        else
        {
            // Under water
            particleEmitter.enabled = true;
            RenderSettings.fogDensity = Fogdensity;

            // The underwater clip is not looped, so it restarts whenever it has finished and the
            // dive sound is silent.
            if(!Underwater.isPlaying && !Dive.isPlaying)
            {
                Underwater.volume = 0.5f;
                Underwater.loop = false;
                Underwater.Play();
            }

            Dived = false;
        }

        LastY = transform.position.y;
    }
}
