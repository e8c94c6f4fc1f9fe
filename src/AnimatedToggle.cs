/*
 * Mirrors a bool into an Animator parameter named by _animationName and into a Toggle. SetToggled
 * updates only the animator, and a value set before Start is stored and applied to both in Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Toggle))]
public class AnimatedToggle : MonoBehaviour 
{

    private Animator _animator;
    private Toggle _toggle;

    [SerializeField]
    private string _animationName = "Toggle";

    bool containedValue = true;
	// Use this for initialization
	void Start () 
    {
        _animator = GetComponent<Animator>();
        _toggle = GetComponent<Toggle>();
        _animator.SetBool(_animationName, containedValue);
        _toggle.isOn = containedValue;
	}
    
    public void SetToggled(bool value)
    {
        containedValue = value;
        if(_animator != null)
        {
            _animator.SetBool(_animationName, value);    
        }
        
    }
}
