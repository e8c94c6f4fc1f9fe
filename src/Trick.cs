/*
 * Holds one TrickData per direction and picks one either by direction or at random, with a short
 * cooldown per direction. It also maps a combo count to a bar value and to an effect key.
 */
using System;
using UnityEngine;

public class Trick : MonoBehaviour
{
    public TrickData up;
    public TrickData left;
    public TrickData down;
    public TrickData right;

    public string[] trickKeys;

    private int[] trickCooldown = new int[4];

    private float[] indices = new float[] { 
        1.0f / 8f,
        2.0f / 8f,
        3.0f / 8f,
        4.0f / 8f,
        5.0f / 8f,
        6.0f / 8f,
        7.0f / 8f,
        8.0f / 8f
    };

    public float ComboBarValue(int comboCount) {
        comboCount = Mathf.Max(comboCount, 1);

        // The combo count is raised to at least 1 and the index is capped at the last entry: a
        // count of 3 gives 3/8, or 37.5, and a count of 8 or more gives 100.
        float multiplicationFactor = indices[comboCount - 1 < indices.Length ? comboCount - 1 : indices.Length - 1];
        return multiplicationFactor * 100;
    }

    public string GetTrickEffect(int comboCount) {
        // Counts past the end of the array reuse the last key.
        if (comboCount < trickKeys.Length) {
            return trickKeys[comboCount];
        }
        else {
            return trickKeys[trickKeys.Length - 1];
        }
    }

    public TrickData RandomTrickData() {
        int randomChoice = UnityEngine.Random.Range(0, 4);
        int limit = 2;
        int mask = 4;

        // Bit 4 marks a blocked direction, and picking a blocked direction retries with a new
        // random draw.
        if ((trickCooldown[randomChoice] & mask) > 0) {
            return RandomTrickData();
        }

        (trickCooldown[randomChoice])++;
        // The low bits count picks: a direction's second pick brings its count to 2 and sets the
        // bit, giving 2 | 4 = 6.
        if (trickCooldown[randomChoice] >= limit) {
            trickCooldown[randomChoice] = (trickCooldown[randomChoice] | mask);
        }
                
        // cooldown management
        for (int i = 0; i < trickCooldown.Length; i++) {
            if (i == randomChoice) {
                continue;
            }

            if ((trickCooldown[i] & mask) > 0) {
                // Each pick of another direction clears the bit, subtracts one, and blocks the
                // direction again while the count stays above zero: 6 becomes 5, then 0, so a
                // blocked direction becomes available after two other picks.
                trickCooldown[i] = (trickCooldown[i] ^ mask) - 1; 
                if (trickCooldown[i] > 0) {
                    trickCooldown[i] = (trickCooldown[i] | mask);
                }
            }
        }

        switch(randomChoice) {
            case 3:
                return down;
            case 2:
                return left;
            case 1:
                return up;
            default:
                return right;
        }
    }
    
    public TrickData GetTrickData(TrickDirection direction) {
        switch(direction) {
            case TrickDirection.Down:
                return down;
            case TrickDirection.Left:
                return left;
            case TrickDirection.Right:
                return right;
            default:
                return up;
        }
    }
}

[Serializable]
public class TrickData
{
    public float trickDuration;
    public string trickTriggerKey;
}
