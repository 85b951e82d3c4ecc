/*
 * Tests the game's outside services: analytics event fields and the first-session funnel, logs
 * sent to an HTTP server, cross promotion, comeback notifications and Play Games. ServerFixture
 * starts one StubServer for the test class on a free local port and reads back, through its
 * /received path, the requests it got. Each test's constructor clears that record and the STUB_
 * environment variables the server reads, so one test's settings cannot leak into the next. Tests
 * point the game at the server through TestGame.ToLobby's stubServer argument.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using Assets.SimpleAndroidNotifications;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The server stand-in, started in this process on a free port.</summary>
    public sealed class ServerFixture : IDisposable
    {
        /// <summary>
        /// One server instance serves every test in the class and is disposed with the fixture.
        /// </summary>
        readonly StubServer.Server server;
        readonly HttpClient client = new HttpClient();

        public ServerFixture()
        {
            // Binding port 0 makes the system pick a free port; the listener is stopped so the
            // server can bind that port itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            server = new StubServer.Server(port);
            server.Start();
        }

        public string Url { get; private set; }

        // What the server got at the path; null: all but these listings.
        public JsonObject[] Received(string path)
        {
            // The received list is a JSON array of requests, each an object with at least path and
            // body; Result blocks until the response arrives.
            JsonArray all = JsonNode.Parse(client.GetStringAsync(Url + "/received").Result).AsArray();
            // A null path returns everything except the requests to /received itself, since
            // reading the list is also recorded.
            return all.Select(n => n.AsObject()).Where(o => path == null ? (string)o["path"] != "/received" : (string)o["path"] == path).ToArray();
        }

        /// <summary>
        /// DELETE on /received empties the record, and Wait blocks until that is done.
        /// </summary>
        public void Clear() { client.DeleteAsync(Url + "/received").Wait(); }

        public void Dispose() { server.Dispose(); }
    }

    /// <summary>
    /// xUnit makes one ServerFixture for all tests of this class and creates a new ServiceTests for
    /// each test.
    /// </summary>
    public class ServiceTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture server;

        public ServiceTests(ServerFixture server)
        {
            this.server = server;
            server.Clear();
            // Cleared so the country, cross-promotion switch and version set by one test do not
            // carry into the next.
            Environment.SetEnvironmentVariable("STUB_COUNTRY", null);
            Environment.SetEnvironmentVariable("STUB_XPM_OFF", null);
            Environment.SetEnvironmentVariable("STUB_XPM_VERSION", null);
        }

        static string Event(string name)
        {
            // The space after the name keeps a longer event name that starts the same way from
            // matching; Last picks the newest line and throws if there is none.
            return EngineHost.LogLines.Last(l => l.StartsWith("Log: Facebook event " + name + " "));
        }

        [Fact]
        public void EventsCarryTheirCommonParametersAndTheFunnelOnlyRunsInTheFirstSession()
        {
            TestGame.ToLobby();
            TestGame.CloseAllPopups();
            MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(5, AppEventManager.EarnedBy.Daily_Bonus);
            string earned = Event("JEWEL_EARNED");
            // The balance fields are 25 before and 30 after the 5 earned.
            foreach (string part in new[] { "value=5 ", "EARNED_BY=Daily Bonus", "HOW_MANY_JEWELS=5", "PLATFORM=Mobile Android", "PLAYER_JEWEL_BALANCE_BEFORE_EVENT=25",
                "PLAYER_JEWEL_BALANCE_AFTER_EVENT=30", "IS_SOUND_ON=YES", "TILE=2", "PLAYER_ID=" + MonoSingleton<PlayerDataManager>.Inst.GetDeviceID(),
                "PLAYER_TOTAL_PLAY_COUNT=0", "COUNT_UNLOCKED_SONGS=0", "DID_PLAYER_EVER_PAY=NO", "PLAYER_DAYS_SINCE_INSTALL=0", "VERSION_MOBILE_CLIENT=1.0.0" })
                Assert.Contains(part, earned);
            // One rewarded-ad prompt event for the song-unlock scene is logged by this point.
            Assert.Equal(1, TestGame.Logged("AppsFlyer event ca_ad_rv_prompt {ca_scene=Song_Unlock}"));

            // The first session's funnel, each step once: launch, lobby, touch, game, start tile.
            TestGame.Find<UILobby>().GetComponentsInChildren<ItemListMusic>()[0].OnPressButtonPlay();
            // A simulated touch supplies the touch step of the funnel.
            EngineHost.Touch();
            TestGame.Frames(4);
            Play.StartRow().OnPressButtonGameStart();
            // Seven rows are cleared so the start tile step has certainly been logged.
            Play.Until(() => Play.Game.clearRow > 6);
            TestGame.Frames(2);
            // Takes the two characters after each STEP= as the step number.
            string[] steps = EngineHost.LogLines.Where(l => l.Contains("INITIAL_LAUNCH_FUNNEL"))
                .Select(l => l.Substring(l.IndexOf("STEP=") + 5, 2)).ToArray();
            Assert.Equal(new[] { "01", "02", "03", "04", "05" }, steps);
            Assert.Contains("SONG_TITLE=Ode to Joy", Event("GAME_STARTED"));

            TestGame.Relaunch();
            // A second session logs no funnel steps at all.
            Assert.Equal(0, TestGame.Logged("INITIAL_LAUNCH_FUNNEL"));
        }

        [Fact]
        public void TheServerGetsTheOpenTheResumeAndThePaymentLogsAndTheCountry()
        {
            // The server reports BR as the country.
            Environment.SetEnvironmentVariable("STUB_COUNTRY", "BR");
            TestGame.ToLobby(stubServer: server.Url);
            // Waits for both the open log and the stored country, which come from separate
            // requests.
            TestGame.Until(() => server.Received("/log_ng/").Length == 1 && PlayerPrefs.GetString("CountryCode") != "");
            Assert.Equal("first", (string)server.Received("/log_ng/")[0]["body"]["COMMON"]["byEvent"]);
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, (string)server.Received("/log_ng/")[0]["body"]["COMMON"]["deviceId"]);
            // The open log waits for the advertising id, which comes a frame later.
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, (string)server.Received("/log_ng/")[0]["body"]["COMMON"]["adId"]);
            Assert.Equal("BR", PlayerPrefs.GetString("CountryCode"));

            // Back after more than 30 minutes away: the resume log.
            GameServerLogManager logs = TestGame.Find<GameServerLogManager>();
            EngineHost.SendToAll("OnApplicationPause", true);
            // Sets the private session time back 31 minutes while paused, so the return counts as
            // more than 30 minutes away.
            typeof(GameServerLogManager).GetField("lastSessionTime", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(logs, DateTime.Now.AddMinutes(-31));
            EngineHost.SendToAll("OnApplicationPause", false);
            TestGame.Until(() => server.Received("/log_ng/").Length == 2);
            Assert.Equal("resume", (string)server.Received("/log_ng/")[1]["body"]["COMMON"]["byEvent"]);
            // A short pause and return sends no further log; the count is still 2 after the
            // payment below.
            EngineHost.SendToAll("OnApplicationPause", true);
            EngineHost.SendToAll("OnApplicationPause", false);

            // A paid purchase: the payment log with its product, price and receipt.
            TestGame.CloseAllPopups();
            TestGame.Find<UILobby>().OnPressButtonBuyAdFree();
            // The next purchase is made to succeed as paid before the buy button is pressed.
            StandInStore.PayNextPurchase();
            TestGame.Popup<UIPopupBuyAdFree>().OnEventPressBuy();
            TestGame.Until(() => server.Received("/log_ng/payment").Length == 1);
            JsonNode payment = server.Received("/log_ng/payment")[0]["body"]["DATA"];
            Assert.Equal("ad_free_1", (string)payment["order_id"]);
            // The price is sent as the string 199.
            Assert.Equal("199", (string)payment["price"]);
            Assert.StartsWith("{", (string)payment["receipt"]);
            Assert.Equal(2, server.Received("/log_ng/").Length);

            // The next launch paces interstitials for the stored country: one after every result.
            TestGame.Relaunch();
            Assert.True((bool)typeof(PlayerDataManager).GetField("selectedCountryForInterstitial", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MonoSingleton<PlayerDataManager>.Inst));
            Assert.Equal(0, EngineHost.ExceptionCount);
        }

        [Fact]
        public void WithTheServerDownOrOfflineTheRequestsFailQuietly()
        {
            // Same host but port 1 instead of the server's port.
            string url = server.Url.Replace(":" + new Uri(server.Url).Port, ":1");
            foreach (bool offline in new[] { false, true })
            {
                // Offline, nothing reaches the server even where one is up.
                TestGame.ToLobby(offline: offline, stubServer: offline ? server.Url : url);
                // Waits for cross promotion to finish and for at least one warning from the failed
                // requests.
                TestGame.Until(() => MonoSingleton<FFCrossPromotion>.Inst.IsCompleted && TestGame.Logged("Warning: ") > 0);
                Assert.Equal("", PlayerPrefs.GetString("CountryCode"));
                Assert.False(TestGame.Find<FFCrossPromotionImage>().ActiveOrDeactiveGameObject.activeSelf);
                // The server must have received nothing at all, offline included.
                Assert.Empty(server.Received(null));
                Assert.NotNull(TestGame.Find<SceneLobby>());
                Assert.Equal(0, EngineHost.ExceptionCount);
            }
        }

        [Fact]
        public void CrossPromotionBannerIsDownloadedCachedShownAndLinked()
        {
            // A save folder that does not exist yet, as on a fresh install.
            TestGame.ToLobby(System.IO.Path.Combine(System.IO.Directory.CreateTempSubdirectory("game-test-").FullName, "new"), stubServer: server.Url);
            FFCrossPromotionImage banner = TestGame.Find<FFCrossPromotionImage>();
            TestGame.Until(() => banner.TargetImage.texture != null);
            Assert.True(banner.ActiveOrDeactiveGameObject.activeSelf);
            // The downloaded banner is 4 pixels wide.
            Assert.Equal(4, banner.TargetImage.texture.width);
            // The banner is also saved in the data folder for later launches.
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(TestGame.DataPath, "banner_1.png")));
            Assert.Single(server.Received("/ff_xpm/images/banner_1.png"));
            banner.OnPressDownloadButton();
            // Pressing the banner opens the promotion link on the server with the app, campaign
            // and ad-set query.
            Assert.Equal(1, TestGame.Logged("Application.OpenURL: " + server.Url + "/xpm/go?app=promo&c=MCP&af_adset=banner"));

            // The same table version is read from the cache; the icon lists the games.
            server.Clear();
            TestGame.Relaunch();
            TestGame.Until(() => TestGame.Find<FFCrossPromotionImage>().TargetImage.texture != null);
            // With an unchanged version the banner is not requested again.
            Assert.Empty(server.Received("/ff_xpm/images/banner_1.png"));
            Assert.Equal(1, TestGame.Logged("[XPM] banner image completed from local file"));
            TestGame.CloseAllPopups();
            TestGame.Find<UILobby>().OnPressCrossPromotionIcon();
            // The icon opens the game list, and choosing a game opens its own link.
            TestGame.Popup<UIPopupCrossPromotion2>().OnPressCrossPromotion("GrowTower");
            Assert.Equal(1, TestGame.Logged("Application.OpenURL: https://go.onelink.me/app/promo-link-2"));

            // A new version downloads again; a setting that is off keeps the banner hidden.
            Environment.SetEnvironmentVariable("STUB_XPM_VERSION", "2");
            TestGame.Relaunch();
            TestGame.Until(() => TestGame.Find<FFCrossPromotionImage>().TargetImage.texture != null);
            Assert.Single(server.Received("/ff_xpm/images/banner_2.png"));
            // The new version's download deletes the old cached banner.
            Assert.False(System.IO.File.Exists(System.IO.Path.Combine(TestGame.DataPath, "banner_1.png")));
            Environment.SetEnvironmentVariable("STUB_XPM_OFF", "1");
            TestGame.Relaunch();
            // With the setting off, cross promotion still completes but stays disabled and the
            // banner hidden.
            TestGame.Until(() => MonoSingleton<FFCrossPromotion>.Inst.IsCompleted);
            TestGame.Frames(5);
            Assert.False(MonoSingleton<FFCrossPromotion>.Inst.IsEnable);
            Assert.False(TestGame.Find<FFCrossPromotionImage>().ActiveOrDeactiveGameObject.activeSelf);
        }

        [Fact]
        public void LeavingSchedulesTheComebackNotificationsAndReturningCancelsThem()
        {
            TestGame.ToLobby();
            EngineHost.SendToAll("OnApplicationFocus", false);
            // Losing focus schedules two notifications, 48 h and 72 h away, that is 172800 and
            // 259200 seconds.
            Assert.Equal(new[] { 48 * 3600.0, 72 * 3600.0 }, NotificationManager.Scheduled.Select(n => n.Delay.TotalSeconds));
            Assert.All(NotificationManager.Scheduled, n => Assert.Equal("Paw Rhythm", n.Title));
            // The first message is the localized text of one of two keys.
            Assert.Contains(NotificationManager.Scheduled[0].Message, new[] { "LOCAL_PUSH_48H_OR_72H_1", "LOCAL_PUSH_48H_OR_72H_2" }
                .Select(k => MonoSingleton<LocalizingStringManager>.Inst.GetLangValue(k)));
            EngineHost.SendToAll("OnApplicationFocus", true);
            // Focus coming back cancels every scheduled notification.
            Assert.Empty(NotificationManager.Scheduled);
        }

        [Fact]
        public void PlayGamesSignsInLoadsAchievementsAndGetsTheTotalOfBestScores()
        {
            TestGame.ToLobby();
            // Reaching the lobby signs in to Play Games with no achievements completed.
            Assert.True(MonoSingleton<GPGSManager>.Inst.IsLogin);
            Assert.Equal("Local Player", MonoSingleton<GPGSManager>.Inst.GetUserName());
            Assert.Empty(MonoSingleton<GPGSManager>.Inst.dicAchievementsCompleted);
            // Song 3's best score is set to 40 before song 1 is played.
            MonoSingleton<SongData>.Inst.SetHighestScore(3, 40);
            Play.OpenSong(1);
            Play.StartRow().OnPressButtonGameStart();
            Play.Until(() => TestGame.Find<UIPopupGameResult>() != null);
            // The one score sent is the sum of best scores: 29 from song 1 plus 40 from song 3
            // gives 69.
            Assert.Equal(69, PlayGamesPlatform.Instance.Scores.Values.Single());

            // Signed out, the leaderboard signs in again before it opens.
            MonoSingleton<GPGSManager>.Inst.LogOut();
            // Logging out clears the user name.
            Assert.Equal("", MonoSingleton<GPGSManager>.Inst.GetUserName());
            MonoSingleton<GPGSManager>.Inst.ShowLeaderBoard();
            // The leaderboard screen opens once after the sign-in that ShowLeaderBoard makes
            // first.
            Assert.Equal(1, TestGame.Logged("Play Games leaderboard screen opened"));
        }
    }
}
