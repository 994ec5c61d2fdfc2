/*
 * Drives member sign-in and calendar flows end to end through World and Server. Each test opens
 * both in nested using blocks and reaches a scene one of two ways: through the title's
 * member-login button (EnterLoginFlow), or directly with saved user data and GameManager fields
 * (SignedIn). It then steps frames with Run, RunUntil and TapUntil and clicks objects by hierarchy
 * path. Assertions check the request paths and form fields the Server recorded, and the UI text,
 * saved JSON and GameManager state that follow. Server.Edit rewrites a response before the screen
 * that reads it, so one test can reach another branch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SaveData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Member jobs against the game-server stand-in, begun behind the member login's date check.</summary>
public class MemberTests
{
    /// <summary>
    /// Modal footer buttons are reached by appending a button name to this path, as in Footer +
    /// "ButtonGreen(Clone)". It is public, so code outside this class can build the same paths.
    /// </summary>
    public const string Footer = "Canvas/Modal(Clone)/Footer/ButtonGrid/";
    /// <summary>
    /// Parent of the month grid; Ready and Cell search the DateCell components beneath it.
    /// </summary>
    const string Dates = "Canvas/MainView/CalendarManager/Dates";

    /// <summary>Sets what a member login sets (Login saves the user's codes), as Title does.</summary>
    internal static void SignedIn(string scene, UserData saved = null, int favorite = 2, Dictionary<string, string> args = null)
    {
        // Booting to the title comes first, and World.Enter comes last, so the scene starts with
        // the saved user data, codes, favorite and sceneArgs already in place.
        World.BootToTitle();
        GameManager.gameManager.sceneArgs = args;
        // With no saved data given, a member holding only the two codes is written; passing
        // Stamped() instead marks today's stamp as taken.
        World.Save(saved ?? new UserData { code = "M0001", api_code = "API0001" }, "user_data");
        GameManager.gameManager.favorite_greatman_id = favorite;
        GameManager.gameManager.apiCode = "API0001";
        GameManager.gameManager.code = "M0001";
        // The login type is always LANVETRO_PC here, matching the member flows under test.
        World.Enter(GameDefine.LOGIN_TYPE.LANVETRO_PC, scene);
    }

    /// <summary>A member whose stamp for the server's day is already taken.</summary>
    internal static UserData Stamped()
    {
        // The stamp date equals the server's day, so the calendar skips today's lottery and the
        // callers can wait on Ready alone.
        return new UserData { code = "M0001", api_code = "API0001", last_obrained_stamp_date = "2026/12/14" };
    }

    /// <summary>
    /// Clicks the title's member-login handler with the platform set to OSXEditor, then waits until
    /// some modal header exists. Callers read that header to tell which modal opened: the dummy-id
    /// prompt or the terms of use.
    /// </summary>
    static void EnterLoginFlow()
    {
        World.BootToTitle();
        StandInSettings.platform = RuntimePlatform.OSXEditor;
        // World.Call invokes the handler by its name; the repeat sign-in in the first test calls
        // the same one.
        World.Call(World.Controller<TitleSceneController>(), "onClickLanvetroLoginBtn");
        Assert.True(World.RunUntil(() => Host.Find("Canvas/Modal(Clone)/Header/Text") != null));
        // The extra half second passes before callers read the header or click the modal's
        // buttons.
        World.Run(0.5f);
    }

    /// <summary>The calendar's month is drawn.</summary>
    static bool Ready()
    {
        // A cell for day 1 exists only once the month's cells are built, so this is the wait
        // condition before any Cell lookup.
        return Host.Find(Dates).GetComponentsInChildren<Calendar.DateCell>().Any(c => c.date == 1);
    }

    static Calendar.DateCell Cell(int day)
    {
        // First throws when no cell has that day, so callers wait for Ready or for a stamp on that
        // cell before calling this.
        return Host.Find(Dates).GetComponentsInChildren<Calendar.DateCell>().First(c => c.date == day);
    }

    /// <summary>
    /// Existing member path: a typed dummy id leads to user/exists, master and badges, in that
    /// order, and on to Announce.
    /// </summary>
    [Fact]
    public void ExistingMemberSignsInWithADummyIdAndGetsMasterResourcesAndAnnounce()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            EnterLoginFlow();
            Assert.Equal("仮Mixiログイン", World.Text("Canvas/Modal(Clone)/Header/Text"));
            // The typed id is both sent as platform_user_id and kept in the saved debug data, as
            // the asserts below check.
            Host.Find("Canvas/Modal(Clone)/Content/ContentBody/InputField(Clone)").GetComponent<InputField>().text = "dummy-7";
            World.Click(Footer + "ButtonBlue(Clone)[0]");
            // Waiting on both the scene and the badges request lets Paths be compared in full
            // right after.
            Assert.True(World.RunUntil(() => World.Scene == "Announce" && server.Paths.Contains("badges")));

            // The exact array also proves no other request was made before Announce.
            Assert.Equal(new[] { "user/exists", "master", "badges" }, server.Paths);
            Assert.Equal("dummy-7", server.Form("user/exists")["platform_user_id"]);
            // The saved debug id is what lets the second sign-in below skip the id prompt.
            Assert.Equal("dummy-7", World.Load<DebugManager.DebugData>("debug").dummyLanvetroId);
            Assert.Equal("API0001", World.Load<UserData>("user_data").api_code);
            Assert.Equal(new[] { 1, 2, 3 }, MasterDataManager.greatManInfos.Select(g => g.id));
            // The master time is kept as the string the master response gave.
            Assert.Equal("1765670400", GameManager.gameManager.latestMasterUnixtime);
            Assert.Equal(GameDefine.LOGIN_TYPE.LANVETRO_PC, GameManager.gameManager.loginType);
            Assert.Equal("M0001", GameManager.gameManager.code);

            // Signing in again on the day the news was dismissed, with every news id seen: the calendar.
            UserData seen = World.Load<UserData>("user_data");
            // The dismissal stamped on the server's day, plus every news id marked as seen, makes
            // the title go to Calendar rather than Announce.
            seen.donotShowAnounceChekedDate = "2026/12/14 08:00:00";
            seen.information = new List<int> { 7, 8, 9 };
            World.Save(seen, "user_data");
            // Reloading Title and waiting for its login buttons to be active prevents the click
            // from landing before the scene is ready.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
            Assert.True(World.RunUntil(() => World.Scene == "Title" && World.Active("Canvas/LoginBtns")));
            World.Call(World.Controller<TitleSceneController>(), "onClickLanvetroLoginBtn");
            Assert.True(World.RunUntil(() => World.Scene == "Calendar"));
            // The badges request of the second pass carries the api_code kept in user_data.
            Assert.Equal("API0001", server.Form("badges")["api_code"]);
            World.NoErrors();
        }
    }

    /// <summary>
    /// New member path: the terms modal, then great-man selection, then registration through the
    /// user request.
    /// </summary>
    [Fact]
    public void NewMemberAgreesPicksAGreatManAndIsRegistered()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            // Turning is_exists to 0 makes the login treat the dummy id as unknown, so the terms
            // modal opens instead.
            server.Edit("user/exists", json => json.Replace("\"is_exists\": 1", "\"is_exists\": 0"));
            // A dummy id saved in advance means no id prompt appears, and that id is the one sent
            // with the registration.
            World.Save(new DebugManager.DebugData { dummyLanvetroId = "dummy-8" }, "debug");
            EnterLoginFlow();
            Assert.Equal("利用規約", World.Text("Canvas/Modal(Clone)/Header/Text"));
            World.Click(Footer + "ButtonBlue(Clone)");
            Assert.True(World.RunUntil(() => World.Scene == "GreatMan" && World.Active("Canvas/SelectModeUI")));

            // One step right selects the great man whose id 2 is then posted as
            // favorite_greatman_id. The following second lets the swipe settle before the name
            // panel is read.
            World.Click("Canvas/SelectModeUI/SelectGide/SwipeGideArrows/ArrowRight");
            World.Run(1f);
            Assert.Equal("ナイチンゲール\n選択中の偉人", World.Text("Canvas/SelectModeUI/SelectedGreatManNamePanel/Text"));
            World.Click("Canvas/SelectModeUI/DecideSelectButton");
            Assert.True(World.RunUntil(() => World.Scene == "Announce"));
            Assert.Equal("2", server.Form("user")["favorite_greatman_id"]);
            Assert.Equal("dummy-8", server.Form("user")["platform_user_id"]);
            // The new member code comes from the registration response and replaces nothing
            // earlier, since no user_data was saved before.
            Assert.Equal("M0002", World.Load<UserData>("user_data").code);
            World.NoErrors();
        }
    }

    /// <summary>
    /// Full first sign-in of the day: the stamp lottery story, three reward modals, then the how-to
    /// tutorial. A second sign-in the same day pays nothing.
    /// </summary>
    [Fact]
    public void MemberCalendarPlaysTodaysLotteryThenPaysEachBonusOnceAndTeaches()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            SignedIn("Calendar");
            // The lottery plays in the story engine, whose root object is PelnorixEngine.
            Assert.True(World.RunUntil(() => Host.Find("/PelnorixEngine") != null));
            Assert.Equal("API0001", server.Form("session/sign_in")["api_code"]);
            // Tapping through the story ends at TapGide; the stamp date is saved by then.
            Assert.True(World.TapUntil(() => World.Active("Canvas/TapGide")));
            Assert.Equal("2026/12/14", World.Load<UserData>("user_data").last_obrained_stamp_date);
            // The stamp on today's cell carries story id 4, the storehouse shows current/max from
            // the sign-in response, and day 24 shows an event sprite.
            Assert.Equal(4, Cell(14).GetComponentsInChildren<Stamp>().Single().getStory().id);
            Assert.Equal("3/10", World.Text("Canvas/MainView/StorehouseButton"));
            Assert.Single(Cell(24).GetComponentsInChildren<Image>(), i => i.sprite != null && i.sprite.name == "event01");

            World.Click("Canvas/TapGide");
            World.Run(0.5f);
            Assert.Equal("スタンプ報酬獲得", World.Text("Canvas/Modal(Clone)/Header/Text"));
            // Each green button closes one reward modal and opens the next, in the order stamp
            // reward, consecutive-login bonus, special bonus.
            World.Click(Footer + "ButtonGreen(Clone)");
            World.Run(0.5f);
            Assert.Equal("3日連続ログインボーナスです！", World.Text("Canvas/Modal(Clone)/Content/ContentBody/ModalText(Clone)"));
            World.Click(Footer + "ButtonGreen(Clone)");
            World.Run(0.5f);
            Assert.Equal("特別ボーナスです！", World.Text("Canvas/Modal(Clone)/Content/ContentBody/ModalText(Clone)"));
            World.Click(Footer + "ButtonGreen(Clone)");
            // Closing the last reward modal posts user/add_tutorial with category 1 and opens the
            // how-to modal.
            Assert.True(World.RunUntil(() => server.Paths.Contains("user/add_tutorial")));
            World.Run(0.5f);
            Assert.Equal("1", server.Form("user/add_tutorial")["category"]);
            Assert.Equal("遊び方", World.Text("Canvas/Modal(Clone)/Header/Text"));

            UserData saved = World.Load<UserData>("user_data");
            // These saved ids are what stop the same bonuses from being paid on the repeat sign-in
            // checked below.
            Assert.Equal(11, saved.last_obtained_bonus.bonus[0].id);
            Assert.Equal(new[] { 21 }, saved.obtained_continuous_signin_bonus_ids);
            Assert.Equal(new[] { 31 }, saved.obtained_extra_bonus_ids);

            // Today's stamp counts in the reward view.
            World.Click(Footer + "ButtonRed(Clone)");
            World.Run(1f);
            World.Click("Canvas/MainView/ShowRewardViewButton");
            Assert.True(World.RunUntil(() => World.Active("Canvas/RewardView/MainView")));
            Assert.Equal("獲得スタンプ数：3", World.Text("Canvas/RewardView/MainView/ObtainedStampNum"));

            // Signing in again the same day: no story, and no bonus twice.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Calendar");
            // The extra half second gives the scene time to start a story or a modal if it were
            // going to.
            Assert.True(World.RunUntil(() => World.Scene == "Calendar" && World.Active(Dates)));
            World.Run(0.5f);
            Assert.Null(Host.Find("/PelnorixEngine"));
            // The RewardManager destroys itself without showing anything, because every bonus is
            // already recorded.
            Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectOfType<RewardManager>() == null));
            Assert.Null(Host.Find("Canvas/Modal(Clone)"));

            // With no user data saved, each bonus is still paid and recorded.
            File.Delete(Application.persistentDataPath + "/save_data/user_data.json");
            // The sign_in answer file under the test output directory supplies the same bonuses
            // the scene was paid.
            string signIn = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "answers", "sp", "v1", "session", "sign_in.json"));
            RewardManager rewards = RewardManager.create();
            // init takes the parsed success block, and remunerate runs the reward modals, calling
            // back once all are closed.
            rewards.init(JsonUtility.FromJson<JsonDeserialization.Results>(signIn).success);
            bool paid = false;
            rewards.remunerate(() => paid = true);
            // One pass per reward modal: each waits for the green button and half a second more
            // before clicking it.
            for (int i = 0; i < 3; i++)
            {
                Assert.True(World.RunUntil(() => Host.Find(Footer + "ButtonGreen(Clone)") != null));
                World.Run(0.5f);
                World.Click(Footer + "ButtonGreen(Clone)");
            }
            // The callback has fired and the file is written again with one id in each bonus list.
            Assert.True(World.RunUntil(() => paid));
            saved = World.Load<UserData>("user_data");
            Assert.Equal(11, saved.last_obtained_bonus.bonus[0].id);
            Assert.Equal(new[] { 21 }, saved.obtained_continuous_signin_bonus_ids);
            Assert.Equal(new[] { 31 }, saved.obtained_extra_bonus_ids);
            World.NoErrors();
        }
    }

    /// <summary>
    /// Paging to the next month posts a stamps request for that month and draws its stamps and
    /// events.
    /// </summary>
    [Fact]
    public void MonthPagingPostsStampsAndShowsThatMonthsStampsAndEvents()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            SignedIn("Calendar", Stamped());
            Assert.True(World.RunUntil(Ready));
            // Days 12 to 14 carry stories 1, 5 and 4, from the sign-in response.
            Assert.Equal(new[] { 1, 5, 4 }, new[] { 12, 13, 14 }.Select(d => Cell(d).GetComponentsInChildren<Stamp>().Single().getStory().id));

            World.Click("Canvas/MainView/CalendarPager/RightButton");
            // A single stamp on day 3 shows that the stamps response has been drawn into the new
            // month.
            Assert.True(World.RunUntil(() => Cell(3).GetComponentsInChildren<Stamp>().Length == 1));
            // The years field carries the shown month as year followed by two-digit month.
            Assert.Equal("202701", server.Form("stamps")["years"]);
            Assert.Equal(6, Cell(3).GetComponentsInChildren<Stamp>().Single().getStory().id);
            Assert.Single(Cell(1).GetComponentsInChildren<Image>(), i => i.sprite != null && i.sprite.name == "event01");
            // Away from the current month, the reward-view button is disabled.
            Assert.False(Host.Find("Canvas/MainView/ShowRewardViewButton").GetComponent<Button>().interactable);
            World.NoErrors();
        }
    }

    /// <summary>
    /// The reward view lists one panel per stamp bonus and marks only the obtained ones; a
    /// maintenance status shows its own view.
    /// </summary>
    [Fact]
    public void RewardViewListsStampBonusesOrShowsMaintenance()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            SignedIn("Calendar", Stamped());
            Assert.True(World.RunUntil(Ready));
            World.Click("Canvas/MainView/ShowRewardViewButton");
            Assert.True(World.RunUntil(() => World.Active("Canvas/RewardView/MainView")));
            Transform list = Host.Find("Canvas/RewardView/MainView/ScrollView/Viewport/RewardListPanels").transform;
            // Two panels: the first carries the obtained mark and the second does not.
            Assert.Equal(2, list.childCount);
            Assert.Single(list.GetChild(0).GetComponentsInChildren<Transform>(), t => t.name == "GetMark(Clone)");
            Assert.DoesNotContain(list.GetChild(1).GetComponentsInChildren<Transform>(), t => t.name == "GetMark(Clone)");

            // Returning to the main view first makes the next click open the reward view anew and
            // request stampbonus again.
            World.Click("Canvas/RewardView/ShowMainViewButton");
            // With the status turned to 503002, the reward view shows MaintenanceView rather than
            // an error modal.
            server.Edit("stampbonus", json => json.Replace("\"status\": 200001", "\"status\": 503002"));
            World.Click("Canvas/MainView/ShowRewardViewButton");
            Assert.True(World.RunUntil(() => World.Active("Canvas/RewardView/MaintenanceView")));
            Assert.Null(UnityEngine.Object.FindObjectOfType<ErrorModalManager>());
            World.NoErrors();
        }
    }

    /// <summary>
    /// The storehouse requests page 0 of its items, and going back reads the count from a fresh
    /// sign-in.
    /// </summary>
    [Fact]
    public void StorehouseListsItemsAndBackRefreshesTheCount()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            SignedIn("Calendar", Stamped());
            Assert.True(World.RunUntil(Ready));
            World.Click("Canvas/MainView/StorehouseButton");
            Assert.True(World.RunUntil(() => World.Active("Canvas/StoreHouseView/MainView")));
            // Paging starts at 0.
            Assert.Equal("0", server.Form("warehouseitems")["page"]);
            Assert.Equal(2, Host.Find("Canvas/StoreHouseView/MainView/ScrollView/Viewport/RewardListPanels").transform.childCount);
            Assert.Equal("3/10", World.Text("Canvas/StoreHouseView/Count"));

            // The count can reach 10/10 only if going back requests session/sign_in again and
            // reads the edited current value.
            server.Edit("session/sign_in", json => json.Replace("\"current\": 3", "\"current\": 10"));
            World.Click("Canvas/StoreHouseView/BackMainViewButton");
            Assert.True(World.RunUntil(() => World.Active("Canvas/MainView")));
            Assert.Equal("10/10", World.Text("Canvas/MainView/StorehouseButton"));
            World.NoErrors();
        }
    }

    /// <summary>
    /// Badges count news and exchange offers not yet seen and write the results into user_data.
    /// </summary>
    [Fact]
    public void NewArrivalBadgesCountUnseenNewsAndOffersAndAreSaved()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            World.BootToTitle();
            // One news id is already seen and the last exchange notification id is 40; the badges
            // request sends that 40.
            World.Save(new UserData { code = "M0001", api_code = "API0001", last_obrained_stamp_date = "2026/12/14", information = new List<int> { 7 }, last_exchange_notification_id = 40 }, "user_data");
            GameManager.gameManager.apiCode = "API0001";
            World.Enter(GameDefine.LOGIN_TYPE.LANVETRO_PC, "GreatMan");
            Assert.True(World.RunUntil(() => Host.Find("Canvas/MainMenu/MenuButtonTrade/Badge(Clone)") != null));
            // The request carries the saved id as a string, not a count.
            Assert.Equal("40", server.Form("badges")["latest_exchange_notification_id"]);
            Assert.Equal("2", World.Text("Canvas/MainMenu/MenuButtonAnnounce/Badge(Clone)"));
            Assert.Equal("2", World.Text("Canvas/MainMenu/MenuButtonTrade/Badge(Clone)"));
            UserData saved = World.Load<UserData>("user_data");
            // The saved id moves on to 42 from the response, and information_num keeps the news
            // badge count.
            Assert.Equal(42, saved.last_exchange_notification_id);
            Assert.Equal(2, saved.badge_statsu.information_num);
            World.NoErrors();
        }
    }

    /// <summary>
    /// The banner loads its image, cuts it to a fixed rectangle and opens its link in a WebView.
    /// </summary>
    [Fact]
    public void BannerLoadsItsImageCutToSizeAndOpensItsUrl()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            SignedIn("Calendar", Stamped());
            Assert.True(World.RunUntil(Ready));
            BannerManager banner = UnityEngine.SceneManagement.SceneManager.GetRoot("Calendar").GetComponentInChildren<BannerManager>();
            // Waiting for a sprite shows that the banner image has been downloaded and applied.
            Assert.True(World.RunUntil(() => banner.GetComponent<Image>().sprite != null));
            // Banners are requested with type 2.
            Assert.Equal("2", server.Form("master/banners")["type"]);
            // The sprite covers a 640 by 130 rectangle from the origin of the texture.
            Assert.Equal(new Rect(0, 0, 640, 130), banner.GetComponent<Image>().sprite.rect);
            Host.Click(banner.gameObject);
            // Clicking the banner creates a WebView whose url begins with the campaign address
            // from the banners response.
            Assert.StartsWith("http://m.gamehost.example/campaign/?", Host.Find("Canvas/WebView(Clone)").GetComponent<WebView>().url);
            World.NoErrors();
        }
    }

    /// <summary>
    /// On Android the calendar posts the push token before signing in.
    /// </summary>
    [Fact]
    public void DevicePushTokenIsPostedBeforeTheCalendarSignsIn()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            World.Save(Stamped(), "user_data");
            World.BootToTitle();
            // Android is set before entering, so the scene waits for the token.
            StandInSettings.platform = RuntimePlatform.Android;
            GameManager.gameManager.apiCode = "API0001";
            World.Enter(GameDefine.LOGIN_TYPE.LANVETRO_PC, "Calendar");
            NotificationRegister register = UnityEngine.Object.FindObjectOfType<NotificationRegister>();
            // Within 0.3 seconds no sign-in has been sent, because no token has arrived yet.
            World.Run(0.3f);
            Assert.DoesNotContain("session/sign_in", server.Paths);

            // SendMessage calls OnRegister by name with the token, the way a registration result
            // would arrive.
            register.SendMessage("OnRegister", "token-123");
            Assert.True(World.RunUntil(() => server.Paths.Contains("session/sign_in")));
            Assert.Equal("token-123", server.Form("user/update_device_token")["device_token"]);
            // The device-token post precedes the sign-in in the recorded paths.
            Assert.True(server.Paths.IndexOf("user/update_device_token") < server.Paths.IndexOf("session/sign_in"));
            World.NoErrors();
        }
    }
}
