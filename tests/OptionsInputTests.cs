using Xunit;

public class OptionsInputTests
{
    /// <summary>
    /// Sound turned off and applied on the options screen: the next start is silent.
    /// </summary>
    [Fact]
    public void SoundTurnedOffStaysOffAtTheNextStart()
    {
        string dataPath;
        using (GameSession session = new GameSession())
        {
            dataPath = session.DataPath;
            session.Run("click BtnOptions", "click TabAudio", "click Option_master_on", "click BtnApply", "quit");
        }

        OConfig.Instance = OConfig.CreateDefault();
        using (GameSession session = new GameSession(dataPath: dataPath))
        {
            Assert.True(Game.I.audioController.MasterMuted);
            // What is heard: the title's music is silent.
            Assert.Contains("MusicController plays: " + Game.I.musicController.loungeTrack + " (muted)", session.Run("show"));
        }
    }

    /// <summary>
    /// A drop-down's item clicked and sliders stepped by the arrows, applied: all are shown again after a restart, every
    /// row's tooltip has its string, and the first Escape closes the screen.
    /// </summary>
    [Fact]
    public void ADropDownItemAndASliderStepAreKept()
    {
        string dataPath;
        using (GameSession session = new GameSession())
        {
            dataPath = session.DataPath;
            string list = session.Run("click BtnOptions", "click TabVideo", "click Option_target_framerate", "show");
            Assert.Contains("Option_target_framerate/Dropdown List/Item 3: Uncapped [click]: Uncapped", list);
            string shown = session.Run("click Item 3: Uncapped", "frames 1", "click TabAudio", "click Option_master_level",
                "key RightArrow", "key RightArrow", "click Option_music_level", "key LeftArrow", "click Option_sfx_level",
                "key LeftArrow", "click BtnApply", "show");
            Assert.DoesNotContain("Dropdown List", shown);
            Assert.Contains("Option_master_level/Value: 7", shown);
            Assert.Equal(-1, OConfig.Instance.targetFramerate);
            session.Run("click TabAccessibility", "click Option_pan_speed", "key RightArrow", "click BtnApply");
        }

        OConfig.Instance = OConfig.CreateDefault();
        using (GameSession session = new GameSession(dataPath: dataPath))
        {
            string shown = session.Run("click BtnOptions", "click TabVideo", "show", "click TabAudio", "show");
            Assert.Contains("Option_target_framerate/Value: Uncapped", shown);
            Assert.Contains("Option_master_level/Value: 7", shown);
            Assert.Contains("Option_music_level/Value: 4", shown);
            Assert.Contains("Option_sfx_level/Value: 4", shown);
            Assert.Contains("Option_pan_speed/Value: 4", session.Run("click TabAccessibility", "show"));
            Assert.All(Game.I.optionsMessage.GetComponentsInChildren<OptionUI>(true), o =>
                Assert.True(string.IsNullOrEmpty(o.autoTooltipKey) || Cat.Localization.LocalizationEngine.HasKey(o.autoTooltipKey), o.autoTooltipKey));
            session.Run("key Escape");
            Assert.False(Game.I.optionsMessage.IsOpen);
        }
    }

    /// <summary>
    /// A key row that waits takes Escape as its cancel alone: the key stays and the options stay open; the next Escape
    /// leaves them.
    /// </summary>
    [Fact]
    public void EscapeCancelsAWaitingKeyRowAloneThenLeavesTheOptions()
    {
        using GameSession session = new GameSession();
        string rows = session.Run("click BtnOptions", "click TabControls", "click BtnKeyboardBindings", "click Option_bind_pause",
            "key Escape", "show");
        Assert.Contains("Option_bind_pause/Key: P\n", rows);
        Assert.True(Game.I.optionsMessage.IsOpen);

        session.Run("key Escape");
        Assert.False(Game.I.optionsMessage.IsOpen);
    }

    /// <summary>
    /// In play, E zooms in, D pans the view, Q zooms back out.
    /// </summary>
    [Fact]
    public void ZoomAndPanKeysChangeTheView()
    {
        using GameSession session = GameSession.StartNewGame();
        float unzoomed = Game.I.MainCamera.orthographicSize;
        Assert.True(unzoomed > 0);

        session.Run("key E", "frames 30");
        Assert.True(Game.I.MainCamera.orthographicSize < unzoomed);
        float x = Game.I.WorldPos.x;
        session.Run("key D");
        Assert.NotEqual(x, Game.I.WorldPos.x);
        session.Run("key Q", "frames 30");
        Assert.Equal(unzoomed, Game.I.MainCamera.orthographicSize, 3);
    }

    /// <summary>
    /// At the highest camera speed, a pan key moves the view at the configured panning speed.
    /// </summary>
    [Fact]
    public void TheHighestCameraSpeedPansAtTheConfiguredSpeed()
    {
        using GameSession session = new GameSession();
        session.Run("click BtnOptions", "click TabAccessibility", "click Option_pan_speed", "key RightArrow", "key RightArrow",
            "key RightArrow", "key RightArrow", "key RightArrow", "key RightArrow", "click BtnApply", "key Escape");
        session.NewGame();
        session.Run("key E", "frames 30");
        float x = Game.I.WorldPos.x;
        session.Run("key D");
        Assert.Equal(UnityEngine.Time.deltaTime * ViewGrid.PIXEL_SIZE * GConfig.I.panningSpeed, x - Game.I.WorldPos.x, 3);
    }

    /// <summary>
    /// The title, the slot menu and the new game menu by keys: the arrows and Return pick the title's credits (any other
    /// key goes on), Return plays, the arrows reach a difficulty and the start.
    /// </summary>
    [Fact]
    public void ArrowsAndReturnPickTheMenusButtons()
    {
        using GameSession session = new GameSession();
        string credits = session.Run("key DownArrow", "key DownArrow", "key Return", "show");
        Assert.Contains("CreditsMenu/BtnBack", credits);
        session.Run("key Escape", "frames 100", "key Space", "frames 100", "key Return", "frames 100");
        string chosen = session.Run("key UpArrow", "key RightArrow", "key Return", "show");
        Assert.Contains("DifficultyTabs/Chosen: Hard", chosen);

        session.Run("key DownArrow", "key Return", "frames 200");
        Assert.True(Game.I.GameIsStarted());
    }

    /// <summary>
    /// While a building is placed the keys drive the map's GridInputFocusGroup.
    /// </summary>
    [Fact]
    public void PlacementByKeysGoesThroughTheGridFocusGroup()
    {
        using GameSession session = GameSession.StartNewGame();
        session.Run("click BuildButton", "frames 30", "click Woodcutter", "click Confirm", "frames 30");
        Assert.IsType<GridInputFocusGroup>(FocusGroupStatics.CurrentlyFocused);
    }

    /// <summary>
    /// With a controller, the options opened from the title and closed again leave no tooltip of their rows behind.
    /// </summary>
    [Fact]
    public void OptionsClosedWithAControllerLeaveNoTooltipBehind()
    {
        using (GameSession session = new GameSession())
        {
            string first = session.Run("key JoystickButton0", "frames 10", "key JoystickButton0", "frames 100", "show");
            Assert.Contains("ToolTipPopUp/TooltipText", first);
            string shown = session.Run("key JoystickButton1", "frames 100", "show");
            Assert.DoesNotContain("OptionsMessage/Title", shown);
            Assert.DoesNotContain("ToolTipPopUp/TooltipText", shown);
        }
    }
}
