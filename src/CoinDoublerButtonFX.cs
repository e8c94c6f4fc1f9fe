using UnityEngine;

/// <summary>The shop's coin doubler button effect shown once the doubler is owned.</summary>
public class CoinDoublerButtonFX : MonoBehaviour
{
    [SerializeField] private GameObject activeObject;
    [SerializeField] private ParticleSystem activationParticles;

    public void activationEffect()
    {
        activeObject.SetActive(true);
        activationParticles.Play();
    }
}
