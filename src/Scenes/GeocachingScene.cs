// The scene geocaching, built in code (see SceneKit).
using System;
using UnityEngine;
using UnityEngine.UI;

public static class GeocachingScene
{
	public static void Build()
	{
		GameObject cam = SceneKit.Obj("Main Camera", null, typeof(Camera));
		cam.tag = "MainCamera";
		GameObject canvas = SceneKit.Obj("Canvas", null, typeof(Canvas));

		// the controller: appConstants, filtros (which adds its refresh_data) and static_maps_control;
		// language joins at the end, with only the labels of this scene
		GameObject control = SceneKit.Obj("GameController", canvas, typeof(appConstants), typeof(filtros), typeof(static_maps_control));
		control.tag = "GameController";
		filtros filters = control.GetComponent<filtros>();
		static_maps_control maps = control.GetComponent<static_maps_control>();

		// the filters: year, chapter and theme with their labels
		GameObject panelFilters = SceneKit.Obj("panelFilters", canvas);
		Text lblYear = SceneKit.Label("lbl_dd_year", panelFilters);
		filters.yearDD = SceneKit.Control<Dropdown>("yearDD", panelFilters);
		Text lblChapter = SceneKit.Label("lbl_dd_chapter", panelFilters);
		filters.chapterDD = SceneKit.Control<Dropdown>("chapterDD", panelFilters);
		Text lblTheme = SceneKit.Label("lbl_dd_theme", panelFilters);
		filters.themeDD = SceneKit.Control<Dropdown>("themeDD", panelFilters);

		// the map: a scroll view whose content is the map image (the map's size in points), with
		// the person on it and the worksheets' circles put there by static_maps_control
		GameObject mapObj = SceneKit.Obj("StaticMap", canvas, typeof(ScrollRect), typeof(ZoomView), typeof(StaticMap));
		StaticMap map = mapObj.GetComponent<StaticMap>();
		ScrollRect scroll = mapObj.GetComponent<ScrollRect>();
		((RectTransform)mapObj.transform).sizeDelta = new Vector2(360, 560);
		GameObject viewport = SceneKit.Obj("Viewport", mapObj);
		((RectTransform)viewport.transform).sizeDelta = new Vector2(360, 560);
		GameObject content = SceneKit.Obj("Content", viewport, typeof(RawImage));
		((RectTransform)content.transform).sizeDelta = new Vector2(640, 640);
		scroll.viewport = (RectTransform)viewport.transform;
		scroll.content = (RectTransform)content.transform;
		map.currCamera = cam.GetComponent<Camera>();
		ZoomView zoom = mapObj.GetComponent<ZoomView>();

		GameObject personObj = SceneKit.Obj("GeoPerson", content, typeof(GeoPerson), typeof(CircleCollider2D));
		GeoPerson person = personObj.GetComponent<GeoPerson>();
		person.personCircle = SceneKit.Obj("personCircle", personObj, typeof(Image)).GetComponent<Image>();
		person.personCircle.gameObject.SetActive(false);
		person.personImage = SceneKit.Obj("personImage", personObj, typeof(Image)).GetComponent<Image>();
		maps.map = map;
		maps.person = person;

		GameObject timeout = SceneKit.Obj("timeoutPanel", mapObj);
		map.timeoutPanel = timeout;
		SceneKit.Button("btnRetry", timeout, "Retry", map, "onClick_Retry");

		// go to an address (under the map, which it moves) and home
		GameObject gotoObj = SceneKit.Obj("GotoAddress", mapObj, typeof(GotoAddress));
		GotoAddress gotoAddr = gotoObj.GetComponent<GotoAddress>();
		SceneKit.Button("btnGoto", gotoObj, "Go to address", gotoAddr, "openPanel");
		gotoAddr.btnHome = SceneKit.Button("btnHome", gotoObj, "Home", gotoAddr, "onClick_btnHome");
		gotoAddr.panelGoto = SceneKit.Obj("panelGoto", gotoObj);
		gotoAddr.inputAddr = SceneKit.Control<InputField>("inputAddr", gotoAddr.panelGoto);
		SceneKit.On(gotoAddr.inputAddr.onValueChanged, gotoAddr, "onValueChanged_Address");
		SceneKit.On(gotoAddr.inputAddr.onEndEdit, gotoAddr, "onEndEdit_Address");
		SceneKit.Button("btnSearch", gotoAddr.panelGoto, "Search", gotoAddr, "onClick_btnSearch");
		SceneKit.Button("btnCloseGoto", gotoAddr.panelGoto, "Close", gotoAddr, "closePanel");
		Button destino = SceneKit.Control<Button>("Destino", gotoAddr.panelGoto);
		Destino d = destino.gameObject.AddComponent<Destino>();
		d.button = destino;
		d.label = destino.GetComponentInChildren<Text>();
		gotoAddr.templateDestino = destino.gameObject;

		// the map's buttons
		GameObject bar = SceneKit.Obj("panelButtons", canvas);
		SceneKit.Button("btnBack", bar, "Back", maps, "onClick_btnBack");
		SceneKit.Button("btnZoomIn", bar, "+", zoom, "stepIn");
		SceneKit.Button("btnZoomOut", bar, "-", zoom, "stepOut");
		Button btnCalibrate = SceneKit.Control<Button>("btn_calibrar", bar);
		Button btnOffline = SceneKit.Control<Button>("btnOfflineMap", bar);
		btnOffline.GetComponentInChildren<Text>().text = "Save map offline";

		// calibrate the radius: a panel that hides itself at start
		GameObject calibObj = SceneKit.Obj("CalibrarRadius", canvas, typeof(CalibrarRadius));
		CalibrarRadius calib = calibObj.GetComponent<CalibrarRadius>();
		calib.person = person;
		Text lblRadius = SceneKit.Label("lbl_radius", calibObj);
		calib.radiusDD = SceneKit.Control<Dropdown>("radiusDD", calibObj);
		SceneKit.On(calib.radiusDD.onValueChanged, calib, "onDropdownChanged_radius");
		SceneKit.Button("btnCloseRadius", calibObj, "OK", calib, "closePanel");
		SceneKit.Click(btnCalibrate, calib, "OnClick_btn_calibrar");

		// save the map offline: the blocker holds the save panel and the progress panel
		GameObject offlineObj = SceneKit.Obj("OfflineMap", canvas, typeof(OfflineMap));
		OfflineMap offline = offlineObj.GetComponent<OfflineMap>();
		offline.targetMap = map;
		offline.blockerPanel = SceneKit.Obj("blockerPanel", offlineObj);
		offline.saveMapPanel = SceneKit.Obj("saveMapPanel", offline.blockerPanel);
		offline.extraZoomDepth = SceneKit.Control<Dropdown>("extraZoomDepth", offline.saveMapPanel);
		offline.extraZoomDepth.options.Add(new Dropdown.OptionData("0"));
		offline.extraZoomDepth.options.Add(new Dropdown.OptionData("1"));
		offline.extraZoomDepth.options.Add(new Dropdown.OptionData("2"));
		offline.extraZoomDepth.captionText.text = "0";
		SceneKit.Button("btnSaveMap", offline.saveMapPanel, "Save", offline, "onClick_Save");
		SceneKit.Button("btnCloseSaveMap", offline.saveMapPanel, "Close", offline, "onClick_closePanel");
		GameObject progress = SceneKit.Obj("progressPanel", offline.blockerPanel, typeof(progress_Indicator));
		offline.progressScript = progress.GetComponent<progress_Indicator>();
		SceneKit.Button("btnCancelSaveMap", progress, "Cancel", offline, "onClick_Cancel");
		progress.SetActive(false);
		SceneKit.Click(btnOffline, offline, "onClick_openPanel");

		SceneKit.Obj("ZoomIcons", canvas, typeof(ZoomIcons));
		LoadingEffect loading = SceneKit.Loading(canvas);
		gotoAddr.loadingEffect = loading;

		maps.geoCirclePrefab = GeoCirclePrefab();
		SceneKit.Fill(canvas, maps.geoCirclePrefab);

		language lang = control.AddComponent<language>();
		lang.lbl_dd_year = lblYear;
		lang.lbl_dd_chapter = lblChapter;
		lang.lbl_dd_theme = lblTheme;
		lang.lbl_radius = lblRadius;
		lang.txt_btn_calibrate = btnCalibrate.GetComponentInChildren<Text>();
		lang.lbl_InputPlaceholderEndereco = (Text)gotoAddr.inputAddr.placeholder;
	}

