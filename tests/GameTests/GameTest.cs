using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Each test starts from the engine stand-in's reset, with its own empty data folder.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Directory.CreateDirectory(dataPath);
		Engine.DataPath = dataPath;
		Engine.Reset();
		UnityEngine.Random.seed = 1;
		SaveManager.saveFile = new SaveFile();
	}

	// A scene object with these components, inspector values set by the caller before Awake runs.
	protected static GameObject Make(string name, Action<GameObject> setup, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		setup?.Invoke(go);
		go.SetActive(true);
		return go;
	}

	public void Dispose()
	{
		Engine.Reset();
		Directory.Delete(dataPath, true);
	}
}
