/*
 * Drives the calendar scene as a guest: drawing and stamping today's story, paging months by
 * buttons and by swipe, replaying a stamped story, the reward view, and the story viewer's pause
 * and screenshot. EnterAsGuest saves the guest data before entering, so the scene reads it on
 * load. Passing a story id marks today's draw as done, which skips the automatic draw and
 * playback. Cell finds a day by DateCell.date. Days lists every cell's text in layout order,
 * blanks included.
 */
using System;
using System.Linq;
using JsonDeserialization;
using SaveData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CalendarTests
{
    const string Dates = "Canvas/MainView/CalendarManager/Dates";

    /// <summary>Enters the calendar as a guest, with today's story already drawn when one is given.</summary>
    static void EnterAsGuest(int todaysStory = 0)
    {
        World.BootToTitle();
        Guest guest = new Guest { favoriteGreatManId = 2 };
        // With a story id given, the last draw is dated today. With the default 0,
        // last_obtained_lotterie is left as Guest creates it.
        if (todaysStory > 0) guest.last_obtained_lotterie = Today(todaysStory);
        World.Save(guest, "guest_user_data");
        World.Enter(GameDefine.LOGIN_TYPE.GUEST, "Calendar");
    }

    static Lotterie Today(int storyId)
    {
        DateTime now = DateTime.Now;
        // The date is built as year/month/day without zero padding. The first test compares this
        // same form with what the scene saves.
        return new Lotterie { id = 1, date = now.Year + "/" + now.Month + "/" + now.Day, story = MasterDataManager.storyMaster.Find(s => s.id == storyId) };
    }

    /// <summary>
    /// Playing is judged by a StoryViewer clone existing at the scene root.
    /// </summary>
    static bool Playing { get { return Host.Find("/StoryViewer(Clone)") != null; } }

    static Transform Cell(int day)
    {
        // First throws if no cell carries that day, so callers only ask for days of the month on
        // screen.
        return Host.Find(Dates).GetComponentsInChildren<Calendar.DateCell>().First(c => c.date == day).transform;
    }

    static string[] Days()
    {
        // Cells before the first weekday have empty text. That lets the index of day "1" be
        // compared with a DayOfWeek value.
        return Host.Find(Dates).GetComponentsInChildren<Calendar.DateCell>().Select(c => c.transform.Find("DateText").GetComponent<Text>().text).ToArray();
    }

    [Fact]
    public void GuestCalendarDrawsPlaysAndStampsTodaysStoryOnceADay()
    {
        using (new World())
        {
            EnterAsGuest();
            // With no story saved for today, the scene draws one and plays it in the engine.
            // TapUntil then taps through the story until the viewer closes.
            Assert.True(World.RunUntil(() => Host.Find("/PelnorixEngine") != null));
            Assert.True(World.TapUntil(() => !Playing));
            // A modal opens after the story. The checks below show it is the how-to-play tutorial
            // and that tutorial flag 1 is saved as read.
            Assert.True(World.RunUntil(() => Host.Find("Canvas/Modal(Clone)") != null));

            Guest saved = World.Load<Guest>("guest_user_data");
            Assert.Equal(Today(1).date, saved.last_obtained_lotterie.date);
            Stamp stamp = Cell(DateTime.Now.Day).GetComponentInChildren<Stamp>();
            // The stamp on today's cell holds the same story that was saved as today's draw.
            Assert.Equal(saved.last_obtained_lotterie.story.id, stamp.getStory().id);
            Assert.Equal("お気に入りの偉人\nナイチンゲール", World.Text("Canvas/MainView/FavoriteGreatManPanel/GreatManNameText"));
            Assert.Contains("stamp", AudioSource.played);
            // The last of main and bgm01 to play must be main, meaning the calendar music resumed
            // after the story.
            Assert.Equal("main", AudioSource.played.Last(n => n == "main" || n == "bgm01"));
            Assert.Equal("遊び方", World.Text("Canvas/Modal(Clone)/Header/Text"));
            Assert.Equal(1, World.Load<Guest>("guest_user_data").read_tutorial_flugs[1]);
            World.NoErrors();
        }
    }

    [Fact]
    public void MonthsPageWithinTheLimitsAndTheStampStandsOnItsDay()
    {
        using (new World())
        {
            EnterAsGuest(3);
            Assert.True(World.RunUntil(() => World.Active(Dates)));
            Assert.False(Playing);
            Assert.NotNull(Cell(DateTime.Now.Day).GetComponentInChildren<Stamp>());

            DateTime next = DateTime.Now.AddMonths(1);
            World.Click("Canvas/MainView/CalendarPager/RightButton");
            World.Run(0.1f);
            // Next month's day 1 must sit at the index of its weekday. No stamp shows on that
            // page, and the button back to the present month is enabled.
            Assert.Equal("1", Days()[(int)new DateTime(next.Year, next.Month, 1).DayOfWeek]);
            Assert.Empty(Host.Find(Dates).GetComponentsInChildren<Stamp>());
            Assert.True(Host.Find("Canvas/MainView/BackPresentMonthButton").GetComponent<Button>().interactable);

            World.Click("Canvas/MainView/BackPresentMonthButton");
            World.Run(0.1f);
            Assert.NotNull(Cell(DateTime.Now.Day).GetComponentInChildren<Stamp>());

            TouchEventManager swipe = Host.Find("Canvas/MainView/CalendarManager").GetComponent<TouchEventManager>();
            // The pointer handlers are called directly, with a drag delta of -100 on x. That pages
            // to the next month, as the right button does.
            swipe.OnPointerDown(new UnityEngine.EventSystems.PointerEventData());
            swipe.OnDrag(new UnityEngine.EventSystems.PointerEventData { delta = new Vector2(-100, 0) });
            swipe.OnPointerUp(new UnityEngine.EventSystems.PointerEventData());
            Assert.Equal("1", Days()[(int)new DateTime(next.Year, next.Month, 1).DayOfWeek]);
            World.Click("Canvas/MainView/BackPresentMonthButton");

            Button left = Host.Find("Canvas/MainView/CalendarPager/LeftButton").GetComponent<Button>();
            while (left.interactable) World.Click("Canvas/MainView/CalendarPager/LeftButton");
            // Pressing left until it stops being interactable reaches the earliest month allowed.
            // The checks identify that month by its last day, 30, and by where its day 1 falls.
            World.Run(0.1f);
            Assert.Equal("30", Days().Last(d => d != string.Empty));
            Assert.Equal("1", Days()[(int)new DateTime(2016, 11, 1).DayOfWeek]);
            World.NoErrors();
        }
    }

    [Fact]
    public void TappingAStampReplaysItsStoryWithoutStampingAgain()
    {
        using (new World())
        {
            EnterAsGuest(3);
            Assert.True(World.RunUntil(() => World.Active(Dates)));
            // Tapping the stamp replays story 3, as the log line confirms, without a new draw.
            Host.Click(Cell(DateTime.Now.Day).GetComponentInChildren<Stamp>().gameObject);
            Assert.True(World.RunUntil(() => Playing));
            Assert.True(World.Logged("ストーリーID : 3 を再生"));
            Assert.True(World.TapUntil(() => !Playing));
            // The extra 1.5 seconds give any second stamp time to appear before the stamps are
            // counted.
            World.Run(1.5f);
            Assert.Single(Host.Find(Dates).GetComponentsInChildren<Stamp>());
            World.NoErrors();
        }
    }

    [Fact]
    public void GuestRewardViewGoesBackToTheCalendarOrAsksAndGoesBackToTitle()
    {
        using (new World())
        {
            EnterAsGuest(3);
            Assert.True(World.RunUntil(() => World.Active(Dates)));
            World.Click("Canvas/MainView/ShowRewardViewButton");
            // The reward button shows the guest branch of the reward view, and its back button
            // returns to MainView.
            Assert.True(World.Active("Canvas/RewardView/GuestView"));
            World.Click("Canvas/RewardView/GuestView/BackToCalendarButton");
            Assert.True(World.Active("Canvas/MainView"));
            Assert.False(World.Active("Canvas/RewardView"));

            World.Click("Canvas/MainView/ShowRewardViewButton");
            World.Click("Canvas/RewardView/GuestView/BackToTitleButton");
            // The confirm modal needs 0.3 seconds to open before its header can be read. Its blue
            // button returns to Title with loginType NONE, while the master data stays loaded.
            World.Run(0.3f);
            Assert.Equal("タイトルへ戻る", World.Text("Canvas/Modal(Clone)/Header/Text"));
            World.Click("Canvas/Modal(Clone)/Footer/ButtonGrid/ButtonBlue(Clone)");
            Assert.True(World.RunUntil(() => World.Scene == "Title"));
            Assert.Equal(GameDefine.LOGIN_TYPE.NONE, GameManager.gameManager.loginType);
            Assert.NotNull(MasterDataManager.greatManInfos);
        }
    }

    [Fact]
    public void PauseResumesOrQuitsAndTheScreenshotIsSharedOnDevicesOnly()
    {
        using (new World())
        {
            EnterAsGuest(3);
            Assert.True(World.RunUntil(() => World.Active(Dates)));
            Host.Click(Cell(DateTime.Now.Day).GetComponentInChildren<Stamp>().gameObject);
            Assert.True(World.RunUntil(() => World.Active("/PelnorixEngine/Canvas")));
            const string Pause = "/StoryViewer(Clone)/Canvas/";

            // Off a device, the screenshot file is still written, but SocialConnector receives no
            // image path. The red button closes the modal and leaves the pause button showing.
            World.Click(Pause + "TakeScreenShotButton");
            Assert.True(World.RunUntil(() => Host.Find(Pause + "Modal(Clone)") != null));
            Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/twitterScreenShot.png"));
            Assert.Null(SocialConnector.lastImagePath);
            World.Click(Pause + "Modal(Clone)/Footer/ButtonGrid/ButtonRed(Clone)");
            World.Run(0.5f);
            Assert.True(World.Active(Pause + "PauseButton"));

            // With the platform set to Android, the same button hands the file and a sentence
            // naming the great man and the story to SocialConnector.
            StandInSettings.platform = RuntimePlatform.Android;
            World.Click(Pause + "TakeScreenShotButton");
            Assert.True(World.RunUntil(() => Host.Find(Pause + "Modal(Clone)") != null));
            Assert.EndsWith("twitterScreenShot.png", SocialConnector.lastImagePath);
            Assert.Equal("ナイチンゲールの思い出「ランプの灯」を読みました！", SocialConnector.lastText);

            AudioSource.played.Clear();
            // Blue quits the story: the viewer closes, main plays again and the calendar canvas is
            // active.
            World.Click(Pause + "Modal(Clone)/Footer/ButtonGrid/ButtonBlue(Clone)");
            Assert.True(World.RunUntil(() => !Playing));
            Assert.Contains("main", AudioSource.played);
            Assert.True(World.Active("Canvas"));
            World.NoErrors();
        }
    }
}
