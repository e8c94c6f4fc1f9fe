using UnityEngine;
using Characters;
using Lanretor.Recycler;
using Rowan.Powerups;
using Lanretor.Events;
using UniversalEvents;

/// <summary>
/// The player's boat. Once started it rows along its heading (0 = +z) under the force of its
/// SkinStats speed tier plus AdditionalSpeed against a linear drag, turns by what TurnBy queues at
/// the skin's rotation speed, jumps from the water and performs stunts while airborne.
/// </summary>
public class DragBoat : Boat
{
    public Transform rower;
    public Rigidbody deathBody;
    public Animator animator;
    public Trick trick;
    /// <summary>
    /// Seconds the character's stunt powerup lasts once the stunt combo fills the trick bar.
    /// </summary>
    public float stuntPowerupDuration = 5f;

    public string boatKey = "";
    public float FullTurnDegrees = 360f;
    public float ScoreScale = 1f;
    public bool canTrick;
    public int currentSpeedTier;
    public float averageSpeed;
    public float speed;

    public float mass = 100f;
    public float drag = 0.5f;
    public float jumpScale = 0.02f;
    public float gravity = 20f;
    public float averageWindow = 1f;
    public float deathDrag = 3f;
    public float deathLift = 2f;
    public float trickPulseScale = 0.3f;
    public AnimationCurve trickPulseCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);

    protected SkinStats stats;
    protected CharacterStuntPowerupDefinition powerupDefinition;
    bool _started;
    float _heading;
    float _pendingTurn;
    float _verticalSpeed;
    float _waterY;
    float _trickTime;
    int _combo;
    int _stuntsThisJump;

    protected virtual void Awake()
    {
        if (rower == null) rower = transform;
        if (boatRoot == null) boatRoot = transform;
        if (deathBody == null) deathBody = GetComponent<Rigidbody>();
    }

    public void AssignSkinStats(SkinStats skinStats)
    {
        stats = skinStats;
        ScoreScale = skinStats.scoreScale;
    }

    public void SetPowerup(CharacterStuntPowerupDefinition definition)
    {
        powerupDefinition = definition;
    }

    /// <summary>
    /// Back to a live boat at rest on the water where it stands, heading along its current yaw.
    /// </summary>
    public void Reload()
    {
        isAlive = true;
        isGrounded = true;
        _started = false;
        canTrick = false;
        speed = averageSpeed = _verticalSpeed = _pendingTurn = _trickTime = 0f;
        currentSpeedTier = _combo = _stuntsThisJump = 0;
        _heading = transform.eulerAngles.y;
        _waterY = transform.position.y;
        if (deathBody != null)
        {
            deathBody.isKinematic = true;
            deathBody.velocity = Vector3.zero;
        }
    }

    public void DidStart()
    {
        _started = true;
        canTrick = true;
    }

    public void OnSkipIntro()
    {
        animator.SetTrigger("SkipIntro");
    }

    public void OnChaserShow()
    {
        animator.SetTrigger("ChaserShow");
    }

    public void Destroy()
    {
        ClearPowerups();
    }

    public Vector3 CenterOfMass()
    {
        return rower.position;
    }

    public void TurnBy(float degrees)
    {
        if (isAlive)
        {
            _pendingTurn += degrees;
        }
    }

    /// <summary>
    /// Leaves the water when on it; false when already airborne, dead or not started.
    /// </summary>
    public bool Jump()
    {
        if (!isAlive || !isGrounded || !_started)
        {
            return false;
        }
        isGrounded = false;
        _verticalSpeed = stats.jumpForce * jumpScale;
        _stuntsThisJump = 0;
        animator.SetTrigger("Jump");
        return true;
    }

    /// <summary>
    /// One airborne trick: a random direction, score for GameManager, a step of the combo bar;
    /// a full bar applies the character's stunt powerup (SetPowerup).
    /// </summary>
    public void PerformStunt()
    {
        if (!isAlive || isGrounded || !canTrick || _trickTime > 0f)
        {
            return;
        }
        TrickData data = trick.RandomTrickData();
        _trickTime = data.trickDuration;
        _combo++;
        _stuntsThisJump++;
        animator.SetTrigger(data.trickTriggerKey);
        if (trick.trickKeys != null && trick.trickKeys.Length > 0)
        {
            GameObject effect = ObjectRecycler.Instance.Spawn(trick.GetTrickEffect(_combo));
            effect.transform.SetParent(boatRoot, false);
        }
        GameManager.Instance.AddStuntScore();
        GameDataManager.Instance.currentRunData.stuntsPerformed++;
        CoinCollector collector = GetComponentInChildren<CoinCollector>();
        if (collector != null)
        {
            collector.DidTrick(Mathf.Max(data.trickDuration, 0.1f), trickPulseScale, trickPulseCurve);
        }
        float bar = trick.ComboBarValue(_combo);
        if (GameManager.Instance.trickBar != null)
        {
            GameManager.Instance.trickBar.SetValue(bar);
        }
        if (bar >= 100f && powerupDefinition != null)
        {
            _combo = 0;
            ApplyStuntPowerup();
        }
    }

    void ApplyStuntPowerup()
    {
        ClearPowerups();
        PowerupEffect effect;
        switch (powerupDefinition.powerup)
        {
            case PowerupType.SpeedBoost:
                effect = gameObject.AddComponent<SpeedBoostEffect>();
                break;
            case PowerupType.SlowMotion:
                effect = gameObject.AddComponent<SloMoEffect>();
                break;
            case PowerupType.CoinMagnet:
                CoinMagnetEffect magnet = gameObject.AddComponent<CoinMagnetEffect>();
                magnet.magnetScale = 3f;
                effect = magnet;
                break;
            case PowerupType.CoinShower:
                CoinExplosionEffect shower = gameObject.AddComponent<CoinExplosionEffect>();
                shower.coinValue = 15;
                effect = shower;
                break;
            default:
                effect = gameObject.AddComponent<ExtraLifeEffect>();
                break;
        }
        effect.duration = stuntPowerupDuration;
        // The pooled icon a picked-up powerup shows; the coin shower, like its pickup, shows none.
        effect.iconKey = effect is CoinExplosionEffect ? null : "powerup_icon";
        AddPowerup(effect);
    }

    public override void Die()
    {
        bool wasAlive = isAlive;
        base.Die();
        if (wasAlive)
        {
            canTrick = false;
            _verticalSpeed = deathLift;
            deathBody.isKinematic = false;
            deathBody.useGravity = false;
            animator.SetTrigger("Die");
            EventManager.Instance.TriggerEvent(new BumpEvent { type = BumpType.Major });
        }
    }

    protected override void Update()
    {
        base.Update();
        if (_trickTime > 0f)
        {
            _trickTime -= Time.deltaTime;
        }
    }

    protected virtual void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        if (!isAlive)
        {
            // The body is thrown up and on along the heading, falls back to the water and slows
            // there until it rests.
            speed *= Mathf.Max(0f, 1f - deathDrag * dt);
            Vector3 velocity = transform.forward * speed;
            if (_verticalSpeed > 0f || deathBody.transform.position.y > _waterY)
            {
                _verticalSpeed -= gravity * dt;
                velocity.y = _verticalSpeed;
            }
            deathBody.velocity = velocity;
            return;
        }
        if (!_started)
        {
            return;
        }

        float turnSpeed = (isGrounded ? stats.groundRotationSpeed : stats.airRotationSpeed) * dt;
        float step = Mathf.Clamp(_pendingTurn, -turnSpeed, turnSpeed);
        _pendingTurn -= step;
        _heading += step;
        transform.rotation = Quaternion.Euler(0f, _heading, 0f);

        SpeedTier tier = SpeedTier.TierForValue(stats.speedTiers, speed);
        speed += ((tier.speedForce + AdditionalSpeed) / mass - drag * speed) * dt;
        currentSpeedTier = Mathf.Max(0, stats.speedTiers.IndexOf(tier));

        Vector3 position = transform.position + transform.forward * speed * dt;
        bool landed = false;
        if (!isGrounded)
        {
            _verticalSpeed -= gravity * dt;
            position.y += _verticalSpeed * dt;
            landed = position.y <= _waterY;
            if (landed)
            {
                position.y = _waterY;
            }
        }
        transform.position = position;
        if (landed)
        {
            Land();
        }

        float forwardSpeed = transform.forward.z * speed;
        averageSpeed += (forwardSpeed - averageSpeed) * Mathf.Clamp01(dt / averageWindow);
    }

    void Land()
    {
        isGrounded = true;
        _verticalSpeed = 0f;
        _trickTime = 0f;
        // A jump without a stunt breaks the combo.
        if (_stuntsThisJump == 0)
        {
            _combo = 0;
            if (GameManager.Instance.trickBar != null)
            {
                GameManager.Instance.trickBar.SetValue(0f);
            }
        }
        animator.SetTrigger("Land");
        EventManager.Instance.TriggerEvent(new BumpEvent { type = BumpType.Minor });
    }
}
