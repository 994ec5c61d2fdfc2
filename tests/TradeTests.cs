using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Trade, for members of the PC login type, against the game-server stand-in.</summary>
public class TradeTests
{
    /// <summary>
    /// Prefix of the cloned modal; Header reads its header text, and several waits poll both that
    /// the modal exists and that the header matches.
    /// </summary>
    const string Modal = "Canvas/Modal(Clone)/";
    /// <summary>
    /// Taken from MemberTests so that footer button paths resolve under the same footer as in the
    /// sign-in tests.
    /// </summary>
    const string Footer = MemberTests.Footer;
    const string TradeList = "Canvas/ListViews/TradeListsView/";
    const string MyList = "Canvas/ListViews/MyTrageListsView/";

    /// <summary>
    /// Signs in and lands in Trade, waits for the modal that appears first, gives it 0.5 s to
    /// settle, closes it with the red footer button, then runs 1 s more. Every test that calls this
    /// assumes the trade list view is usable afterwards.
    /// </summary>
    static void Enter()
    {
        MemberTests.SignedIn("Trade");
        Assert.True(World.RunUntil(() => Host.Find(Modal) != null));
        World.Run(0.5f);
        World.Click(Footer + "ButtonRed(Clone)");
        World.Run(1f);
    }

    /// <summary>
    /// Collects StoryIcon components at any depth under the path. If Host.Find returns null for the
    /// path, the call fails with a null reference.
    /// </summary>
    static StoryIcon[] Icons(string path) { return Host.Find(path).GetComponentsInChildren<StoryIcon>(); }
    static string Header() { return World.Text(Modal + "Header/Text"); }

    /// <summary>
    /// The assert checks that the click actually reached the icon, and the 0.3 s run lets the tap
    /// take effect before the caller asserts anything.
    /// </summary>
    static void Tap(StoryIcon icon)
    {
        Assert.True(Host.Click(icon.gameObject));
        World.Run(0.3f);
    }

    [Fact]
    public void EntryShowsMaintenanceOrInvalidViewsAndGuestsAreNotServed()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            // The permission answer is rewritten before sign-in, so the very first permission
            // request already reads the changed code and the maintenance view must show instead of
            // the list views.
            server.Edit("exchange/permission/valid", json => json.Replace("200001", "503002"));
            MemberTests.SignedIn("Trade");
            Assert.True(World.RunUntil(() => World.Active("Canvas/MaintenanceView")));
            Assert.False(World.Active("Canvas/ListViews"));

            // This replacement only matches because the previous edit left 503002 in the file;
            // entering again as a PC member then expects the invalid view.
            server.Edit("exchange/permission/valid", json => json.Replace("503002", "403001"));
            World.Enter(GameDefine.LOGIN_TYPE.LANVETRO_PC, "Trade");
            Assert.True(World.RunUntil(() => World.Active("Canvas/InvalidView")));

