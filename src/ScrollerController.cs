using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using SimpleJSON;

[System.Serializable]
public class ScrollerController : MonoBehaviour, IEnhancedScrollerDelegate {

	public InputField inputFilter;
	[System.NonSerialized]
	public string defaultLabel = string.Empty;
	[System.NonSerialized]
	public string filterLabel = string.Empty;
	[System.NonSerialized]
	public string nameValueKey = string.Empty; //Key para buscar o Valor no campo JSON
	public EnhancedScroller myScroller;
	public ScrollerCell CellViewPrefab;
	private GameObject scrollerList;
	public GameObject blocker;
	public Button btn_SelectedName;
	private Text selectedName;
	
	private Text inputFilterPlaceholder;
	private Canvas canvas;
	private JSONNode dataItems;
	//CONTROLE DE FILTER
	private JSONNode filterData = new JSONArray ();
	private int filterCount = 0;
	private JSONNode emptyItem = new JSONClass();
	private JSONNode emptyList = new JSONArray();
	[System.NonSerialized]
	public DropdownFilter currentFilter = DropdownFilter.Contains;

	public JSONNode selectedItem;//Save only sellected item 

	public delegate void eventSelectItem(int indexItem);
	public eventSelectItem onChange_callback;

	[System.Serializable]
	public enum DropdownFilter
	{
		Contains,
		StartsWith
	}

	public void Start() {
		emptyList [0] = emptyItem;

		inputFilterPlaceholder = inputFilter.GetComponentInChildren<Text> ();
		selectedName = btn_SelectedName.GetComponentInChildren<Text> ();
		selectedName.text = string.Empty;
		scrollerList = myScroller.transform.parent.gameObject;
		canvas = GetComponent<Canvas>();
		blocker.GetComponent<Button> ().onClick.AddListener (() => hideList());
		
		// tell the scroller that this script will be its delegate
		myScroller.Delegate = this;
		hideList ();
	}
	
	/// <summary>
	/// SET os data
	/// </summary>
	/// <param name="data">Data.</param>
	public void setData(JSONNode data, string valueKey, bool clearFilter){
		nameValueKey = valueKey;
		dataItems = data;

		selectedItem = emptyItem;

		//SE não houver node, uma pseudo lista vai com item vazio (ScrollerController.emptyItem), para evitar crash do scrollerView
		if (data != null) {
			int dataIndex=0;
			foreach (JSONNode item in data.Childs) {
				item["_dataIndex"] = ""+dataIndex++;//Save index of data

				if (item ["isOn"] != null && bool.Parse (item ["isOn"]))
					selectedItem = item;
			}
		} else
			data = emptyList;

		print ("setData:" + data.ToString ());
		print ("setData,selectedItem:" + (selectedItem != null ? selectedItem.ToString () : "null"));
		selectName (selectedItem);
		if (clearFilter) {
			inputFilter.text = string.Empty;
			filter ();
		}
	}

	/// <summary>
	/// Hides the list.
	/// </summary>
	public void hideList(){
		btn_SelectedName.gameObject.SetActive (true);
		scrollerList.SetActive (false);
		blocker.SetActive (false);
		canvas.overrideSorting = false;
	}
	/// <summary>
	/// Shows the list.
	/// </summary>
	public void showList(){
		//SE não for setado nenhuma data, não exibe lista vazia, para evitar crash do scrollerView
		if (dataItems == null)
			return;

		inputFilterPlaceholder.text = filterLabel;

		btn_SelectedName.gameObject.SetActive (false);
		scrollerList.SetActive (true);
		blocker.SetActive (true);
		canvas.overrideSorting = true;
	}

	/// <summary>
	/// Evento para exibição da SchoolList.
	/// </summary>
	public void onClick_showSchoolList(){
		if (scrollerList.activeSelf)
			hideList ();
		else {
			showList ();
			filter ();
			inputFilter.Select(); //abre o teclado
			inputFilter.MoveTextEnd(false);
		}
	}

