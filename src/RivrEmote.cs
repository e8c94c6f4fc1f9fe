/*
 * MonoBehaviour whose Start and Update are empty, so it does nothing at runtime.
 */
using UnityEngine;
using UnityEngine.UI;

public class RivrEmote : MonoBehaviour {
    
	void Start () {
		
	}
	
	void Update () {
		
	}
}
