/*
 * Lets the user pick one or more files through UniFileBrowser, reads their bytes from disk under a
 * size limit, and adds them to a WWWForm. OpenFile fills filePath and currentFolder and then calls
 * readFiles. readFiles loads each name through loadFile into fileData and collects the results in
 * fileDataList. OK is shown only once every file has loaded, and KO after a failed read.
 */
using System.Linq;
using UnityEngine;
using Array = UnityScript.Lang.Array;

public class fileSelector : MonoBehaviour 
{
	public GameObject cenaObj;
	public confirmation msgScript;
	[Space(2)]
	public bool isMultiFile;
	public System.Collections.Generic.List<SFB.ExtensionFilter> extensions = new System.Collections.Generic.List<SFB.ExtensionFilter>();
	public UnityEngine.UI.Text text_label;
	public UnityEngine.UI.InputField filePath;
	public UnityEngine.UI.Button OK;
	public UnityEngine.UI.Button KO;
	public UnityEngine.UI.Text openButtonText;
	public UnityEngine.UI.Text enterPathText;
	
	byte[] fileData;
	Array fileDataList = new Array();
	string currentFolder;
	byte[] empty = System.Text.Encoding.UTF8.GetBytes(string.Empty);
	int SIZELIMIT;
	string labelFileDialog = string.Empty;
	string labelErrFilesize;

	void Awake () 
	{
		
	}

	void Start()
	{
		language l_script = cenaObj.GetComponent<language>();
		openButtonText.text = l_script.getText("btn_open");
		enterPathText.text = l_script.getText("field_file");
		labelErrFilesize = l_script.getText("labelErrFilesize");
		
		fileData = empty;

		TeacherData TDScript = gameObject.AddComponent<TeacherData>();
		// The setting is read as megabytes and scaled by 1e6, so "50" gives a limit of 50,000,000
		// bytes; until Start runs, SIZELIMIT is 0 and loadFile rejects every existing file.
		SIZELIMIT = (int)(int.Parse(TDScript.getText("max_file_size_upload_videos")) * 1e6f);
	}

	// Update is called once per frame
	void Update ()
	{
	}

	public virtual byte[] getData()
	{
		return fileData;
	}

	public virtual void setLabel(string lbl)
	{
		text_label.text = lbl;
	}

	public virtual void setLabelFileDialog(string lbl)
	{
		labelFileDialog = lbl != null ? lbl : string.Empty;
	}
	
	public virtual void addExtension(string label, string ext)
	{
		if(!string.IsNullOrEmpty(ext))
			extensions.Add(new SFB.ExtensionFilter(label, new []{ ext }));
	}
	
	public virtual string getExtension()
	{
		// Returns the text after the last dot, e.g. "a.mp4; b.avi" gives "avi"; with no dot,
		// LastIndexOf gives -1, so the whole text is returned.
		return (fileData != null && fileData.Length > 0) 
			? 
			filePath.text.Substring(filePath.text.LastIndexOf(".") + 1) 
			: string.Empty;
	}
	
	public virtual void clearFilename()
	{
		filePath.text = string.Empty;
		fileData = empty;
		fileDataList.clear();
		OK.gameObject.SetActive(false);
		if(KO != null)
			KO.gameObject.SetActive(false);
	}
	
	public virtual void onClick_filePath()
	{
	}
	
	public virtual void onClick_Select()
	{
	    // Only the first filter is used, so extensions must hold at least one entry or First
	    // throws.
	    print("ext:" + extensions.First().Extensions);
		UniFileBrowser.use.SetFileExtensions(extensions.First().Extensions);
		UniFileBrowser.use.OpenFileWindow(OpenFile);
		print("UNIFileBrowser title:" + labelFileDialog);
		UniFileBrowser.use.SetWindowTitle(labelFileDialog);
	}

