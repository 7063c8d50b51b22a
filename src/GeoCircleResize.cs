using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[System.Serializable]
public class GeoCircleResize : MonoBehaviour{
	
    // Start is called before the first frame update

	public virtual void Start () {
		
	}

    // Update is called once per frame
    public virtual void Update () {
		
	}

    public virtual void activate(bool flag)
    {
        enabled = flag;
    }
}
