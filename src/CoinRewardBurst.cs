using UnityEngine;

/// <summary>Coin particles that play once and then remove their object.</summary>
public class CoinRewardBurst : MonoBehaviour
{
    [SerializeField] private ParticleSystem particles;
    [SerializeField] private float lifetime = 2f;

    public void Burst()
    {
        particles.Play();
        Destroy(gameObject, lifetime);
    }
}
