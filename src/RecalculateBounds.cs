using UnityEngine;

public class RecalculateBounds : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	
	}
    
    void OnDrawGizmos () {
    }
}
