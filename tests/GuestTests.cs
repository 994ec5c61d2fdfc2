/*
 * Walks guest flows from the title scene: the first login through its pages and the terms into
 * GreatMan, the name input modal, the first choice of a favourite, the announce page, returning
 * logins, and the GreatMan and story detail screens. GuestWith builds saved guest data from a
 * favourite id, a last drawn story id and the date the announce was last dismissed. Tests save
 * that data with World.Save before entering a scene, so the scene reads it on load.
 */
using System;
using System.Linq;
using JsonDeserialization;
using SaveData;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class GuestTests
{
    const string Footer = "Canvas/Modal(Clone)/Footer/ButtonGrid/";

    static Guest GuestWith(int favorite, int storyId, string announceDate)
    {
        // announceDate is stored as given. The tests pass an empty string for "never dismissed" or
        // DateTime.Now in its default ToString form.
        Guest guest = new Guest { favoriteGreatManId = favorite, donotShowAnounceChekedDate = announceDate };
        guest.last_obtained_lotterie = new Lotterie { id = 1, story = MasterDataManager.storyMaster.Find(s => s.id == storyId) };
        return guest;
    }

    [Fact]
    public void FirstGuestLoginGoesThroughItsPagesAndTheTermsToGreatMan()
    {
        using (new World())
        {
            World.BootToTitle();
            World.Click("Canvas/LoginBtns/GuestLoginBtn");
            World.Run(0.3f);
            Assert.Equal("ゲストログイン", World.Text("Canvas/Modal(Clone)/Header/Text"));
            // The guest-login modal's first blue button leads to a second page. That page's blue
            // button opens the terms modal.
            World.Click(Footer + "ButtonBlue(Clone)[0]");
            World.Run(0.3f);
            World.Click(Footer + "ButtonBlue(Clone)");
            World.Run(0.3f);
            Assert.Equal("利用規約", World.Text("Canvas/Modal(Clone)/Header/Text"));

            // The second green button in the terms body opens the privacy policy web view. Its URL
            // is the text table's URL followed by a query string.
            World.Click("Canvas/Modal(Clone)/Content/ContentBody/ButtonGreenB(Clone)[1]");
            Assert.StartsWith(GameTextsAssetManager.getUrl("privacypolicy") + "?", Host.Find("Canvas/WebView(Clone)").GetComponent<WebView>().url);
            // Red on the terms leads to a confirm step. The two blue presses after it load
            // GreatMan with isFirst set and login type GUEST.
            World.Click(Footer + "ButtonRed(Clone)[0]");
            World.Run(0.3f);
            Assert.Equal("ご確認", World.Text("Canvas/Modal(Clone)/Header/Text"));
            World.Click(Footer + "ButtonBlue(Clone)");
            World.Run(0.3f);
            World.Click(Footer + "ButtonBlue(Clone)");

            Assert.True(World.RunUntil(() => World.Scene == "GreatMan"));
            Assert.True(GameManager.gameManager.isFirst);
            Assert.Equal(GameDefine.LOGIN_TYPE.GUEST, GameManager.gameManager.loginType);
            World.NoErrors();
        }
    }

    [Fact]
    public void NameInputHandsOnTheConfirmedName()
    {
        using (new World())
        {
            World.BootToTitle();
            System.Collections.Generic.Dictionary<string, string> ended = null;
            InputNameModalManager names = InputNameModalManager.create();
            // init takes the canvas, the end callback and a starting dictionary. The callback
            // later receives a dictionary holding the confirmed name under "name".
            names.init(World.Controller<TitleSceneController>().canvas, end => ended = end, new System.Collections.Generic.Dictionary<string, string>());
            names.openModal(0);
            World.Run(0.5f);
            // The name is typed by setting the field's text. The first blue button shows it back
            // as the second modal text, and blue [0] then ends the flow.
            Host.Find("Canvas/Modal(Clone)/Content/ContentBody/InputField(Clone)").GetComponent<UnityEngine.UI.InputField>().text = "ヨハン";
            World.Click(Footer + "ButtonBlue(Clone)");
            World.Run(0.8f);
            Assert.Equal("ヨハン", World.Text("Canvas/Modal(Clone)/Content/ContentBody/ModalText(Clone)[1]"));
            World.Click(Footer + "ButtonBlue(Clone)[0]");
            Assert.True(World.RunUntil(() => ended != null));
            Assert.Equal("ヨハン", ended["name"]);
        }
    }

    [Fact]
    public void FirstGreatManLoadsEveryModelAndDecideSavesTheFavouriteThenAnnounces()
    {
        using (new World())
        {
            World.BootToTitle();
            // With isFirst set, GreatMan opens in SelectModeUI and every model under Live2dModels
            // is loaded, including inactive ones.
            GameManager.gameManager.isFirst = true;
            World.Enter(GameDefine.LOGIN_TYPE.GUEST, "GreatMan");
            Assert.True(World.RunUntil(() => World.Active("Canvas/SelectModeUI")));
            GreatMan[] models = Host.Find("Live2dModels").GetComponentsInChildren<GreatMan>(true);
            Assert.Equal(3, models.Length);
            Assert.All(models, m => Assert.NotNull(m.live2dModle));
            // The selection starts on id 1. Deciding saves that id as the favourite and passes
            // onLogin "true" to Announce.
            Assert.Equal("ベートーヴェン\n選択中の偉人", World.Text("Canvas/SelectModeUI/SelectedGreatManNamePanel/Text"));

            World.Click("Canvas/SelectModeUI/DecideSelectButton");
            Assert.True(World.RunUntil(() => World.Scene == "Announce"));
            Assert.Equal(1, World.Load<Guest>("guest_user_data").favoriteGreatManId);
            Assert.Equal("true", GameManager.gameManager.sceneArgs["onLogin"]);
            World.NoErrors();
        }
    }

    [Fact]
    public void AnnounceOnLoginShowsTheAnnounceUrlThenSavesTheDateAndLoadsCalendar()
    {
        using (new World())
        {
            World.BootToTitle();
            World.Save(GuestWith(1, 1, string.Empty), "guest_user_data");
            // sceneArgs carry onLogin and the login date. OnLogin saves that date string unchanged
            // as the dismissed date and moves to Calendar.
            GameManager.gameManager.sceneArgs = new System.Collections.Generic.Dictionary<string, string> { { "onLogin", "true" }, { "loginDate", "2026/12/14" } };
            World.Enter(GameDefine.LOGIN_TYPE.GUEST, "Announce");
            World.Run(0.2f);
            Assert.Equal(GameTextsAssetManager.getUrl("announce"), Host.Find("/WebViewObject").GetComponent<WebViewObject>().url);
            // On login the main menu stays hidden while the announce page is shown.
            Assert.False(World.Active("Canvas/MainMenu"));

            World.Click("Canvas/OnLogin");
            Assert.True(World.RunUntil(() => World.Scene == "Calendar"));
            Assert.Equal("2026/12/14", World.Load<Guest>("guest_user_data").donotShowAnounceChekedDate);
        }
    }

    [Fact]
    public void ReturningGuestSkipsAnnounceOnTheDayItWasDismissedOnly()
    {
        using (new World())
        {
            World.BootToTitle();
            // A dismissed date of now makes the login skip Announce and go straight to Calendar,
            // with the saved favourite in GameManager. A date one day earlier sends the next login
            // to Announce.
            World.Save(GuestWith(2, 3, DateTime.Now.ToString()), "guest_user_data");
            World.Click("Canvas/LoginBtns/GuestLoginBtn");
            Assert.True(World.RunUntil(() => World.Scene == "Calendar"));
            Assert.Equal(2, GameManager.gameManager.favorite_greatman_id);

            World.Save(GuestWith(2, 3, DateTime.Now.AddDays(-1).ToString()), "guest_user_data");
            // Title is loaded directly. The wait also requires LoginBtns to be active before the
            // button is clicked.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
            Assert.True(World.RunUntil(() => World.Scene == "Title" && World.Active("Canvas/LoginBtns")));
            World.Click("Canvas/LoginBtns/GuestLoginBtn");
            Assert.True(World.RunUntil(() => World.Scene == "Announce"));
        }
    }

    [Fact]
    public void GreatManShowsTheFavouriteAndItsTapProfileAndStoriesThenGoesBack()
    {
        using (new World())
        {
            World.BootToTitle();
            World.Save(GuestWith(2, 3, string.Empty), "guest_user_data");
            GameManager.gameManager.favorite_greatman_id = 2;
            World.Enter(GameDefine.LOGIN_TYPE.GUEST, "GreatMan");
            Assert.True(World.RunUntil(() => World.Active("Canvas/DefaultModeUI")));
            Assert.Equal("お気に入りの偉人ナイチンゲール", World.Text("Canvas/DefaultModeUI/GreatManNamePanel/FavoriteGreatManName"));
            // The red button closes the modal that is open on entry, so the screen underneath can
            // be used.
            World.Click("Canvas/Modal(Clone)/Footer/ButtonGrid/ButtonRed(Clone)");
            World.Run(0.5f);

            // A tap on TouchManager plays the favourite's tap voice and takes its model, in the
            // second container, out of idle.
            World.Click("Canvas/TouchManager");
            World.Run(0.2f);
            Assert.Contains("voice_ch0002_tap", AudioSource.played);
            Assert.False(Host.Find("Live2dModels/GreatManContainer[1]/Live2dModel").GetComponent<GreatMan>().isIdle);

            World.Click("Canvas/DefaultModeUI/GreatManNamePanel/ShowProfileButton");
            World.Run(0.5f);
            // The profile modal shows the favourite's portrait sprite, and green closes it.
            Assert.Equal("ch0002", Host.Find("Canvas/Modal(Clone)/Content/ContentBody/ProfileImage").GetComponent<UnityEngine.UI.Image>().sprite.name);
            World.Click("Canvas/Modal(Clone)/Footer/ButtonGrid/ButtonGreen(Clone)");
            World.Run(0.5f);

            World.Click("Canvas/DefaultModeUI/GreatManNamePanel/ShowStoriesButton");
            World.Run(0.2f);
            Assert.True(World.Active("Canvas/StoriesView"));
            // The story header shows the favourite's collected stories out of its total.
            Assert.Equal("思い出(1/6)", World.Text("Canvas/StoriesView/Contents/GreatManStoryNumHeader/Contents/GreatManStoryNumText"));

            World.Click("Canvas/DefaultModeUI/BackButton");
            Assert.True(World.RunUntil(() => World.Scene == "Calendar"));
            World.NoErrors();
        }
    }

    [Fact]
    public void LongPressOnAStoryOpensItsDetailOverGreatManAndBackReturns()
    {
        using (new World())
        {
            World.BootToTitle();
            World.Save(GuestWith(2, 3, string.Empty), "guest_user_data");
            World.Enter(GameDefine.LOGIN_TYPE.GUEST, "GreatMan");
            Assert.True(World.RunUntil(() => World.Active("Canvas/DefaultModeUI")));
            World.Click("Canvas/DefaultModeUI/GreatManNamePanel/ShowStoriesButton");
            World.Run(0.2f);

            // The icon taken is the first whose Quantity child is active. Only OnPointerDown is
            // called, with no pointer up, and StoryDetail then appears as its own root.
            StoryIcon read = Host.Find("Canvas/StoriesView/Contents/IconsScrollView/Viewport/Content").GetComponentsInChildren<StoryIcon>()
                .First(icon => icon.transform.Find("Quantity").gameObject.activeSelf);
            read.OnPointerDown(new PointerEventData());
            Assert.True(World.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetRoot("StoryDetail") != null));
            World.Run(0.5f);
            Transform detail = UnityEngine.SceneManagement.SceneManager.GetRoot("StoryDetail").transform;
            Assert.Equal("ランプの灯", detail.Find("Canvas/Header/Title").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("1", detail.Find("Canvas/NoText").GetComponent<UnityEngine.UI.Text>().text);
            // The detail shows the story title, its number and a rarity sprite, and loads a model.
            // Meanwhile GreatMan's Canvas is hidden.
            Assert.Equal("rarityR", detail.Find("Canvas/RartyIcon").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.NotNull(detail.Find("Live2dView/Live2dModel").GetComponent<GreatMan>().live2dModle);
            Assert.False(World.Active("Canvas"));

            // Back removes the StoryDetail root and shows GreatMan's Canvas again.
            Host.Click(detail.Find("Canvas/BackButton").gameObject);
            World.Run(0.2f);
            Assert.Null(UnityEngine.SceneManagement.SceneManager.GetRoot("StoryDetail"));
            Assert.True(World.Active("Canvas"));
            World.NoErrors();
        }
    }
}
