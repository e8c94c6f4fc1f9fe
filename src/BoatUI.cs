/*
 * Writes life, distance and coin values to three Text labels, converting each to text by
 * concatenating it with an empty string.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoatUI : MonoBehaviour 
{
    public Text lifeText;
    public Text distanceText;
    public Text coinsText;

    public void SetLife(float life)
    {

        lifeText.text = string.Empty + life;
    }

    public void SetDistance(float distance)
    {
        distanceText.text = string.Empty + distance;
    }

    public void SetCoins(int coins)
    {
        coinsText.text = string.Empty + coins;
    }
}