	public virtual void OpenFile(string[] files)
	{	
		if(files.Length == 0 || files[0] == string.Empty)
			return;
			
	    for(int i=0; i<files.Length; i++)
		{
			print("paths:" + files[i]);
			if(files[i].StartsWith("file://"))
				files[i] = WWW.UnEscapeURL(files[i].Substring(7));
		}

		char pathChar = UniFileBrowser.use.getPathChar();
		System.Collections.Generic.List<string> sorteadFile = new System.Collections.Generic.List<string>(files);
		sorteadFile.Sort(delegate(string a, string b) { return string.Compare(a, b, System.StringComparison.OrdinalIgnoreCase); });
		string[] sorted = sorteadFile.ToArray();
			
		foreach(string file in sorted)
			print("sortedSelect: " + file);
		// Sorting is ordinal and case-insensitive, and every name is later read from the first
		// sorted path's folder, e.g. /v/b.mp4 and /v/A.mp4 give folder /v/ and text "A.mp4;
		// b.mp4"; single-file mode keeps only the first name.
		currentFolder = sorted[0].Substring(0, sorted[0].LastIndexOf(pathChar) + 1);		
		string finalFile = sorted[0].Substring(sorted[0].LastIndexOf(pathChar) + 1);
		
		if(isMultiFile)
			for(int i=1; i<sorted.Length; i++)
				finalFile = finalFile + "; " + sorted[i].Substring(sorted[i].LastIndexOf(pathChar) + 1);

		filePath.text = finalFile;
		readFiles();
	}
	
	public virtual void readFiles()
	{
		string filename = filePath.text;
		
		fileData = empty;
		fileDataList.clear();
		OK.gameObject.SetActive(false);
		if(KO != null)
			KO.gameObject.SetActive(false);

		// The joined list from OpenFile is split back on ';', and each part is trimmed of the
		// space added after the separator.
		if(filename.IndexOf(";") == -1)
		{
			if(!loadFile(currentFolder + filename))
			{
				print("singlefileRead fail:" + currentFolder + filename);
				clearFilename();
				
				if(KO != null)
					KO.gameObject.SetActive(true);
				return;
			}

			OK.gameObject.SetActive(true);
			fileDataList.push(fileData);
		}
		else
		{
			string[] allFiles = filename.Split(new char[]{';'});
			int totalFileLenght = 0;
			
			foreach(string file in allFiles)
			{
				if(!loadFile(currentFolder + file.Trim()))
				{
					print("multifileRead fail:" + currentFolder + file.Trim());
					clearFilename();
					
					if(KO != null)
						KO.gameObject.SetActive(true);
					return;
				}
				
				totalFileLenght += fileData.Length;

				// The running total is checked after each file, so files that each pass loadFile
				// can still fail together here, and clearFilename drops those already collected.
				if(totalFileLenght > SIZELIMIT)
				{
					showFileSizeExceeded();
					clearFilename();
					return;
				}
				
				fileDataList.push(fileData);				
			}
			
			OK.gameObject.SetActive(true);		
		}
		
		print("num files read:" + fileDataList.length);
	}
	
	public virtual bool loadFile(string filename)
	{
		if(string.IsNullOrEmpty(filename)) return false;

		System.IO.FileInfo fileInfo = new System.IO.FileInfo(filename);

		fileData = empty;
		if(fileInfo.Exists)
		{
			print("fileRead:" + filename + "\nfilesize:" + fileInfo.Length + " Limit:" + SIZELIMIT);
			// The comparison is strict, so a file of exactly SIZELIMIT bytes is rejected; a
			// missing file returns false without a message.
			if(fileInfo.Length < SIZELIMIT)
			{
				fileData = System.IO.File.ReadAllBytes(filename);
				return true;
			}
			else
				showFileSizeExceeded();
		}
		
		return false;
	}
	
	public virtual void showFileSizeExceeded()
	{
		msgScript.setLabelConfirm("OK");
		// Dividing by 1e6 shows the limit in the setting's units, e.g. 50000000 shows "50Mb";
		// closing the message empties the path field.
		msgScript.showMsg(labelErrFilesize + " " + (SIZELIMIT/1e6f) + "Mb", () => filePath.text = string.Empty);
	}

	public virtual void fillForm(UnityEngine.WWWForm form, string keyWord, int alinea)
	{
		print("fillFormObjectName:" + gameObject.name);
		
		// For keyWord "video", alinea 2 and three files, the data goes under video2, video2p2 and
		// video2p3, and video_part_count2 is 3 unless keyWord starts with "instruction".
		form.AddField("status_" + keyWord + alinea, fileDataList.length > 0 ? "upload" : "noupload");
		for(var i=0; i<fileDataList.length; i++)
		{
			string final = keyWord + alinea;
			if(i > 0)
				final += "p" + (i+1);
				
			print(final + " size:" + (fileDataList[i] as byte[]).Length);
			form.AddBinaryData(final, (fileDataList[i] as byte[]));
		}
		
		if(!keyWord.StartsWith("instruction"))
			form.AddField(keyWord + "_part_count" + alinea, fileDataList.length);
	}
}
