/*
 * Provides static entry points for creating, listing and opening projects, importing OBJ and DAE
 * models, and saving meshes and textures into a project folder. A load request sets the static
 * path and one-shot flags. If no path is given, a browser GameObject with FileGUI is opened
 * instead. Otherwise LoadHandle picks a component by file extension and hands it the path and
 * flags, and that loader later calls Loaded to clear the shared state and run any user callback.
 * The project list in AppDataFolder holds one "name::folder" line per project. InitPlatform must
 * run first, because OS, AppDataFolder and location come from it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System;

public class FileIO :MonoBehaviour
{
	/// <summary>
	/// Set true when the browser GUI opens and false again in CloseGUI.
	/// </summary>
	public static bool LOCKMOUSE = false;
	/// <summary>
	/// Handed to the user callback by Loaded after a successful load.
	/// </summary>
	public static GameObject[] LastLoaded;
	/// <summary>
	/// Set only by the callback overloads of Load3d, and cleared in Loaded and in CloseGUI when no
	/// load is running.
	/// </summary>
	private static bool isCallback = false;
	public static String PFolder = "";
	public static String AppDataFolder = "";
	public static String RootDir = "/";
	/// <summary>
	/// InitPlatform assigns only 0, 1 or 2, so 3 must be set from outside; CheckSave and the
	/// project methods skip their work when it is 3.
	/// </summary>
	public static int OS = 0; //0=windows;1=osx;2=mobile;3=web
	
	/// <summary>
	/// Lives in AppDataFolder, with lines written as name, "::", then the project folder.
	/// </summary>
	private static String projectlistfile = "CurrentProjects.log";
	/// <summary>
	/// Appended to the sanitized project name to form the project's folder name.
	/// </summary>
	public static String projectfolderamend = "_(XProject)";
	public static String projectdatafile = "ProjectData.xml";
	public static String projectmeshfolder = "Meshes";
	public static String projectmeshext = ".mesh";
	public static String projecttexturefolder = "Textures";
	
	
	public static String CurProjectFolder = "";
	public static String CurProjectName = "";
	
	public static bool isProject = false;	
	
	public static String FileExt = "";
	public static String FBTitle = "";
	public static String path = "";
	public static String location = "";
	/// <summary>
	/// Built by InitPlatform from location.
	/// </summary>
	public static DirectoryInfo dI = null;
	
	public static int GUIno = 0; //0=Load/Save;1=Projects;2=Warning
	public static List<Projects> currentprojects;	
	
	/// <summary>
	/// When non-empty, InitPlatform uses it as location instead of the Documents folder.
	/// </summary>
	public static String startFolder = "";
	/// <summary>
	/// One-shot options passed to the next importer and reset by Loaded.
	/// </summary>
	private static bool MakeCollider = false;		
	private static bool SaveToProject = false;
	public static GameObject ProjectGO = null;
	
	/// <summary>
	/// Makes InitPlatform run its detection only once.
	/// </summary>
	private static bool Init = false;
	/// <summary>
	/// Blocks a second browser from opening while one is showing.
	/// </summary>
	private static bool GUIisActive = false;
	/// <summary>
	/// Set while a loader is running, so LoadHandle ignores new requests until Loaded clears it.
	/// </summary>
	private static bool LSHisActive = false;
	private static GameObject GuiGO = null;
	private static LoadCallback _CurLoadCallBack;
	public static bool ignoreMaterials = false;
	
	public class Projects
	{
		public String name;
		public String projectfolder;
	}
	
	public delegate void LoadCallback(GameObject[] loaded);
	
	
	
	
	
	
	/// <summary>
	/// Does nothing while the browser is open or when OS is 3; otherwise it refreshes the project
	/// list before showing the projects view.
	/// </summary>
	public static void ProjectsMenu()
	{
		if(!GUIisActive)
		{
			InitPlatform();
			if(OS!=3)
			{
				ProjectsRead();
				GUIno=1;
				FileExt="";
				FBTitle = "Open Existing or Create New Project";
				InitGUI();
			}
			
		}
		
		
	}
	
	
	
	/// <summary>
	/// Rebuilds currentprojects from the list file and rewrites the file, so entries whose folder
	/// cannot be found and duplicate entries drop out. A missing file lands in the catch, which
	/// leaves the list empty and creates no file. A line without "::" makes split[1] throw, which
	/// also ends in the catch and skips the rewrite.
	/// </summary>
	private static void ProjectsRead()
	{
		currentprojects = new List<Projects>();
		string sep="";
		
		sep =""+Path.DirectorySeparatorChar;
		try
		{
			using(StreamReader sr = new StreamReader(AppDataFolder+sep+projectlistfile))
			{
				String line;
		    	while ((line = sr.ReadLine()) != null)
		    	{
					String[] split = System.Text.RegularExpressions.Regex.Split(line, "::");
					
					String datafolder = split[1] + sep + projectdatafile;
					
					String validator = "";
					
					// A moved folder is searched for by its data file relative to location; for
					// example, a ProjectData.xml found under a shorter prefix of location replaces
					// the stored folder.
					if(!Directory.Exists(split[1]))					
					{	
						//The project folder doesn't exist, so we go looking for it....
						validator = ResolvePath(datafolder, location, false);
						if(validator!="")
						{
							validator = Path.GetDirectoryName(validator);//Because when we resolve the path it gives us the whole file path.
						}
						
						
					}
					else
					{
						validator = split[1];
					}
					
					if(validator!="")
					{
						Projects p = new Projects();
						p.name = split[0];
						p.projectfolder = validator;
						
						// An entry is a duplicate only if both its name and its folder string
						// match an existing entry exactly.
						bool u = false;
						foreach(Projects u2 in currentprojects)
						{
							if(u2.name==p.name && u2.projectfolder==p.projectfolder)
							{
								u = true;
							}
						}
						if(!u)
						{
							currentprojects.Add(p);
						}
					}
		    	}
				sr.Close ();
				
			}
			
			using(StreamWriter sw = new StreamWriter(AppDataFolder+sep+projectlistfile))
			{
				foreach(Projects p in currentprojects)
				{
					sw.WriteLine(p.name+"::"+p.projectfolder);
				}
				sw.Close ();
			}
		
		}
		catch
		{
			Debug.Log("The assets/projectlistfile could not be read > Possibly First visit");
		}	
	}
	
	
	
	
	
	
	
	
	/// <summary>
	/// Adds the current project to the list if it is not already there, then rewrites the whole
	/// file from the list.
	/// </summary>
	public static void ProjectRegister()
	{
		if(currentprojects ==null)
		{
			ProjectsRead();
		}
		
		string sep =""+Path.DirectorySeparatorChar;		
		Projects p = new Projects();
		p.name = CurProjectName;
		p.projectfolder = CurProjectFolder;		
		bool u = false;
		foreach(Projects u2 in currentprojects)
		{
			if(u2.name==p.name && u2.projectfolder==p.projectfolder)
			{
				u = true;
			}
		}
		if(!u)
		{
			currentprojects.Add(p);
		}
		
		try
		{
			using(StreamWriter sw = new StreamWriter(AppDataFolder+sep+projectlistfile))
			{
				foreach(Projects p2 in currentprojects)
				{
					sw.WriteLine(p2.name+"::"+p2.projectfolder);
				}
				sw.Close ();
			}
		}
		
		catch
		{
			Debug.Log("error writing project to projectlist");
		}
	}
	
	
	
	
	
	
	
	/// <summary>
	/// Creates the folder, a minimal data file, and an appended list entry, but only when the
	/// folder does not exist yet; an existing folder returns false. Any exception also returns
	/// false, and a folder created before the failure stays on disk. The appended entry is not
	/// added to currentprojects and is not checked for duplicates.
	/// </summary>
	public static bool ProjectCreate(String name, String path)
	{
		bool success = false;
		
		if(!Directory.Exists(path))
		{
			try
			{
				Directory.CreateDirectory(path);
				
				//Create the Project Data File
				using(StreamWriter sw = new StreamWriter(path +Path.DirectorySeparatorChar +projectdatafile))
				{
					sw.WriteLine("<UnityProject>");
					// The name is XML-escaped here, but it is written raw to the list file below.
					sw.WriteLine("<Project_Name>"+System.Security.SecurityElement.Escape(name)+"</Project_Name>");
					sw.WriteLine("<Project_Created>"+System.DateTime.Now+"</Project_Created>");
					sw.WriteLine("</UnityProject>");
					sw.Close ();
				}
				
				
				
				
				
				//Write to the AppData Folder
				using(StreamWriter sw = new StreamWriter(AppDataFolder+Path.DirectorySeparatorChar+projectlistfile, true))
				{
					sw.WriteLine(name+"::"+path);					
					sw.Close ();	
				}
				
				
				
				success = true;
				
			}
			catch
			{
				Debug.Log("error either creating directory/writing project file/writing to assets/projectlist file");
				success = false;
			}
		}
		
		return success;
	}
	
	
	
	
	/// <summary>
	/// Sanitizes the name into a folder name, creates the project, and then loads its data file.
	/// For example, "Big-Test Run" becomes "big-test_run" and then "big test_run", because each of
	/// * / : &lt; &gt; ? | " - is replaced by a space and runs of whitespace are collapsed to one
	/// space.
	/// </summary>
	public static bool ProjectSilentCreate(string name, string path, bool replace)
	{
		bool success = false;
		InitPlatform();
		if(OS!=3)
		{
			string n = name.ToLower();
			n = n.Replace(" ","_");
			n = System.Text.RegularExpressions.Regex.Replace(
			    new Regex(@"[\*/:<>?|""-]").Replace(n," ")
			  , @"\s+", " ");
			
			string sep;
			sep = ""+Path.DirectorySeparatorChar;
			
			if(!replace)
			{
				// Without replace, a numbered name is chosen so that the folder is new. With
				// replace, an existing folder makes ProjectCreate return false, and nothing is
				// loaded.
				n = GenerateFolderName(path+sep,n,projectfolderamend);
			}
				
			success = ProjectCreate(name, path +sep + n + projectfolderamend);					
			
			if (success)
			{				
				// LoadHandle recognizes ProjectData.xml and starts a project load.
				FileIO.path = path +sep + n + projectfolderamend +sep +projectdatafile;
				LoadHandle();
			}
			else
			{
				Debug.Log("Something went wrong in projectsilentcreate FileIO");
			}
		}
		return success;
	}
	
	
	
	
	
	/// <summary>
	/// A listed project matches only on the exact name and the exact folder string built as in
	/// ProjectSilentCreate. A folder of that string holding a data file is loaded too. Otherwise
	/// the project is created.
	/// </summary>
	public static bool ProjectSilentLoad(string name, string path)
	{
		bool success = false;
		InitPlatform();
		if(OS!=3)
		{
			string n = name.ToLower();
			n = n.Replace(" ","_");
			n = System.Text.RegularExpressions.Regex.Replace(
			    new Regex(@"[\*/:<>?|""-]").Replace(n," ")
			  , @"\s+", " ");
			
			string sep;
			sep = ""+Path.DirectorySeparatorChar;
			
			if(currentprojects==null)
			{
				ProjectsRead();
			}
			
			bool localcheck = false;
			
			foreach(Projects p in currentprojects)
			{
				// The folder is compared as the full string path + separator + sanitized name +
				// suffix, so the same folder written another way does not match.
				if(p.name==name && p.projectfolder == path + sep + n + projectfolderamend)
				{
					localcheck=true;
				}
			}
			
			if(localcheck || File.Exists(path +sep + n + projectfolderamend +sep +projectdatafile))
			{
				FileIO.path = path +sep + n + projectfolderamend +sep +projectdatafile;
				LoadHandle();
				success=true;
			}
			else
			{
				// If the folder exists but has no data file, ProjectCreate refuses and this
				// returns false.
				success = ProjectSilentCreate(name, path, true);//Replace Doesn't Matter...
				//We will create the project with the silent create so that we don't alter the current project.
				//Then we will load the file to populate the scene. Whether we found the project file in the filesystem or not.
			}
				
			}
			return success;
		
	}
	
	
	
	
	
	/// <summary>
	/// Writes each object's render mesh, and a distinct collider mesh, as .mesh files under
	/// CurProjectFolder, which must already be set. Each saved mesh is then renamed to the file
	/// name used, so the object refers to its own file. Every object is expected to carry a
	/// MeshFilter.
	/// </summary>
	public static void SaveMeshesToProject(GameObject[] gos, bool replace)
	{
		string sep;
		sep = ""+Path.DirectorySeparatorChar;
		
		//Make the Mesh Directory if it doesn't exist
		if(!Directory.Exists(CurProjectFolder+sep+projectmeshfolder))
		{
			Directory.CreateDirectory(CurProjectFolder+sep+projectmeshfolder);
		}
		//Make the Texture Directory if it doesn't exist
		if(!Directory.Exists(CurProjectFolder+sep+projecttexturefolder))
		{
			Directory.CreateDirectory(CurProjectFolder+sep+projecttexturefolder);
		}
		
		
		
		
		foreach(GameObject go in gos)
		{
			bool hascollider = false;
			Mesh m = go.GetComponent<MeshFilter>().mesh;
			// A collider mesh is saved separately only when its name differs from the render mesh
			// name.
			if(go.GetComponent<MeshCollider>()!=null)
			{
				if(go.GetComponent<MeshCollider>().sharedMesh.name == m.name)
				{
					hascollider = false;
				}
				else
				{
					hascollider = true;
				}
			}
			
			
			
			String n = (m.name);
			
			if(!replace)
			{
				// For example, if Cube.mesh exists, "Cube_1" is used, or "Cube_2" if that exists
				// too.
				n = GenerateFileName(CurProjectFolder+sep+projectmeshfolder+sep,n, projectmeshext);
			}
			
			
			ProjectModelSave.WriteMesh(m, CurProjectFolder+sep+projectmeshfolder+sep+n+projectmeshext);
			
			(go.GetComponent<MeshFilter>().mesh).name = n;
			
			if(hascollider)
			{
				Mesh m2 = go.GetComponent<MeshCollider>().sharedMesh;
				n = (m2.name);//Reset from before
				if(!replace)
				{
					n = GenerateFileName(CurProjectFolder+sep+projectmeshfolder+sep,n, projectmeshext);
				}
				ProjectModelSave.WriteMesh(m2, CurProjectFolder+sep+projectmeshfolder+sep+n+projectmeshext);
				go.GetComponent<MeshCollider>().sharedMesh.name=n;
			}
		}
	}
	
	
	
	
	/// <summary>
	/// Wraps the single texture in an array so that one save path serves both calls.
	/// </summary>
	public static void SaveTextureToProject(Texture2D ct, bool replace)
	{
		Texture2D[] cts = new Texture2D[1];
		cts[0]=ct;
		SaveTexturesToProject(cts,replace);
		
	}
	
	
	
	/// <summary>
	/// Writes each texture as Textures/&lt;name&gt;.png in the current project, using numbered
	/// names unless replace is set.
	/// </summary>
	public static void SaveTexturesToProject(Texture2D[] textures, bool replace)
	{
		string sep;
		sep = ""+Path.DirectorySeparatorChar;
		
		//Make the Texture Directory if it doesn't exist
		if(!Directory.Exists(CurProjectFolder+sep+projecttexturefolder))
		{
			Directory.CreateDirectory(CurProjectFolder+sep+projecttexturefolder);
		}
		
		foreach(Texture2D c in textures)
		{	
			String n = c.name;//We don't want to overwrite anything, so ensure the file name doesn't already exist. 
			if(!replace)
			{
				n = GenerateFileName(CurProjectFolder+sep+projecttexturefolder+sep, n,".png");
			}
			
			ProjectModelSave.WriteTexture(c,CurProjectFolder+sep+projecttexturefolder+sep+n+".png");
			
		}
	}
	
	
	
	
	/// <summary>
	/// With an empty path, opens the browser limited to .obj and .dae and returns. Otherwise it
	/// loads the file and clears path.
	/// </summary>
	public static void Load3d()
	{
		if(!GUIisActive)
		{
			InitPlatform();
			
			if(path=="")//No Load Path Specified, splash gui
			{	
				GUIno = 0;//0==Load/Save GUI
				FileExt = "*.obj,*.dae";//Restrict File Types for Load3d()
				FBTitle = "Import 3D Object / Mesh";
				
				InitGUI();
				return;
			}
			
			
			LoadHandle();
			path="";

		}
	}
	
	
	//OVERLOADS
	
	
	public static void Load3d(String _path)
	{
		path = _path;
		Load3d();
	}
	
	
	public static void Load3d(bool _makecol)
	{
		MakeCollider = _makecol;
		Load3d();
	}
	
	
	
	public static void Load3d(bool _makecol, bool _save)
	{
		MakeCollider = _makecol;
		SaveToProject = CheckSave(_save);
		Load3d();
	}
	
	/// <summary>
	/// The callback is stored before Load3d, so it survives the browser prompt and is called by
	/// Loaded when the load succeeds.
	/// </summary>
	public static void Load3d(bool _makecol, bool _save, LoadCallback usercallback)
	{
		_CurLoadCallBack = usercallback;
		isCallback = true;
		//we need to go to the gui to prompt for a path
		
		MakeCollider = _makecol;
		SaveToProject = CheckSave(_save);
		
		Load3d();
	}
	
	
	
	public static void Load3d(String _path, bool _makecol, bool _save)
	{
		path = _path;
		MakeCollider = _makecol;
		SaveToProject = CheckSave(_save);		
		Load3d();
	}
	
	public static void Load3d(String _path, bool _makecol, bool _save, LoadCallback usercallback)
	{
		_CurLoadCallBack = usercallback;
		isCallback = true;
		path = _path;
		MakeCollider = _makecol;
		SaveToProject = CheckSave(_save);		
		Load3d();
	}
	
	
	
	

	/// <summary>
	/// While a loader runs, LSHisActive stays true until that loader calls Loaded. An unsupported
	/// type clears it at once. Importers are parented under ProjectGO when isProject is set.
	/// </summary>
	public static void LoadHandle()//Checks File Extension and sees which importer module to call
	{		
		if(!LSHisActive)
		{
			LSHisActive=true;
			
			GameObject go;
			bool used = false;
			
			// A path with no extension gives an empty string, which matches no case and counts as
			// unsupported.
			switch(Path.GetExtension(path).ToLower())
			{
				
				case ".obj":
					go = new GameObject(Path.GetFileNameWithoutExtension(path));
					
					if(isProject)
					{
						go.transform.parent = ProjectGO.transform;
					}
					
					go.AddComponent<OBJ>();
					
					OBJ obj = go.GetComponent<OBJ>();
					
					obj.objPath = path;
					
					obj.MakeCollider = MakeCollider;
					obj.SaveToProject = SaveToProject;
					
					
					used=true;
					break;
					
					
					
					
					
					
					
					
					
				case ".dae":
					go = new GameObject(Path.GetFileNameWithoutExtension(path));
					if(isProject)
					{
						go.transform.parent = ProjectGO.transform;
					}
					
					go.AddComponent<DAE>();
					
					DAE dae = go.GetComponent<DAE>();
					
					dae.objPath = path;
					
					dae.MakeCollider = MakeCollider;
					dae.SaveToProject = SaveToProject;		
					
					used=true;
					
					break;
					
				case ".xml":
					// Only the exact project data file name starts a project load; any other .xml
					// is rejected.
					if(Path.GetFileName(path)==projectdatafile)//Load Project
					{
						if(isProject)
						{
							// The previous project root and its children are destroyed before a
							// fresh root receives ProjectLoad.
							Destroy(ProjectGO);
							ProjectGO = new GameObject("Project:Loading");
						}
						else
						{
							ProjectGO = new GameObject("Project:Loading");								
						}
						ProjectGO.AddComponent<ProjectLoad>();
						ProjectGO.GetComponent<ProjectLoad>().PrjPath = path;
						used=true;
					}
					else
					{
						used=false;
					}
					break;
					
					
					
				// These types are recognized but have no handler, so they behave like unlisted
				// extensions.
				case ".jpg":
					used=false;
					break;
					
				case ".png":
					used = false;
					break;
					
				case ".ogg":
					used = false;
					break;
					
				case ".mp3":
					used = false;
					break;
				
				case ".wav":
					used = false;
					break;
				
				case ".ogv":
					used = false;
					break;
				
				case ".mp4":
					used = false;
					break;
				
				case ".wmv":
					used = false;
					break;
				
					
			}
			
			if(!used)
			{
				Debug.Log("A Load Handler for this file type does not yet exist");
				LSHisActive=false;
			}
		}
	}
	
	
	/// <summary>
	/// Path, flags and callback reset for the next load even on failure. The user callback runs
	/// only on success and receives LastLoaded.
	/// </summary>
	public static void Loaded(bool success)//Callback from Loader, resets vars
	{
		LSHisActive = false;
		MakeCollider = false;
		SaveToProject = false;
		path = "";
		
		if(success)
		{
			if(isCallback)//Were we using the usercallback?
			{
				_CurLoadCallBack(LastLoaded);
			}		
		}
		isCallback = false;
	}
	
	/// <summary>
	/// If a load is already running, its flags are left for Loaded to clear. Otherwise the pending
	/// request, including any callback, is dropped.
	/// </summary>
	public static void CloseGUI()
	{
		if(GUIisActive)
		{
			Destroy(GuiGO);
			GUIisActive= false;
			if(!LSHisActive)
			{
				path = "";
				MakeCollider=false;
				SaveToProject = false;
				isCallback = false;
			}
			
			LOCKMOUSE = false;
		}
	}
	
	
	/// <summary>
	/// For web or an http(s) base the result is plain concatenation. Otherwise it tries base+file,
	/// base+separator+file, file alone, then shorter prefixes of base joined to tails of file. An
	/// empty result means nothing was found.
	/// </summary>
	public static String ResolvePath(string filepath, string basepath, bool wwwload)
	{
		string loadpath = "";
		
		if(OS==3 || basepath.Contains("http://") || basepath.Contains("https://"))
		{	
			loadpath = basepath + filepath;			
		}
		else
		{	
			
			
			string psep;
			string osep;
			
			// Both file-URL prefix forms are stripped before any filesystem check.
			filepath = filepath.Replace("file://","");
			filepath = filepath.Replace("file:\\","");
			basepath = basepath.Replace("file://","");
			basepath = basepath.Replace("file:\\","");
			
			psep = ""+Path.DirectorySeparatorChar;
			if(psep=="\\")
			{
				osep = "/";
			}
			else
			{
				osep = "\\";
			}
			
			// Only filepath is normalized to the platform separator, while basepath keeps its
			// separators.
			filepath = filepath.Replace(osep,psep);
					
			
			
			if(File.Exists(basepath+filepath))
			{
				loadpath = basepath+filepath;
			}
			else if(File.Exists(basepath+Path.DirectorySeparatorChar+filepath))
			{
				loadpath = basepath+Path.DirectorySeparatorChar+filepath;
			}
			else if(File.Exists(filepath))
			{
				loadpath = filepath;
			}
			else//Incomplete or incorrect in some way, complex check...
			{
				// Splits both paths and tries the first j base segments plus f[i..]. For example,
				// with base C:\A\B and file X\m.obj, it tries C:\A\m.obj, C:\A\X\m.obj, C:\m.obj,
				// C:\X\m.obj, m.obj, and then X\m.obj, stopping at the first file that exists.
				string[] f = filepath.Split(psep.ToCharArray());	
				string[] b = basepath.Split(psep.ToCharArray());
				bool found = false;
				for(int j = b.Length-1; j >= 0; j--)
				{
					for(int i = f.Length-1; i >= 0; i--)
					{					
						if(!found)
						{
							StringBuilder s = new StringBuilder();
							for(int k = 0; k<j;k++)
							{
								s.Append(b[k]);
								s.Append(psep);
							}
							for(int k = i; k<f.Length; k++)
							{
								s.Append(f[k]);
								s.Append(psep);
							}
							// Drops the trailing separator added after the last segment.
							s.Remove(s.Length-1,1);
							
							if(File.Exists(s.ToString()))
							{
								found =true;
								loadpath = s.ToString();
								break;
							}
						}
					}	
					if(found)
					{
						break;
					}
				}						
			}
			if(wwwload)
			{
				loadpath = "file://"+loadpath;
			}				
		}	
		return loadpath;		
	}
	
	
	
	/// <summary>
	/// Returns true only when saving was requested, OS is not 3, and a project is open.
	/// </summary>
	private static bool CheckSave(bool _save)
	{	
		if(_save)//ONLY SAVE IF
		{
			if(OS==3)//ISN'T WEB
			{
				return false;
			}
			else if(!isProject)
			{
				return false;
			}
			else
			{
				return true;
			}	
		}
		else
		{
			return false;//ONLY SAVE IF
		}
	}
	
	
	/// <summary>
	/// Returns the bare name without the amend suffix. For example, if demo_(XProject) exists,
	/// "demo_1" is returned, and each try numbers the original name rather than the last candidate.
	/// </summary>
	private static String GenerateFolderName(string basefolder, string foldername, string amend)
	{
		String n = foldername;
		int c = 1;
		bool loop = true;
		while(loop)
		{
			if(Directory.Exists(basefolder+n+amend))
			{
				n = foldername+"_"+c;
				c++;
			}
			else
			{
				loop =false;
			}
		}
		return n;
	}
	
	private static String GenerateFileName(String basefolder, String origname, String ext)
	{
				String n = origname;
			int c = 1;
			bool loop = true;
			while(loop)
			{
				if(File.Exists(basefolder+n+ext))
				{
					n = origname+"_"+c;
					c++;
				}
				else
				{
					loop =false;
				}
			}
			return n;
	}
	
	
	/// <summary>
	/// The GameObject created here is what CloseGUI destroys.
	/// </summary>
	private static void InitGUI()
	{
		if(!GUIisActive)
		{
			GuiGO = new GameObject("BrowserGUI");
			
			GuiGO.AddComponent<FileGUI>();
			GUIisActive = true;
			LOCKMOUSE = true;
		}		
	}
	
	/// <summary>
	/// On platforms not listed here, OS keeps its current value. The start location is the
	/// Documents folder when it can be read, or otherwise AppDataFolder or startFolder.
	/// </summary>
	private static void InitPlatform()
	{
		if(!Init)
		{
			AppDataFolder = Application.dataPath;
			
			if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
			{
				OS = 0;
			}
			else if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
			{
				OS = 1;
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
			{
				OS = 2;
			}
			
			if(OS<3 && startFolder=="")
			{
				try//Mono works, but some things like comobooleans (Special Folders) just error out...
				{
					PFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
					RootDir = Path.GetPathRoot(PFolder);
					location = PFolder;
				}
				catch
				{
					PFolder = "";
					RootDir = "/";
					location = AppDataFolder;
				}
			}
			else
			{
				PFolder = "";
				RootDir = "/";
				location = startFolder==""?AppDataFolder:startFolder;
			}
			dI = new DirectoryInfo(location);
			Init = true;
		}
	}
	
	
	
}
