/*
 * Draws a draggable IMGUI dialogue that browses folders, drives and a list of projects, using
 * static state on FileIO. FileIO.GUIno picks which of four screens Display draws on each call,
 * FileIO.dI is the folder being listed, and FileIO.path receives the chosen file. Each screen
 * method returns a full path when an entry is clicked, or "" otherwise. Display stores that
 * result, and on a later call, if the file exists, it calls FileIO.LoadHandle and then
 * FileIO.CloseGUI. Start must run before OnGUI, because it loads the skin and icons, centres the
 * window and builds the extension patterns that the listings use.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class FileGUI : MonoBehaviour
{
	//public vars
	public int DialogueWidth = 600;
	/// <summary>
	/// Start reads both sizes to centre the window, and every screen reads them to size its boxes.
	/// The path field (430 wide) and the parent button (at x 485) have fixed positions, so they
	/// line up with the default width of 600.
	/// </summary>
	public int DialogueHeight = 384;

	//private vars
	Vector2 scrollPosition = Vector2.zero;
	/// <summary>
	/// Holds the search patterns built in Start from FileIO.FileExt. Each one is passed on its own
	/// to DirectoryInfo.GetFiles.
	/// </summary>
	List<string> extnList = new List<string>();
	/// <summary>
	/// Holds the drives whose folders could be listed. It is rebuilt each time the parent button is
	/// pressed at the root.
	/// </summary>
	List<string> validdrives = new List<string>();

	/// <summary>
	/// Kept between calls because GUI.TextField only returns the edited text, so the typed name has
	/// to be fed back in on every call.
	/// </summary>
	string newprojectname = "";
	/// <summary>
	/// The message shown under the name field. It is cleared on each Create press, and an empty
	/// string hides the label.
	/// </summary>
	string err = "";

	GUISkin FileIO_Skin;
	Texture2D Icn_ProjectLoad;
	Texture2D Icn_Folder;
	Texture2D Icn_SmallFolder;
	Texture2D Icn_ParentFolder;
	Texture2D Icn_File;
	Texture2D Icn_File_Project;
	Texture2D Icn_File_3d;
	Texture2D Icn_File_Image;
	Texture2D Icn_File_Movie;
	Texture2D Icn_File_Audio;
	/// <summary>
	/// GetIcon sets this before each pattern's files are listed, so all files matched by one
	/// pattern share one icon.
	/// </summary>
	Texture2D Icon;
	/// <summary>
	/// GUI.Window returns the rect after any drag, and storing it back keeps the window where the
	/// user moved it.
	/// </summary>
	Rect DialogueBox;
	string showext;
	string[] drives;
	/// <summary>
	/// While true, the folder screens list validdrives in place of FileIO.dI. The parent button
	/// sets it when pressed at the root, and picking a drive clears it.
	/// </summary>
	bool drivelevel;
	/// <summary>
	/// Keeps FileIO.dI while each drive is probed, so the current folder can be put back
	/// afterwards.
	/// </summary>
	DirectoryInfo oldDI;
	/// <summary>
	/// The platform's separator, used to join a folder path with FileIO.projectdatafile.
	/// </summary>
	string sep;
	
    void Start()
    {
		newprojectname = "";
		err = "";
		sep = Path.DirectorySeparatorChar.ToString ();
		FileIO_Skin = (GUISkin)Resources.Load("FileIO_Skin");
		
        Icn_ProjectLoad = (Texture2D)Resources.Load("FILEIO_ProjectLoadLogo_img");
        
        //file icons
        Icn_Folder = (Texture2D)Resources.Load("FILEIO_folder_img");
        Icn_SmallFolder = (Texture2D)Resources.Load("FILEIO_folder_s_img");
        Icn_ParentFolder = (Texture2D)Resources.Load("FILEIO_folder_ps_img");
		Icn_File = (Texture2D)Resources.Load("FILEIO_file_img");
		Icn_File_Project = (Texture2D)Resources.Load("FILEIO_file_project_img");
		Icn_File_3d = (Texture2D)Resources.Load("FILEIO_file_3d_img");
        Icn_File_Image = (Texture2D)Resources.Load("FILEIO_file_art_img");
        Icn_File_Movie = (Texture2D)Resources.Load("FILEIO_file_movie_img");
        Icn_File_Audio = (Texture2D)Resources.Load("FILEIO_file_sound_img");

		Icon = Icn_File;
		
        // Centres the window once. For example, a 1920x1080 screen with the default sizes gives x
        // = 960 - 300 = 660 and y = 540 - 192 = 348.
        DialogueBox = new Rect(Screen.width / 2 - DialogueWidth / 2,
            Screen.height / 2 - DialogueHeight / 2, DialogueWidth, DialogueHeight);

		string filext = FileIO.FileExt;
		// Builds the label text. For example, "*.obj,*.png" becomes " .obj, .png" and then " .obj
		// / .png".
		showext = filext.Replace ("*", " ");
		showext = showext.Replace (",", " /");

		// Each pattern is added in lower case and in upper case too unless that is already
		// listed (a bare "" would list everything twice), and each is passed to GetFiles on its
		// own. For example, "*.obj,*.Png" gives "*.obj", "*.OBJ", "*.png" and "*.PNG".
		foreach (string extn in filext.Split(new char[] {','}))
		{
			extnList.Add(extn.ToLower());
			if (!extnList.Contains(extn.ToUpper()))
			{
				extnList.Add(extn.ToUpper());
			}
		}
    }

    void OnGUI()
    {
        GUI.skin = FileIO_Skin;
        // Display draws the window's contents under window id 0.
        DialogueBox = GUI.Window(0, DialogueBox, Display, "");
    }

    void Display(int windowID)
    {
        GUILayout.BeginArea(new Rect(10, 10, DialogueWidth-20, DialogueHeight-20));

		// In the modes that list FileIO.dI, a folder that can't be listed, as one without read
		// permission, sends the browser back to its parent.
		if (FileIO.GUIno != 1 && !drivelevel) {
			try {
				FileIO.dI.GetDirectories();
			} catch {
				FileIO.dI = FileIO.dI.Parent;
			}
		}
		// In cases 0, 1 and 3 the selector is drawn only while FileIO.path is empty. Once a click
		// returns a path, a later call loads it and closes the dialogue, but only if that file
		// exists.
		switch (FileIO.GUIno) {
		case 0: //Open file browser
			if (FileIO.path == "") {
				FileIO.path = FileSelector (FileIO.FileExt);
			} else if (File.Exists (FileIO.path)) {
				FileIO.LoadHandle ();
				FileIO.CloseGUI ();
			}
			break;
		case 1: //Open Project browser
			if (FileIO.path == "") {
				FileIO.path = ProjectBrowser ();
			} else if (File.Exists (FileIO.path)) {
				FileIO.LoadHandle ();
				FileIO.CloseGUI ();
			}
			break;
		case 2: //Open Create New Project from browser
			// This screen creates, loads and closes by itself, so FileIO.path is not checked here.
			ProjectCreateSelector ();
			break;
		case 3: //Open Find Existing Project from browser
			if (FileIO.path == "") {
				FileIO.path = ProjectBrowseSelector ();
			} else if (File.Exists (FileIO.path)) {
				FileIO.LoadHandle ();
				FileIO.CloseGUI ();
			}
			break;
		}
        GUILayout.EndArea();
        // Called with no rect, so the whole window can be dragged. It comes after the controls so
        // their clicks are handled first.
        GUI.DragWindow();
    }

	#region Methods and Subroutines
	/// <summary>
	/// Shows the current folder's subfolders, then the files that match each pattern. Clicking a
	/// folder moves into it, and clicking a file returns its full path. When nothing was picked it
	/// returns "".
	/// </summary>
	string FileSelector(string FileExt)
	{
		GUI.Box (new Rect (0, 0, 64, 64), Icn_Folder);
		GUI.Label (new Rect (64, 0, DialogueWidth - 114, 64), FileIO.FBTitle);

		if (!drivelevel) {
			GUI.TextField (new Rect (50, 64, 430, 32), "Path: " + FileIO.dI.FullName);
		} else {
			GUI.TextField (new Rect (50, 64, 430, 32), "Connected Storage: ");
		}
		
		if (GUI.Button (new Rect (485, 64, 32, 32), Icn_ParentFolder))
		{
			// The parent button climbs one level until FileIO.dI equals FileIO.RootDir. At the
			// root, or when already at drive level, it switches to the drive list instead. It
			// probes each logical drive by listing its folders and drops any drive that throws;
			// FileIO.dI is swapped in and restored for each probe.
			if (FileIO.dI.FullName != FileIO.RootDir && !drivelevel) {
				FileIO.dI = FileIO.dI.Parent;
			} else {
				drivelevel = true;
				drives = System.IO.Directory.GetLogicalDrives();
				validdrives = new List<string>();
				foreach (string driveletter in drives) {
					Boolean valid;
					try {
						oldDI = FileIO.dI;
						FileIO.dI = new DirectoryInfo(driveletter);
						FileIO.dI.GetDirectories();
						valid = true;
					} catch {
						valid = false;
					}
					FileIO.dI = oldDI;
					if (valid) {
						validdrives.Add(driveletter);
					}
				}
			}
		}
		
		GUI.Box (new Rect (50, 105, DialogueWidth - 112, DialogueHeight - 176), "", "BrowserFileBox");
		
        GUILayout.BeginArea(new Rect(60, 107, DialogueWidth - 100, DialogueHeight - 179));
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		
		if (!drivelevel) {
			foreach (DirectoryInfo DI in FileIO.dI.GetDirectories())
			{
				// A folder counts as a project when it holds FileIO.projectdatafile. In this
				// screen it only changes the icon, and clicking still moves into the folder.
				if (File.Exists(DI.FullName + sep + FileIO.projectdatafile)) {
					if (GUILayout.Button(new GUIContent(DI.Name,Icn_File_Project),"BrowserItem"))
					{
						FileIO.dI = DI;
					}
				} else {
					if (GUILayout.Button(new GUIContent(DI.Name,Icn_SmallFolder),"BrowserItem"))
					{
						FileIO.dI = DI;
					}
				}
			}
			
			HashSet<string> listed = new HashSet<string>();
			foreach (string CurrentFileType in extnList)
			{
				GetIcon (CurrentFileType);
				foreach (FileInfo fI in FileIO.dI.GetFiles(CurrentFileType))
				{
					// Where names match whatever their case, a file found by both cases of its
					// pattern is listed once.
					if (listed.Add(fI.FullName) && GUILayout.Button(new GUIContent(fI.Name,Icon),"BrowserItem"))
					{
						// Ends the scroll view and area before the early return, so every
						// GUILayout Begin call still has its matching End.
						GUILayout.EndScrollView();
						GUILayout.EndArea();
						return fI.FullName;
					}
				}
			}

		} else {
			foreach (string driveletter in validdrives) {
				if (GUILayout.Button(new GUIContent(driveletter,Icn_SmallFolder),"BrowserItem"))
				{
					oldDI = FileIO.dI;
					FileIO.dI = new DirectoryInfo(driveletter);
					FileIO.dI.GetDirectories();
					// Sets RootDir to the chosen drive's root, so later presses of the parent
					// button stop there and show the drive list again.
					FileIO.RootDir = FileIO.dI.Root.ToString();
					drivelevel = false;
				}
			}
		}
		
        GUILayout.EndScrollView();
        GUILayout.EndArea();

		GUI.Label(new Rect(50, DialogueHeight - 60, DialogueWidth - 100, 40), "Files of type: " + showext, "BrowserExtList");

        if (GUI.Button(new Rect(DialogueWidth - 120, DialogueHeight - 60, 80, 40), "Cancel", "BrowserRoundButton"))
        {
            FileIO.CloseGUI();
        }
        return "";
    }

	/// <summary>
	/// Lists FileIO.currentprojects. Clicking one returns the path of the project data file inside
	/// its folder. The buttons below switch to the create or find screens.
	/// </summary>
	string ProjectBrowser()
	{
		GUI.Box (new Rect (60, 20, 64, 64), Icn_ProjectLoad);
		GUI.Label (new Rect (124, 20, DialogueWidth - 114, 64), FileIO.FBTitle);
		
		GUI.Box (new Rect (60, 105, DialogueWidth - 174, DialogueHeight - 236), "", "BrowserFileBox");
		
        GUILayout.BeginArea(new Rect(80, 107, DialogueWidth - 174, DialogueHeight - 239));
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		
		foreach (string CurrentFileType in extnList)
		{
			GetIcon (CurrentFileType);
			foreach (FileIO.Projects P in FileIO.currentprojects)
			{
				if (GUILayout.Button(new GUIContent(P.name,Icn_File_Project),"BrowserItem"))
				{
					GUILayout.EndScrollView();
					GUILayout.EndArea();
					return P.projectfolder + sep + FileIO.projectdatafile;
				}
			}
		}
        GUILayout.EndScrollView();
        GUILayout.EndArea();

		// Changing GUIno takes effect on the next Display call, which draws the new screen.
		if (GUI.Button(new Rect(65, DialogueHeight - 120, 120, 40), "Create New", "BrowserRoundButton"))
		{
			FileIO.GUIno = 2;
		}

		if (GUI.Button(new Rect(185, DialogueHeight - 120, 120, 40), "Find Existing", "BrowserRoundButton"))
		{
			FileIO.GUIno = 3;
		}
		
		// The && means the Cancel button is drawn only when FileIO.isProject is true. Otherwise
		// the user can only pick, create or find a project.
		if (FileIO.isProject && GUI.Button(new Rect(DialogueWidth - 120, DialogueHeight - 120, 80, 40), "Cancel", "BrowserRoundButton"))
		{
			FileIO.CloseGUI ();
		}
		return "";
	}

	/// <summary>
	/// Lets the user browse to a parent folder, then creates and loads a new project there under a
	/// typed name. Existing project folders are shown, but clicking them does nothing, so a project
	/// cannot be picked as the parent.
	/// </summary>
	string ProjectCreateSelector()
	{
		GUI.Box (new Rect (0, 0, 64, 64), Icn_Folder);
		GUI.Label (new Rect (64, 0, DialogueWidth - 114, 64), "Create New Project");
		GUI.Label(new Rect(50, 54, DialogueWidth - 50, 40), "Browse to the directory where the project should be created:", "BrowserExtList");
		if (!drivelevel) {
			GUI.TextField (new Rect (50, 84, 430, 32), "Path: " + FileIO.dI.FullName);
		} else {
			GUI.TextField (new Rect (50, 84, 430, 32), "Connected Storage: ");
		}
		if (GUI.Button (new Rect (485, 84, 32, 32), Icn_ParentFolder))
		{
			if (FileIO.dI.FullName != FileIO.RootDir && !drivelevel) {
				FileIO.dI = FileIO.dI.Parent;
			} else {
				drivelevel = true;
				drives = System.IO.Directory.GetLogicalDrives();
				validdrives = new List<string>();
				foreach (string driveletter in drives) {
					Boolean valid;
					try {
						oldDI = FileIO.dI;
						FileIO.dI = new DirectoryInfo(driveletter);
						FileIO.dI.GetDirectories();
						valid = true;
					} catch {
						valid = false;
					}
					FileIO.dI = oldDI;
					if (valid) {
						validdrives.Add(driveletter);
					}
				}
			}
		}
		GUI.Box (new Rect (50, 125, DialogueWidth - 112, DialogueHeight - 236), "", "BrowserFileBox");
		GUILayout.BeginArea(new Rect(60, 127, DialogueWidth - 100, DialogueHeight - 239));
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		if (!drivelevel) {
			foreach (DirectoryInfo DI in FileIO.dI.GetDirectories())
			{
				if (File.Exists(DI.FullName + sep + FileIO.projectdatafile)) {
					GUILayout.Button(new GUIContent(DI.Name,Icn_File_Project),"BrowserItem");
				} else {
					if (GUILayout.Button(new GUIContent(DI.Name,Icn_SmallFolder),"BrowserItem"))
					{
						FileIO.dI = DI;
					}
				}
			}
		} else {
			foreach (string driveletter in validdrives) {
				if (GUILayout.Button(new GUIContent(driveletter,Icn_SmallFolder),"BrowserItem"))
				{
					oldDI = FileIO.dI;
					FileIO.dI = new DirectoryInfo(driveletter);
					FileIO.dI.GetDirectories();
					FileIO.RootDir = FileIO.dI.Root.ToString();
					drivelevel = false;
				}
			}
		}
		GUILayout.EndScrollView();
		GUILayout.EndArea();
		GUI.Label(new Rect(50, DialogueHeight - 160, DialogueWidth - 50, 40), "Enter a unique name for the project:", "BrowserExtList");
		// The text field keeps at most 100 characters.
		newprojectname = GUI.TextField(new Rect(50, DialogueHeight - 130, 340, 32), newprojectname, 100);
		if (GUI.Button(new Rect(DialogueWidth - 200, DialogueHeight - 130, 80, 40), "Create", "BrowserRoundButton"))
		{
			// Builds the folder name. For example, "My Game" becomes "my_game", and
			// FileIO.projectfolderamend is appended after the empty check, so the suffix is also
			// checked for the symbols below.
			string newprojectname_sanitised = newprojectname.ToLower ();
			newprojectname_sanitised = newprojectname_sanitised.Replace(" ","_");
			err = "";
			if (newprojectname_sanitised != "") {
				newprojectname_sanitised = newprojectname_sanitised + FileIO.projectfolderamend;
				// Any one of the listed characters, including the apostrophe, rejects the name and
				// shows err. No folder is created.
				if (newprojectname_sanitised.IndexOfAny (" \\ / : * ? \" < > | ' ".ToCharArray ()) >= 0) {
					err = "Please remove these \\ / : * ? \" < > | ' symbols from project name!";
				} else {
					string projectfolder = FileIO.dI.FullName + sep + newprojectname_sanitised;
					// A name that matches an existing folder is rejected, so an existing folder is
					// not used for the new project.
					if (Directory.Exists(projectfolder)) {
						err = "Folder with this project name already exists!";
					} else {
						// ProjectCreate receives the name exactly as typed together with the
						// folder built from the sanitised name. Loading then happens here directly
						// and does not go through Display.
						FileIO.ProjectCreate(newprojectname,projectfolder);
						FileIO.path = projectfolder + sep + FileIO.projectdatafile;
						FileIO.LoadHandle();
						FileIO.CloseGUI();
						
					}
				}
			} else {
				err = "Please enter a name for this project!";
			}
		}
		if (err != "") {
			GUI.Label (new Rect (50, DialogueHeight - 100, DialogueWidth - 50, 40), err, "BrowserErrorText");
		}
		if (GUI.Button(new Rect(DialogueWidth - 120, DialogueHeight - 130, 80, 40), "Cancel", "BrowserRoundButton"))
		{
			// Cancel returns to the project list (screen 1) and does not close the dialogue.
			FileIO.GUIno = 1;
		}
		return "";
	}

	/// <summary>
	/// Lists only folders. Clicking a project folder returns the path of its data file, and
	/// clicking any other folder moves into it. The parent button and drive list work as in the
	/// file browser.
	/// </summary>
	string ProjectBrowseSelector()
	{
		GUI.Box (new Rect (0, 0, 64, 64), Icn_Folder);
		GUI.Label (new Rect (64, 0, DialogueWidth - 114, 64), "Find Existing Project");
		
		if (!drivelevel) {
			GUI.TextField (new Rect (50, 64, 430, 32), "Path: " + FileIO.dI.FullName);
		} else {
			GUI.TextField (new Rect (50, 64, 430, 32), "Connected Storage: ");
		}
		
		if (GUI.Button (new Rect (485, 64, 32, 32), Icn_ParentFolder))
		{
			if (FileIO.dI.FullName != FileIO.RootDir && !drivelevel) {
				FileIO.dI = FileIO.dI.Parent;
			} else {
				drivelevel = true;
				drives = System.IO.Directory.GetLogicalDrives();
				validdrives = new List<string>();
				foreach (string driveletter in drives) {
					Boolean valid;
					try {
						oldDI = FileIO.dI;
						FileIO.dI = new DirectoryInfo(driveletter);
						FileIO.dI.GetDirectories();
						valid = true;
					} catch {
						valid = false;
					}
					FileIO.dI = oldDI;
					if (valid) {
						validdrives.Add(driveletter);
					}
				}
			}
		}
		
		GUI.Box (new Rect (50, 105, DialogueWidth - 112, DialogueHeight - 176), "", "BrowserFileBox");
		
        GUILayout.BeginArea(new Rect(60, 107, DialogueWidth - 100, DialogueHeight - 179));
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		
		if (!drivelevel) {
			foreach (DirectoryInfo DI in FileIO.dI.GetDirectories())
			{
				if (File.Exists(DI.FullName + sep + FileIO.projectdatafile)) {
					if (GUILayout.Button(new GUIContent(DI.Name,Icn_File_Project),"BrowserItem"))
					{
						GUILayout.EndScrollView();
						GUILayout.EndArea();
						return DI.FullName + sep + FileIO.projectdatafile;
					}
				} else {
					if (GUILayout.Button(new GUIContent(DI.Name,Icn_SmallFolder),"BrowserItem"))
					{
						FileIO.dI = DI;
					}
				}
			}
		} else {
			foreach (string driveletter in validdrives) {
				if (GUILayout.Button(new GUIContent(driveletter,Icn_SmallFolder),"BrowserItem"))
				{
					oldDI = FileIO.dI;
					FileIO.dI = new DirectoryInfo(driveletter);
					FileIO.dI.GetDirectories();
					FileIO.RootDir = FileIO.dI.Root.ToString();
					drivelevel = false;
				}
			}
		}
		
		
        GUILayout.EndScrollView();
        GUILayout.EndArea();
		
		if (GUI.Button(new Rect(DialogueWidth - 120, DialogueHeight - 60, 80, 40), "Cancel", "BrowserRoundButton"))
		{
			FileIO.GUIno = 1;
		}
		return "";
	}

	/// <summary>
	/// Chooses the icon by pattern, ignoring case, so "*.PNG" gets the image icon. A pattern that
	/// is not listed, such as "*.txt", gets the plain file icon.
	/// </summary>
	void GetIcon(string ext)
	{
		Boolean Found = false;
		switch (ext.ToLower()) {
		case "*.obj":
			Icon = Icn_File_3d;
			Found = true;
			break;
		case "*.dae":
			Icon = Icn_File_3d;
			Found = true;
			break;
		case "*.jpg":
			Icon = Icn_File_Image;
			Found = true;
			break;
		case "*.png":
			Icon = Icn_File_Image;
			Found = true;
			break;
		case "*.ogg":
			Icon = Icn_File_Audio;
			Found = true;
			break;
		case "*.mp3":
			Icon = Icn_File_Audio;
			Found = true;
			break;
		case "*.wav":
			Icon = Icn_File_Audio;
			Found = true;
			break;
		case "*.ogv":
			Icon = Icn_File_Movie;
			Found = true;
			break;
		case "*.mp4":
			Icon = Icn_File_Movie;
			Found = true;
			break;
		case "*.wmv":
			Icon = Icn_File_Movie;
			Found = true;
			break;
		}
		if (!Found) {
			Icon = Icn_File;
		}
	}
	#endregion
}