	/// <summary>
	/// Exibe a cidade selecionada pelo usuario
	/// </summary>
	public void selectName(JSONNode node){
		if (dataItems != null)
			foreach (JSONNode item in dataItems.Childs) 
				item ["isOn"] = "false";

		if (node != null && node != emptyItem) {
			selectedItem = node;
			selectedItem ["isOn"] = "true";

			selectedName.text = node [nameValueKey];

			print ("selectedItem:" + node.ToString ());
			
			hideList ();

			//Informa que mudou o valor da COMBO
			if (onChange_callback != null)
				onChange_callback(int.Parse(node ["_dataIndex"]));
		} else {
			selectedItem = emptyItem;
			selectedName.text = defaultLabel;
			
		}		
		myScroller.RefreshActiveCellViews ();

	}
	/// <summary>
	/// Busca o campo do objeto selected
	/// </summary>
	/// <returns>The value.</returns>
	/// <param name="key">Node key.</param>
	public string selectedValue( string key){
		return (selectedItem[ key ]);
	}

	#region FILTER
	/// <summary>
	/// Evento OnChangeValue do campo de filtro da lista
	/// </summary>
	public void onChange_Filter(){
		filter ();
	}

	/// <summary>
	/// Filtra a GRID através do campo informado pelo usuario no InputField filter
	/// </summary>
	public void filter(){

		filterCount = 0;

		if (inputFilter.text.Length > 0) {
			switch(currentFilter){
			case DropdownFilter.StartsWith:
				filterStartsWith ();
				break;
			case DropdownFilter.Contains:
				filterContains ();
				break;
			}
		} else if (dataItems != null) {
			foreach (JSONNode item in dataItems.Childs) {
				filterData[filterCount++] = item;
			}
		}	
		myScroller.ReloadData(0);
	}

	/// <summary>
	/// Filtro de cidades contendo TEXTO "contains"
	/// </summary>
	public void filterContains(){
		string filterValue = inputFilter.text.ToLower();
		
		foreach (JSONNode value in dataItems.Childs) {
			
			string label = value [nameValueKey];
			
			if (label.ToLower().Contains (filterValue)) {
				filterData[filterCount++] = value;
			}
		}
	}
	
	/// <summary>
	/// Filtro de Cidades iniciadas com TEXTO "startsWith"
	/// </summary>
	public void filterStartsWith(){
		string filterValue = inputFilter.text.ToLower();
		
		foreach (JSONNode value in dataItems.Childs) {
			
			string label = value [nameValueKey];
			
			if (label.ToLower().StartsWith (filterValue)) {
				filterData[filterCount++] = value;
			}
		}
	}
	#endregion

	#region lISTVIEW_SCROLLER (DELEGATE)
	/// <summary>
	/// Get total cell quantity in dataFilter.
	/// </summary>
	/// <returns>Total cell</returns>
	/// <param name="scroller">Scroller.</param>
	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return dataItems != null ? filterCount : 0;
	}
	
	/// <summary>
	/// Altura da célula.
	/// </summary>
	/// <returns>The cell size.</returns>
	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		return 20;
	}
	
	/// <summary>
	/// Get a cell. This will create a new cell if necessary.
	/// </summary>
	/// <returns>The cell view.</returns>
	/// <param name="scroller">Scroller.</param>
	/// <param name="dataIndex">Data index.</param>
	/// <param name="cellIndex">Cell index.</param>
	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{	
		ScrollerCell cellView = scroller.GetCellView( CellViewPrefab) as ScrollerCell;
		cellView.SetData(filterData[dataIndex], nameValueKey, onClick_CellCB);
		cellView.transform.name = filterData [dataIndex] [nameValueKey];

		return cellView;
	}

	/// <summary>
	/// Evento de click da CELL
	/// </summary>
	/// <param name="item">Item.</param>
	public void onClick_CellCB(JSONNode item){
		selectName (item);
	}
	#endregion

}
