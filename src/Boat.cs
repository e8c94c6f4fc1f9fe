using System;
using System.Collections.Generic;
using UnityEngine;
using Rowan.Powerups;

/// <summary>
/// A boat on the river: alive or dead, on the water or in the air, with the timed powerup effects
/// added to it. An active ExtraLifeEffect takes the place of one death by an obstacle.
/// </summary>
public class Boat : MonoBehaviour
{
    public Transform boatRoot;
    public bool isAlive = true;
    public bool isGrounded = true;

    /// <summary>
    /// Seconds after a spent extra life during which obstacles do no harm.
    /// </summary>
    public float extraLifeGrace = 1f;

    protected List<PowerupEffect> powerups = new List<PowerupEffect>();
    protected List<PowerupEffect> activeEffects = new List<PowerupEffect>();
    protected float graceTime;

    public float AdditionalSpeed { get; set; }

    Action<object> _died;

    /// <summary>
    /// Raised once per death with the boat as sender; a handler added twice is called once.
    /// </summary>
    public event Action<object> Died
    {
        add { _died -= value; _died += value; }
        remove { _died -= value; }
    }

    public virtual void Die()
    {
        if (!isAlive)
        {
            return;
        }
        isAlive = false;
        if (_died != null)
        {
            _died(this);
        }
    }

    /// <summary>
    /// An obstacle of the given type hit the boat: a held extra life is spent, otherwise the
    /// failure reason is recorded and the boat dies.
    /// </summary>
    public void HitObstacle(ObstacleType type)
    {
        if (!isAlive || graceTime > 0f)
        {
            return;
        }
        PowerupEffect life = powerups.Find(e => e != null && e.duration >= 0f && e.Type == PowerupType.ExtraLife);
        if (life != null)
        {
            EndEffect(life);
            graceTime = extraLifeGrace;
            return;
        }
        GameDataManager.Instance.currentRunData.SetFailureReasonFromObstacleType(type);
        Die();
    }

    public void AddPowerup(PowerupEffect effect)
    {
        powerups.Add(effect);
        effect.StartEffect(this);
    }

    /// <summary>
    /// Stops and removes every effect still running.
    /// </summary>
    public void ClearPowerups()
    {
        foreach (PowerupEffect effect in powerups.ToArray())
        {
            if (effect != null && effect.duration >= 0f)
            {
                EndEffect(effect);
            }
        }
        powerups.Clear();
    }

    void EndEffect(PowerupEffect effect)
    {
        effect.StopEffect(this);
        // A negative duration keeps the effect's own Update from stopping it again.
        effect.duration = -1f;
        Destroy(effect);
        powerups.Remove(effect);
    }

    public void ActivatePowerupEffect(PowerupEffect effect)
    {
        activeEffects.Add(effect);
    }

    public void DeactivatePowerupEffect(PowerupEffect effect)
    {
        activeEffects.Remove(effect);
    }

    protected virtual void Update()
    {
        if (graceTime > 0f)
        {
            graceTime -= Time.deltaTime;
        }
    }
}
