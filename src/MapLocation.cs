/*
 * Holds a latitude/longitude pair and converts between degrees and a flat grid in meters. Every
 * assignment ends in Set(double, double), which wraps longitude into -180..180, clamps latitude to
 * ±85 and rounds both to six decimals. The static LonToX/XToLon pairs scale both axes by the same
 * constant. The map, circle and person code use them to add distances in meters to positions.
 */
using UnityEngine;
using System;
using System.Globalization;

[System.Serializable]
public class MapLocation {
	// using straight Mercator math, there is a 
    // fwd transform of meters per longitude degree 
    // inv transform of longitude degrees per meter
    [System.NonSerialized]
    public static double FwdTransform = 111319.49079327358;
    [System.NonSerialized]
    public static double InvTransform = 0.000008983152841195214;

	public double latitude;
	public double longitude;
	
	public MapLocation () {} // default 0.0,0.0
	public MapLocation(MapLocation loc)
	{
		this.Set (loc);
	}
	public MapLocation(string slat, string slon)
	{
		this.Set (slat, slon);
	}
	public MapLocation(double lat, double lon)
	{
		this.Set (lat, lon);
	}

	virtual public void Set(MapLocation loc){
		this.Set(loc.latitude, loc.longitude);
	}
	virtual public void Set(string slat, string slon){
        // Text that fails to parse leaves the value at 0, so bad input becomes 0,0 instead of an
        // exception.
        double lat = 0;
        double lon = 0;
        double.TryParse(slat, NumberStyles.Any, CultureInfo.InvariantCulture, out lat);
        double.TryParse(slon, NumberStyles.Any, CultureInfo.InvariantCulture, out lon);
        this.Set(lat, lon);
	}
	
	virtual public void Set(double lat, double lon){
		// normalize longitude to -180..180
		double tweak_lon = (lon+180.0) / 360.0;
		// Values already inside -180..180 are kept, and others shift by whole turns. For example,
		// 190 gives tweak 1.03, floor 1 and a result of -170; -200 gives floor -1 and a result of
		// 160.
		if(Math.Abs(tweak_lon) <= 1.0 && tweak_lon >= 0){
			this.longitude = lon;
		} else {
			// wrap it around
			this.longitude = lon - Math.Floor(tweak_lon) * 360.0;
		}
        this.longitude = Math.Round(longitude, 6);

        // Latitude is clamped, not wrapped: 90 becomes 85.
        this.latitude = lat<-85.0 ? -85.0 : (lat>85.0 ? 85.0 : lat);
        this.latitude = Math.Round(latitude, 6);
    }

    virtual public void setCartog(Vector2d p) { this.setCartog(p.x, p.y); }
    virtual public void setCartog(double x, double y){
        // Latitude comes from y and longitude from x, matching getCartog.
        this.Set(MapLocation.YToLat(y), MapLocation.XToLon(x));
    }

    virtual public Vector2d getCartog(){
        return new Vector2d(MapLocation.LonToX(longitude), MapLocation.LatToY(latitude));
    }
    virtual public double getCartogX(){
        return MapLocation.LonToX(longitude);
    }
    virtual public double getCartogY(){
        return MapLocation.LatToY(latitude);
    }
	
	virtual public bool equals(MapLocation tgt){
		// Compares with a tolerance of 1e-7 degrees instead of exact equality, in line with the
		// six-decimal rounding in Set.
		return Math.Abs(latitude - tgt.latitude) < 1.0e-07 && Math.Abs(longitude - tgt.longitude) < 1.0e-07;
	}
	
	override public string ToString(){
		return (latitude + "," + longitude);
	}
	virtual public string dbgPrint(){
		return ("lat/lon:" + latitude + "," + longitude);
	}

    public static double LonToX(double lon) { return lon * MapLocation.FwdTransform; }
    public static double XToLon(double x) { return x * MapLocation.InvTransform; }
    public static double LatToY(double lat) { return lat * MapLocation.FwdTransform; }
    public static double YToLat(double y) { return y * MapLocation.InvTransform; }
};
