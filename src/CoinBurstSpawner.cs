using UnityEngine;
using Lanretor.Util;

/// <summary>Spawns a coin burst (the burstPrefab) where coins were won.</summary>
public class CoinBurstSpawner : SingletonBehaviour<CoinBurstSpawner>
{
    [SerializeField] private CoinRewardBurst burstPrefab;

    public void SpawnCoinBurst(Vector3 position, double amount, float volume = 0f)
    {
        CoinRewardBurst burst = Instantiate(burstPrefab, transform);
        burst.gameObject.SetActive(true);
        burst.transform.position = position;
        burst.Burst();
    }
}
