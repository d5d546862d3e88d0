/*
 * Runs in the intermediate loading scene. Takes the scene name GameManager stored, clears it,
 * frees unused assets and memory, then loads that scene.
 */
using UnityEngine;
using System;
using Structs;

public class LoadManager : MonoBehaviour
{
	 private GameManager gameManager;
	 private string nextScene;

	void Start() {
		gameManager = GameManager.Instance;
		nextScene = gameManager.SceneToLoad;
		gameManager.SceneToLoad = String.Empty;
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		Application.LoadLevel(nextScene);
	}
}
