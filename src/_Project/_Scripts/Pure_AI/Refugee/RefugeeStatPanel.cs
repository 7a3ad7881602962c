/*
 * Shows one refugee's twelve stats in optional sliders and percentage labels. While enabled, the
 * panel listens to the static Refugee.refugeeStatsUpdated event and ignores events for any refugee
 * other than myRefugee. Start pushes the current values once. SetNewRefugee switches the tracked
 * refugee and refreshes at once, so a newly chosen refugee appears without waiting for its next
 * stat event.
 */
using UnityEngine;

using UnityEngine.UI;

public class RefugeeStatPanel : MonoBehaviour {

    /// <summary>
    /// The refugee whose stats are shown. Only events for this instance update the panel.
    /// </summary>
    public Refugee myRefugee;

    /// <summary>
    /// Sliders are grouped into base, primary and secondary stats. Any slider left unassigned is
    /// skipped.
    /// </summary>
    [SerializeField] private Slider slider_base_food;
    [SerializeField] private Slider slider_base_water;
    [SerializeField] private Slider slider_base_rest;
    [SerializeField] private Slider slider_base_warmth;

    [SerializeField] private Slider slider_primary_morale;
    [SerializeField] private Slider slider_primary_benevolence;
    [SerializeField] private Slider slider_primary_resolve;
    [SerializeField] private Slider slider_primary_constitution;

    [SerializeField] private Slider slider_secondary_speed;
    [SerializeField] private Slider slider_secondary_security;
    [SerializeField] private Slider slider_secondary_efficacy;
    [SerializeField] private Slider slider_secondary_discernment;

    /// <summary>
    /// The labels show the same stats as text. Each label is updated independently of its slider.
    /// </summary>
    [SerializeField] private Text text_base_food;
    [SerializeField] private Text text_base_water;
    [SerializeField] private Text text_base_rest;
    [SerializeField] private Text text_base_warmth;

    [SerializeField] private Text text_primary_morale;
    [SerializeField] private Text text_primary_benevolence;
    [SerializeField] private Text text_primary_resolve;
    [SerializeField] private Text text_primary_constitution;

    [SerializeField] private Text text_secondary_speed;
    [SerializeField] private Text text_secondary_security;
    [SerializeField] private Text text_secondary_efficacy;
    [SerializeField] private Text text_secondary_discernment;

    private void OnEnable() {
        // The subscription follows the enable state and is removed in OnDisable, so a disabled
        // panel gets no updates and the static event keeps no reference to it.
        Refugee.refugeeStatsUpdated += RefugeeStatsUpdated;
    }

    private void OnDisable() {
        Refugee.refugeeStatsUpdated -= RefugeeStatsUpdated;
    }

    void Start() {
        // Initial fill for a refugee assigned in the inspector.
        if (myRefugee != null) {
            RefugeeStatsUpdated(myRefugee);
        }
    }

    public void SetNewRefugee(Refugee newRefugee) {
        myRefugee = newRefugee;
        RefugeeStatsUpdated(myRefugee);
    }

    private void RefugeeStatsUpdated(Refugee theRefugee) {
        // Events for other refugees are ignored. The values are then read from myRefugee.
        if (theRefugee == myRefugee) {
            if (slider_base_food != null) {
                // Each slider takes the raw stat value, and the slider's own min and max decide
                // how it is drawn.
                slider_base_food.value = myRefugee.food;
            }
            if (slider_base_water != null) {
                slider_base_water.value = myRefugee.water;
            }
            if (slider_base_rest != null) {
                slider_base_rest.value = myRefugee.rest;
            }
            if (slider_base_warmth != null) {
                slider_base_warmth.value = myRefugee.warmth;
            }
            if (slider_primary_morale != null) {
                slider_primary_morale.value = myRefugee.morale;
            }
            if (slider_primary_benevolence != null) {
                slider_primary_benevolence.value = myRefugee.benevolence;
            }
            if (slider_primary_resolve != null) {
                slider_primary_resolve.value = myRefugee.resolve;
            }
            if (slider_primary_constitution != null) {
                slider_primary_constitution.value = myRefugee.constitution;
            }
            if (slider_secondary_speed != null) {
                slider_secondary_speed.value = myRefugee.speed;
            }
            if (slider_secondary_security != null) {
                slider_secondary_security.value = myRefugee.security;
            }
            if (slider_secondary_efficacy != null) {
                slider_secondary_efficacy.value = myRefugee.efficacy;
            }
            if (slider_secondary_discernment != null) {
                slider_secondary_discernment.value = myRefugee.discernment;
            }

            if (text_base_food != null) {
                // The 00% format multiplies by 100 and pads to two digits: 0.05 shows 05%, 0.756
                // shows 76% and 1 shows 100%.
                text_base_food.text = myRefugee.food.ToString("00%");
            }
            if (text_base_water != null) {
                text_base_water.text = myRefugee.water.ToString("00%");
            }
            if (text_base_rest != null) {
                text_base_rest.text = myRefugee.rest.ToString("00%");
            }
            if (text_base_warmth != null) {
                text_base_warmth.text = myRefugee.warmth.ToString("00%");
            }
            if (text_primary_morale != null) {
                text_primary_morale.text = myRefugee.morale.ToString("00%");
            }
            if (text_primary_benevolence != null) {
                text_primary_benevolence.text = myRefugee.benevolence.ToString("00%");
            }
            if (text_primary_resolve != null) {
                text_primary_resolve.text = myRefugee.resolve.ToString("00%");
            }
            if (text_primary_constitution != null) {
                text_primary_constitution.text = myRefugee.constitution.ToString("00%");
            }
            if (text_secondary_speed != null) {
                text_secondary_speed.text = myRefugee.speed.ToString("00%");
            }
            if (text_secondary_security != null) {
                text_secondary_security.text = myRefugee.security.ToString("00%");
            }
            if (text_secondary_efficacy != null) {
                text_secondary_efficacy.text = myRefugee.efficacy.ToString("00%");
            }
            if (text_secondary_discernment != null) {
                text_secondary_discernment.text = myRefugee.discernment.ToString("00%");
            }
        }
    }
}