	// A worksheet on the map: its circle and marker, the label with the name and the button that
	// opens its questions, the average stars, the comments (WorksheetRate) and the blocker that
	// closes them.
	static GameObject GeoCirclePrefab()
	{
		GameObject go = Engine.Prefab("GeoCircle");
		go.AddComponent<CircleCollider2D>();
		GeoCircle circle = go.AddComponent<GeoCircle>();
		WorksheetRate rate = go.AddComponent<WorksheetRate>();
		go.AddComponent<appConstants>();

		circle.circleImage = SceneKit.Obj("circleImage", go, typeof(Image)).GetComponent<Image>();
		circle.markerImage = SceneKit.Obj("markerImage", go, typeof(Image)).GetComponent<Image>();

		circle.fichaLabel = SceneKit.Obj("fichaLabel", go, typeof(Image));
		SceneKit.Label("fichaText", circle.fichaLabel);
		circle.btn_openQuestions = SceneKit.Button("btn_openQuestions", circle.fichaLabel, "Open worksheet", circle, "onClick_openQuestions");
		// the label stays active (Awake looks its Text up); its button works once the worksheet is
		// activated (updateColider enables it)
		circle.btn_openQuestions.enabled = false;

		circle.rateStars = SceneKit.Obj("rateStars", go);
		Stars(circle.rateStars);
		circle.rateStars.SetActive(false);

		circle.userComment = SceneKit.Obj("userComment", go);
		rate.viewComments = SceneKit.Obj("viewComments", circle.userComment);
		rate.SbarComment = SceneKit.Obj("SbarComment", rate.viewComments, typeof(ScrollRect)).GetComponent<ScrollRect>();
		rate.sViewComment_content = SceneKit.Obj("sViewComment_content", rate.SbarComment.gameObject);
		rate.SbarComment.content = (RectTransform)rate.sViewComment_content.transform;
		rate.btnOldMsgs = SceneKit.Button("btnOldMsgs", rate.sViewComment_content, "Older comments", rate, "onClick_btn_msgsGetMore");
		circle.userComment.SetActive(false);
		rate.commentPrefab = CommentPrefab();

		Button blocker = SceneKit.Button("blocker", go, "Close", circle, "onClick_blocker");
		SceneKit.Click(blocker, rate, "onClick_destroyComments");
		circle.blocker = blocker.gameObject;
		return go;
	}

	// One comment as WorksheetRate reads it: child 0 the stars (its first child the five sliders),
	// then the comment, the nickname and the date.
	static GameObject CommentPrefab()
	{
		GameObject go = Engine.Prefab("Comment");
		Stars(SceneKit.Obj("stars", go));
		SceneKit.Label("comment", go);
		SceneKit.Label("nickname", go);
		SceneKit.Label("date", go);
		return go;
	}

	// Five sliders of 0..20 each (a star is 20 points of a 100-point rating).
	static void Stars(GameObject parent)
	{
		GameObject stars = SceneKit.Obj("stars", parent);
		for (int i = 0; i < 5; i++)
		{
			Slider star = SceneKit.Obj("star" + i, stars, typeof(Slider)).GetComponent<Slider>();
			star.minValue = 0;
			star.maxValue = 20;
			star.value = 0;
		}
	}
}
