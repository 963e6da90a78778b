/*
 * Keeps the camera at the fixed x and y of _OffSet while tracking the player vehicle's z. The
 * offset is enlarged on screens 960 or 1024 pixels wide.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

	Transform _Target;
	public Vector3 _OffSet;
	Transform _Transform;

	void Start()
	{
		_Transform = transform;
		if (Screen.width == 960) {
			_OffSet.y += _OffSet.y*0.2f;
			_OffSet.z += _OffSet.z*0.1f;
		} else if (Screen.width == 1024) {
			_OffSet.y += _OffSet.y*0.25f;
			_OffSet.z += _OffSet.z*0.15f;
		}
	}

	void LateUpdate () {
		if(RoadController.Instance._IsGameOver)
			return;
		if(_Target == null)
		{
			// The target is fetched on the first frame and following starts on the next.
			_Target = VehicleController.Instance.transform;
			return;
		}
		Vector3 _TargetPosition = _Transform.position;
		// Lerp with t 1 returns the end point, so the camera snaps to its spot each frame.
		_TargetPosition = Vector3.Lerp(_TargetPosition,new Vector3(_OffSet.x, _OffSet.y, _OffSet.z + _Target.position.z),1);
		_Transform.position = _TargetPosition;
	}
}
