/*
 * Keeps its GameObject alive across scene loads once it wakes.
 */
using UnityEngine;

public class Dont_Destroy_On_Load : MonoBehaviour {

	void Awake() {
		DontDestroyOnLoad (transform.gameObject);
	}

}
