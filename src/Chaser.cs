/*
 * Show, Hide, Attack, EndGame and ResetGame only set flags, animator triggers and model
 * visibility. Update does the frame work: it moves the shark toward its spot behind GameManager's
 * boat. During an attack it counts down the bite timer, then puts the shark on the boat and calls
 * HitObstacle with ObstacleType.Chaser. CanAttack is true only from Show until an attack starts.
 */
using UnityEngine;

/// <summary>
/// The shark. While following it keeps behind the boat, closer as chaseProgress rises; Attack
/// bites the boat once the bite is enabled by the animation (SharkEvent.BeginAttack) or after
/// biteDelay seconds.
/// </summary>
public class Chaser : MonoBehaviour
{
    public Animator animator;
    public GameObject model;
    public bool follow;
    [Range(0, 1)]
    public float chaseProgress;
    /// <summary>
    /// Distance behind the boat at progress 0 (x) and 1 (y).
    /// </summary>
    public Vector2 backDistanceRange = new Vector2(8f, 1f);
    public float followSpeed = 10f;
    public float biteDelay = 0.5f;

    bool _shown;
    bool _attacking;
    bool _attackEnabled;
    float _biteTimer;

    public bool CanAttack()
    {
        return _shown && !_attacking;
    }

    public void Show()
    {
        _shown = true;
        model.SetActive(true);
        animator.SetTrigger("Show");
    }

    public void Hide()
    {
        _shown = false;
        follow = false;
        _attacking = false;
        chaseProgress = 0f;
        animator.SetTrigger("Hide");
        model.SetActive(false);
    }

    public void Attack()
    {
        _attacking = true;
        _biteTimer = biteDelay;
        animator.SetTrigger("Attack");
    }

    public void EnableAttack(bool isEnabled)
    {
        _attackEnabled = isEnabled;
    }

    public void PlayIntro()
    {
        animator.SetTrigger("Intro");
    }

    public void EndGame()
    {
        follow = false;
        _attacking = false;
    }

    public void ResetGame()
    {
        // Unlike Hide, ResetGame also clears _attackEnabled.
        _shown = _attacking = _attackEnabled = follow = false;
        chaseProgress = 0f;
        animator.SetTrigger("Reset");
        model.SetActive(false);
    }

    void Update()
    {
        DragBoat boat = GameManager.Instance.boat;
        // Without a boat nothing moves, and a pending bite's timer does not count down either.
        if (boat == null)
        {
            return;
        }
        if (follow)
        {
            Vector3 target = boat.transform.position;
            // With the defaults, progress 0 keeps the shark 8 units behind, 0.5 gives 4.5 units
            // and 1 gives 1 unit.
            target.z -= Mathf.Lerp(backDistanceRange.x, backDistanceRange.y, chaseProgress);
            // The shark's own height is kept, so only x and z move, at followSpeed units per
            // second.
            target.y = transform.position.y;
            transform.position = Vector3.MoveTowards(transform.position, target, followSpeed * Time.deltaTime);
        }
        if (_attacking)
        {
            _biteTimer -= Time.deltaTime;
            if (_attackEnabled || _biteTimer <= 0f)
            {
                // The flag is cleared before the hit, so each Attack bites once. The shark snaps
                // to the boat's x and z.
                _attacking = false;
                Vector3 bite = boat.transform.position;
                bite.y = transform.position.y;
                transform.position = bite;
                boat.HitObstacle(ObstacleType.Chaser);
            }
        }
    }
}
