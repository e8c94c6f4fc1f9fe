/*
 * Swaps a character's face between four expressions by moving the UV window on the renderer's
 * second material over a 2x2 texture sheet. A small state machine built in Awake drives the swaps.
 * Callers send events through Hurt, Die and Happy, and each state sets its face when it is
 * entered. Hurt and happy count down a timer in their update and then ask to return to idle, so
 * Update must tick the machine every frame for that to happen. The machine exists only after
 * Awake, so the public methods need Awake to have run first.
 */
using UnityEngine;
using Common.Fsm;

/// <summary>
/// Used to switch the eyes and mouth depending on the state.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class CharacterFaceSwitcher : MonoBehaviour 
{
    //If this component was attached after the object was loaded.
    public Renderer targetRenderer;

    private Fsm gameFsm;

    /// <summary>
    /// A scale of 0.5 on both axes shows one quarter of the texture, and each offset below picks
    /// which quarter. For example, (0.5, 0) starts halfway across at the bottom, because UV (0,0)
    /// is the bottom-left corner.
    /// </summary>
    private readonly Vector2 MAIN_TEXTURE_SCALE = new Vector2(0.5f, 0.5f);
    private readonly Vector2 HURT_TEXTURE_OFFSET = new Vector2(0.5f, 0f);
    private readonly Vector2 IDLE_TEXTURE_OFFSET = new Vector2(0f, 0f);
    private readonly Vector2 DIE_TEXTURE_OFFSET = new Vector2(0.5f, 0.5f);
    private readonly Vector2 HAPPY_TEXTURE_OFFSET = new Vector2(0f, 0.5f);


    private float hurtDuration = 0.5f;
    private float happyDuration = 1f;


    const string IDLE = "Idle";
    const string HURT = "Hurt";
    const string DEAD = "Dead";
    const string HAPPY = "Happy";
    
    const string STATE_HURT = "State_Hurt";
    const string STATE_DIE = "State_Die";
    const string STATE_HAPPY = "State_Happy";
    const string STATE_BACKTOIDLE = "State_BackToIdle";

    private float happyTimeInstance = 0f;

    void Awake () 
	{
        // Replaces any value assigned in the inspector with the Renderer on this object, which
        // RequireComponent guarantees exists.
        targetRenderer = GetComponent<Renderer>();
        MakeFSM();
	}

    private void MakeFSM()
    {
        gameFsm = new Fsm("CharacterFaceSwitcher");

        FsmState idle = gameFsm.AddState(IDLE);
        FsmState hurt = gameFsm.AddState(HURT);
        FsmState dead = gameFsm.AddState(DEAD);
        FsmState happy = gameFsm.AddState(HAPPY);


        idle.AddAction(new FsmDelegateAction(idle,
            /*ENTER  */(owner) => { SetIdle(); },
            /*UPDATE */(owner) => { },
            /*EXIT   */(owner) => { })); 

        dead.AddAction(new FsmDelegateAction(dead,
            /*ENTER  */(owner) => { SetDie(); },
            /*UPDATE */(owner) => { },
            /*EXIT   */(owner) => { }));

        // The hurt lambdas below capture this local, so the countdown lives in their closure;
        // entering hurt resets it to hurtDuration.
        float hurtTimeInstance = 0f;
        hurt.AddAction(new FsmDelegateAction(hurt,
            /*ENTER  */(owner) => { SetHurt(); hurtTimeInstance = hurtDuration; },
            /*UPDATE */(owner) => {  hurtTimeInstance -= Time.deltaTime;
                                    if (hurtTimeInstance <= 0) {
                                        gameFsm.SendEvent(STATE_BACKTOIDLE);
                                    }
                                },
            /*EXIT   */(owner) => { }));

        happy.AddAction(new FsmDelegateAction(happy,
            /*ENTER  */(owner) => { SetHappy(); happyTimeInstance = happyDuration; },
            /*UPDATE */(owner) => {  happyTimeInstance -= Time.deltaTime;
                                    if (happyTimeInstance <= 0) {
                                        gameFsm.SendEvent(STATE_BACKTOIDLE);
                                    }
                                },
            /*EXIT   */(owner) => { }));



        // Hurt and happy have transitions only from idle, while die is a global transition that
        // applies from any state; dead itself defines no outgoing transition.
        idle.AddTransition(STATE_HAPPY, happy);
        idle.AddTransition(STATE_HURT, hurt);
        gameFsm.AddGlobalTransition(STATE_DIE, dead);
        
        happy.AddTransition(STATE_BACKTOIDLE, idle);
        hurt.AddTransition(STATE_BACKTOIDLE, idle);

        gameFsm.Start(IDLE);
    }

    private void SetHurt()
    {
        // Reads materials[1], so the renderer must have at least two material slots.
        Material faceMaterial = targetRenderer.materials[1];
        faceMaterial.mainTextureScale = MAIN_TEXTURE_SCALE;
        faceMaterial.mainTextureOffset = HURT_TEXTURE_OFFSET;
    }

    private void SetIdle()
    {
        Material faceMaterial = targetRenderer.materials[1];
        faceMaterial.mainTextureScale = MAIN_TEXTURE_SCALE;
        faceMaterial.mainTextureOffset = IDLE_TEXTURE_OFFSET;
    }

    private void SetDie()
    {
        Material faceMaterial = targetRenderer.materials[1];
        faceMaterial.mainTextureScale = MAIN_TEXTURE_SCALE;
        faceMaterial.mainTextureOffset = DIE_TEXTURE_OFFSET;
    }

    private void SetHappy()
    {
        Material faceMaterial = targetRenderer.materials[1];
        faceMaterial.mainTextureScale = MAIN_TEXTURE_SCALE;
        faceMaterial.mainTextureOffset = HAPPY_TEXTURE_OFFSET;
    }

    [ContextMenu("Hurt")]
    public void Hurt()
    {
        gameFsm.SendEvent(STATE_HURT);
    }

    [ContextMenu("Die")]
    public void Die()
    {
        gameFsm.SendEvent(STATE_DIE);
    }

    [ContextMenu("Happy")]
    public void Happy()
    {
        gameFsm.SendEvent(STATE_HAPPY);
    }

    [ContextMenu("Reset")]
    public void ResetFSM()
    {
        gameFsm.Start(IDLE);
    }

    void Update () 
	{
        gameFsm.Update();
	}
}
