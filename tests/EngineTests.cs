/*
 * Exercises the game's scripts in this test process: preferences, sound slots and fades, particle
 * scaling, sorting layers, level loading and the lottery. The static constructor builds the
 * application once and registers the bank prefabs. Each test then advances the game by calling
 * Application.RunFrame and checks component fields afterwards. The tests share singletons and the
 * scene, so the sound tests call StopAll at their start and end.
 */
using System;
using UnityEngine;
using Xunit;

// The game's scripts in this test process, on the engine stand-in; one test at a time, as they share it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineTests
{
	/// <summary>
	/// Runs once, before the first test, so SoundsBank and ParticlesBank exist under their
	/// Resources paths before any test reads SoundManager.Instance or GameManager.Instance.
	/// </summary>
	static EngineTests()
	{
		Application.Build(() => {
			Resources.Add("Prefabs/General/SoundsBank", new GameObject("SoundsBank", typeof(SoundsBank)));
			Resources.Add("Prefabs/General/ParticlesBank", new GameObject("ParticlesBank", typeof(ParticlesBank)));
		});
	}

	[Fact]
	public void PlayerPrefsXKeepsABooleanAndAnswersTheDefaultForANewKey()
	{
		PlayerPrefsX.SetBool("TestFlag", true);
		Assert.True(PlayerPrefsX.GetBool("TestFlag", false));
		PlayerPrefsX.SetBool("TestFlag", false);
		Assert.False(PlayerPrefsX.GetBool("TestFlag", true));
		// A new Guid gives a key that no earlier run has stored, so only the default can answer.
		Assert.True(PlayerPrefsX.GetBool("NeverSet" + Guid.NewGuid(), true));
	}

	[Fact]
	public void SoundManagerPlaysStopsAndFadesClips()
	{
		SoundManager sounds = SoundManager.Instance;
		AudioSource first = sounds.GetComponent<AudioSource>();
		AudioClip clip = new AudioClip();
		sounds.StopAll();
		// PlayClip answers a slot number. Slot 0 is the component's first AudioSource, free after
		// StopAll; the second clip gets slot 1 because slot 0 is still playing.
		Assert.Equal(0, sounds.PlayClip(clip, false));
		Assert.True(first.isPlaying && sounds.IsClipSounding(clip));
		Assert.Equal(1, sounds.PlayClip(new AudioClip(), true));
		sounds.StopClip(clip);
		Assert.False(first.isPlaying || sounds.IsClipSounding(clip));
		Assert.Equal(0, sounds.PlayClip(clip, false, 0.25f));
		Assert.Equal(0.25f, first.volume);
		Application.RunFrame();
		// The assertions expect a gradual fade: one frame later the volume lies strictly between
		// 0.25 and 0. Within three seconds of game time it reaches exactly 0 and the source stops.
		sounds.SetVolume(0, 0f, 1f);
		Application.RunFrame();
		Assert.InRange(first.volume, 0.001f, 0.249f);
		// The three-second bound makes a fade that never ends fail the assertions below instead of
		// looping forever.
		float end = Time.time + 3f;
		while (first.isPlaying && Time.time < end) Application.RunFrame();
		Assert.Equal(0f, first.volume);
		Assert.False(first.isPlaying);
		sounds.StopAll();
	}

	[Fact]
	public void ParticleScalerAndSortingLayerRenderSetTheObjectAndItsChildren()
	{
		GameObject effect = new GameObject("Effect", typeof(ParticleSystem), typeof(Renderer));
		GameObject spark = new GameObject("Spark", typeof(ParticleSystem), typeof(Renderer));
		spark.transform.parent = effect.transform;
		((ParticleScaler)effect.AddComponent(typeof(ParticleScaler))).scale = 2f;
		SortingLayerRender sorting = (SortingLayerRender)effect.AddComponent(typeof(SortingLayerRender));
		sorting.SortingLayer = "Front";
		sorting.SortingOrder = 3;
		// One frame lets the added scripts run. Scale 2 then takes startSize, startSpeed and
		// localScale from 1 to 2, on the child Spark as well as on Effect.
		Application.RunFrame();
		Assert.Equal(2f, effect.GetComponent<ParticleSystem>().startSize);
		Assert.Equal(2f, effect.transform.localScale.x);
		Assert.Equal(2f, spark.GetComponent<ParticleSystem>().startSpeed);
		Assert.Equal("Front", spark.GetComponent<Renderer>().sortingLayerName);
		Assert.Equal(3, effect.GetComponent<Renderer>().sortingOrder);
		UnityEngine.Object.Destroy(effect);
	}

	[Fact]
	public void DontDestroyOnLoadKeepsItsObjectWhileTheSceneGoes()
	{
		while (Application.busy) Application.RunFrame();
		Application.AddLevel("TestLevel", () => new GameObject("LevelObject"));
		new GameObject("Kept", typeof(DontDestroyOnLoad));
		new GameObject("Left");
		// One frame before the load lets the new objects' scripts run. The frame after it shows
		// the result: Kept survives, Left is gone and LevelObject exists.
		Application.RunFrame();
		Application.LoadLevel("TestLevel");
		Application.RunFrame();
		Assert.NotNull(GameObject.Find("Kept"));
		Assert.Null(GameObject.Find("Left"));
		Assert.NotNull(GameObject.Find("LevelObject"));
	}

	[Fact]
	public void SoundsAndMusicPlayOnlyWhileTheirOptionIsOn()
	{
		GameManager game = GameManager.Instance;
		SoundManager sounds = SoundManager.Instance;
		AudioClip clip = new AudioClip();
		sounds.StopAll();
		// With sound off and music on, PlaySound answers -1 and the music takes slot 0. After the
		// flags swap, music answers -1 and the sound gets slot 1, since the music still holds slot
		// 0.
		game.IsSoundOn = false;
		game.IsMusicOn = true;
		Assert.Equal(-1, sounds.PlaySound(clip, false, 1f));
		Assert.Equal(0, sounds.PlayMusic(clip, true, 1f));
		game.IsSoundOn = true;
		game.IsMusicOn = false;
		Assert.Equal(-1, sounds.PlayMusic(clip, true, 1f));
		Assert.Equal(1, sounds.PlaySound(clip, false, 1f));
		sounds.StopAll();
	}

	[Fact]
	public void LoteryNeverWinsAtZeroPercentAndAlwaysAtAHundred()
	{
		// A thousand draws each check that 0 percent never wins and 100 percent always does,
		// whatever the random value.
		for (int i = 0; i < 1000; i++)
		{
			Assert.False(GameManager.Instance.Lotery(0f));
			Assert.True(GameManager.Instance.Lotery(100f));
		}
	}
}
