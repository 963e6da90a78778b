/*
 * Each time its transform changes, hides every prop and, past the starting stretch of road, may
 * show one random prop while trying to avoid repeating the last pick.
 */
using UnityEngine;
using System.Collections.Generic;

public class PropController : MonoBehaviour {

    public List<GameObject> _Props;
    
    public float _RandomChance;
    
    private int _LastRandom = -1;

	public void Reset () {
        foreach (GameObject prop in _Props) {
            prop.SetActive (false);
        }
        
        // no road controller, so don't add prop
        if (RoadController.Instance == null) {
            return;
        }
        
        // don't add props within staring area
        if (RoadController.Instance._RoadIndex < RoadController.Instance._RoadCount) {
            return;
        }
        
        // A prop shows only when the roll is above _RandomChance, so a value of 0.7 gives a 30%
        // chance.
        if (Random.value > _RandomChance) {
            int random = Random.Range (0, _Props.Count);
            int count = 0;
            // Rerolls at most 6 times and then accepts a repeat; with a single prop it always
            // repeats.
            while (random == _LastRandom) {
                random = Random.Range (0, _Props.Count);
                count++;
                if (count > 5) {
                    break;
                }
            }
            _LastRandom = random;
            _Props [random].SetActive (true);
        }
        
    }
    
    private void Update () {
        if (transform.hasChanged) {
            Reset ();
            // Clearing the flag means Reset runs once per move, not every frame.
            transform.hasChanged = false;
        }
    }
}
