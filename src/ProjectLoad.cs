using UnityEngine;
using System.Collections;

using System.Xml;

using System.IO;

public class ProjectLoad : MonoBehaviour {

	public string PrjPath ;

	private XmlDocument xdoc;

	private string basepath;

	private string ProjectName;

	// Use this for initialization
	void Start () {
		if(PrjPath!="")
		{
			if(!PrjPath.Contains("http://") && !PrjPath.Contains("https://"))
			{
				basepath = System.IO.Path.GetDirectoryName(PrjPath);
				PrjPath = "file://"+PrjPath;
			}
			else{
				// For URLs the base folder is everything before the last slash, or empty when
				// there is no slash.
				basepath = PrjPath.IndexOf ("/")==-1 ? "" : PrjPath.Substring(0,PrjPath.LastIndexOf("/"));
			}
			StartCoroutine(Load (PrjPath));
		}
		else{
			FileIO.isProject = false;
			FileIO.Loaded(false);
			Destroy(this);
		}
	}
	
	public IEnumerator Load(string path)
	{
		WWW loader = new WWW(path);
		yield return loader;
		if(loader.error!=null)
		{
			Debug.Log("File Not Found");
		}
		else{
			ReadProjectData(loader.text);
		}
		// A missing or unreadable file leaves ProjectName null, and fails as an empty path does.
		if(ProjectName==null)
		{
			FileIO.isProject = false;
			FileIO.Loaded(false);
			Destroy(this);
			yield break;
		}
		FileIO.isProject = true;
		FileIO.CurProjectFolder = basepath;
		FileIO.CurProjectName = ProjectName;
		this.gameObject.name = "Project:"+ProjectName;
		FileIO.ProjectRegister();
		FileIO.Loaded(true);
		Destroy (this);
	}

	void ReadProjectData(string prjdata)
	{
		xdoc = new XmlDocument();
		try
		{
			xdoc.LoadXml(prjdata);
		}
		catch(XmlException)
		{
			Debug.Log("Project data could not be read");
			return;
		}
		// Only the first UnityProject element is read.
		XmlElement Prj_parent = xdoc.GetElementsByTagName("UnityProject")[0] as XmlElement;
		ProjectName = Prj_parent["Project_Name"].InnerText;
	}
}
