using UnityEngine;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// Keeps one T as a JSON file at path/filename.
/// </summary>
public class JsonFileManager<T> where T : new()
{
	private string fileWithPath;
	private System.Func<T> createFunc;
	
	//Checks if file exist first, if not will attemp to create the file with default info
	public JsonFileManager(string path, string filename, System.Func<T> create = null)
	{
		createFunc = create;
		fileWithPath = path + "/" + filename;
		
		//Check if directory already exist, Create it if not
		if(!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		
		// A missing file gets the result of create. Without create it gets default(T), which for a
		// reference type is written as JSON null.
		if(!File.Exists(fileWithPath))
		{
			T newObj = Create();
			Save(newObj);
		}
	}
	
	private T Create()
	{
		T newObj = default(T);
		if(createFunc != null)
		{
			newObj = createFunc();
		}
		
		return newObj;
	}
	
	public T Load()
	{
		if(File.Exists(fileWithPath))
		{
			string jsonFileContents = File.ReadAllText (fileWithPath);
			return JsonConvert.DeserializeObject<T>(jsonFileContents);
		}
		
		// The fallback is not written to disk.
		return Create();
	}

	public void Save(T obj)
	{
		string jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(obj);
		File.WriteAllText(fileWithPath, jsonStr);
	}
}
