using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	/// T1, T3, T4: the developer tools of the debug build, reached as a developer reaches them: the
	/// game started from its Main prefab against the stand-in server, a four-finger touch, the
	/// debug menu's buttons.
	public class ToolsTests : OnlineGameTest
	{
		public ToolsTests()
		{
			// Globals are static and outlive a test, so the editor is reset to chapter 0 with no
			// unsaved edits.
			Globals.LastChapterEditorChapter = "0";
			Globals.UnsavedLevelEdits = ColorStatus.Transparent;
			// xUnit builds a new instance per test, so every test's published levels carry the
			// editor's fields. Tests that need an event pack publish again.
			CompleteTheLevels();
		}

		public override void Dispose()
		{
			// The debug clock offset is cleared so that later tests run on the real clock.
			TimeKeeper.SetDebugOffsetTime(0, 0, 0);
			base.Dispose();
		}

		// The editor draws a level's moves, spawns and goals: the published levels carry them (and an
		// event pack, when named, holds a copy of level 1).
		void CompleteTheLevels(string eventPack = null)
		{
			JObject data = JObject.Parse(Shipped("Levels.json"));
			foreach (JObject level in data["LevelsList"])
			{
				level["Objectives"] = new JArray();
				// These are four star thresholds: 0, 1000, 2000 and 3000.
				level["StarGoals"] = new JArray(0, 1000, 2000, 3000);
				// Two tile types spawn with equal weights of 10.
				level["SpawnTiles"] = new JArray(new JObject { ["Type"] = "Red", ["Active"] = true, ["Weight"] = 10 }, new JObject { ["Type"] = "Blue", ["Active"] = true, ["Weight"] = 10 });
				// Every level has 20 moves. The editor thumbnail shows "20", and the autoplay test
				// waits for the count to fall below 20.
				level["GamePlay"] = new JObject { ["Moves"] = 20 };
			}
			if (eventPack != null)
			{
				data["PackInfo"][eventPack] = new JObject { ["Version"] = 1, ["LevelCount"] = 1 };
				// The level is deep-cloned, so the copy's new ID and name leave level 1 unchanged.
				JObject level = (JObject)data["LevelsList"][0].DeepClone();
				level["ID"] = 501;
				level["Name"] = eventPack + " 1";
				// For the tag "Autumn", this publishes "Data/LevelsPack_Autumn_1.json", holding
				// one level named "Autumn 1", as PackInfo declares.
				Publish("Data/LevelsPack_" + eventPack + "_1.json", new JObject { ["Version"] = 1, ["LevelsList"] = new JArray(level) }.ToString());
			}
			Publish("Data/Levels.json", data.ToString());
		}

		static void FourFingerTouch()
		{
			// Four touches in a row, 60 px apart, form the four-finger touch that opens the debug
			// menu.
			Touch(new Vector2(400, 900), new Vector2(460, 900), new Vector2(520, 900), new Vector2(580, 900));
		}

		static void Press(DialogController dialog, string path)
		{
			Transform button = dialog.transform.Find(path);
			Assert.True(button != null, path);
			Assert.True(button.GetComponent<Button>().Press(), path);
			// Half a second of frames lets the dialog transitions finish before the next check.
			FrameLoop.Run(0.5f);
		}

		static T Active<T>(string name) where T : DialogController
		{
			T dialog = DialogManager.Instance.GetActiveDialog<T>(name);
			Assert.NotNull(dialog);
			return dialog;
		}

		static ChapterEditorController OpenChapterEditor()
		{
			FourFingerTouch();
			Press(Active<DebugMainController>("DebugMainMenu"), "MainPanel/ToolButtons/ChapterEditorButton");
			return Active<ChapterEditorController>("ChapterEditorDialog");
		}

		static ChapterAreaModuleController[] Areas(ChapterEditorController editor)
		{
			return editor.ContentArea.GetComponentsInChildren<ChapterAreaModuleController>();
		}

		static string[] Names(ChapterAreaModuleController area)
		{
			return area.MarkerThumbnails.Select(t => t.NameText.text).ToArray();
		}

		// Touches a level's thumbnail and picks an option of the pop-up it opens.
		static void ChooseOption(LevelThumbnailController level, string option)
		{
			Assert.True(level.NormalButton.GetComponent<Button>().Press());
			FrameLoop.Run(0.2f);
			var options = Active<LevelThumbnailOptionsController>("LevelThumbnailOptionsDialog");
			// Buttons with no label are skipped.
			Button button = options.GetComponentsInChildren<Button>().FirstOrDefault(b => b.GetComponentInChildren<Text>() != null && b.GetComponentInChildren<Text>().text == option);
			Assert.True(button != null, option);
			button.Press();
			FrameLoop.Run(0.5f);
		}

		// T3: the four-finger touch opens the debug menu; its debug time dialog moves the game's clock.
		[Fact]
		public void FourFingerTouchOpensTheDebugMenuWhoseTimeDialogOffsetsTheClock()
		{
			StartGame();
			FourFingerTouch();

			var menu = Active<DebugMainController>("DebugMainMenu");
			Assert.Equal(AccountManager.Instance.DeviceID, menu.DeviceID.text);
			// These are exactly the buttons left visible in this build, in this order.
			Assert.Equal(new[] { "Clear Save Data", "Invite Friends", "Make Today Last Login", "ShowAchievements", "Reset Achievements", "Test Login Speed" },
				menu.mActiveButtons.Where(b => b.gameObject.activeSelf).Select(b => b.GetComponentInChildren<Text>().text));

			Press(menu, "MainPanel/ToolButtons/DebugTimeButton");
			var time = Active<DebugTimeController>("DebugTimeDialog");
			Assert.Equal("0:0:0:0", time.DebugOffset.text);
			Press(time, "ContentBackground/DaysScroll/Up");
			Press(time, "ContentBackground/DaysScroll/Up");
			Press(time, "ContentBackground/HoursScroll/Up");
			// Two days up and one hour up give an offset of 2 days 1 hour.
			Press(time, "ContentBackground/SetButton");

			Assert.Equal(new TimeSpan(2, 1, 0, 0), TimeKeeper.DebugOffset);
			// SafeUtcTime is UtcNow plus OfflineOffset plus DebugOffset, to within a second.
			Assert.True((TimeKeeper.SafeUtcTime - DateTime.UtcNow - TimeKeeper.OfflineOffset - new TimeSpan(2, 1, 0, 0)).Duration() < TimeSpan.FromSeconds(1));
			Assert.Null(DialogManager.Instance.GetActiveDialog("DebugTimeDialog"));
			Assert.Null(DialogManager.Instance.GetActiveDialog("DebugMainMenu"));

			// Opened again, its counters show the offset set and step from it.
			FourFingerTouch();
			Press(Active<DebugMainController>("DebugMainMenu"), "MainPanel/ToolButtons/DebugTimeButton");
			time = Active<DebugTimeController>("DebugTimeDialog");
			// On reopening, the dialog shows the 2 days kept, and one more hour gives 2 days 2
			// hours.
			Assert.Equal("2", TextAt(time, "ContentBackground/DaysScroll/AmountText"));
			Press(time, "ContentBackground/HoursScroll/Up");
			Press(time, "ContentBackground/SetButton");
			Assert.Equal(new TimeSpan(2, 2, 0, 0), TimeKeeper.DebugOffset);
		}

		// T3: the level jump beats the levels before the one chosen.
		[Fact]
		public void LevelJumpBeatsTheLevelsBeforeTheOneChosen()
		{
			StartGame();
			Assert.Equal(1, Game.Instance.Progress.CurrentActiveLevel);
			FourFingerTouch();
			Press(Active<DebugMainController>("DebugMainMenu"), "MainPanel/ToolButtons/LevelJumpButton");

			var jump = Active<DebugLevelJumpController>("DebugLevelJumpDialog");
			// Four steps up choose level 4. Levels 1 to 3 become beaten, and level 4 does not.
			for (int i = 0; i < 4; i++)
				Press(jump, "ContentBackground/LevelRange/Up");
			Press(jump, "ContentBackground/SetLevelsButton");

			Assert.Equal(4, Game.Instance.Progress.CurrentActiveLevel);
			Assert.True(SaveUtils.GetAlreadyBeat(3));
			Assert.False(SaveUtils.GetAlreadyBeat(4));
			Assert.Null(DialogManager.Instance.GetActiveDialog("DebugLevelJumpDialog"));
			Assert.Null(DialogManager.Instance.GetActiveDialog("DebugMainMenu"));
		}

		// T3: the console (the info overlay) shows the init log during start-up, then the game's
		// versions and account; the manifest viewer shows the manifest, the build and the init log.
		[Fact]
		public void ConsoleShowsTheInitLogThenTheGamesInfoAndTheManifestViewerTheManifest()
		{
			// The game is started by hand rather than with StartGame, so the console opens while
			// start-up is still running.
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Game/Objects/Main")).name = "Main";
			FrameLoop.Step(FrameLoop.kFrameTime);
			FourFingerTouch();
			Press(Active<DebugMainController>("DebugMainMenu"), "MainPanel/ToolButtons/ConsoleButton");
			var info = Active<MinInfoController>("MinInfoDialog");
			Assert.Contains("BOLD MOVES Initialization Log:", info.InitLog.text);
			Assert.True(info.InitPanel.activeSelf);

			Assert.True(RunRealTime(() => GameControl.Instance.Init.Initialized, 30f));
			// A little over a second of frames lets the overlay swap its init panel for the info
			// labels.
			FrameLoop.Run(1.2f);
			Assert.False(info.InitPanel.activeSelf);
			Assert.Contains("LD: 1", info.LeftLabel.text);
			Assert.Contains("ID: " + AccountManager.Instance.DeviceID, info.RightLabel.text);
			Assert.Contains("UTC Time: ", info.TopLeftLabel.text);

			FourFingerTouch();
			Press(Active<DebugMainController>("DebugMainMenu"), "MainPanel/ToolButtons/ManifestButton");
			var manifest = Active<ManifestViewerController>("ManifestViewerDialog");
			Assert.Equal("Normal Build", manifest.BuildType.text);
			Assert.Contains("Data/Levels.json", manifest.ManifestText.text);
			Assert.Contains("FULL GAME INITIALIZATION COMPLETE", manifest.InitializationLog.text);
			Press(manifest, "Panel/CloseButton");
			Assert.Null(DialogManager.Instance.GetActiveDialog("ManifestViewerDialog"));
		}

		// T3, E4: the play time an earlier run kept still counts after this start's log in, and the
		// console shows it; a pause keeps this run's too.
		[Fact]
		public void TotalPlayTimeGoesOnFromTheRunBefore()
		{
			// One hour is stored as a tick count in a string, the form the key is read back in
			// below.
			PlayerPrefs.SetString("TimeKeeper_TotalPlayTime", TimeSpan.FromHours(1).Ticks.ToString());
			StartGame();
			FourFingerTouch();
			Press(Active<DebugMainController>("DebugMainMenu"), "MainPanel/ToolButtons/ConsoleButton");
			FrameLoop.Run(1.2f);
			Assert.Contains("Total: 01:00:", Active<MinInfoController>("MinInfoDialog").TopRightLabel.text);

			// Pausing saves the total, which is now over an hour because this run's time is added.
			FrameLoop.Pause(true);
			Assert.True(long.Parse(PlayerPrefs.GetString("TimeKeeper_TotalPlayTime")) > TimeSpan.FromHours(1).Ticks);
		}

		// T1: the chapter editor opens on the chapter last edited, with its levels' thumbnails and the
		// unassigned levels; the chapter jump takes it to another chapter.
		[Fact]
		public void ChapterEditorShowsTheChaptersLevelsAndJumpsToAnotherChapter()
		{
			StartGame();
			ChapterEditorController editor = OpenChapterEditor();

			ChapterAreaModuleController[] areas = Areas(editor);
			// There are two areas: the open chapter and the unassigned levels.
			Assert.Equal(2, areas.Length);
			Assert.Equal("Chapter 0: Chapter 1", areas[0].AreaTitle.text);
			Assert.Equal(new[] { "Level 1", "Level 2", "Level 3", "ProgressMarker" }, Names(areas[0]));
			Assert.Equal("20", areas[0].MarkerThumbnails[0].Moves.text);
			Assert.Equal("Unassigned Levels", areas[1].AreaTitle.text);
			Assert.Empty(areas[1].MarkerThumbnails);

			Press(editor, "ChaptersButton");
			var jump = Active<ChapterJumpController>("ChapterJumpDialog");
			Assert.Equal(new[] { "0: Chapter 1", "1: Chapter 2" }, jump.Chapters.Select(c => c.ChapterName.text));
			Assert.Equal("41A6C2", jump.Chapters[1].ColorString.text);
			Press(jump.Chapters[1], "SelectButton");

			Assert.Null(DialogManager.Instance.GetActiveDialog("ChapterJumpDialog"));
			areas = Areas(editor);
			Assert.Equal("Chapter 1: Chapter 2", areas[0].AreaTitle.text);
			Assert.Equal(new[] { "Level 4", "Level 5", "Level 6", "ProgressMarker" }, Names(areas[0]));
			// Jumping between chapters without editing leaves nothing unsaved.
			Assert.Equal(ColorStatus.Transparent, editor.SaveStatus);
		}

		// T1: a level duplicated goes to the unassigned levels with a new ID; picked and swapped with a
		// chapter's level, the two change places, and the chapter's new order is kept on closing.
		[Fact]
		public void DuplicatedLevelSwapsWithAChaptersLevel()
		{
			StartGame();
			ChapterEditorController editor = OpenChapterEditor();
			ChapterAreaModuleController[] areas = Areas(editor);

			ChooseOption(areas[0].MarkerThumbnails[0], "Duplicate");
			Assert.Equal(new[] { "COPY:Level 1" }, Names(areas[1]));
			// Levels 1 to 6 exist, so the copy takes ID 7.
			Assert.Equal(7, areas[1].MarkerThumbnails[0].Id);

			ChooseOption(areas[1].MarkerThumbnails[0], "Select/Move");
			Assert.True(editor.LevelSelected);
			// While a level is selected, pressing another thumbnail swaps the two instead of
			// opening options.
			Assert.True(areas[0].MarkerThumbnails[1].NormalButton.GetComponent<Button>().Press());
			FrameLoop.Run(0.2f);

			Assert.Equal(new[] { "Level 1", "COPY:Level 1", "Level 3", "ProgressMarker" }, Names(areas[0]));
			Assert.Equal(new[] { "Level 2" }, Names(areas[1]));
			// The swap marks pack "u" as changed.
			Assert.Equal(new[] { "u" }, LevelEditor.Instance.DirtyPacks);
			Assert.Equal(7, Game.Instance.GetLevelDataFromUnorderedList(Game.Instance.GetLevelIndexFromUnorderedList(7)).ID);

			Press(editor, "CloseButton");
			Assert.Null(DialogManager.Instance.GetActiveDialog("ChapterEditorDialog"));
			// The sequence has 7 where level 2 was.
			Assert.Equal(new long[] { 1, 7, 3, 4, 5, 6 }, Game.Instance.LevelSequence);
		}

		// T1: the levels data is edited only checked out; saved, the changed packs are noted on the
		// device; uploaded, the CDN's manifest names the new levels data and the pack's new version.
		[Fact]
		public void EditsNeedTheLevelsCheckedOutAndAreUploadedToTheCdn()
		{
			StartGame();
			ChapterEditorController editor = OpenChapterEditor();
			Press(editor, "EditView/EditButtons/AddLevelButton");
			var error = Active<GenericDialogController>("GenericDialog");
			Assert.StartsWith("You have not checked out Levels Data.", error.Message.text);
			// Without a checkout, no level is added.
			Assert.Empty(Areas(editor)[1].MarkerThumbnails);
			DialogManager.Instance.Remove("GenericDialog");

			Press(editor, "CheckedOut");
			Assert.True(DataManager.Instance.FileCheckedOut(DataType.Levels));
			Assert.True(editor.CheckedIn.activeSelf);
			Press(editor, "EditView/EditButtons/AddLevelButton");
			Assert.Equal(new[] { "New" }, Names(Areas(editor)[1]));
			Assert.Equal(7, Areas(editor)[1].MarkerThumbnails[0].Id);

			Press(editor, "SaveButton");
			// Warning means saved but not uploaded. After a successful upload the status is
			// Transparent.
			Assert.Equal(ColorStatus.Warning, editor.SaveStatus);
			Assert.Equal(new[] { "u" }, DataManager.Instance.GetData<AmazonUploadData>(DataType.AmazonUpload, AccessLevel.PDPOnly).DirtyLevelPacks);

			Press(editor, "UploadButton");
			Assert.Equal(ColorStatus.Transparent, editor.SaveStatus);
			Assert.Empty(LevelEditor.Instance.DirtyPacks);
			string published = Path.Combine(DataFolder, "server", "cdn");
			JObject pack = JObject.Parse(File.ReadAllText(Path.Combine(published, "Data", "LevelsPack_u_1.json")));
			Assert.Equal(7, (long)pack["LevelsList"][0]["ID"]);
			// The levels file is found through the manifest's DataPaths, not by a fixed name.
			string levelsPath = (string)JObject.Parse(File.ReadAllText(Path.Combine(published, "Data", "Manifest.json")))["DataPaths"]["Levels"];
			JObject levels = JObject.Parse(File.ReadAllText(Path.Combine(published, levelsPath)));
			Assert.Equal(1, (int)levels["PackInfo"]["u"]["Version"]);
			Assert.Equal(1, (int)levels["PackInfo"]["u"]["LevelCount"]);

			Press(editor, "CheckedIn");
			Assert.False(DataManager.Instance.FileCheckedOut(DataType.Levels));
		}

		// T1: an upload that fails (the server gone) keeps the changes to upload, and the next one publishes them.
		[Fact]
		public void AFailedUploadKeepsTheChangesForTheNext()
		{
			StartGame();
			ChapterEditorController editor = OpenChapterEditor();
			Press(editor, "CheckedOut");
			Press(editor, "EditView/EditButtons/AddLevelButton");
			Press(editor, "SaveButton");
			// The server is stopped between the save and the upload, so only the upload fails.
			StopServer();
			Press(editor, "UploadButton");
			Assert.Equal(ColorStatus.Warning, editor.SaveStatus);
			Assert.Equal(new[] { "u" }, LevelEditor.Instance.DirtyPacks);

			StartServer();
			Press(editor, "UploadButton");
			Assert.Equal(ColorStatus.Transparent, editor.SaveStatus);
			// Exactly one pack file exists after the failed upload and the successful one.
			Assert.Single(Directory.GetFiles(Path.Combine(ServerState, "cdn", "Data"), "LevelsPack_u_*.json"));
		}

		// T1: a new event pack needs a tag that is neither a number nor taken; made, the editor opens it
		// and its levels go into it.
		[Fact]
		public void NewEventPackNeedsAFreeTagAndTakesItsLevels()
		{
			StartGame();
			ChapterEditorController editor = OpenChapterEditor();
			Press(editor, "CheckedOut");
			Press(editor, "EpisodeModeButton");
			Press(editor, "EpisodeView/EpisodeButtons/AddEpisodeButton");
			var window = Active<EditChapterInfoController>("EditChapterInfoDialog");
			// The map field is hidden for event packs.
			Assert.False(window.MapInput.gameObject.activeSelf);

			// Each of these is refused and the dialog stays open: "3" is a number, "u" is taken
			// and " " is blank.
			foreach (string taken in new[] { "3", "u", " " })
			{
				window.NameInput.text = taken;
				Press(window, "Panel/SaveButton");
				Assert.NotNull(DialogManager.Instance.GetActiveDialog("EditChapterInfoDialog"));
			}
			window.NameInput.text = "Spring";
			Press(window, "Panel/SaveButton");

			Assert.Null(DialogManager.Instance.GetActiveDialog("EditChapterInfoDialog"));
			Assert.Equal("LevelsPack: Spring", Areas(editor)[0].AreaTitle.text);
			Press(editor, "EpisodeView/EpisodeButtons/AddEpisodeLevelButton");
			Assert.Equal(new[] { "New" }, Names(Areas(editor)[0]));
			Assert.Single(LevelEditor.Instance.PacksInMemory["Spring"].LevelsList);
			Assert.Equal(new[] { "Spring" }, LevelEditor.Instance.DirtyPacks);
			// Error means there are edits that have not been saved.
			Assert.Equal(ColorStatus.Error, editor.SaveStatus);
			DialogManager.Instance.Remove("ChapterEditorDialog");
			FrameLoop.Run(0.5f);
			// Removing the editor records the pack last opened, and the next opening starts there.
			Assert.Equal("Spring", Globals.LastChapterEditorChapter);
		}

		// T1: the events mode's choice lists the event packs of the levels data; the one picked opens.
		[Fact]
		public void ChooseEventListsTheEventPacksAndOpensThePickedOne()
		{
			CompleteTheLevels("Autumn");
			StartGame();
			ChapterEditorController editor = OpenChapterEditor();
			Press(editor, "EpisodeModeButton");
			Press(editor, "EpisodeView/EpisodeButtons/ChooseEpisodeButton");
			var choice = Active<SelectEventEditorController>("SelectEventEditorDialog");
			Assert.Equal(new[] { "Autumn" }, choice.Content.GetComponentsInChildren<Button>().Select(b => b.GetComponentInChildren<Text>().text));

			Press(choice, "Panel/Content/Autumn");
			Assert.Null(DialogManager.Instance.GetActiveDialog("SelectEventEditorDialog"));
			Assert.Equal("LevelsPack: Autumn", Areas(editor)[0].AreaTitle.text);
			Assert.Equal(new[] { "Autumn 1" }, Names(Areas(editor)[0]));
		}

		// T1: the editor opens again on the event pack last opened: a level added goes into it; a level
		// restored from its backup (kept when another is pasted over it) is a change to upload.
		[Fact]
		public void EditorOpensAgainOnTheEventPackWhereLevelsAreAddedAndRestored()
		{
			CompleteTheLevels("Autumn");
			StartGame();
			ChapterEditorController editor = OpenChapterEditor();
			Press(editor, "CheckedOut");
			Press(editor, "EpisodeModeButton");
			Press(editor, "EpisodeView/EpisodeButtons/ChooseEpisodeButton");
			Press(Active<SelectEventEditorController>("SelectEventEditorDialog"), "Panel/Content/Autumn");
			// Closing records Autumn, so the reopened editor lands on it.
			Press(editor, "CloseButton");

			editor = OpenChapterEditor();
			Press(editor, "EpisodeView/EpisodeButtons/AddEpisodeLevelButton");
			ChapterAreaModuleController pack = Areas(editor)[0];
			Assert.Equal(new[] { "Autumn 1", "New" }, Names(pack));
			Assert.Equal(2, LevelEditor.Instance.PacksInMemory["Autumn"].LevelsList.Count);

			ChooseOption(pack.MarkerThumbnails[0], "Copy");
			// Pasting over "New" keeps it as a backup, which Restore brings back below.
			ChooseOption(pack.MarkerThumbnails[1], "Paste");
			Press(editor, "SaveButton");
			// After the upload nothing is dirty, so the dirty Autumn pack below comes from the
			// restore alone.
			Press(editor, "UploadButton");
			Assert.Equal(new[] { "Autumn 1", "Autumn 1" }, Names(pack));
			ChooseOption(pack.MarkerThumbnails[1], "Restore");
			Assert.Equal(new[] { "Autumn 1", "New" }, Names(pack));
			Assert.Equal(new[] { "Autumn" }, LevelEditor.Instance.DirtyPacks);
			Assert.Equal(ColorStatus.Error, editor.SaveStatus);
		}

		// T4: levels touched in the editor's autoplay mode join the batch with the play count set in
		// the autoplay window; the batch is played, its plays join the level's autoplay history on the
		// device, and the editor shows it.
		[Fact]
		public void AutoplayBatchResultsUpdateTheLevelsHistory()
		{
			StartGame();
			// With an empty batch, PlayBatch does not engage autoplay.
			AutoPlayerManager.Instance.PlayBatch();
			Assert.False(Game.Instance.AutoPlayEngaged);
			ChapterEditorController editor = OpenChapterEditor();
			TextWriter console = Console.Error, errors = new StringWriter();
			// Console errors are captured so that an exception logged while entering autoplay mode
			// fails the test. The console is restored before the assertions.
			Console.SetError(errors);
			Press(editor, "AutoPlayModeButton");
			FrameLoop.Run(1f);
			Console.SetError(console);
			Assert.DoesNotContain("Exception", errors.ToString());
			Assert.True(AutoPlayerManager.Instance.EditorAddMode);

			LevelThumbnailController level1 = Areas(editor)[0].MarkerThumbnails[0];
			Press(level1, "NormalButton");
			Assert.True(AutoPlayerManager.Instance.BatchContains(1));
			// A level added to the batch starts at 10 plays.
			Assert.Equal("10", level1.AutoPlayCountScroll.AmountText.text);

			Press(editor, "AutoPlayView/AutoPlayButtons/PlayCountsButton");
			var window = Active<EditChapterInfoController>("EditChapterInfoDialog");
			// A non-number is refused and the window stays open.
			window.NameInput.text = "many";
			Press(window, "Panel/SaveButton");
			Assert.NotNull(DialogManager.Instance.GetActiveDialog("EditChapterInfoDialog"));
			window.NameInput.text = "2";
			Press(window, "Panel/SaveButton");
			Assert.Null(DialogManager.Instance.GetActiveDialog("EditChapterInfoDialog"));
			Assert.Equal(2, AutoPlayerManager.Instance.GetPlayCountForLevel(1));
			Assert.Equal("2", level1.AutoPlayCountScroll.AmountText.text);

			// The game plays the level twice on its own (its moves, then the solve), and back to the map.
			Press(editor, "AutoPlayView/AutoPlayButtons/PlayBatchButton");
			Assert.True(Game.Instance.AutoPlayEngaged);
			Assert.Equal(1, Game.Instance.CurrentLevel.Data.ID);
			// Moves falling below 20 show that the level is being played on its own.
			Assert.True(RunRealTime(() => Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.Goals.MovesRemaining < 20, 20f));
			Assert.True(RunRealTime(() => !Game.Instance.AutoPlayEngaged, 90f));
			Assert.True(RunRealTime(() => DialogManager.Instance.IsActiveUI("MapHUD"), 10f));

			string saved = Path.Combine(Application.persistentDataPath, "Saved", "AutoPlayerHistory.json");
			JObject record = (JObject)JObject.Parse(File.ReadAllText(saved))["Data"]["1"];
			Assert.Equal(2, (int)record["Plays"]);
			Assert.Equal(100f, (float)record["Percent"]);

			// The editor's level shows its history: the win rate and the moves left on a win.
			editor = OpenChapterEditor();
			level1 = Areas(editor)[0].MarkerThumbnails[0];
			Assert.True(level1.DifficultyImage.gameObject.activeSelf);
			// A fill of 1 matches the win rate of 100 percent.
			Assert.Equal(1f, level1.DifficultyImage.fillAmount);
			// The average is shown with at most one decimal: 7.5 reads "7.5" and 8 reads "8".
			Assert.Equal(((float)record["Moves"]).ToString("0.#"), level1.MovesRemainingAverage.text);
		}

		// T2: in a level opened to edit, the debug menu's tile editor paints a touched square: the board is
		// built again and the level data takes it; touching a dispenser or consumer again opens its options; the
		// button that opened the editor closes it.
		[Fact]
		public void TileEditorPaintsASquareIntoTheLevelAndOpensADispensersOptions()
		{
			StartGame();
			FrameLoop.Step(FrameLoop.kFrameTime);
			Assert.True(Active<IntroScreenController>("IntroScreenDialog").PlayButton.Press());
			// The play button is pressed and the menu waited for, so the editor is opened from the
			// map.
			RunRealTime(() => DialogManager.Instance.GetActiveDialog("MenuPanelDialog") is DialogController d && d.IsEntered, 5f);
			ChapterEditorController editor = OpenChapterEditor();
			ChooseOption(Areas(editor)[0].MarkerThumbnails[0], "Edit");
			// On timeout, the message gives the state and whether the board settled.
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Level && Game.Instance.BoardSettled, 30f), Game.Instance.CurrentState + " " + Game.Instance.BoardSettled);
			// The level being played is the editor's level object itself.
			Assert.Same(LevelEditor.Instance.mThisLevel, Globals.Level.Data);

			FourFingerTouch();
			Press(Active<DebugMainController>("DebugMainMenu"), "MainPanel/ToolButtons/TileEditorButton");
			var tiles = Active<TileEditorController>("TileEditorDialog");
			Transform palette = tiles.TilesContainer.transform;

			// The palette's block (button 9): square 40 becomes a block.
			Assert.True(palette.GetChild(9).GetComponent<Button>().Press());
			// A real touch at square 40's screen point paints it.
			Touch(ScreenPoint(Globals.Grid.GetPositionOf(40)));
			Assert.Equal(BoardTileType.Block, Globals.Grid.GetObstacleTileAt(40).Type);
			Assert.Equal(BoardTileType.Block, Globals.Level.Data.Grid[40].Board);

			// The dispenser (button 12) on square 4, then again: its options.
			Assert.True(palette.GetChild(12).GetComponent<Button>().Press());
			// TileSelect is sent straight with the square's index, standing in for a touch.
			Signal.Send(SigType.TileSelect, 4);
			Assert.Equal(BoardTileType.Dispenser, Globals.Grid.GetObstacleTileAt(4).Type);
			Assert.NotNull(tiles.GetDispenserAt(4));
			// The first touch only paints, and the second opens the options.
			Assert.Null(DialogManager.Instance.GetActiveDialog("DispenserOptionsDialog"));
			Signal.Send(SigType.TileSelect, 4);
			FrameLoop.Run(0.5f);
			// Its pickers open at the dispenser's settings (a new one: interval 3, 1 at once) and step from them.
			var dispenser = Active<DispenserOptionsController>("DispenserOptionsDialog");
			Assert.Equal("3", TextAt(dispenser, "Panel/Interval/AmountText"));
			Assert.Equal("1", TextAt(dispenser, "Panel/Payload/AmountText"));
			// A new dispenser starts at interval 3, and two steps up make it 5.
			Press(dispenser, "Panel/Interval/Up");
			Press(dispenser, "Panel/Interval/Up");
			Press(dispenser, "Panel/SaveButton");
			Assert.Equal(5, tiles.GetDispenserAt(4).GrossTileInterval);

			// The consumer (button 13) on square 5, then again: its options step the waterings a flower takes from 1.
			Assert.True(palette.GetChild(13).GetComponent<Button>().Press());
			Signal.Send(SigType.TileSelect, 5);
			Signal.Send(SigType.TileSelect, 5);
			FrameLoop.Run(0.5f);
			var consumer = Active<ConsumerOptionsController>("ConsumerOptionsDialog");
			Press(consumer, "Panel/FlowerCount/Up");
			Press(consumer, "Panel/FlowerCount/Up");
			Press(consumer, "Panel/SaveButton");
			// The count starts at 1, and two steps up make it 3.
			Assert.Equal(3, ((ConsumerObstacle)Globals.Grid.GetObstacleTileAt(5)).FlowerCount);
			Assert.Equal(BoardTileType.Dispenser, Globals.Grid.GetObstacleTileAt(4).Type);
			Assert.Equal(BoardTileType.Block, Globals.Grid.GetObstacleTileAt(40).Type);

			// The debug menu's tile editor button again closes the editor: the board plays on.
			FourFingerTouch();
			Press(Active<DebugMainController>("DebugMainMenu"), "MainPanel/ToolButtons/TileEditorButton");
			FrameLoop.Run(0.5f);
			Assert.Null(DialogManager.Instance.GetActiveDialog("TileEditorDialog"));
			// The level is unlocked once the editor closes.
			Assert.False(Globals.Level.Locked);
			// The consumer's count of 3 is kept in the level data as its ObstacleSettings.
			Assert.Equal(3, Globals.Level.Data.Grid[5].ObstacleSettings);
			// The level keeps every square painted.
			Assert.Equal(new[] { BoardTileType.Dispenser, BoardTileType.Consumer, BoardTileType.Block }, new[] { 4, 5, 40 }.Select(i => Globals.Level.Data.Grid[i].Board));
		}
	}
}
