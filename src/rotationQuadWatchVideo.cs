/*
 * Sets a flag to true when constructed and, once Main is called, stores the transform of the scene
 * object named QuadWatchVideo.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

[System.Serializable]
public class rotationQuadWatchVideo : MonoBehaviour {

	private bool flag;
	private Transform _t;

	// Use this for initialization
	public void Start () {
	}

	public rotationQuadWatchVideo() {
		flag = true;
	}

	public void Main () {
		_t = GameObject.Find ("QuadWatchVideo").transform;
	}

}
