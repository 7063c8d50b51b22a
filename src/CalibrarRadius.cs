/*
 * Lets the user pick the person's detection radius from a dropdown and keeps it in the teacher
 * JSON saved in PlayerPrefs. Start reads the saved radius and maximum, fills the dropdown with
 * evenly spaced steps and hides the panel. openPanel shows the panel with the person's circle and
 * selects the closest step. Changing the dropdown resizes the circle at once, and closePanel
 * stores the chosen value and uploads it through the GameController.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

[System.Serializable]
public class CalibrarRadius : MonoBehaviour {	
	private int numOptions = 5;

    public GeoPerson person;
    public Dropdown radiusDD;
	[System.NonSerialized] public JSONNode teacherData;
    // Use this for initialization
    public virtual void Start () {
        this.gameObject.SetActive(false);

        teacherData = JSON.Parse(PlayerPrefs.GetString("TeacherData"));
        print("teacher:" + teacherData.ToString());

        int val = 0;
        // A missing or non-numeric radius falls back to 25.
        person.geoRadius = int.TryParse(teacherData["radius"], out val) ? val : 25;
        print("personRadius:" + val);

        val = int.TryParse(teacherData["maximum_radius"], out val) ? val : 100;
        print("maxRadius:" + val);

        // Options are multiples of maximum/5 with integer division: a maximum of 100 gives 20, 40,
        // 60, 80, 100, and a maximum of 12 gives 2, 4, 6, 8, 10.
        int step = val / numOptions;
        for (int i = 1; i <= numOptions; i++)
            this.radiusDD.options.Add(
                        new Dropdown.OptionData("" + (step * i))
            );
    }
	
	// Update is called once per frame
    public virtual void Update () {
	
	}

    public virtual void openPanel()
    {
        if (this.gameObject.activeSelf) this.closePanel();
        else
        {
            this.gameObject.SetActive(true);
            person.personCircle.gameObject.SetActive(true);
            this.selectNearestDDvalue(radiusDD.value);
        }
    }

    public virtual void selectNearestDDvalue(int radius)
	{
		float minDiff = 1e6f;
		int miniIndex = 0;
		
		// Walks the options in order and stops at the first one no closer to person.geoRadius, so
		// it relies on ascending options. With options 20..100 and a radius of 25, the differences
		// are 5 then 15, so index 0 is chosen.
		for(int i = 0; i < numOptions; i++){
			int diff = Mathf.Abs(int.Parse(this.radiusDD.options[i].text) - person.geoRadius);
			if(diff >= minDiff){
				break;
			}
			miniIndex = i;
			minDiff = diff;
		}
		radiusDD.value = miniIndex;
		radiusDD.RefreshShownValue();
	}

    public virtual void closePanel(){
        if(this.gameObject.activeSelf)
        {
		    // The caption shows the chosen option, so the radius is stored and uploaded as that
		    // number in text form.
		    string newRadius = this.radiusDD.captionText.text;
		    this.teacherData["radius"] = newRadius;
		    PlayerPrefs.SetString("TeacherData", this.teacherData.ToString());

		    this.uploadRadius(newRadius);

		    this.gameObject.SetActive(false);
		    person.personCircle.gameObject.SetActive(false);
        }
	}
    public virtual void uploadRadius(string radius) {
        StartCoroutine(
            GameObject.FindWithTag("GameController").GetComponent<static_maps_control>()
                .upload_radius(radius)
        );
    }
    public virtual void onDropdownChanged_radius(int val)
    {
        // Reads the caption rather than the index, so geoRadius becomes the option's number.
        person.geoRadius = int.Parse(radiusDD.captionText.text);
        person.updatePositionOnView();
    }

    // UI
    public virtual void OnClick_btn_calibrar()
    {
        this.openPanel();
    }
}
