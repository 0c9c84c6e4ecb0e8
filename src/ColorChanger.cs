/*
 * Pickup that carries a color from ColorManager's sequence. Each time it is enabled it takes the
 * next color, renames its GameObject to the color's string, and tints its particles and emissive
 * material with it. When the Player touches it, the collider and emission stop and the object
 * deactivates, ready to be enabled again with a fresh color.
 */
using UnityEngine;
using DG.Tweening;

public class ColorChanger : MonoBehaviour
{
    private Ui_Manager      ui_Manager;
    private ColorManager    colorManager;
    private GameObject      thisGO;
    private BoxCollider     thisCollider;
    public ParticleSystem   thisParticle;
    public MeshRenderer     thisMesh;
    private ParticleSystem.EmissionModule        emissionModule;
    private ParticleSystem.ColorOverLifetimeModule       colorModule;
    private float           startEmission;

    private void Awake() 
    {
        ui_Manager              = GameObject.FindWithTag("Ui_Manager").GetComponent<Ui_Manager>();
        colorManager            = GameObject.FindWithTag("ColorManager").GetComponent<ColorManager>();
        thisGO                  = gameObject;
        thisCollider            = GetComponent<BoxCollider>();
        emissionModule          = thisParticle.emission;
        colorModule             = thisParticle.colorOverLifetime;
        // Read once so OnEnable can restore the original rate after a touch set it to 0.
        startEmission           = emissionModule.rateOverTime.constant;
    }

    private void OnEnable() 
    {
        CustomColor _tempColor                = colorManager.GetRandomCustomColor_Sequence();
        thisGO.name                 = _tempColor.colorString;
        // Re-enabled because the touch disables it; a reused object would otherwise stay
        // untouchable.
        thisCollider.enabled        = true;
        emissionModule.rateOverTime = startEmission;
        colorModule.color           = new ParticleSystem.MinMaxGradient(_tempColor.colorValue_Gradient, _tempColor.colorValue);
        // Renderer.material gives this renderer its own material copy, so other changers keep
        // their colors.
        thisMesh.material.SetColor("_EmissionColor", _tempColor.colorValue);
    }

    private void OnTriggerEnter (Collider other)
    {
        if (other.CompareTag("Player")) 
        {
            thisCollider.enabled        = false;
            emissionModule.rateOverTime = 0;
            // A zero-delay Invoke defers deactivation until after this trigger callback rather
            // than doing it inside it.
            Invoke("CloseColorChanger", 0);
        }
    }

    private void CloseColorChanger ()
    {
        thisGO.SetActive(false);
    }
}
