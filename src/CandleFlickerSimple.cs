/*
 * Makes the attached Light flicker by scaling baseIntensity with Perlin noise sampled along time.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class CandleFlickerSimple : MonoBehaviour
{
    private Light lightSource;
    private float offset;

    public float baseIntensity = 2f;
    public float flickerStrength = 0.3f;
    public float speed = 3f;

    void Start()
    {
        lightSource = GetComponent<Light>();
        // A random row in the noise field keeps several candles from flickering in step.
        offset = Random.value * 100f; // Startwert für Variation
    }

    void Update()
    {
        float noise = Mathf.PerlinNoise(offset, Time.time * speed);
        // Noise near 0..1 becomes a factor of 1 plus or minus flickerStrength; noise 0.75 with
        // strength 0.3 gives 1.15.
        float flicker = 1f + (noise - 0.5f) * 2f * flickerStrength;
        lightSource.intensity = baseIntensity * flicker;
    }
}
