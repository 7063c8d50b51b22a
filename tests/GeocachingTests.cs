// Geocaching: the map, the filters, the markers, the person and radius, activation by
// walking into a circle, a marker's comments, addresses and the offline map.
using System;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GeocachingTests
{
	/// <summary>
	/// A "latitude,longitude" GPS fix. The map and person print it as 38.722301,-9.1393, so the
	/// asserts compare against that printed form, not this constant.
	/// </summary>
	const string Lisbon = "38.7223,-9.1393";
	/// <summary>
	/// The worksheet titles double as marker object names. Paths such as Castle +
	/// "/fichaLabel/btn_openQuestions" reach into a marker.
	/// </summary>
	const string Castle = "Integers at the castle";
	const string Garden = "Fractions in the garden";

	// A signed-in user (the preferences login saves) opening the geocaching scene.
	static App Geocaching(string gps = Lisbon)
	{
		// The app starts in the login scene only so SaveSignIn can store the preferences. The
		// restart into geocaching must come after, on the same data folder, so the scene starts
		// with a signed-in user.
		App app = new App(scene: "login");
		app.SaveSignIn("ana@example.com", "ana123");
		PlayerPrefs.SetString("id_group", "1"); // saved by the worksheet screen, read by play_questions
		app.Restart("geocaching", gps);
		return app;
	}

	static StaticMap Map(App app) => app.Find<StaticMap>("StaticMap");

	/// <summary>
	/// The server's own record for the user with every geocaching worksheet. It checks what was
	/// saved server-side (radius, activation), independent of what the app shows.
	/// </summary>
	static string Ana(App app) => app.Get("refresh_form_subjects?email=ana@example.com&pass=ana123&geocaching=ALL&app=APP");

	[Fact]
	public void MapOpensOnTheDeviceLocationAndZoomsByLevels()
	{
		using App app = Geocaching();
		StaticMap map = Map(app);
		Assert.Equal("38.722301,-9.1393", map.centerLocation.ToString());
		Assert.Equal(1280, map.rawImage.texture.width);
		Assert.Equal(5, map.zoom);

		// The first wheel step of 5 leaves zoom at 5 and the second reaches 6. The content scale
		// is then 0.875, and one step back gives 1.143, which is 1/0.875 to three places.
		app.Run("scroll StaticMap 5");
		Assert.Equal(5, map.zoom);
		app.Run("scroll StaticMap 5");
		Assert.Equal(6, map.zoom);
		Assert.Equal(0.875f, map.scrollView.content.localScale.x, 3);

		app.Run("scroll StaticMap -5");
		Assert.Equal(5, map.zoom);
		Assert.Equal(1.143f, map.scrollView.content.localScale.x, 3);

		// each new image is centred where the view was: only the wheel's own scroll moved it
		double latitude = map.centerLocation.latitude;
		// The wheel's own scrolling may only have moved the centre north, by less than 0.3
		// degrees.
		Assert.InRange(latitude, 38.7223, 38.7223 + 0.3);
		app.Run("scroll StaticMap -5");
		Assert.Equal(4, map.zoom);
		Assert.Equal(latitude, map.centerLocation.latitude, 6);

		app.Run("click btnZoomIn", "click btnZoomIn");
		Assert.Equal(5, map.zoom);

		// the map image fails with no network; retry fetches it again
		WWW.hosts.Remove("maps.googleapis.com");
		Assert.Contains("timeoutPanel/btnRetry [button] Retry", app.Run("click btnHome", "show"));
		WWW.hosts["maps.googleapis.com"] = app.Server.BaseUrl.TrimEnd('/');
		Assert.DoesNotContain("timeoutPanel", app.Run("click btnRetry", "show"));
	}

	[Fact]
	public void DraggingPansTheMap()
	{
		using App app = Geocaching();
		StaticMap map = Map(app);
		// A separate MapLocation is built from the starting centre for the later comparisons.
		MapLocation start = new MapLocation(map.centerLocation);

		// a short drag to the right moves the image under the view: its centre is now west
		app.Run("drag StaticMap 50,0");
		// A short drag only scrolls the current image. The view's centre moves west while
		// centerLocation, the image's centre, stays put.
		Assert.True(map.getViewCenter().longitude < start.longitude);
		Assert.Equal(start.ToString(), map.centerLocation.ToString());

		// left and down past the image's edge: the map asks for a new image east and north
		app.Run("drag StaticMap -450,-200");
		Assert.True(map.centerLocation.longitude > start.longitude + 1);
		Assert.True(map.centerLocation.latitude > start.latitude + 1);
		// A normalized position of 0.5 means the view sits in the middle of the freshly fetched
		// image, so the view centre and centerLocation agree again.
		Assert.Equal(0.5f, map.scrollView.normalizedPosition.x, 3);
		Assert.Equal(map.centerLocation.ToString(), map.getViewCenter().ToString());
	}

	[Fact]
	public void ProjectionRoundTripsAroundTheCentre()
	{
		using App app = Geocaching();
		StaticMap map = Map(app);
		// The castle lies south (38.7139 < 38.7223) and east (-9.1335 > -9.1393) of the centre. So
		// x > 0 and y < 0: x grows east and y grows north.
		Assert.Equal(Vector2.zero, map.XYAtLocation(map.centerLocation));
		MapLocation castle = new MapLocation(38.7139, -9.1335);
		Vector2 xy = map.XYAtLocation(castle);
		Assert.True(xy.x > 0 && xy.y < 0);
		MapLocation back = map.LocationAtXY(xy);
		Assert.Equal(castle.latitude, back.latitude, 4);
		Assert.Equal(castle.longitude, back.longitude, 4);
		Vector2 p = new Vector2(120, -200);
		Vector2 again = map.XYAtLocation(map.LocationAtXY(p));
		Assert.Equal(p.x, again.x, 1);
		Assert.Equal(p.y, again.y, 1);
	}

	[Fact]
	public void FiltersLoadTheGeocachingWorksheetsAsMarkers()
	{
		using App app = Geocaching();
		string all = app.Show();
		// Chapter and theme dropdowns appear only once a specific year or chapter is chosen. Index
		// 2, "All", is the last option in each.
		Assert.Contains("yearDD [dropdown] All {0: Mathematics - 7th grade | 1: Mathematics - 8th grade | 2: All}", all);
		Assert.DoesNotContain("chapterDD", all);
		Assert.Contains(Castle + "/fichaLabel/btn_openQuestions", all);
		Assert.Contains(Garden + "/fichaLabel/btn_openQuestions", all);

		string year = app.Run("select yearDD 0", "show");
		Assert.Contains("chapterDD [dropdown] All {0: Numbers | 1: Geometry | 2: All}", year);
		Assert.DoesNotContain("themeDD", year);

		string theme = app.Run("select chapterDD 0", "select themeDD 1", "show");
		Assert.Contains("themeDD [dropdown] Fractions {0: Integers | 1: Fractions | 2: All}", theme);
		Assert.Contains(Garden, theme);
		Assert.DoesNotContain(Castle, theme);

		// Theme All followed by chapter Geometry drops the garden worksheet, which sits under
		// Numbers/Fractions.
		Assert.DoesNotContain(Garden, app.Run("select themeDD 2", "select chapterDD 1", "show"));

		// all years again: the password goes in the request's body
		StringWriter log = app.LogRequests();
		Assert.Contains(Garden, app.Run("select yearDD 2", "show"));
		Assert.Contains("/refresh_form_subjects?email=ana%40example.com&geocaching=ALL", log.ToString());
		Assert.DoesNotContain("pass=", log.ToString());
	}

	[Fact]
	public void LocationsWrapTheLongitudeAndClampTheLatitude()
	{
		// Latitude clamps to ±85, and longitude wraps by 360: 190 becomes -170 and -190 becomes
		// 170. Strings round to six decimals, and unparseable input gives 0,0.
		Assert.Equal("85,-170", new MapLocation(90, 190).ToString());
		Assert.Equal("-85,170", new MapLocation(-100, -190).ToString());
		Assert.Equal("10.123457,-9.5", new MapLocation("10.1234567", "-9.5").ToString());
		Assert.Equal("0,0", new MapLocation("x", "").ToString());
		Assert.Equal(-9.5, MapLocation.XToLon(MapLocation.LonToX(-9.5)), 9);
	}

	[Fact]
	public void CalibrateOffersRadiusStepsAndSendsTheChoice()
	{
		using App app = Geocaching();
		GeoPerson person = app.Find<GeoPerson>("GeoPerson");
		Assert.Equal("38.722301,-9.1393", person.getLocation().ToString());
		// The caption reads 20, the first option, even though the radius is 25 at this point.
		// Choosing index 2 sets 60.
		Assert.Equal(25, person.geoRadius);

		string open = app.Run("click btn_calibrar", "show");
		Assert.Contains("radiusDD [dropdown] 20 {0: 20 | 1: 40 | 2: 60 | 3: 80 | 4: 100}", open);
		RectTransform circle = (RectTransform)person.personCircle.transform;
		float before = circle.sizeDelta.x;

		app.Run("select radiusDD 2");
		Assert.Equal(60, person.geoRadius);
		// The circle's size scales linearly with the radius: 25 to 60 multiplies it by 2.4.
		Assert.Equal(before * 60 / 25, circle.sizeDelta.x, 2);

		Assert.DoesNotContain("radiusDD", app.Run("click btnCloseRadius", "show"));
		// Closing the panel stores the radius both in the TeacherData preference and on the
		// server.
		Assert.Equal("60", (string)JSON.Parse(PlayerPrefs.GetString("TeacherData"))["radius"]);
		Assert.Equal("60", (string)JSON.Parse(Ana(app))["teacher"]["radius"]);
	}

	[Fact]
	public void WalkingIntoACircleActivatesItsWorksheet()
	{
		using App app = Geocaching();
		// This fix is outside the castle's circle, so the scene stays. The next fix, a little
		// further south, is inside and switches to play_questions for worksheet 6.
		app.Run("gps 38.7160,-9.1335");
		Assert.Equal("geocaching\n", app.Run("scene"));

		app.Run("gps 38.7141,-9.1337");
		Assert.Equal("play_questions\n", app.Run("scene"));
		Assert.Equal("6", PlayerPrefs.GetString("current_id_worksheet"));
		JSONNode castle = JSON.Parse(Ana(app))["worksheets"][0];
		Assert.Equal("6", (string)castle["id_worksheet"]);
		Assert.Equal("true", (string)castle["worksheet_activated"]);

		// home comes back to the map; the castle's label now opens its questions
		app.Run("click btnHome", "press " + Castle, "press " + Garden);
		Assert.Equal("geocaching\n", app.Run("scene"));
		Assert.True(app.Find<Button>(Castle + "/fichaLabel/btn_openQuestions").enabled);
		Assert.False(app.Find<CircleCollider2D>(Castle).enabled);
		Assert.DoesNotContain(Garden + "/fichaLabel/btn_openQuestions", app.Show());

		app.Run("click " + Castle + "/fichaLabel/btn_openQuestions");
		Assert.Equal("play_questions\n", app.Run("scene"));
	}

	[Fact]
	public void MarkerShowsItsNameStarsAndComments()
	{
		using App app = Geocaching();
		string marker = app.Run("press " + Castle, "show");
		Assert.Contains(Castle + "/fichaLabel/fichaText \"" + Castle + "\"", marker);
		string stars = string.Concat(Enumerable.Range(0, 5).Select(i => app.Find<Slider>(Castle + "/rateStars/stars/star" + i).value + " "));
		// The five star sliders' values, joined with a trailing space.
		Assert.Equal("20 20 20 20 4 ", stars);
		// Only some comments show at first. btnOldMsgs loads the older ones and then disappears.
		Assert.Contains("sViewComment_content/0/comment \"Loved it.\"", marker);
		Assert.Contains("sViewComment_content/0/nickname \"AnaS\"", marker);
		Assert.Contains("sViewComment_content/0/date \"09/09/2024,18:01:02\"", marker);
		Assert.Contains("sViewComment_content/2/comment \"A bit far from my school.\"", marker);
		Assert.DoesNotContain("Nice view", marker);
		Assert.Contains("btnOldMsgs [button] Older comments", marker);

		string more = app.Run("click btnOldMsgs", "show");
		Assert.Contains("comment \"Nice view, the photo question was fun.\"", more);
		Assert.Contains("comment \"Great walk up to the castle!\"", more);
		Assert.DoesNotContain("btnOldMsgs", more);

		// Clicking the marker's blocker closes its label and comment list.
		string closed = app.Run("click " + Castle + "/blocker", "show");
		Assert.DoesNotContain("fichaText", closed);
		Assert.DoesNotContain("comment", closed);

		// opened again with no rating, no star keeps the earlier one
		app.Find<GeoCircle>(Castle).getMarker().average_rating = 0;
		app.Run("press " + Castle);
		Assert.Equal(0, app.Find<Slider>(Castle + "/rateStars/stars/star0").value);
	}

	[Fact]
	public void GoToAnAddressAndHome()
	{
		using App app = Geocaching();
		StaticMap map = Map(app);
		string found = app.Run("click btnGoto", "type inputAddr lisboa", "show");
		// Each geocoding result becomes a Destino(Clone) button. Clicking one closes the panel and
		// recentres the map on that place.
		Assert.Contains("Destino(Clone) [button] Castelo de São Jorge, Rua de Santa Cruz do Castelo, 1100-129 Lisboa, Portugal", found);
		Assert.Contains("Destino(Clone) [button] Avenida da Liberdade, Lisboa, Portugal", found);

		Assert.DoesNotContain("panelGoto", app.Run("click Destino(Clone)", "show"));
		Assert.Equal("38.7139,-9.1335", map.centerLocation.ToString());

		// no match: the panel stays, with no destinations
		string none = app.Run("click btnGoto", "type inputAddr Atlantis Road 99", "show");
		Assert.Contains("panelGoto/inputAddr [input] \"Atlantis Road 99\"", none);
		Assert.DoesNotContain("Destino(Clone)", none);

		// btnHome recentres on the device's GPS location, not on the last destination.
		app.Run("click btnHome");
		Assert.Equal("38.722301,-9.1393", map.centerLocation.ToString());
	}

	[Fact]
	public void SaveTheMapOffline()
	{
		using App app = Geocaching();
		// Saving closes the OfflineMap panel and writes MapCache/map.png, whose first bytes are
		// the PNG signature's 0x89 and 'P'.
		Assert.Contains("extraZoomDepth [dropdown] 0", app.Run("click btnOfflineMap", "show"));
		string saved = app.Run("click btnSaveMap", "show");
		Assert.DoesNotContain("Canvas/OfflineMap", saved);
		byte[] png = File.ReadAllBytes(Path.Combine(app.Data, "MapCache", "map.png"));
		Assert.Equal(0x89, png[0]);
		Assert.Equal((byte)'P', png[1]);
		Assert.DoesNotContain("StaticMap(Clone)", saved);

		// with no connection no map image is cached
		app.StopServer();
		// With the server down the save fails, and the map.png written by the first save no longer
		// exists afterwards.
		app.Run("click btnOfflineMap", "click btnSaveMap");
		Assert.False(File.Exists(Path.Combine(app.Data, "MapCache", "map.png")));
	}
}
