/*
 * Empty MonoBehaviour; its Start and Update hooks do nothing.
 */
using UnityEngine;

public class ObstacleController : MonoBehaviour {
	
	void Start () {
		
	}
	
	void Update () {
        
	}
}