            // Counts requests made so far, so Skip(asked) below inspects only the requests sent
            // after the guest entry; a guest must reach the invalid view without asking for
            // permission at all.
            int asked = server.Paths.Count;
            World.Enter(GameDefine.LOGIN_TYPE.GUEST, "Trade");
            World.Run(0.2f);
            Assert.True(World.Active("Canvas/InvalidView"));
            Assert.DoesNotContain("exchange/permission/valid", server.Paths.Skip(asked));
        }
    }

    [Fact]
    public void ExhibitionsAreSearchedByLocationAndAStoryIsOffered()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            Enter();
            Assert.True(World.Active("Canvas/SwitchModeButtons/offerMark"));
            World.Click(TradeList + "UpdateListPanel/UpdateListButton");
            Assert.True(World.RunUntil(() => World.Active(TradeList + "ScrollView")));
            Assert.Equal(new[] { "1", "35.6812", "139.7671" }, new[] { server.Form("exchange/exhibitions")["condition"], server.Form("exchange/exhibitions")["lat"], server.Form("exchange/exhibitions")["lng"] });
            Transform rows = Host.Find(TradeList + "ScrollView/Viewport/TradeListPanels").transform;
            // Row names are checked in display order, which is expected to follow the order in the
            // answer.
            Assert.Equal(new[] { "ヨハン", "近くの人" }, rows.Cast<Transform>().Select(r => r.Find("Name").GetComponentInChildren<Text>().text));
            Assert.Equal(5, rows.GetChild(0).Find("StoryIcons").childCount);
            Assert.Equal("(交換依頼できる数1/3)", World.Text(TradeList + "ApplyPossibleNumText"));

            // Tapping the first story of the first row opens the offer modal, and the stories
            // request made for it must carry compared_story_id 5.
            Tap(Icons(TradeList + "ScrollView/Viewport/TradeListPanels/TradeListPanel(Clone)[0]/StoryIcons")[0]);
            Assert.True(World.RunUntil(() => Host.Find(Modal) != null));
            World.Run(0.5f);
            Assert.Equal("5", server.Form("stories")["compared_story_id"]);
            Assert.Equal("交換依頼", Header());
            StoryIcon[] own = Icons(Modal + "Content/ContentBody/StoryIconsScrollView(Clone)/Viewport/Content");
            // Tapping the second own story keeps the header unchanged, while tapping the first one
            // moves on to the confirmation step.
            Tap(own[1]);
            Assert.Equal("交換依頼", Header());
            Tap(own[0]);
            World.Run(0.5f);
            Assert.Equal("確認", Header());
            World.Click(Footer + "ButtonBlue(Clone)");
            Assert.True(World.RunUntil(() => Host.Find(Modal) != null && Header() == "依頼完了"));
            // Confirming with the blue button sends the offer to exhibition 501 with the chosen
            // story 1.
            Assert.Equal("1", server.Form("exchange/exhibitions/501/offer")["story_id"]);
            World.NoErrors();
        }
    }

    [Fact]
    public void SearchTypeOfferLimitAndDisabledLocationChangeTheSearch()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            Enter();
            World.Click(TradeList + "UpdateListPanel/Pager/RightButton");
            Assert.Equal("友達", World.Text(TradeList + "UpdateListPanel/Pager/Text"));
            // With the offer count in the answer raised to 3, tapping a story must show the limit
            // header and send no validity request for exhibition 501.
            server.Edit("exchange/exhibitions", json => json.Replace("\"current\": 1}", "\"current\": 3}"));
            World.Click(TradeList + "UpdateListPanel/UpdateListButton");
            Assert.True(World.RunUntil(() => World.Active(TradeList + "ScrollView")));
            // The friend search sends condition 2 and an empty lat, meaning no location is
            // attached to it.
            Assert.Equal(new[] { "2", "" }, new[] { server.Form("exchange/exhibitions")["condition"], server.Form("exchange/exhibitions")["lat"] });

            Tap(Icons(TradeList + "ScrollView/Viewport/TradeListPanels/TradeListPanel(Clone)[0]/StoryIcons")[0]);
            World.Run(0.5f);
            Assert.Equal("上限", Header());
            Assert.DoesNotContain("exchange/exhibitions/501/valid", server.Paths);
            World.Click(Footer + "ButtonGreen(Clone)");
            World.Run(0.5f);

            // With the location cleared, the next pager step followed by an update must end in
            // InvalidGpsView. World's constructor restores the location from its static copy, so
            // this change does not leak into later tests.
            StandInSettings.location = string.Empty;
            World.Click(TradeList + "UpdateListPanel/Pager/RightButton");
            World.Click(TradeList + "UpdateListPanel/UpdateListButton");
            Assert.True(World.RunUntil(() => World.Active(TradeList + "InvalidGpsView")));
            World.NoErrors();
        }
    }

    [Fact]
    public void OfferedStoriesAreFilteredByTheChosenGreatMen()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            Enter();
            World.Click(TradeList + "UpdateListPanel/UpdateListButton");
            Assert.True(World.RunUntil(() => World.Active(TradeList + "ScrollView")));
            Tap(Icons(TradeList + "ScrollView/Viewport/TradeListPanels/TradeListPanel(Clone)[0]/StoryIcons")[0]);
            Assert.True(World.RunUntil(() => Host.Find(Modal) != null));
            World.Run(0.5f);
            // Opens the filter from the list header of the offer modal; its OK button stays
            // disabled until at least one great-man icon is toggled.
            World.Click(Modal + "Content/ContentBody/ListHeader(Clone)/ButtonWhiteS2(Clone)");
            Assert.True(World.RunUntil(() => Host.Find(Modal) != null && Header() == "絞り込み"));
            World.Run(0.5f);
            Button ok = Host.Find(Footer + "ButtonGreen(Clone)").GetComponent<Button>();
            Assert.False(ok.interactable);
            GreatManIcon[] icons = Host.Find(Modal).GetComponentsInChildren<GreatManIcon>();
            Host.Click(icons[1].gameObject);
            Assert.True(ok.interactable);
            World.Click(Footer + "ButtonGreen(Clone)");
            Assert.True(World.RunUntil(() => Host.Find(Modal) != null && Header() == "交換依頼"));
            // After one icon is chosen, the stories request sent on OK must carry
            // ignore_greatman_ids "1,3".
            Assert.Equal("1,3", server.Form("stories")["ignore_greatman_ids"]);
            World.NoErrors();
        }
    }

    [Fact]
    public void MyExhibitionsPageAndAStoryIsExhibitedInAnEmptySlot()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            Enter();
            World.Click("Canvas/SwitchModeButtons/MyTradeListToggle");
            Assert.True(World.RunUntil(() => World.Active(MyList)));
            StoryIcon[] slots = Icons(MyList + "OfferListPanel/Icons");
            Assert.Equal(5, slots.Length);
            // Expects five slots with two of them filled, and two own stories on page 1 of 2.
            Assert.Equal("2/5", Host.Find(MyList + "OfferListPanel/ApplyNumBtns").GetComponentsInChildren<Text>()[0].text);
            Assert.Equal(2, Icons(MyList + "StoryIconsScrollView/Viewport/Content").Length);
            Assert.Equal("1 / 2", World.Text(MyList + "Pager/Text"));

            World.Click(MyList + "Pager/RightButton");
            // Waits for the pager text to change, then runs 0.1 s more so the page's icons are
            // rebuilt before they are read.
            Assert.True(World.RunUntil(() => World.Text(MyList + "Pager/Text") == "2 / 2"));
            World.Run(0.1f);
            StoryIcon[] own = Icons(MyList + "StoryIconsScrollView/Viewport/Content");
            Assert.Equal("2", own.Single().transform.Find("StoryNo").GetComponent<Text>().text);

            // Selects the second slot, so the next chosen story is exhibited there.
            Tap(slots[1]);
            // A slow scroll that began on the story is no tap on it.
            ScrollRectExtension scroll = Host.Find(MyList + "StoryIconsScrollView").AddComponent<ScrollRectExtension>();
            // Pointer down on the story, then a 4-unit vertical drag through the added
            // ScrollRectExtension, must not count as a tap, so no set request may follow.
            own.Single().OnPointerDown(new PointerEventData());
            scroll.OnBeginDrag(new PointerEventData { position = new Vector2(100, 100) });
            scroll.OnDrag(new PointerEventData { position = new Vector2(100, 104), delta = new Vector2(0, 4) });
            scroll.OnEndDrag(new PointerEventData { position = new Vector2(100, 104) });
            World.Run(0.3f);
            Assert.DoesNotContain("exchange/myexhibitions/set", server.Paths);
            Tap(own.Single());
            Assert.True(World.RunUntil(() => Host.Find(Modal) != null && Header() == "出品完了"));
            // slots[1] is sent as slot "2", so slot numbers in the form count from 1; the story
            // sent is the one on page 2, with id 6.
            Assert.Equal(new[] { "6", "2", "35.6812" }, new[] { server.Form("exchange/myexhibitions/set")["story_id"], server.Form("exchange/myexhibitions/set")["slot"], server.Form("exchange/myexhibitions/set")["lat"] });
            World.NoErrors();
        }
    }

    [Fact]
    public void AnExhibitionIsSharedOnDevicesAndCancelled()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            Enter();
            // The platform is switched to Android after entry so that sharing goes through
            // SocialConnector, and the user name is set so it appears in the shared text.
            StandInSettings.platform = RuntimePlatform.Android;
            GameManager.gameManager.userName = "会員";
            World.Click("Canvas/SwitchModeButtons/MyTradeListToggle");
            Assert.True(World.RunUntil(() => World.Active(MyList)));
            Tap(Icons(MyList + "OfferListPanel/Icons")[0]);
            World.Run(0.5f);
            Assert.Equal("出品中", Header());
            World.Click(Modal + "Content/ContentBody/ContentBox(Clone)[1]/BoxButton");
            // SocialConnector.lastText holds the last text shared; World's constructor resets it
            // to null, so only this test's share can match.
            Assert.Equal("会員さん(ID:PCKEY1)がナイチンゲールの思い出「ランプの灯」を出品中！", SocialConnector.lastText);

            World.Click(Modal + "Content/ContentBody/ContentBox(Clone)[0]/BoxButton");
            Assert.True(World.RunUntil(() => Host.Find(Modal) != null && Header() == "出品取り消し"));
            // The first slot is sent as slot "1", the same 1-based count used for exhibiting.
            Assert.Equal("1", server.Form("exchange/myexhibitions/601/cancel")["slot"]);
            World.Run(0.1f);
            // After the cancel, no slot may show a story number.
            Assert.All(Icons(MyList + "OfferListPanel/Icons"), icon => Assert.False(icon.transform.Find("StoryNo").gameObject.activeSelf));
            World.NoErrors();
        }
    }

    [Fact]
    public void AReceivedOfferIsPickedAndExchanged()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            Enter();
            World.Click("Canvas/SwitchModeButtons/MyTradeListToggle");
            Assert.True(World.RunUntil(() => World.Active(MyList)));
            // The first button in the slot count area opens the list of received offers.
            Host.Click(Host.Find(MyList + "OfferListPanel/ApplyNumBtns").GetComponentsInChildren<Button>()[0].gameObject);
            Assert.True(World.RunUntil(() => Host.Find(Modal) != null));
            World.Run(0.5f);
            Assert.Equal("届いた交換依頼", Header());
            Tap(Icons(Modal + "Content/ContentBody/StoryIconsScrollView(Clone)/Viewport/Content").Single());
            World.Run(0.5f);
            Assert.Equal("交換確認", Header());
            World.Click(Footer + "ButtonBlue(Clone)");
            Assert.True(World.RunUntil(() => Host.Find(Modal) != null && Header() == "交換完了"));
            Assert.Contains("exchange/myexhibitions/601/offers/701", server.Paths);
            World.NoErrors();
        }
    }

    [Fact]
    public void OwnOffersAreListedCancelledAndTheHistoryShown()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            Enter();
            const string Offers = "Canvas/ListViews/OfferListsView/";
            World.Click("Canvas/SwitchModeButtons/InApplyListToggle");
            Assert.True(World.RunUntil(() => World.Active(Offers + "MainView")));
            Transform panels = Host.Find(Offers + "MainView/ScrollView/Viewport/OfferListPanels").transform;
            Assert.Equal(1, panels.childCount);
            // The cancel button is found by its label; First throws if no such button exists.
            Host.Click(panels.GetComponentsInChildren<Button>().First(b => b.GetComponentInChildren<Text>().text == "取り消す").gameObject);
            Assert.True(World.RunUntil(() => Host.Find(Modal) != null && Header() == "依頼取り消し"));
            Assert.Contains("exchange/offers/801/cancel", server.Paths);
            World.Run(0.1f);
            // Once the only offer is cancelled, the empty-result text must show.
            Assert.True(World.Active(Offers + "MainView/NoResultText"));
            World.Click(Footer + "ButtonBlue(Clone)");
            World.Run(0.5f);

            World.Click(Offers + "MainView/ShowHistoryButton");
            Assert.True(World.RunUntil(() => World.Active(Offers + "HistoryView")));
            // The last text in the history panels is expected to be the exchange date line.
            Assert.Equal("交換日：2026/12/10", Host.Find(Offers + "HistoryView/ScrollView/Viewport/HistoryListPanels").GetComponentsInChildren<Text>().Last().text);
            // The mode switch buttons stay hidden while the history is shown and come back on
            // Back.
            Assert.False(World.Active("Canvas/SwitchModeButtons"));
            World.Click(Offers + "HistoryView/BackButton");
            Assert.True(World.RunUntil(() => World.Active("Canvas/SwitchModeButtons")));
            World.NoErrors();
        }
    }

    [Fact]
    public void LongPressOnAnExhibitedStoryOpensItsDetailAndBackReturnsToTrade()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            Enter();
            World.Click(TradeList + "UpdateListPanel/UpdateListButton");
            Assert.True(World.RunUntil(() => World.Active(TradeList + "ScrollView")));
            // A pointer down with no release counts as a long press, and the test then waits for
            // the StoryDetail scene root to appear.
            Icons(TradeList + "ScrollView/Viewport/TradeListPanels/TradeListPanel(Clone)[1]/StoryIcons")[1].OnPointerDown(new PointerEventData());
            Assert.True(World.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetRoot("StoryDetail") != null));
            World.Run(0.5f);
            Transform detail = UnityEngine.SceneManagement.SceneManager.GetRoot("StoryDetail").transform;
            Assert.Equal("それでも地球は", detail.Find("Canvas/Header/Title").GetComponent<Text>().text);
            // The trade Canvas is inactive while the detail is open; Back must reactivate it while
            // the active scene remains Trade.
            Assert.False(World.Active("Canvas"));
            Host.Click(detail.Find("Canvas/BackButton").gameObject);
            World.Run(0.2f);
            Assert.True(World.Active("Canvas"));
            Assert.Equal("Trade", World.Scene);
            World.NoErrors();
        }
    }
}
