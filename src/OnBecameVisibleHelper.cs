/*
 * Reports a renderer's visibility, both live and as a flag latched on becoming visible, cleared
 * each enable.
 */
using UnityEngine;

public class OnBecameVisibleHelper : MonoBehaviour {

    public bool _WasVisible = false;
    
    private Renderer _Renderer;
    
    private void OnEnable () {
        _Renderer = GetComponent<Renderer> ();
        _WasVisible = false;
    }

    private void OnBecameVisible () {
        _WasVisible = true;
    }

    public bool IsVisible () {
        return _Renderer.isVisible;
    }

}
