/*
 * Checks the boot path from Splash to Title and what it leaves behind: master data, texts, saved
 * volumes, the resource list, asset bundles, portraits, the title screen and the web-view sign-in
 * page. Saves written before World.BootToTitle are what the splash reads. The order "save, then
 * boot" therefore matters in each test that saves.
 */
using System.Collections.Generic;
using System.Reflection;
using JsonDeserialization;
using SaveData;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void SplashLoadsLocalDataAppliesSavedVolumesAndEndsOnTitle()
    {
        using (new World())
        {
            // This is written before boot so the splash applies it. The three distinct values show
            // each volume reaches its own manager: SE, BGM and voice.
            SaveDataManager.save(new Settings { se_volume = 0.1f, bgm_volume = 0.2f, voice_volume = 0.3f }, "settings", () => { }, () => { });
            World.BootToTitle();

            Assert.Equal(3, MasterDataManager.greatManInfos.Count);
            Assert.Equal(GameDefine.getDefaultBundleHost(), GameManager.assetBundleHost);
            Assert.Equal("エラー", GameTextsAssetManager.getText("error_modal_header"));
            Assert.Equal(0.1f, SoundEffectManager.volume);
            Assert.Equal(0.2f, BgmManager.volume);
            Assert.Equal(0.3f, GreatManActionManager.volume);
            Assert.True(World.Logged("追加データダウンロード完了"));
            Assert.Null(Object.FindObjectOfType<ErrorModalManager>());
            World.NoErrors();
        }
    }

    [Fact]
    public void ResourceListAndBundlesLoadAndPicturesFallBackToTheirDefault()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            World.BootToTitle();
            // The resource list read at boot maps great man 1 to its bundle file path.
            Assert.Equal("greatman/live2d/ch0001_0001.bin", ResourcesManager.getGreatManResourceInfo(1).file);

            // The list handed on is the one just read, not the one kept from before.
            List<ResourceFileInfo> read = null;
            // resourceinfos is cleared first, so the callback's list can only be the freshly
            // fetched one. It is put back afterwards for later lookups.
            ResourcesManager.resourceinfos = null;
            ResourcesManager.create().getResourceManageFile(GameManager.assetBundleHost, list => read = list);
            Assert.True(World.RunUntil(() => read != null));
            ResourcesManager.resourceinfos = read;

            // A member's bundle comes from the server, also to a loader that takes no progress.
            GameManager.gameManager.loginType = GameDefine.LOGIN_TYPE.LANVETRO_PC;
            // The bundle host is pointed at the local server, which answers ui/ui.bin with an
            // empty JSON body.
            GameManager.assetBundleHost = server.ApiHost;
            server.Answer("ui/ui.bin", "{}");
            Object[] got = null;
            AssetBundleLoader.create().loadAssets("ui/ui.bin", objects => got = objects, null, null);
            Assert.True(World.RunUntil(() => got != null));

            // Without a bundle, the portraits still have their default.
            typeof(ProfileImageAssetManager).GetField("_default", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // _default was cleared by reflection above, and no bundle is given here. getSprite(1)
            // is still expected to return a sprite named default.
            ProfileImageAssetManager.setAssets(null);
            Assert.Equal("default", ProfileImageAssetManager.getSprite(1).name);
        }
    }

    [Fact]
    public void TitleShowsUserAndVersionAndPlaysTitleMusicAndVoice()
    {
        using (new World())
        {
            // The saved user code is what the title shows on its ID line.
            SaveDataManager.save(new UserData { code = "U123" }, "user_data", () => { }, () => { });
            World.BootToTitle();
            World.Run(0.5f);

            Assert.Equal("ID: U123", World.Text("Canvas/UserID"));
            Assert.Equal("Ver: 1.0.2", World.Text("Canvas/AppVersion"));
            Assert.True(World.Active("Canvas/LoginBtns/GuestLoginBtn"));
            Assert.Contains("title", AudioSource.played);
            // The voice clip is matched only by its voice_ prefix and _title suffix, so any great
            // man's title voice passes.
            Assert.Contains(AudioSource.played, name => name.StartsWith("voice_") && name.EndsWith("_title"));
            World.NoErrors();
        }
    }

    [Fact]
    public void LanvetroLoginAfterItsFixedDateLoadsFinalImage()
    {
        using (new World())
        {
            World.BootToTitle();
            World.Click("Canvas/LoginBtns/LanvetroLoginBtn");
            // The member login button leads to the FinalImage scene within Host.RunUntil's limit
            // of 5. That scene's root carries no MonoBehaviour.
            Assert.True(Host.RunUntil(() => World.Scene == "FinalImage", 5));
            Assert.Empty(UnityEngine.SceneManagement.SceneManager.GetRoot("FinalImage").GetComponents<MonoBehaviour>());
            World.NoErrors();
        }
    }

    [Fact]
    public void LanvetroSignInPageGetsItsScriptsOnceLoaded()
    {
        using (new World())
        {
            World.BootToTitle();
            NewWebView view = NewWebView.create();
            // The sign-in page is loaded with null callbacks. It must still receive the
            // window.Unity bridge script and the script that reports its load through Unity.call.
            view.loadUrl("https://lanvetro.jp/connect_authorize.pl?display=pc", null, null);
            WebViewObject page = view.GetComponent<WebViewObject>();
            Assert.Contains(page.scripts, script => script.Contains("window.Unity = {"));
            Assert.Contains(page.scripts, script => script.Contains("Unity.call('load : '"));
        }
    }
}
