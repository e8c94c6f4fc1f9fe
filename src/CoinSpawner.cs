/*
 * Spawns a coin at a position and tweens it into the object tagged "CoinFrame" over one second
 * while shrinking it, then credits coinsGained to PlayerDataManager and destroys the coin.
 */
using DG.Tweening;
using Lanretor.Util;
using UnityEngine;

public class CoinSpawner : MonoBehaviour
{
    public GameObject coinPrefab;

    public void SpawnCoin(double coinsGained, Vector3 position) {
        GameObject coin = Instantiate(coinPrefab, position, Quaternion.identity);

        GameObject coinHolder = GameObject.FindGameObjectWithTag("CoinFrame");
        // The frame is looked up by tag on every call, and the coin becomes its child before
        // scaling, so the 0.75 scale is relative to the frame.
        coin.transform.SetParent(coinHolder.gameObject.transform);
        coin.transform.localScale = new Vector3(0.75f, 0.75f, 1f);

        Vector3 coinHolderPosition = coinHolder.gameObject.transform.position;
        coin.gameObject.transform.DOMove(coinHolderPosition, 1);
        coin.gameObject.transform.DOScale(new Vector3(0.2f, 0.2f, 0f), 1)
            .OnComplete(() => { SingletonBehaviour<PlayerDataManager>.Instance.AddCoins(coinsGained, 0f); Destroy(coin); } );
    }
}
