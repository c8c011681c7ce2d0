using UnityEngine;
using UnityEngine.UI;

public class LightIntensityController : MonoBehaviour
{
    [Header("Assign your Slider here")]
    public Slider intensitySlider;

    [Header("Assign your Directional Light here")]
    public Light directionalLight;

    [Header("Intensity Range")]
    public float minIntensity = 0.5f; // Mindestwert des Sliders
    public float maxIntensity = 3f;   // Maximalwert des Sliders

    void Start()
    {
        // Überprüfen, ob Referenzen gesetzt sind
        if (intensitySlider == null || directionalLight == null)
        {
            Debug.LogWarning("Slider oder Directional Light nicht zugewiesen!");
            return;
        }

        // Slider auf den aktuellen Lichtwert setzen und in den gewünschten Bereich klampen
        intensitySlider.minValue = minIntensity;
        intensitySlider.maxValue = maxIntensity;
        intensitySlider.value = Mathf.Clamp(directionalLight.intensity, minIntensity, maxIntensity);

        // Listener für Slider-Änderungen hinzufügen
        intensitySlider.onValueChanged.AddListener(UpdateLightIntensity);
    }

    // Diese Methode ändert die Intensität des Lichts
    private void UpdateLightIntensity(float value)
    {
        directionalLight.intensity = value;
    }
}
