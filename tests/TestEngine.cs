using System.IO;
using UnityEngine;
using Xunit;

[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }

// Each test starts from an empty engine with every host builder registered and its own data folder.
public static class TestEngine
{
	public static void Fresh()
	{
		Engine.Reset();
		StandIns.Reset();
		Application.persistentDataPath = Directory.CreateTempSubdirectory("tw").FullName;
		TactileWarsHost.Program.RegisterAll();
	}
}
