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
    public void TitleShowsUserAndVersionAndPlaysTitleMusicAndVoice()
    {
        using (new World())
        {
            SaveDataManager.save(new UserData { code = "U123" }, "user_data", () => { }, () => { });
            World.BootToTitle();
            World.Run(0.5f);

            Assert.Equal("ID: U123", World.Text("Canvas/UserID"));
            Assert.Equal("Ver: 1.0.2", World.Text("Canvas/AppVersion"));
            Assert.True(World.Active("Canvas/LoginBtns/GuestLoginBtn"));
            Assert.Contains("title", AudioSource.played);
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
            Assert.True(Host.RunUntil(() => World.Scene == "FinalImage", 5));
            Assert.Empty(UnityEngine.SceneManagement.SceneManager.GetRoot("FinalImage").GetComponents<MonoBehaviour>());
            World.NoErrors();
        }
    }
}
