using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Facebook.Unity;
using Firebase.Messaging;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	/// A2-A4: Facebook, notifications and the settings, as the player reaches them from the map's side menu.
	public class SocialTests : OnlineGameTest
	{
		// A 1x1 picture, for the Facebook avatars.
		const string kPicture = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

		/// <summary>
		/// Per-test folder under DataFolder, holding the fake Facebook users.
		/// </summary>
		readonly string mFacebookFolder;

		public SocialTests()
		{
			// Ana (1001) plays and is friends with Ben (1002), who plays too.
			mFacebookFolder = Path.Combine(DataFolder, "facebook");
			Directory.CreateDirectory(mFacebookFolder);
			// Both users share this picture; its width of 1 is checked once the avatars load.
			File.WriteAllBytes(Path.Combine(mFacebookFolder, "face.png"), Convert.FromBase64String(kPicture));
			// Friendship is listed on both sides.
			File.WriteAllText(Path.Combine(mFacebookFolder, "1001.json"), "{ \"id\": \"1001\", \"first_name\": \"Ana\", \"picture\": \"face.png\", \"friends\": [\"1002\"] }");
			File.WriteAllText(Path.Combine(mFacebookFolder, "1002.json"), "{ \"id\": \"1002\", \"first_name\": \"Ben\", \"picture\": \"face.png\", \"friends\": [\"1001\"] }");
			Environment.SetEnvironmentVariable(FB.kUserSetting, "1001");
			Environment.SetEnvironmentVariable(FB.kDataSetting, mFacebookFolder);
		}

		public override void Dispose()
		{
			// Cleared before the base teardown so the settings do not carry over into other tests.
			Environment.SetEnvironmentVariable(FB.kUserSetting, null);
			Environment.SetEnvironmentVariable(FB.kDataSetting, null);
			base.Dispose();
		}

		/// The player touches the settings tab of the map's side menu. The menu's dialog
		/// ("MenuPanelDialog") comes with the map HUD; here its controller stands alone with the panel
		/// the tab fills.
		static MP_SettingsController OpenSettings()
		{
			var menu = new GameObject("MenuPanelDialog").AddComponent<MenuPanelController>();
			menu.ModulePanel = new GameObject("ModulePanel");
			menu.ModulePanel.transform.SetParent(menu.transform, false);
			menu.InactiveShade = new List<Image>();
			// Registered by hand so DialogManager lookups find the menu, as the map-tab check
			// does.
			DialogManager.Instance.mActiveDialogs["MenuPanelDialog"] = menu;
			// Index 2 is the settings tab; index 1 is the map tab.
			menu.TouchButton(2);
			MP_SettingsController settings = menu.ModulePanel.GetComponentInChildren<MP_SettingsController>();
			Assert.NotNull(settings);
			return settings;
		}

		static void Press(Component root, string path)
		{
			// The path is the failure message, so a press that does nothing names its button.
			Assert.True(root.transform.Find(path).GetComponent<Button>().Press(), path);
		}

		static bool Shown(MP_SettingsController settings, string button)
		{
			return settings.transform.Find("FacebookStatusArea/" + button).gameObject.activeSelf;
		}

		static void ConnectFacebook(MP_SettingsController settings)
		{
			Press(settings, "FacebookStatusArea/ConnectButton");
			// The log-in is only over once the processing dialog has closed as well.
			Assert.True(RunRealTime(() => AccountManager.Instance.AccountType == LoginType.FB && !DialogManager.Instance.IsActiveUI("GenericProcessingDialog"), 20f));
		}

		// A2/A4: connecting Facebook from the settings logs in to the game server with the Facebook id
		// (a new Facebook account), fetches the profile, friends and avatars, and switches the topic.
		[Fact]
		public void FacebookConnectLogsInToTheServerWithTheFacebookId()
		{
			StartGame();
			string device = AccountManager.Instance.Login.AccountId;
			MP_SettingsController settings = OpenSettings();
			// The buttons are read only after a frame has run.
			FrameLoop.Step(FrameLoop.kFrameTime);
			Assert.True(Shown(settings, "ConnectButton"));
			Assert.True(Shown(settings, "FacebookImage"));
			Assert.False(settings.ConnectionPanel.gameObject.activeSelf);

			ConnectFacebook(settings);
			Assert.False(Shown(settings, "FacebookImage"));
			Assert.Equal("1001", AccountManager.Instance.FBID);
			// Connecting Facebook moves to a new server account, not the device one.
			Assert.NotEqual(device, AccountManager.Instance.Login.AccountId);
			Assert.Equal("Ana", settings.AvatarName.text);
			Assert.True(Shown(settings, "LogoutButton"));
			Assert.False(Shown(settings, "ConnectButton"));
			FacebookFriend ben = Assert.Single(FacebookManager.Instance.FriendsArray);
			Assert.Equal("Ben", ben.Name);
			Assert.Equal(1, ben.GetTexture(PictureSize.large).width);
			// The menu's map tab shows the friend by name.
			var menu = (MenuPanelController)DialogManager.Instance.mActiveDialogs["MenuPanelDialog"];
			menu.TouchButton(1);
			Assert.Equal("Ben", menu.ModulePanel.GetComponentInChildren<MP_MapController>().FriendsContainer.GetComponentInChildren<Text>().text);
			Assert.True(FacebookManager.Instance.HasAvatarTexture);
			// The topic switches from NonFacebook to Facebook.
			Assert.Contains("Facebook", FirebaseMessaging.Topics);
			Assert.DoesNotContain("NonFacebook", FirebaseMessaging.Topics);
		}

		// A2/A3: at the next start the Facebook account and its saved data are back; logging out from
		// the settings returns to the device account and its topic.
		[Fact]
		public void FacebookLogOutAfterARestartReturnsToTheDeviceAccount()
		{
			StartGame();
			string device = AccountManager.Instance.Login.AccountId;
			ConnectFacebook(OpenSettings());
			string facebookAccount = AccountManager.Instance.Login.AccountId;

			RestartGame();
			Assert.Equal(facebookAccount, AccountManager.Instance.Login.AccountId);
			Assert.Equal("Ana", FacebookManager.Instance.FBProfileName);
			Assert.Equal(1, FacebookManager.Instance.FriendsCount);
			MP_SettingsController settings = OpenSettings();
			Press(settings, "FacebookStatusArea/LogoutButton");
			// Logging out asks for confirmation first.
			Press(DialogManager.Instance.GetActiveDialog("GenericChoiceDialog"), "Panel/ConfirmButton");
			Assert.True(RunRealTime(() => AccountManager.Instance.AccountType == LoginType.DEVICE && !DialogManager.Instance.IsActiveUI("GenericProcessingDialog"), 20f));

			Assert.Equal(device, AccountManager.Instance.Login.AccountId);
			Assert.True(string.IsNullOrEmpty(AccountManager.Instance.FBID));
			Assert.True(Shown(settings, "ConnectButton"));
			Assert.Contains("NonFacebook", FirebaseMessaging.Topics);
			Assert.DoesNotContain("Facebook", FirebaseMessaging.Topics);
		}

		// A2: the Facebook log-in is kept on the device: at the next start the pre-game leaderboard
		// names the player "YOU".
		[Fact]
		public void FacebookLogInIsBackAtTheNextStart()
		{
			StartGame();
			ConnectFacebook(OpenSettings());
			Game.Instance.Progress.SaveLevelProgress(1, 900, 2, true);
			Assert.True(RunRealTime(() => !AccountManager.Instance.InProgress, 10f));

			RestartGame();
			Press(DialogManager.Instance.GetActiveDialog("IntroScreenDialog"), "PlayButton");
			// The map is touched only once the menu has finished entering.
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("MenuPanelDialog") is DialogController d && d.IsEntered, 5f));
			Touch(ScreenPoint(Game.Instance.CurrentMapManager.GetMarker(1).transform.position));
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("PreGameDialog")?.GetComponentInChildren<LeaderboardController>() is LeaderboardController board && !board.Waiting.activeSelf, 10f));
			// The row text holds two spaces before the score.
			Assert.Equal("1. YOU  900", DialogManager.Instance.GetActiveDialog("PreGameDialog").GetComponentInChildren<LeaderboardController>().Rows[0].text);
		}

		// A2: the Facebook log-in brings the friends' progress from the server: Ben, who played level 3
		// on his device, is a friend at level 3.
		[Fact]
		public void FacebookFriendsProgressComesWithTheLogIn()
		{
			// Ben plays first, with his own data folder, as his own device.
			Environment.SetEnvironmentVariable(FB.kUserSetting, "1002");
			Environment.SetEnvironmentVariable(Application.kPersistentDataSetting, Path.Combine(DataFolder, "ben"));
			StartGame();
			ConnectFacebook(OpenSettings());
			Game.Instance.Progress.SaveLevelProgress(3, 900, 2, true);
			Assert.True(RunRealTime(() => !AccountManager.Instance.InProgress, 10f));
			// Ben's Facebook session ends before Ana's start.
			FB.LogOut();

			Environment.SetEnvironmentVariable(FB.kUserSetting, "1001");
			Environment.SetEnvironmentVariable(Application.kPersistentDataSetting, Path.Combine(DataFolder, "ana"));
			RestartGame();
			ConnectFacebook(OpenSettings());
			Assert.True(AccountManager.Instance.HasFriendsLevelList);
			// Ben's level 3 comes from the server, not from Ana's device.
			Assert.Equal("Ben", Assert.Single(FacebookManager.Instance.GetFriendsAtHighLevel(3)).Name);
		}

		// A2/A4: Ana beat level 1 on another device; connecting Facebook from the map's settings on a
		// new device brings that progress onto the map, and the map takes touches again: level 2 opens.
		[Fact]
		public void FacebookConnectOnTheMapOpensTheAccountsNextLevel()
		{
			// The first start plays on another device; the second uses a new folder.
			Environment.SetEnvironmentVariable(Application.kPersistentDataSetting, Path.Combine(DataFolder, "other"));
			StartGame();
			ConnectFacebook(OpenSettings());
			Game.Instance.Progress.SaveLevelProgress(1, 900, 2, true);
			Assert.True(RunRealTime(() => !AccountManager.Instance.InProgress, 10f));
			FB.LogOut();

			Environment.SetEnvironmentVariable(Application.kPersistentDataSetting, Path.Combine(DataFolder, "new"));
			RestartGame();
			Press(DialogManager.Instance.GetActiveDialog("IntroScreenDialog"), "PlayButton");
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("MenuPanelDialog") is DialogController d && d.IsEntered, 5f));
			DialogController menu = DialogManager.Instance.GetActiveDialog("MenuPanelDialog");
			Press(menu, "MenuButton");
			Press(menu, "OtherTabs/SettingsTab");
			ConnectFacebook(menu.GetComponentInChildren<MP_SettingsController>());
			MapManager map = Game.Instance.CurrentMapManager;
			// The map is locked while the connect runs; touches wait until it opens again.
			Assert.True(RunRealTime(() => !map.Locked, 2f));

			// Level 2 opens only because level 1 was beaten on the other device.
			Touch(ScreenPoint(map.GetMarker(2).transform.position));
			Assert.True(RunRealTime(() => DialogManager.Instance.IsActiveUI("PreGameDialog"), 5f));
		}

		// A2: a player who declines the friends permission is logged in, with no friends.
		[Fact]
		public void FacebookConnectWithoutTheFriendsPermission()
		{
			// Cid lists Ana as a friend, yet the declined permission leaves the count at zero.
			File.WriteAllText(Path.Combine(mFacebookFolder, "1003.json"), "{ \"id\": \"1003\", \"first_name\": \"Cid\", \"friends\": [\"1001\"], \"declined\": [\"user_friends\"] }");
			Environment.SetEnvironmentVariable(FB.kUserSetting, "1003");
			StartGame();
			ConnectFacebook(OpenSettings());
			Assert.Equal(0, FacebookManager.Instance.FriendsCount);
		}

		// A2: a profile Facebook does not give (no first name) fails the log-in and ends it: no friends are fetched.
		[Fact]
		public void FacebookProfileFailureEndsTheLogIn()
		{
			// Without a first name the profile fails, and the log-in stops before friends are
			// fetched.
			File.WriteAllText(Path.Combine(mFacebookFolder, "1003.json"), "{ \"id\": \"1003\", \"friends\": [\"1001\"] }");
			Environment.SetEnvironmentVariable(FB.kUserSetting, "1003");
			StartGame();
			Press(OpenSettings(), "FacebookStatusArea/ConnectButton");
			Assert.True(RunRealTime(() => DialogManager.Instance.IsActiveUI("GenericDialog"), 5f));
			Assert.Equal(0, FacebookManager.Instance.FriendsCount);
		}

		// A2: updating a logged-in player's profile and friends (as the friends' scores do) reports its success.
		[Fact]
		public void FacebookProfileUpdateReportsWhenLoggedIn()
		{
			StartGame();
			ConnectFacebook(OpenSettings());
			bool updated = false;
			FacebookManager.Instance.UpdateProfile(() => updated = true, null, false);
			Assert.True(RunRealTime(() => updated, 5f));
		}

		// A2: Facebook data saved in the old format (BinaryFormatter) is read, friends and all.
		[Fact]
		public void OldFormatFacebookSaveLoads()
		{
			var saved = new FacebookData { ProfileName = "Ana" };
			saved.Friends.Add("1002", new FacebookFriend("1002", "Ben") { HighLevel = 4 });
			// Written before StartGame so the old-format file is read at start-up.
			using (var file = File.Create(Path.Combine(DataFolder, "FacebookData.txt")))
				new BinaryFormatter().Serialize(file, saved);

			StartGame();
			Assert.Equal("Ana", FacebookManager.Instance.FBProfileName);
			Assert.Equal(4, FacebookManager.Instance.GetFriendWithFBID("1002").HighLevel);
		}

		// A4: sound and music switch and stay switched; the version shows; the store and the rating open.
		[Fact]
		public void SettingsSwitchSoundAndMusicAndOpenStoreAndRating()
		{
			StartGame();
			MP_SettingsController settings = OpenSettings();
			Assert.StartsWith("VERSION1.19.", settings.Version.text);
			Assert.True(settings.SoundOn && settings.MusicOn);

			Press(settings, "SoundButton");
			Press(settings, "MusicButton");
			Assert.False(settings.SoundsImage.activeSelf);
			// Muting sound hides its image; muting music shows the inactive image instead.
			Assert.True(settings.MusicInactiveImage.activeSelf);
			Assert.True(SaveUtils.GetSoundMuted() && SaveUtils.GetMusicMuted());
			// The music manager applies the mute on the next frame.
			FrameLoop.Step(FrameLoop.kFrameTime);
			Assert.False(MusicManager.Instance.Playing);
			// A freshly opened panel reads the saved mute.
			Assert.False(OpenSettings().MusicOn);
			Press(settings, "MusicButton");
			FrameLoop.Step(FrameLoop.kFrameTime);
			Assert.True(MusicManager.Instance.Playing);

			Press(settings, "RateButton");
			Assert.Equal(Game.Instance.Tuning.URL.AndroidRateURL, Application.OpenedURLs.Last());
			Press(settings, "StoreButton");
			Assert.True(DialogManager.Instance.IsActiveUI("ShopDialog"));
		}

		// A4: the settings' help and account dialogs open and close, the privacy policy opens and the
		// arrows turn the player's picture, on the map's player marker too.
		[Fact]
		public void SettingsShowHelpAndAccountOpenThePolicyAndTurnThePicture()
		{
			StartGame();
			// The map is shown so the player marker exists for the picture check.
			ShowMap(0);
			MP_SettingsController settings = OpenSettings();
			Press(settings, "HelpButton");
			Press(DialogManager.Instance.GetActiveDialog("InstructionDialog"), "Panel/CloseButton");
			Assert.False(DialogManager.Instance.IsActiveUI("InstructionDialog"));

			Press(settings, "AccountButton");
			DialogController account = DialogManager.Instance.GetActiveDialog("AccountFieldDialog");
			Assert.Equal(AccountManager.Instance.DeviceID, account.transform.Find("Panel/AccountID").GetComponent<Text>().text);
			Press(account, "Panel/CloseButton");
			Assert.False(DialogManager.Instance.IsActiveUI("AccountFieldDialog"));

			Press(settings, "PolicyButton");
			Assert.Equal(Game.Instance.Tuning.URL.PrivacyPolicyURL, Application.OpenedURLs.Last());
			// From the start picture, Prev gives Picture3; two Nexts then end on Picture2.
			Press(settings, "Profile/PrevPicButton");
			Assert.Equal("Picture3", settings.ProfilePicture.sprite.texture.name);
			Press(settings, "Profile/NextPicButton");
			Press(settings, "Profile/NextPicButton");
			Assert.Equal("Picture2", settings.ProfilePicture.sprite.texture.name);
			Assert.Equal("Picture2", Game.Instance.CurrentMapManager.GetComponentInChildren<PlayerMarker>().Picture.sprite.texture.name);
		}

		// A3: a new player's topics are subscribed; leaving the app schedules the lives-full, the
		// infinite-lives and the come-back notifications.
		[Fact]
		public void LeavingTheAppSchedulesTheNotifications()
		{
			StartGame();
			// The exact topics and their order are checked.
			Assert.Equal(new[] { "NonGameFinished", "NonEventPlayer", "NonQuoteShared", "NonFacebook", "NonSpender" }, FirebaseMessaging.Topics);
			Inventory.Spend(RCRID.Life, 2);
			// With 3 hours of unlimited lives, "two hours left" falls due after 1 hour, hence
			// 59–60 minutes.
			LifeManager.Instance.AddInfiniteHours(3);

			// Pausing stands for leaving the app, which is when the notifications are scheduled.
			FrameLoop.Pause(true);
			Dictionary<int, LocalNotification.Scheduled> due = LocalNotification.Pending.ToDictionary(n => n.Id);
			FrameLoop.Pause(false);

			LocalNotification.Scheduled livesFull = due[(int)NotificationType.LivesFull];
			Assert.InRange((livesFull.DueUtc - DateTime.UtcNow).TotalMinutes, 59, 60);
			Assert.Equal("Your lives are full. Time for a bold move!", livesFull.Message);
			LocalNotification.Scheduled infinite = due[(int)NotificationType.InfLives2Hour];
			Assert.InRange((infinite.DueUtc - DateTime.UtcNow).TotalMinutes, 59, 60);
			Assert.Equal("Two hours of unlimited lives left!", infinite.Message);
			// Come-back notices fall on days 1 to 9, each due within 0.1 hour (6 minutes) before
			// day × 24 hours.
			for (int day = 1; day < 10; day++)
				Assert.InRange((due[(int)NotificationType.ComeBack + day].DueUtc - DateTime.UtcNow).TotalHours, day * 24 - 0.1, day * 24);
			// Lives-full and unlimited lives plus the 9 come-back notices; nothing else may be
			// pending.
			Assert.Equal(2 + 9, due.Count);
		}
	}
}
