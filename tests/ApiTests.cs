/*
 * Drives ApiAccessor.request against a local Server or a failing HttpListener, then checks how
 * each response status maps to a success, to session fields and to the dialog
 * ErrorModalManager.show opens. Each test builds a World and boots to the title scene first.
 * Requests and dialogs finish over later frames, not within the call, so every check is preceded
 * by World.Run or World.RunUntil. Request is the shared helper: it posts with a fixed api_code and
 * waits for either callback.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading;
using JsonDeserialization;
using UnityEngine;
using Xunit;

/// <summary>ApiAccessor's status branches and the error dialogs they lead to.</summary>
public class ApiTests
{
    static Results Request(string url)
    {
        // Both the success and the failure callback write this one local, so the helper returns
        // whichever arrives; callers tell the two apart by success or core.status.
        Results got = null;
        ApiAccessor.request(url, new Dictionary<object, object> { { "api_code", "API0001" } }, r => got = r, r => got = r, ApiAccessor.TYPE.POST);
        // If RunUntil returns false, this assertion fails the test, so a null result never reaches
        // the caller.
        Assert.True(World.RunUntil(() => got != null));
        return got;
    }

    [Fact]
    public void OnlyStatus200001IsASuccessAndItUpdatesTheSession()
    {
        using (World world = new World())
        using (Server server = new Server(world))
        {
            World.BootToTitle();
            // This is set before the request so that the posted form can be checked to carry it as
            // latest_master_unixtime.
            GameManager.gameManager.latestMasterUnixtime = "1765670400";
            Results ok = Request("versions/valid");
            Assert.Equal("ok", ok.success.result);
            Assert.Equal("PCKEY1", GameManager.gameManager.pcPublicSearchKey);
            Assert.Equal(GameDefine.getDefaultBundleHost(), GameManager.assetBundleHost);
            Dictionary<string, string> form = server.Form("versions/valid");
            // The form is read back from the server. Besides api_code, the request must carry os,
            // current_version and the unixtime set above, compared here in that order.
            Assert.Equal(new[] { "API0001", "1", "1.0.2", "1765670400" }, new[] { form["api_code"], form["os"], form["current_version"], form["latest_master_unixtime"] });

            // The canned answer is rewritten to status 200003 with a different key. The key
            // staying PCKEY1 shows that only 200001 updates the session.
            server.Edit("versions/valid", json => json.Replace("200001", "200003").Replace("{BUNDLES}", "x").Replace("PCKEY1", "PCKEY2"));
            Assert.Equal(200003, Request("versions/valid").core.status);
            Assert.Equal("PCKEY1", GameManager.gameManager.pcPublicSearchKey);
        }
    }

    [Fact]
    public void ServerErrorAndNoNetworkBecomeStatus900000()
    {
        using (new World())
        {
            World.BootToTitle();
            int port = GameServer.FreePort();
            HttpListener failing = new HttpListener();
            failing.Prefixes.Add("http://127.0.0.1:" + port + "/");
            failing.Start();
            // The listener answers exactly one request with HTTP 500 on a background thread. The
            // POST below therefore gets a server error and does not wait on a missing reply.
            new Thread(() => { HttpListenerContext c = failing.GetContext(); c.Response.StatusCode = 500; c.Response.Close(); }) { IsBackground = true }.Start();
            DebugManager.debugApiHost = "http://127.0.0.1:" + port + "/sp/v1/";
            Assert.Equal(900000, Request("versions/valid").core.status);
            World.Run(0.1f);
            // After the failure no InertFilter remains, so input is not left blocked.
            Assert.Null(Object.FindObjectOfType<InertFilter>());
            failing.Close();

            // A GET that finds no server reports the same error instead of waiting for ever.
            Results refused = null;
            ApiAccessor.request("badges", null, r => refused = r, r => refused = r);
            Assert.True(World.RunUntil(() => refused != null));
            Assert.Equal(900000, refused.core.status);

            // With reachability set to NotReachable, the request still ends as status 900000, and
            // its first message is the retry text.
            StandInSettings.reachability = NetworkReachability.NotReachable;
            Results unreachable = Request("versions/valid");
            Assert.Equal(900000, unreachable.core.status);
            Assert.Equal("通信に失敗しました。リトライしてください。", unreachable.errors.messages[0]);
        }
    }

    /// <summary>
    /// This is the shared error body: one message, plus a store_url that the 400002 dialog opens.
    /// </summary>
    static Error Messages() { return new Error { messages = new List<string> { "サーバーからのメッセージ" }, store_url = "http://store.example/app" }; }
    const string Modal = "/ErrorModalCanvas(Clone)/Modal(Clone)/";

    [Fact]
    public void EachApiStatusOpensItsDialog()
    {
        using (new World())
        {
            World.BootToTitle();

            // Status 400001 shows the server's message, and its green button closes the dialog on
            // the Title scene.
            ErrorModalManager.show(Messages(), 400001, null, ErrorModalManager.ErrorType.API);
            World.Run(0.5f);
            Assert.Equal("サーバーからのメッセージ", World.Text(Modal + "Content/ContentBody/ModalText(Clone)"));
            World.Click(Modal + "Footer/ButtonGrid/ButtonGreen(Clone)");
            Assert.True(World.RunUntil(() => Object.FindObjectOfType<ErrorModalManager>() == null));
            Assert.Equal("Title", World.Scene);

            bool retried = false;
            ErrorModalManager.show(Messages(), 900000, () => retried = true, ErrorModalManager.ErrorType.API);
            World.Run(0.5f);
            // For 900000 the second body text is the status code itself. Blue [0] runs the retry
            // callback and closes the dialog.
            Assert.Equal("900000", World.Text(Modal + "Content/ContentBody/ModalText(Clone)[1]"));
            World.Click(Modal + "Footer/ButtonGrid/ButtonBlue(Clone)[0]");
            Assert.True(World.RunUntil(() => retried && Object.FindObjectOfType<ErrorModalManager>() == null));

            retried = false;
            // Status 503002 offers the same retry button as 900000.
            ErrorModalManager.show(Messages(), 503002, () => retried = true, ErrorModalManager.ErrorType.API);
            World.Run(0.5f);
            World.Click(Modal + "Footer/ButtonGrid/ButtonBlue(Clone)[0]");
            Assert.True(World.RunUntil(() => retried && Object.FindObjectOfType<ErrorModalManager>() == null));

            // A status the manager does not know opens no dialog at all.
            ErrorModalManager.show(Messages(), 123456, null, ErrorModalManager.ErrorType.API);
            World.Run(0.1f);
            Assert.Null(Object.FindObjectOfType<ErrorModalManager>());

            ErrorModalManager.show(Messages(), 400002, null, ErrorModalManager.ErrorType.API);
            World.Run(0.5f);
            World.Click(Modal + "Footer/ButtonGrid/ButtonBlue(Clone)");
            // The blue button of 400002 opens store_url, which is seen as the logged OpenURL line.
            Assert.True(World.Logged("[OpenURL] http://store.example/app"));
            // That dialog is still open after the link, so it is destroyed by hand and a frame is
            // run before the next case.
            Object.Destroy(Object.FindObjectOfType<ErrorModalManager>().gameObject);
            World.Run(0.1f);

            ErrorModalManager.show(Messages(), 503001, null, ErrorModalManager.ErrorType.API);
            World.Run(0.5f);
            Assert.Equal("メンテナンス中", World.Text(Modal + "Header/Text"));
            // The member login type is set here so the test can see the maintenance button reset
            // it to NONE.
            GameManager.gameManager.loginType = GameDefine.LOGIN_TYPE.LANVETRO_PC;
            World.Click(Modal + "Footer/ButtonGrid/ButtonBlue(Clone)");
            Assert.True(World.RunUntil(() => World.Scene == "Title" && GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.NONE));
        }
    }
}
