/*
 * Each frame, writes the assigned ParticleSystem's live particle count into the Text on this
 * object, as "{0} Particles".
 */
using UnityEngine;
using UnityEngine.UI;

public class ParticleCounter : MonoBehaviour
{
    private const string display = "{0} Particles";

    private Text m_Text;

    private int particleCount;
    
    public ParticleSystem myParticleSystem;
    
    void Start()
    {
        //Initialize the Text Component
        m_Text = GetComponent<Text>();
    }


    void Update()
    {
        // Reset first so an unassigned system shows 0 rather than the last count.
        particleCount = 0;
        if(myParticleSystem != null)
            particleCount = myParticleSystem.particleCount;

        m_Text.text = string.Format(display, particleCount);
    }
}
