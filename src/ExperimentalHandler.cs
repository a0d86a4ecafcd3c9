/*
 * Coroutine that re-reads runtime balance data for the current balance version. Buildings are read
 * from CSV only when that version differs from the last one loaded. The CSV is split on a worker
 * task while the coroutine yields frames. Year data is then loaded unless only data is wanted, and
 * a loading message covers the whole process. A helper swaps a scene component for a
 * version-specific prefab instance.
 */
using Cat;
using Cat.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Debug = Cat.Debug;

public class ExperimentalHandler : MonoBehaviour
{
	/// <summary>
	/// Starts at the newest available balance version, so a request for that version skips the
	/// building reload.
	/// </summary>
	int latestUniqueVersionLoaded = VersionChecker.AvailableBalanceVersion.Last();
	public IEnumerator ReadRuntimeBalance(bool dataOnly = false)
	{
		string balanceVersionStr = VersionChecker.BalanceVersion;
		Debug.LogError($"Re-read runtime balance for version {VersionChecker.GameUniqueVersion} (balance {balanceVersionStr})");

		if (latestUniqueVersionLoaded != VersionChecker.BalanceVersionNumber)//caching per balance version - previous things are saved with runtime params
		{
			Game.I.loadingMessage.ShowLoading(LocalizationEngine.GetText("loading_balance", balanceVersionStr));
			yield return CSVAssetInterpreter.SetupDictsCO();

			string dataString = CSVAssetInterpreter.ReadBalanceData_LoadFileOnly("Buildings - Buildings", balanceVersionStr);
			// Splitting the grid runs off the main thread. The loop below yields one frame at a
			// time until the task finishes.
			Task<string[,]> splitCSVTask = Task.Factory.StartNew(() =>
			{
				return CSVReader.SplitCSVGrid(dataString, 0);
			});

			while (!splitCSVTask.IsCompleted)
			{
				yield return null;
			}

			// On failure, the first inner exception is logged before Result is read.
			if (!splitCSVTask.IsCompletedSuccessfully)
			{
				Debug.LogError(string.Format("Task failed or canceled: {0}", splitCSVTask.Exception.InnerExceptions[0]));
			}

			string[,] stringGrid = splitCSVTask.Result;

			CSVAssetInterpreter.ReadBuildings(true, balanceVersionStr, true, stringGrid);

			Game.I.buildingsHandler.ClearPostReRead();

			// Recorded only after a successful read, so a repeat call with the same version skips
			// this whole branch.
			latestUniqueVersionLoaded = VersionChecker.BalanceVersionNumber;

			// After the re-read, every building definition's resource-exchange list is emptied.
			foreach (var item in Game.I.buildingsHandler.GetAllDefinitions_NoAlloc())
			{
				item.AvailableResourceExchangesList.Clear();
			}
		}
		// dataOnly skips year data, but the loading message is still hidden below.
		if (!dataOnly)
		{
			MonoSingleton<YearController>.I.LoadYearData(balanceVersionStr);
		}

		Game.I.loadingMessage.HideLoading();
		yield break;
	}

	T RegenerateGameObject<T>(string version) where T : Component
	{
		//this is basically an editor-side only "hot swap" thing, takes a prefab named balance_T and replaces the main scene object found with a prefab instance
		T findRef = FindObjectOfType<T>();
		// The prefab path is built from the version and type name, e.g.
		// "BalanceData/3/YearController_3". The instance is parented like the old object, keeping
		// its world position, and the old object is destroyed.
		GameObject newGO = Instantiate(Resources.Load<GameObject>("BalanceData/" + version + "/" + typeof(T).Name + "_" + version), findRef.transform.parent, true);
		Destroy(findRef.gameObject);
		return newGO.GetComponent<T>();
	}

}
