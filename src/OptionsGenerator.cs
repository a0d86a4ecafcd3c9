/*
 * Builds the options screen at runtime. A coroutine loads the saved options, then creates one UI
 * row per setting by cloning a toggle, slider, dropdown or key-binding prefab under a category
 * pivot. Each row gets a holder component that pairs a read delegate, which takes the current
 * value from OConfig.Instance, with an apply delegate, which writes the value and pushes it to the
 * matching subsystem. Every holder is collected in allOptions, and ApplyOptions, ReloadOptions and
 * ConfirmOptions walk that list. ShowGroup and Update switch category tabs and handle backing out
 * of an inner page, using a short frame countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cat;
using Cat.Localization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Debug = Cat.Debug;

public class OptionsGenerator : MonoBehaviour
{
	/// <summary>
	/// Coroutine that builds every option row. After most rows it yields one frame whenever
	/// MapController.SCheckFrameElapsed(1f) returns true, so building the whole screen is spread
	/// across frames.
	/// </summary>
	public IEnumerator InitialiseCO()
	{
		controllerTab.SetActive(StaticInput.ENABLE_NATIVE_CONTROLLER && false);

		// Loads saved options before any row is created, so each read delegate below reads the
		// values from the save rather than defaults.
		Game.I.saveSystemOptions.Load();
		// Emptied so that the list holds only holders created by this run.
		this.allOptions.Clear();
		// The order of newPivots fixes the tab indices used by ShowGroup: 0 Video, 1 UI, 2 Audio,
		// 3 Game, 4 Controls, 5 Accessibility. When the flag is off, the list keeps whatever it
		// held before.
		if (OptionsGenerator.NEW_SETTINGS_SCREEN)
		{
			this.newPivots = new List<Transform>();
			this.newPivots.Add(this.newPivot_Video);
			this.newPivots.Add(this.newPivot_UI);
			this.newPivots.Add(this.newPivot_Audio);
			this.newPivots.Add(this.newPivot_Game);
			this.newPivots.Add(this.newPivot_Controls);
			this.newPivots.Add(this.newPivot_Accessibility);
		}

		// Integer slider from 1 to 9. The int overload replaces the localSetting argument with
		// ShouldBeLocal, so this row under the UI pivot ends up local.
		GenerateOption("hudScale", this.newPivot_UI,
			() => OConfig.Instance.hudScaleDeltaChoice,
			(v) => { OConfig.Instance.hudScaleDeltaChoice = v; Game.I.cameraResizer.RefreshOrthoSize(); },
			1, 9);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		GenerateOption("pixel_perfect", this.newPivot_Video, () => OConfig.Instance.pixelPerfect,
			(v) => { OConfig.Instance.pixelPerfect = v; Game.I.cameraResizer.RefreshOrthoSize(); }, true);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		// The set drops duplicate entries. For example, two reported modes that both format to
		// "1920x1080 60Hz" give a single dropdown entry.
		HashSet<string> hashSet = new HashSet<string>();
		// Extra test entries are added only when TESTING_WEIRD_RESOLUTIONS is set. They go through
		// the same set as the real ones.
		if (OptionsGenerator.TESTING_WEIRD_RESOLUTIONS)
		{
			hashSet.Add("1600x900 60Hz");
			hashSet.Add("1366x768 60Hz");
			hashSet.Add("3840x1600 60Hz");
			hashSet.Add("2560x1440 60Hz");
			hashSet.Add("3440x1440 60Hz");
		}

		Resolution[] resolutions = Screen.resolutions;
		foreach (Resolution resolution in resolutions)
		{
			// The format "WIDTHxHEIGHT RATEHz" must match the string built by the read delegate
			// and the parsing in the apply delegate below.
			hashSet.Add("" + resolution.width + "x" + resolution.height + " " + resolution.refreshRate + "Hz");
			if (CameraResizer.VERBOSE_RESOLUTION)
			{
				Debug.Log("[Resolution] Supported res: " + resolution);
			}
		}
		// The same array serves as both stored values and labels, so resolutions are shown
		// untranslated. This overload passes localSetting through as given, here true.
		GenerateOption("resolution", this.newPivot_Video, () =>
		{
			int width = OConfig.Instance.resWidth;
			int height = OConfig.Instance.resHeight;
			string text = string.Concat(new object[]
			{
				width,
				"x",
				height,
				" ",
				OConfig.Instance.refreshRate,
				"Hz"
			});
			if (CameraResizer.VERBOSE_RESOLUTION)
			{
				Debug.Log("[Resolution] LOADED res: " + text);
			}
			return text;
		},
			delegate(string v)
			{
				// Splitting "2560x1440 144Hz" on the space gives "2560x1440" and "144Hz".
				string[] parts = v.Split(new char[]
				{
					' '
				});
				// For "144Hz" the refresh rate is 144. A string with no space, such as "1280x720",
				// falls back to 60. int.Parse throws on text that is not a number.
				int refreshRate = (parts.Length != 1) ? int.Parse(parts[1].Replace("Hz", "")) : 60;
				string[] size = parts[0].Split(new char[]
				{
					'x'
				});
				int width = int.Parse(size[0]);
				int height = int.Parse(size[1]);
				// Uses the fullscreen mode already stored in config, so changing the resolution
				// keeps the current window mode.
				Game.I.cameraResizer.ApplyResolution(width, height, OConfig.Instance.fullscreenMode, refreshRate);
				Game.I.cameraResizer.RefreshOrthoSize();
			}, hashSet.ToArray<string>(), hashSet.ToArray<string>(), null, true, true);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		// These three lists are filled in step, so index i in each refers to the same
		// FullScreenMode.
		List<string> modeNames = new List<string>();
		List<string> modeLabels = new List<string>();
		List<string> modeKeys = new List<string>();
		FullScreenMode[] modes = (FullScreenMode[])Enum.GetValues(typeof(FullScreenMode));
		for (int j = 0; j < modes.Length; j++)
		{
			FullScreenMode fullscreenMode = modes[j];
			// MaximizedWindow is left out, so the dropdown offers only the other modes.
			if (fullscreenMode != FullScreenMode.MaximizedWindow)
			{
				modeNames.Add(fullscreenMode.ToString());
				// The key is built from the lower-cased enum name. For example, Windowed gives
				// "option_fullscreenmode_windowed".
				modeLabels.Add(LocalizationEngine.GetText("option_fullscreenmode_" + fullscreenMode.ToString().ToLower(), new string[0]));
				modeKeys.Add("option_fullscreenmode_" + fullscreenMode.ToString().ToLower());
			}
		}
		// The stored value is the enum name, and EnumUtils.Parse turns it back into a
		// FullScreenMode when applying.
		GenerateOption("fullscreenmode", this.newPivot_Video, () => OConfig.Instance.fullscreenMode.ToString(), delegate(string v)
		{
			FullScreenMode mode = EnumUtils.Parse<FullScreenMode>(v);
			OConfig.Instance.fullscreenMode = mode;
			Game.I.cameraResizer.SetFullscreenMode(EnumUtils.Parse<FullScreenMode>(v));
		}, modeNames.ToArray(), modeLabels.ToArray(), modeKeys.ToArray(), true, true);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("pause_game_unfocused", this.newPivot_Game, () => OConfig.Instance.pauseGameUnfocused, delegate(bool v)
		{
			OConfig.Instance.pauseGameUnfocused = v;
			// Running in the background is the inverse of pausing when unfocused.
			Application.runInBackground = !v;
		}, true, true);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}


		List<string> languages = new List<string>();
		string[] availableGameLanguages = PlayerGameDetails.availableGameLanguages;
		languages.AddRange(availableGameLanguages);
		// The choices come straight from PlayerGameDetails.availableGameLanguages and are shown
		// under their own names.
		GenerateOption("language", this.newPivot_UI, () => OConfig.Instance.language.ToString(), delegate(string v)
		{
			OConfig.Instance.AssignLanguage(v);
			// After the language changes, the current font choice is reapplied to every TextUI.
			LocalizationEngine.SetLanguage(v.Capitalize(), true);
			this.ChangeFont(OConfig.Instance.font);
		}, languages.ToArray(), languages.ToArray(), null, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("lock_cursor", this.newPivot_UI, () => OConfig.Instance.clampCursor, delegate(bool v)
		{
			OConfig.Instance.clampCursor = v;
			if (v)
			{
				CursorLocker.ClampCursor();
			}
			else
			{
				CursorLocker.ReleaseCursor();
			}
		}, true, true);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		// The array index equals the QualitySettings.vSyncCount value: 0 none, 1 every frame, 2
		// every second frame. The read delegate indexes this array with the stored count, so the
		// stored value must be 0 to 2.
		string[] vsyncOptions = new string[]
		{
			"none",
			"every",
			"every_second"
		};
		List<string> vsyncOptionsTranslated = new List<string>();
		for (int k = 0; k < vsyncOptions.Length; k++)
		{
			vsyncOptionsTranslated.Add(LocalizationEngine.GetText("option_vsync_" + vsyncOptions[k], new string[0]));
		}
		GenerateOption("vsync_count", this.newPivot_Video, () => vsyncOptions[OConfig.Instance.vsyncCount],
			delegate(string v)
			{
				// The selected string is mapped back to its index, which is then used as the vSync
				// count.
				int vsyncCount = Array.IndexOf(vsyncOptions, v);
				QualitySettings.vSyncCount = vsyncCount;
				OConfig.Instance.vsyncCount = vsyncCount;
			}, vsyncOptions, vsyncOptionsTranslated.ToArray(), null, true, true);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}


		// Frame-rate labels are the raw strings, copied without translation.
		string[] framerateOptions = new string[]
		{
			"30",
			"60",
			"120",
			"Uncapped"
		};
		List<string> framerateOptionsTranslated = new List<string>();
		for (int k = 0; k < framerateOptions.Length; k++)
		{
			framerateOptionsTranslated.Add(framerateOptions[k]);
		}
		GenerateOption("target_framerate", this.newPivot_Video,
			() => OConfig.Instance.targetFramerate == -1 ? "Uncapped" : OConfig.Instance.targetFramerate.ToString(),
			delegate(string v)
			{
				// A string that matches no case keeps this starting value of 30.
				int frameRate = 30;
				switch (v)
				{
					case "30":
						{
							frameRate = 30;
							break;
						}
					case "60":
						{
							frameRate = 60;
							break;
						}
					case "120":
						{
							frameRate = 120;
							break;
						}
					case "Uncapped":
						{
							// -1 stands for "Uncapped". It is the same value the read delegate
							// turns back into "Uncapped".
							frameRate = -1;
							break;
						}
					default: break;
				}
				Application.targetFrameRate = frameRate;
				OConfig.Instance.targetFramerate = frameRate;
			}, framerateOptions, framerateOptionsTranslated.ToArray(), null, true, true);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		GenerateOption("pause_music_unfocused", this.newPivot_Audio, () => OConfig.Instance.pauseMusicUnfocused, delegate(bool v)
		{
			OConfig.Instance.pauseMusicUnfocused = v;
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		/* AUDIO */
		GenerateOption("master_on", this.newPivot_Audio, () => OConfig.Instance.masterOn, delegate (bool v)
		{
			OConfig.Instance.masterOn = v;
			if (v)
			{
				Game.I.audioController.UnmuteMaster();
				return;
			}
			Game.I.audioController.MuteMaster();
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		// Unlike sfx_level, this delegate does not write OConfig itself. The value goes straight
		// to SetMasterVolume. The slider range is 0 to GConfig.I.maxMusicLevelShown, the same as
		// the other volume rows.
		GenerateOption("master_level", this.newPivot_Audio, () => OConfig.Instance.masterLevel, new Action<int>(Game.I.audioController.SetMasterVolume), 0, GConfig.I.maxMusicLevelShown, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		GenerateOption("music_on", this.newPivot_Audio, () => OConfig.Instance.musicOn, delegate (bool v)
		{
			OConfig.Instance.musicOn = v;
			if (v)
			{
				Game.I.musicController.Unmute();
				return;
			}
			Game.I.musicController.Mute();
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		// As with master_level, the chosen value goes directly to the music controller's
		// SetGlobalVolume.
		GenerateOption("music_level", this.newPivot_Audio, () => OConfig.Instance.musicLevel, new Action<int>(Game.I.musicController.SetGlobalVolume), 0, GConfig.I.maxMusicLevelShown, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		GenerateOption("sfx_on", this.newPivot_Audio, () => OConfig.Instance.sfxsOn, delegate (bool v)
		{
			OConfig.Instance.sfxsOn = v;
			if (v)
			{
				Game.I.audioController.Unmute(SfxType.Sfx);
				return;
			}
			Game.I.audioController.Mute(SfxType.Sfx);
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("sfx_level", this.newPivot_Audio, () => OConfig.Instance.sfxLevel, delegate (int v)
		{
			OConfig.Instance.sfxLevel = v;
			// The sfx, UI-sfx and voice levels share one method on the audio controller, and
			// SfxType picks the channel.
			Game.I.audioController.SetGlobalVolume(v, SfxType.Sfx);
		}, 0, GConfig.I.maxMusicLevelShown, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("uisfx_on", this.newPivot_Audio, () => OConfig.Instance.uisfxOn, delegate (bool v)
		{
			OConfig.Instance.uisfxOn = v;
			if (v)
			{
				Game.I.audioController.Unmute(SfxType.UI);
				return;
			}
			Game.I.audioController.Mute(SfxType.UI);
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("uisfx_level", this.newPivot_Audio, () => OConfig.Instance.uisfxLevel, delegate (int v)
		{
			OConfig.Instance.uisfxLevel = v;
			Game.I.audioController.SetGlobalVolume(v, SfxType.UI);
		}, 0, GConfig.I.maxMusicLevelShown, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		GenerateOption("voice_on", this.newPivot_Audio, () => OConfig.Instance.voiceOn, delegate (bool v)
		{
			OConfig.Instance.voiceOn = v;
			if (v)
			{
				Game.I.audioController.Unmute(SfxType.Voice);
				return;
			}
			Game.I.audioController.Mute(SfxType.Voice);
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("voice_level", this.newPivot_Audio, () => OConfig.Instance.voiceLevel, delegate (int v)
		{
			OConfig.Instance.voiceLevel = v;
			Game.I.audioController.SetGlobalVolume(v, SfxType.Voice);
		}, 0, GConfig.I.maxMusicLevelShown, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		GenerateOption("audiofilter_on", this.newPivot_Audio, () => OConfig.Instance.AudioFilterOn, delegate (bool v)
		{
			OConfig.Instance.AudioFilterOn = v;
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		// The apply delegate only calls the analytics helper's opt-in or opt-out. It does not
		// write analyticsOptedIn here.
		GenerateOption("analytics_optin", this.newPivot_Game, () => OConfig.Instance.analyticsOptedIn, delegate (bool v)
		{
			if (v)
			{
				MonoSingleton<AnalyticsHelper>.I.AnalyticsOptIn();
			}
			else
			{
				MonoSingleton<AnalyticsHelper>.I.AnalyticsOptOut();
			}
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		GenerateOption("fastpassturn_on", this.newPivot_Game, () => OConfig.Instance.fasterPassTurn, delegate (bool v)
		{
			OConfig.Instance.fasterPassTurn = v;
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		GenerateOption("superfastpassturn_on", this.newPivot_Game, () => OConfig.Instance.superPassTurn, delegate (bool v)
		{
			OConfig.Instance.superPassTurn = v;
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}


		GenerateOption("skipdialogues_on", this.newPivot_Game, () => OConfig.Instance.SkipDialogues, delegate (bool v)
		{
			OConfig.Instance.SkipDialogues = v;
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		GenerateOption("skipcutscenes_on", this.newPivot_Game, () => OConfig.Instance.SkipAllCutscenes, delegate (bool v)
		{
			OConfig.Instance.SkipAllCutscenes = v;
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		GenerateOption("instantPopups_on", this.newPivot_Game, () => OConfig.Instance.InstantPopups, delegate (bool v)
		{
			OConfig.Instance.InstantPopups = v;
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("zoomOutOnPassTurn_on", this.newPivot_Game, () => OConfig.Instance.zoomOutOnPassTurn, delegate (bool v)
		{
			OConfig.Instance.zoomOutOnPassTurn = v;
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		// Accessibility sliders share these ranges: text speed 0 to 3, pan speed 1 to 9, tooltip
		// delay 0 to 9. Pan speed and tooltip delay also push the value to their component's
		// option at once.
		GenerateOption("text_speed", this.newPivot_Accessibility, () => OConfig.Instance.textSpeed, delegate (int x)
		{
			OConfig.Instance.textSpeed = x;
		}, 0, 3, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("pan_speed", this.newPivot_Accessibility, () => OConfig.Instance.panSpeed, delegate (int x)
		{
			OConfig.Instance.panSpeed = x;
			Game.I.cameraZoomer.PanOption.SetOption(x);
		}, 1, 9, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("tooltip_delay", this.newPivot_Accessibility, () => OConfig.Instance.tooltipDelay, delegate (int x)
		{
			OConfig.Instance.tooltipDelay = x;
			Game.I.toolTipPopUp.DelayOption.SetOption(x);
		}, 0, 9, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		List<string> values_Font = new List<string>();
		List<string> locValues_Font = new List<string>();
		// Font choices come from the FontChoice enum names, and Enum.Parse turns the chosen name
		// back into the enum value.
		foreach (string fontName in Enum.GetNames(typeof(FontChoice)))
		{
			values_Font.Add(fontName);
			// Labels use the lower-cased name. For example, a member named Default would look up
			// "option_font_default".
			locValues_Font.Add(LocalizationEngine.GetText("option_font_" + fontName.ToLower(), new string[0]));
		}
		GenerateOption("accessible_font", this.newPivot_UI, () => OConfig.Instance.font.ToString(), delegate (string v)
		{
			OConfig.Instance.font = (FontChoice)Enum.Parse(typeof(FontChoice), v);
			this.ChangeFont(OConfig.Instance.font);
		}, values_Font.ToArray(), locValues_Font.ToArray(), null, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("minimum_font_size", this.newPivot_UI, () => OConfig.Instance.ForceMinFontSize, delegate (bool x)
		{
			// Changing the minimum font size reapplies the current font so that TextUI components
			// pick up the new setting.
			OConfig.Instance.ForceMinFontSize = x;
			this.ChangeFont(OConfig.Instance.font);
		}, true, false);
		GenerateOption("disable_blood", this.newPivot_Accessibility, () => OConfig.Instance.disableBlood, delegate (bool v)
		{
			OConfig.Instance.disableBlood = v;
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("disable_trembles", this.newPivot_Accessibility, () => OConfig.Instance.disableTrembles, delegate (bool v)
		{
			OConfig.Instance.disableTrembles = v;
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("disable_flashes", this.newPivot_Accessibility, () => OConfig.Instance.disableFlashes, delegate (bool v)
		{
			OConfig.Instance.disableFlashes = v;
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

        GenerateOption("gamma", this.newPivot_Video, () => OConfig.Instance.gammaChoice, delegate (int v)
        {
			OConfig.Instance.gammaChoice = v;
			// The slider value 1 to 100 is scaled to 0.01 to 1 and lerped into 0.8 to 1.2. For
			// example, 50 gives 0.5 and a gamma of 1.0, while 100 gives 1.2.
			var choice = OConfig.Instance.gammaChoice / 100f;
			var gamma = Mathf.Lerp(0.8f, 1.2f, choice);
			UIUtils.uiCamera.GetComponent<ColorCorrectionCurves>().gamma = gamma;
		}, 1, 100, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("saturation", this.newPivot_Video, () => OConfig.Instance.saturationChoice, delegate (int v)
		{
			OConfig.Instance.saturationChoice = v;
			// Same mapping over 0.7 to 1.3. For example, 50 gives a saturation of 1.0 and 1 gives
			// about 0.706.
			var choice = OConfig.Instance.saturationChoice / 100f;
			var saturation = Mathf.Lerp(0.7f, 1.3f, choice);
			UIUtils.uiCamera.GetComponent<ColorCorrectionCurves>().saturation = saturation;
		}, 1, 100, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("showSingleResMods", this.newPivot_UI, () => OConfig.Instance.ShowSingleResMods, delegate (bool v)
		{
			OConfig.Instance.ShowSingleResMods = v;
			// Modifier displays in the resources pool are refreshed right away so that the new
			// setting shows.
			Game.I.resourcesPoolGui.RefreshAllModifiersPostSetting();
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("allowCameraEdgePanning", this.newPivot_Controls, () => OConfig.Instance.AllowCameraEdgePanning, delegate (bool v)
		{
			OConfig.Instance.AllowCameraEdgePanning = v;
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("useHardwareCursor", this.newPivot_UI, () => OConfig.Instance.useHardwareCursor, delegate (bool v)
		{
			OConfig.Instance.useHardwareCursor = v;
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("allowCursorClickAnimation", this.newPivot_Accessibility, () => OConfig.Instance.allowCursorClickAnimation, delegate (bool v)
		{
			OConfig.Instance.allowCursorClickAnimation = v;
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("invertHighlightToggle", this.newPivot_UI, () => OConfig.Instance.invertHighlightToggle, delegate (bool v)
		{
			OConfig.Instance.invertHighlightToggle = v;
			Game.I.resourcesPoolGui.RefreshAllModifiersPostSetting();
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		// These two confirmation toggles are created only when the matching GConfig flag is set.
		// Otherwise there is no row and no holder.
		if (GConfig.I.workersPassTurnConfirmation)
		{
			GenerateOption("confirmPassTurnOnWorkers", this.newPivot_Game, () => OConfig.Instance.confirmPassTurnOnWorkers, delegate (bool v)
			{
				OConfig.Instance.confirmPassTurnOnWorkers = v;
			}, true, false);
		}
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		if (GConfig.I.hungerPassTurnConfirmation)
		{
			GenerateOption("confirmPassTurnOnHunger", this.newPivot_Game, () => OConfig.Instance.confirmPassTurnOnHunger, delegate (bool v)
			{
				OConfig.Instance.confirmPassTurnOnHunger = v;
			}, true, false);
		}
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		// Sensitivity is an integer from 1 to 10, stored as is.
		GenerateOption("inputSensitivity", this.newPivot_Controls, () => OConfig.Instance.inputSensitivityChoice, delegate (int v)
		{
			OConfig.Instance.inputSensitivityChoice = v;
		}, 1, 10, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		GenerateOption("controllerPassTurnDelay", this.newPivot_Controls, () => OConfig.Instance.controllerPassTurnDelay, delegate (int x)
		{
			OConfig.Instance.controllerPassTurnDelay = x;
		}, 0, 2, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		/* CONTROLS */
		GenerateOption("enableNativeController", this.newPivot_Controls, () => OConfig.Instance.enableNativeController, delegate (bool v)
		{
			OConfig.Instance.enableNativeController = v;
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}

		GenerateOption("allowHolidayChanges", this.newPivot_Game, () => OConfig.Instance.allowHolidayChanges, delegate (bool v)
		{
			OConfig.Instance.allowHolidayChanges = v;
		}, true, false);
		if (MapController.SCheckFrameElapsed(1f))
		{
			yield return null;
		}
		// Switches to the input system that is already current. This happens before
		// StaticInput.Bindings is read below.
		StaticInput.SwitchInputSystem(StaticInput.CurrentInputSystem);
		GameInput[] allInputs = (GameInput[])Enum.GetValues(typeof(GameInput));
		List<GameInput> sortedInputs = allInputs.ToList<GameInput>();
		// Sorts the listed inputs into a fixed order, 0 to 13. Every other input gets 10000 plus
		// its enum value, so those follow in enum order. For example, an input with value 25 sorts
		// as 10025.
		sortedInputs.SortBy((GameInput x) =>
		{
			switch (x)
			{
				case GameInput.mainAction:
					return 0;
				case GameInput.secondaryAction:
					return 1;
				case GameInput.optionAgepedia:
					return 2;
				case GameInput.passTurn:
					return 3;
				case GameInput.pause:
					return 4;
				case GameInput.openResearch:
					return 5;
				case GameInput.optionHints:
					return 6;
				case GameInput.cameraPan:
					return 7;
				case GameInput.cameraZoomIn:
					return 8;
				case GameInput.cameraZoomOut:
					return 9;
				case GameInput.cameraUp:
					return 10;
				case GameInput.cameraDown:
					return 11;
				case GameInput.cameraLeft:
					return 12;
				case GameInput.cameraRight:
					return 13;
			}
			return 10000 + (int)x;
		});
		// Separate counters for each system decide which binding column a row goes into.
		int controllerSeq = 0;
		int keyboardSeq = 0;
		int i = 0;
		while (i < sortedInputs.Count)
		{
			// gameInput and bindingIndex are declared inside the loop body, so each apply and read
			// delegate below captures its own input rather than the last one.
			GameInput gameInput = sortedInputs[i];
			// Inputs with no entry in Bindings, and the NONE and COUNT markers, get no row.
			if (StaticInput.Bindings.ContainsKey(gameInput) && gameInput != GameInput.NONE && gameInput != GameInput.COUNT)
			{
				// The enum value is the index into the KeyBindings_Controller and
				// KeyBindings_Keyboard arrays.
				int bindingIndex = (int)gameInput;
                if (StaticInput.IsKeyValidForSystem(gameInput, InputSystem.Controller))
				{
					// The column is seq divided by nItemsPerBindingColumn. With 15 per column, the
					// sixteenth controller binding (seq 15) goes into controlsPivotsController[1],
					// so the array needs enough columns for every binding.
					GenerateOption(string.Format("bind_{0}", gameInput), this.controlsPivotsController[controllerSeq / this.nItemsPerBindingColumn], () => OConfig.Instance.KeyBindings_Controller[bindingIndex], delegate (int v)
					{
						OConfig.Instance.KeyBindings_Controller[bindingIndex] = v;
						StaticInput.SetBinding(gameInput, (SharedKey)v, InputSystem.Controller);
					}, 0, 1, true, true, InputSystem.Controller, gameInput, "controller", false);
					controllerSeq++;
					if (MapController.SCheckFrameElapsed(1f))
					{
						yield return null;
					}
				}
				// One input can get both a controller row and a keyboard row if it is valid for
				// both systems.
				if (StaticInput.IsKeyValidForSystem(gameInput, InputSystem.MouseAndKeyboard))
				{
					if (OptionsGenerator.VERBOSE)
					{
						// Logged through LogError, and only when VERBOSE is set.
						Debug.LogError(string.Format("[Options] generating Keyboard option for {0}", bindingIndex));
					}
					GenerateOption(string.Format("bind_{0}", gameInput), this.controlsPivotsKeyboard[keyboardSeq / this.nItemsPerBindingColumn], () => OConfig.Instance.KeyBindings_Keyboard[bindingIndex], delegate (int v)
					{
						OConfig.Instance.KeyBindings_Keyboard[bindingIndex] = v;
						StaticInput.SetBinding(gameInput, (SharedKey)v, InputSystem.MouseAndKeyboard);
					}, 0, 1, true, true, InputSystem.MouseAndKeyboard, gameInput, "keyboard", false);
					keyboardSeq++;
					if (MapController.SCheckFrameElapsed(1f))
					{
						yield return null;
					}
				}
			}
			i++;
		}
		yield break;
	}

	/// <summary>
	/// Includes inactive children, so hidden panels also receive the new font.
	/// </summary>
	private void ChangeFont(FontChoice choice)
	{
		TextUI[] texts = Game.I.guiMain.GetComponentsInChildren<TextUI>(true);
		for (int i = 0; i < texts.Length; i++)
		{
			texts[i].SetFont(choice);
		}
	}

	/// <summary>
	/// Toggle overload. It clones the bool prefab under the pivot and attaches or reuses a
	/// ParamOptionsBoolHolder holding the key, delegates and flags. The row gets the tooltip key
	/// "tp_option_" plus the key, and the holder joins allOptions.
	/// </summary>
	private void GenerateOption(string key, Transform parentTr, Func<bool> readFunc, Action<bool> onApply, bool applyManually = true, bool localSetting = false)
	{
		ToggleOptionUI optUI = this.boolPrefab.Clone(parentTr);
		optUI.autoTooltipKey = "tp_option_" + key;
		ParamOptionsBoolHolder holder = optUI.GetOrAddComponent<ParamOptionsBoolHolder>();
		holder.options_key = key;
		holder.loc_key = key;
		holder.readFunc = readFunc;
		holder.onApply = onApply;
		holder.gameObject.name = "Option_" + key;
		holder.applyManually = applyManually;
		holder.localSetting = localSetting;
		this.allOptions.Add(holder);
	}
	/// <summary>
	/// Rows under the UI and Video pivots count as local. All other pivots do not.
	/// </summary>
	private bool ShouldBeLocal(Transform parentTr)
	{
		if (parentTr == this.newPivot_UI) return true;
		if (parentTr == this.newPivot_Video) return true;
		return false;
	}
	/// <summary>
	/// Slider and binding overload. The binding row is chosen by isBinding and records its input
	/// system and GameInput. The holder also stores the minimum and maximum.
	/// </summary>
	private void GenerateOption(string key, Transform parentTr, Func<int> readFunc, Action<int> onApply, int min, int max, bool applyManually = true,
		bool isBinding = false, InputSystem inputSystem = InputSystem.MouseAndKeyboard, GameInput input = GameInput.NONE, string keysuffix = "", bool localSetting = false)
	{
		// The localSetting argument is always replaced here by the pivot-based rule, so callers'
		// values for it have no effect.
		localSetting = ShouldBeLocal(parentTr);
		OptionUI optUI;
		if (!isBinding)
		{
			optUI = this.intPrefab.Clone(parentTr);
		}
		else
		{
			optUI = this.bindingPrefab.Clone(parentTr);
		}
		// Only slider rows get an automatic tooltip key. Binding rows get none.
		if (!isBinding) optUI.autoTooltipKey = "tp_option_" + key;
		if (isBinding)
		{
			(optUI as BindingOptionUI).InputSystem = inputSystem;
			(optUI as BindingOptionUI).AssignedGameInput = input;
		}
		ParamOptionsIntHolder holder = optUI.GetOrAddComponent<ParamOptionsIntHolder>();
		// keysuffix is empty except for bindings, where it keeps the controller and keyboard
		// entries apart.
		holder.options_key = key + keysuffix;
		holder.loc_key = key;
		holder.readFunc = readFunc;
		holder.onApply = onApply;
		holder.minimum = min;
		holder.maximum = max;
		holder.gameObject.name = "Option_" + key;
		holder.applyManually = applyManually;
		holder.localSetting = localSetting;
		this.allOptions.Add(holder);
		// Binding rows are also registered with the options message, in the keyboard list or the
		// controller list depending on the input system.
		if (isBinding)
		{
			if (inputSystem == InputSystem.MouseAndKeyboard)
			{
				Game.I.optionsMessage.keyboardBindingUIs.Add(optUI as BindingOptionUI);
			}
			else
			{
				Game.I.optionsMessage.controllerBindingUIs.Add(optUI as BindingOptionUI);
			}
		}
	}
	/// <summary>
	/// Dropdown overload. values are the strings passed to onApply and returned by readFunc.
	/// locValues are the labels shown at the same indices. locValuesKeys is optional and may be
	/// null.
	/// </summary>
	private void GenerateOption(string key, Transform parentTr, Func<string> readFunc, Action<string> onApply, string[] values, string[] locValues, string[] locValuesKeys = null,
		bool applyManually = true, bool localSetting = false)
	{
		DropdownOptionUI optUI = this.stringPrefab.Clone(parentTr);
		optUI.autoTooltipKey = "tp_option_" + key;
		ParamOptionsStringHolder holder = optUI.GetOrAddComponent<ParamOptionsStringHolder>();
		holder.options_key = key;
		holder.loc_key = key;
		holder.readFunc = readFunc;
		holder.onApply = onApply;
		holder.values = values;
		holder.locValues = locValues;
		holder.locValuesKeys = locValuesKeys;
		holder.gameObject.name = "Option_" + key;
		holder.applyManually = applyManually;
		holder.localSetting = localSetting;
		this.allOptions.Add(holder);
	}


	/// <summary>
	/// Asks each holder to apply any pending change through CheckPendingApply, then calls
	/// RefreshUI.
	/// </summary>
	public void ApplyOptions()
	{
		foreach (OptionsValueHolder holder in allOptions)
		{
			holder.CheckPendingApply();
		}
		RefreshUI();
	}

	private void RefreshUI()
	{
	}


	/// <summary>
	/// Reloads the saved options first, then calls ReloadPreviousValue on every holder.
	/// </summary>
	public void ReloadOptions()
	{
		Game.I.saveSystemOptions.Load();
		foreach (var holder in this.allOptions)
		{
			holder.ReloadPreviousValue();
		}
	}

	/// <summary>
	/// Saves the options first, then calls ConfirmPreviousValue on every holder.
	/// </summary>
	public void ConfirmOptions()
	{
		Game.I.saveSystemOptions.Save();
		foreach (var holder in this.allOptions)
		{
			holder.ConfirmPreviousValue();
		}
	}

	/// <summary>
	/// Shows the main settings area and hides both binding areas. Exactly one of the three areas is
	/// active after each of these methods.
	/// </summary>
	public void CloseBindings()
	{
		this.baseArea.SetActive(true);
		this.keyboardArea.SetActive(false);
		this.controllerArea.SetActive(false);

	}
	/// <summary>
	/// Shows only the controller bindings area and moves input focus to the first
	/// OptionUIFocusGroup under the options message, inactive ones included.
	/// </summary>
	public void OpenControllerBindings()
	{
		this.baseArea.SetActive(false);
		this.keyboardArea.SetActive(false);
		this.controllerArea.SetActive(true);
		StaticInput.ForceInGameStartFocusOn(Game.I.optionsMessage.GetComponentInChildren<OptionUIFocusGroup>(true));
	}
	public void OpenKeyboardBindings()
	{
		this.baseArea.SetActive(false);
		this.keyboardArea.SetActive(true);
		this.controllerArea.SetActive(false);
		StaticInput.ForceInGameStartFocusOn(Game.I.optionsMessage.GetComponentInChildren<OptionUIFocusGroup>(true));
	}

	/// <summary>
	/// Activates only the pivot at index and deactivates the rest, so an index outside the list
	/// hides them all. For the active pivot it points the parent scroll rect at it, pushes its
	/// focus group and marks the screen as inside an inner page.
	/// </summary>
	public void ShowGroup(int index)
	{
		for (int i = 0; i < this.newPivots.Count; i++)
		{
			Transform pivot = this.newPivots[i];
			pivot.SetActive(index == i);
			if (pivot.gameObject.activeSelf)
			{
				pivot.GetComponentInParent<AdvancedScrollRect>().content = pivot.GetComponent<RectTransform>();
				StaticInput.AddToStackAndFocus(pivot.GetComponentInParent<OptionUIFocusGroup>(true));
				insideInnerSettings = true;
			}
		}
	}
	/// <summary>
	/// Runs every frame. A back press while inside an inner page reverts the focus stack and starts
	/// a 3-frame countdown. During the countdown further presses are ignored, and when it reaches
	/// zero insideInnerSettings is cleared. Trace: back pressed on frame N sets 3, then N+1 gives
	/// 2, N+2 gives 1, and N+3 gives 0 with the flag false.
	/// </summary>
	public void Update()
	{
		if (insideInnerSettings_countdown > 0)
		{
			insideInnerSettings_countdown--;
			if (insideInnerSettings_countdown == 0)
			{
				insideInnerSettings = false;
			}
		}
		if ((insideInnerSettings && insideInnerSettings_countdown == 0)
			&& StaticInput.InputDown(GameInput.back))
		{
			StaticInput.RevertToLastInStack();
			insideInnerSettings_countdown = 3;
		}
	}

	/// <summary>
	/// When set, InitialiseCO fills newPivots, which ShowGroup uses for the category tabs.
	/// </summary>
	public static bool NEW_SETTINGS_SCREEN = true;
	public static bool TESTING_WEIRD_RESOLUTIONS = false;
	public static bool VERBOSE = false;
	public ToggleOptionUI boolPrefab;
	public SliderOptionUI intPrefab;
	public DropdownOptionUI stringPrefab;

	public BindingOptionUI bindingPrefab;
	public Transform newPivot_Video;
	public Transform newPivot_Audio;
	public Transform newPivot_Game;
	public Transform newPivot_UI;
	public Transform newPivot_Controls;
	public Transform newPivot_Accessibility;
	public List<Transform> newPivots;
	public Transform baseArea;
	public Transform controllerArea;
	public Transform keyboardArea;
	public GameObject controllerTab;
	/// <summary>
	/// Columns for controller binding rows, filled nItemsPerBindingColumn at a time.
	/// </summary>
	public Transform[] controlsPivotsController;
	/// <summary>
	/// Columns for keyboard binding rows, filled nItemsPerBindingColumn at a time.
	/// </summary>
	public Transform[] controlsPivotsKeyboard;
	/// <summary>
	/// Number of binding rows per column before the next column is used.
	/// </summary>
	private int nItemsPerBindingColumn = 15;
	private const bool DEFAULT_APPLY_MANUALLY = true;
	/// <summary>
	/// Every holder created by InitialiseCO. Apply, reload and confirm each walk this list.
	/// </summary>
	private List<OptionsValueHolder> allOptions = new List<OptionsValueHolder>();
	/// <summary>
	/// Set by ShowGroup and cleared by Update once the back countdown ends. It lets the back input
	/// leave an inner page.
	/// </summary>
	public bool insideInnerSettings;
	public InputFocusGroupNonGeneric MainFocusGroup;

	/// <summary>
	/// Frames left before insideInnerSettings is cleared after a back press. Zero means no
	/// countdown is running.
	/// </summary>
	private int insideInnerSettings_countdown;
}
