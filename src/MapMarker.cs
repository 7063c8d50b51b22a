/*
 * Describes one worksheet marker: color, label, position, radius in meters, and the worksheet's
 * id, rating and activation state. The long constructor parses text fields, and every radius
 * passes through the clamp in setRadius.
 */
using UnityEngine;
using System;
using System.Globalization;

[System.Serializable]
public class MapMarker {
	/// <summary>
	/// Translucent red, used when no color is given or the hex text fails to parse.
	/// </summary>
	[System.NonSerialized] private static Color defaultColor = new Color(1, 0, 0, 0.4f);
	
	[System.NonSerialized] public Color color = defaultColor;
	[System.NonSerialized] public string label = string.Empty;
	[System.NonSerialized] public MapLocation location;
	[System.NonSerialized] public int radius = 1;
	[System.NonSerialized] public bool isActive = true;

	public int idWorkSheet;
	public double average_rating;
	public bool worksheet_activated;

    public MapMarker() {
		this.location = new MapLocation();
		// A marker built without data starts inactive.
		this.isActive = false;
	}
	public MapMarker(MapLocation loc, string r)
	{
		this.location = loc;
		this.setRadius(r);
	}
	public MapMarker(string colStr, string idWsheet, string avRate, string ws_activated, string lbl, MapLocation loc, string r)
	{
		Color col;
        // The color text comes without the leading '#', which is added here for ColorUtility.
        if(!ColorUtility.TryParseHtmlString("#" + colStr, out col)){
            Console.WriteLine("fail to read color:" + colStr);
            col = defaultColor;
        }
		
		this.color = col;
		this.label = lbl;
		// The worksheet id uses int.Parse and throws on bad text, while rating and activation fall
		// back to 0 and false.
		this.idWorkSheet = int.Parse(idWsheet);
        double.TryParse(avRate, NumberStyles.Any, CultureInfo.InvariantCulture, out this.average_rating);
        bool.TryParse(ws_activated, out this.worksheet_activated);
			
		this.location = loc;
		this.setRadius(r);
	}
	
	public virtual void setRadius(string radiusStr){
        int tmpRadius = 0;
		// Text that fails to parse yields 0, which the clamp raises to 10.
		int.TryParse(radiusStr, NumberStyles.Any, CultureInfo.InvariantCulture, out tmpRadius);
        this.setRadius(tmpRadius);
	}
    public virtual void setRadius(int newR)
    {
        this.radius = newR < 10 ? 10 : (newR > 20000000 ? 20000000 : newR); // 2*pi*earth radius = 40.075.000 metros, raio=20.000.000
	}
	
	
	// to Milage URL
	public virtual string ToMilageURL(){
		// Builds a query fragment starting with '&', ready to append after existing parameters.
		return	("&latitude=" + this.location.latitude + 
						"&longitude=" + this.location.longitude + 
						"&radius=" + this.radius);
	}

	
	public virtual string dbgPrint(){
		return "loc:" + location.ToString() + " col:" + color + " r:" + radius + " lbl:" + label;
	}
}
