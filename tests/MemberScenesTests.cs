/*
 * Runs the member scenes against the local Server: changing the favourite, paging and playing
 * stories, guild support, settings, tutorials, announce, the main menu and the debug tools.
 * MemberTests.SignedIn enters a scene as a signed-in member. Each test then reads back what the
 * scene posted, with server.Form or server.Paths, and what it saved, with World.Load. Canned
 * answers are changed with server.Edit before the scene asks for them; that is how the
 * maintenance, already-read tutorial and push-setting cases are reached. Some tests finish by
 * entering the same scene as a guest to check its guest branch.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SaveData;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Member great men, guild, settings, tutorials, announce, main menu and debug tools.</summary>
public class MemberScenesTests
{
    /// <summary>
    /// Shares the modal footer path with MemberTests, so both build the same button paths.
    /// </summary>
    const string Footer = MemberTests.Footer;

    /// <summary>
    /// A member scene shows a tutorial modal on entry. This waits for it, gives it half a second to
    /// finish opening, closes it with red, and runs a further second so the scene can be used.
    /// </summary>
    static void CloseTutorial()
    {
        Assert.True(World.RunUntil(() => Host.Find("Canvas/Modal(Clone)") != null));
        World.Run(0.5f);
        World.Click(Footer + "ButtonRed(Clone)");
        World.Run(1f);
    }

    /// <summary>
    /// Enters GreatMan as a member and waits for DefaultModeUI before any clicks.
    /// </summary>
    static void EnterGreatMan()
    {
        MemberTests.SignedIn("GreatMan");
        Assert.True(World.RunUntil(() => World.Active("Canvas/DefaultModeUI")));
    }

    [Fact]
    public void MemberChangesTheFavouriteGreatManByTheArrowsAndDecide()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            EnterGreatMan();
            // Entering GreatMan posts tutorial category 2. The guild, further down, posts 4.
            Assert.Equal("2", server.Form("user/add_tutorial")["category"]);
            CloseTutorial();

            World.Click("Canvas/DefaultModeUI/GreatManNamePanel/ChangeButton");
            Assert.True(World.Active("Canvas/SelectModeUI/SelectGide/SwipeGideArrows/ArrowRight"));
            // One right arrow moves the selection to the next great man, id 3 per the form checked
            // below. The one-second run lets the move finish before deciding.
            World.Click("Canvas/SelectModeUI/SelectGide/SwipeGideArrows/ArrowRight");
            World.Run(1f);
            // played is cleared so the decide-voice check below sees only sounds from this point
            // on.
            AudioSource.played.Clear();
            World.Click("Canvas/SelectModeUI/DecideSelectButton");
            Assert.True(World.RunUntil(() => World.Active("Canvas/DefaultModeUI")));
            // Deciding posts favorite_greatman_id, updates GameManager, plays that great man's
            // decide voice and renames the favourite panel.
            Assert.Equal("3", server.Form("user/change_favorite_greatman")["favorite_greatman_id"]);
            Assert.Equal(3, GameManager.gameManager.favorite_greatman_id);
            Assert.Contains("voice_ch0003_decide", AudioSource.played);
            Assert.Equal("お気に入りの偉人ガリレオ", World.Text("Canvas/DefaultModeUI/GreatManNamePanel/FavoriteGreatManName"));
            World.NoErrors();
        }
    }

    [Fact]
    public void MemberStoriesPageByTheServersLinksPayCollectingBonusesAndPlay()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            EnterGreatMan();
            CloseTutorial();

            World.Click("Canvas/DefaultModeUI/GreatManNamePanel/ShowStoriesButton");
            // Opening the stories also brings up a bonus modal. The wait covers both the view and
            // the modal.
            Assert.True(World.RunUntil(() => World.Active("Canvas/StoriesView") && Host.Find("Canvas/Modal(Clone)") != null));
            World.Run(0.5f);
            // The modal reports how many stories of the favourite were just collected, and green
            // closes it.
            Assert.Equal("ナイチンゲールの思い出を1個集めました！", World.Text("Canvas/Modal(Clone)/Content/ContentBody/ModalText(Clone)"));
            World.Click(Footer + "ButtonGreen(Clone)");
            World.Run(0.5f);
            // The pager starts at 1 / 2, with the page count taken from the server's links.
            Assert.Equal("1 / 2", World.Text("Canvas/StoriesView/Contents/Pager/Text"));
            Assert.Equal("思い出(1/2)", World.Text("Canvas/StoriesView/Contents/GreatManStoryNumHeader/Contents/GreatManStoryNumText"));

            World.Click("Canvas/StoriesView/Contents/Pager/RightButton");
            // Right moves to 2 / 2 and is then disabled. That page holds a single icon, and
            // tapping it plays story 4 of great man 2.
            Assert.True(World.RunUntil(() => World.Text("Canvas/StoriesView/Contents/Pager/Text") == "2 / 2"));
            Assert.False(Host.Find("Canvas/StoriesView/Contents/Pager/RightButton").GetComponent<Button>().interactable);
            Assert.Equal("ナイチンゲール", World.Text("Canvas/StoriesView/Contents/GreatManIconPanel/GreatManName"));
            World.Run(0.1f);
            StoryIcon icon = Host.Find("Canvas/StoriesView/Contents/IconsScrollView/Viewport/Content").GetComponentsInChildren<StoryIcon>().Single();
            Host.Click(icon.gameObject);
            Assert.True(World.RunUntil(() => Host.Find("/StoryViewer(Clone)") != null));
            Assert.True(World.Logged("偉人 : 2 の ストーリーID : 4 を再生"));
            // While the story viewer is up, the scene Canvas is hidden.
            Assert.False(World.Active("Canvas"));
            World.NoErrors();
        }
    }

    [Fact]
    public void GuildSupportsAMemberAndRebuildsTheListUntilLimited()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            MemberTests.SignedIn("Guild");
            Assert.True(World.RunUntil(() => World.Active("Canvas/MainView")));
            // The counts and the list come from guildsupport/members: one support left out of
            // three, two members, and only the first member's button enabled.
            Assert.Equal("応援できる回数：1/3", World.Text("Canvas/MainView/SupportNumText"));
            Assert.Equal("羽ペンx3", World.Text("Canvas/MainView/ItemPanel/ItemNameAndNumText"));
            Transform list = Host.Find("Canvas/MainView/MemberListScrollView/Viewport/MemberListPanels").transform;
            Assert.Equal(new[] { "ヨハン", "フローレンス" }, list.GetComponentsInChildren<MemberPanel>().Select(p => p.transform.Find("UserName").GetComponent<Text>().text));
            Button[] support = list.GetComponentsInChildren<MemberPanel>().Select(p => p.GetComponentsInChildren<Button>().Single()).ToArray();
            Assert.Equal(new[] { true, false }, support.Select(b => b.interactable));
            Assert.Equal("4", server.Form("user/add_tutorial")["category"]);
            CloseTutorial();

            Host.Click(support[0].gameObject);
            Assert.True(World.RunUntil(() => Host.Find("Canvas/Modal(Clone)") != null));
            // Supporting posts pc_user_id 101 for the first panel. After the thanks modal closes,
            // the count drops to 0/3 and SupportLimitedView shows.
            Assert.Equal("101", server.Form("guildsupport/support")["pc_user_id"]);
            World.Run(0.5f);
            Assert.Equal("ヨハンさんを応援しました！", World.Text("Canvas/Modal(Clone)/Content/ContentBody/ModalText(Clone)"));
            World.Click(Footer + "ButtonGreen(Clone)");
            Assert.True(World.RunUntil(() => World.Active("Canvas/SupportLimitedView")));
            Assert.Equal("応援できる回数：0/3", World.Text("Canvas/MainView/SupportNumText"));
            World.NoErrors();
        }
    }

    [Fact]
    public void GuildShowsMaintenanceToMembersAndTheInvalidViewToGuests()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            // Status 503002 from guildsupport/members makes a member see MaintenanceView.
            server.Edit("guildsupport/members", json => json.Replace("200001", "503002"));
            MemberTests.SignedIn("Guild");
            Assert.True(World.RunUntil(() => World.Active("Canvas/MaintenanceView")));

            World.Enter(GameDefine.LOGIN_TYPE.GUEST, "Guild");
            World.Run(0.2f);
            Assert.True(World.Active("Canvas/InvalidView"));
            // A guest sees InvalidView without asking the server again. The path appears exactly
            // once, from the member's entry.
            Assert.Single(server.Paths, p => p == "guildsupport/members");
            World.NoErrors();
        }
    }

    /// <summary>
    /// Slider and On find controls by name under Canvas/Content. Each push setting is a pair of
    /// toggles named OnButton and OffButton.
    /// </summary>
    static SliderManager Slider(string name) { return Host.Find("Canvas/Content/" + name + "/Slider").GetComponent<SliderManager>(); }
    static bool On(string pair, string side) { return Host.Find("Canvas/Content/" + pair + "/" + side).GetComponent<Toggle>().isOn; }

    [Fact]
    public void SettingsApplyAndSaveVolumesAndShowTheServersPushSetting()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            MemberTests.SignedIn("Setting");
            // A release before the settings are read changes nothing and leaves no filter.
            Slider("SE").OnPointerUp(new PointerEventData());
            // Waiting for the BGM slider to rise above 0 shows the saved settings have been read
            // into the sliders.
            Assert.True(World.RunUntil(() => Slider("BGM").value > 0));
            World.Run(0.1f);
            Assert.Null(Object.FindObjectOfType<InertFilter>());
            // The push toggles mirror the server's user settings. Apply starts off, so its
            // OffButton is the one that is on.
            Assert.Equal(new[] { true, false, true }, new[] { On("PushAnnounce", "OnButton"), On("PushOnApply", "OnButton"), On("PushOnApproved", "OnButton") });
            Assert.True(On("PushOnApply", "OffButton"));

            // Setting the BGM slider applies the volume at once. The file read after the three
            // releases holds all three values, and the SE and voice managers have taken theirs.
            Slider("BGM").value = 0.9f;
            Assert.Equal(0.9f, BgmManager.volume);
            Slider("SE").value = 0.8f;
            Slider("SE").OnPointerUp(new PointerEventData());
            Slider("Voice").value = 0.7f;
            Slider("Voice").OnPointerUp(new PointerEventData());
            Slider("BGM").OnPointerUp(new PointerEventData());
            Settings saved = World.Load<Settings>("settings");
            Assert.Equal(new[] { 0.9f, 0.8f, 0.7f }, new[] { saved.bgm_volume, saved.se_volume, saved.voice_volume });
            Assert.Equal(0.8f, SoundEffectManager.volume);
            Assert.Equal(0.7f, GreatManActionManager.volume);

            // The change_setting answer is edited to return 1 for the exchange-offer flag,
            // matching what the On click posts. The toggles therefore settle on On.
            server.Edit("user/change_setting", json => json.Replace("\"is_active_notice_exchange_offer\": 0", "\"is_active_notice_exchange_offer\": 1"));
            World.Click("Canvas/Content/PushOnApply/OnButton");
            Assert.True(World.RunUntil(() => server.Form("user/change_setting").ContainsKey("is_active_notice_exchange_offer")));
            Assert.Equal("1", server.Form("user/change_setting")["is_active_notice_exchange_offer"]);
            World.Run(0.2f);
            Assert.True(On("PushOnApply", "OnButton"));
            Assert.False(On("PushOnApply", "OffButton"));
            // Once chosen, the On side is no longer interactable.
            Assert.False(Host.Find("Canvas/Content/PushOnApply/OnButton").GetComponent<Toggle>().interactable);

            World.Enter(GameDefine.LOGIN_TYPE.GUEST, "Setting");
            World.Run(0.2f);
            // A guest sees neither push toggle on and cannot use them. The SE volume saved above
            // still loads into its slider.
            Assert.False(On("PushAnnounce", "OnButton") || On("PushAnnounce", "OffButton"));
            Assert.False(Host.Find("Canvas/Content/PushAnnounce/OnButton").GetComponent<Toggle>().interactable);
            Assert.Equal(0.8f, Slider("SE").value);
            World.NoErrors();
        }
    }

    [Fact]
    public void SettingsLinksOpenTheTextTablesUrlsAndTheTutorialPicker()
    {
        using (new World())
        {
            World.BootToTitle();
            World.Enter(GameDefine.LOGIN_TYPE.GUEST, "Setting");
            World.Click("Canvas/Content/Buttons/ButtonFaq");
            // FAQ opens a web view on the text table's faq URL plus a query string, titled from
            // the texts, and its close button dismisses it.
            Assert.StartsWith(GameTextsAssetManager.getUrl("faq") + "?", Host.Find("Canvas/WebView(Clone)").GetComponent<WebView>().url);
            Assert.Equal("よくある質問", World.Text("Canvas/WebView(Clone)/Header/TitleText"));
            World.Click("Canvas/WebView(Clone)/Header/CloseButton");
            World.Run(1f);

            World.Click("Canvas/Content/Buttons/ButtonTutorial");
            World.Run(0.5f);
            Assert.Equal("チュートリアル", World.Text("Canvas/Modal(Clone)/Header/Text"));
            // The fourth tutorial button opens the guild how-to page. Its URL comes from the
            // tutorial_guild text entry.
            World.Click("Canvas/Modal(Clone)/Content/ContentBody/ButtonBlueB(Clone)[3]");
            World.Run(1f);
            Assert.Equal("遊び方", World.Text("Canvas/Modal(Clone)/Header/Text"));
            Assert.StartsWith(GameTextsAssetManager.getUrl("tutorial_guild") + "?", Host.Find("Canvas/WebView(Clone)").GetComponent<WebView>().url);
            World.NoErrors();
        }
    }

    [Fact]
    public void MemberTutorialShowsOnlyWhenTheServerSaysSo()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            // The answer is turned into status 400001: the success key becomes an errors object
            // with one message, and the old body moves under x. With that answer the scene opens
            // no tutorial modal.
            server.Edit("user/add_tutorial", json => json.Replace("200001", "400001").Replace("\"success\"", "\"errors\": {\"messages\": [\"既読\"]}, \"x\""));
            MemberTests.SignedIn("Guild");
            Assert.True(World.RunUntil(() => server.Paths.Contains("user/add_tutorial")));
            World.Run(1f);
            Assert.Null(Host.Find("Canvas/Modal(Clone)"));
        }
    }

    [Fact]
    public void MemberAnnounceSavesTheLoginDateOnLoginAndKeepsTheMenuOtherwise()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            // args reach the scene as sceneArgs. OnLogin saves the loginDate string into user_data
            // unchanged and moves to Calendar.
            MemberTests.SignedIn("Announce", args: new Dictionary<string, string> { { "onLogin", "true" }, { "loginDate", "2026/12/14 09:00:00" } });
            Assert.False(World.Active("Canvas/MainMenu"));
            World.Click("Canvas/OnLogin");
            Assert.True(World.RunUntil(() => World.Scene == "Calendar"));
            Assert.Equal("2026/12/14 09:00:00", World.Load<UserData>("user_data").donotShowAnounceChekedDate);

            // With sceneArgs cleared, the entry is a normal one: the main menu shows and OnLogin
            // does not.
            GameManager.gameManager.sceneArgs = null;
            World.Enter(GameDefine.LOGIN_TYPE.LANVETRO_PC, "Announce");
            World.Run(0.2f);
            Assert.True(World.Active("Canvas/MainMenu"));
            Assert.False(World.Active("Canvas/OnLogin"));
        }
    }

    [Fact]
    public void MainMenuLocksTheCurrentSceneAndChecksTheVersionForMembersOnly()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            MemberTests.SignedIn("Announce");
            World.Run(0.2f);
            GameObject announce = Host.Find("Canvas/MainMenu/MenuButtonAnnounce");
            // The current scene's menu button is disabled and uses its on sprite.
            Assert.False(announce.GetComponent<Button>().interactable);
            Assert.Equal("menuAnnounceon", announce.GetComponent<Image>().sprite.name);

            WebViewObject page = Host.Find("/WebViewObject").GetComponent<WebViewObject>();
            World.Click("Canvas/MainMenu/MenuButtonGreatMan");
            // Leaving Announce blanks and hides the web view immediately, before GreatMan finishes
            // loading.
            Assert.Equal("about:blank", page.url);
            Assert.False(page.visibility);
            Assert.True(World.RunUntil(() => World.Scene == "GreatMan"));
            // A member's menu move asks versions/valid.
            Assert.Contains("versions/valid", server.Paths);

            // asked records how many paths came before the guest move. The skip then checks that
            // no new versions/valid appears for a guest.
            int asked = server.Paths.Count;
            GameManager.gameManager.loginType = GameDefine.LOGIN_TYPE.GUEST;
            World.Click("Canvas/MainMenu/MenuButtonSetting");
            Assert.True(World.RunUntil(() => World.Scene == "Setting"));
            Assert.DoesNotContain("versions/valid", server.Paths.Skip(asked));
        }
    }

    [Fact]
    public void DebugToolsSetTheTypedApiHostTestItAndLogOut()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            World.BootToTitle();
            DebugManager.startSettingDebugApiHost(World.Controller<TitleSceneController>().canvas);
            World.Run(0.5f);
            // debugApiHost is cleared after the field is filled, so finding it set afterwards
            // shows the value came from the field. Blue saves the host under debug and reloads
            // Splash.
            Host.Find("Canvas/Modal(Clone)/Content/ContentBody/InputField(Clone)").GetComponent<InputField>().text = server.ApiHost;
            DebugManager.debugApiHost = string.Empty;
            World.Click(Footer + "ButtonBlue(Clone)");
            Assert.True(World.RunUntil(() => World.Scene == "Splash"));
            Assert.Equal(server.ApiHost, DebugManager.debugApiHost);
            Assert.Equal(server.ApiHost, World.Load<DebugManager.DebugData>("debug").apiHost);

            DebugManager.debugApiHost = string.Empty;
            bool reached = false;
            // The test call is given null, a callback and null. The callback runs once
            // versions/valid has been reached.
            DebugManager.testAccessDebugApiHost(null, () => reached = true, null);
            Assert.True(World.RunUntil(() => reached));
            Assert.Contains("versions/valid", server.Paths);

            File.WriteAllText(Application.temporaryCachePath + "/cached.bin", "x");
            GameManager.gameManager.userName = "会員";
            GameManager.gameManager.loginType = GameDefine.LOGIN_TYPE.LANVETRO_PC;
            // logout removes save_data, leaves no files at the top of the temporary cache, clears
            // userName and sets loginType to NONE. The GameManager object keeps its name.
            DebugManager.logout();
            Assert.False(Directory.Exists(Application.persistentDataPath + "/save_data"));
            Assert.Empty(Directory.GetFiles(Application.temporaryCachePath));
            Assert.Equal(string.Empty, GameManager.gameManager.userName);
            Assert.Equal("GameManager", GameManager.gameManager.name);
            Assert.Equal(GameDefine.LOGIN_TYPE.NONE, GameManager.gameManager.loginType);

            // With no saves left, a logout still signs the member out.
            GameManager.gameManager.loginType = GameDefine.LOGIN_TYPE.LANVETRO_PC;
            DebugManager.logout();
            Assert.Equal(GameDefine.LOGIN_TYPE.NONE, GameManager.gameManager.loginType);
        }
    }
}
