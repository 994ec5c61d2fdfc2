/*
 * Runs the announcement scene: it shows an announcement web page inside the scene's canvas and
 * chooses between the normal main menu and a special on-login panel. The choice comes from
 * GameManager.gameManager.sceneArgs: an "onLogin" key selects the login panel, and a "loginDate"
 * value is kept for later. On the login path, the panel's button closes the web view, then saves
 * that date into the guest or user save data, and then loads the "Calendar" scene. Each step waits
 * for the previous one's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AnnounceSceneController : SceneController {

    /// <summary>
    /// Child "OnLogin" of the canvas. It is found in Awake, so the UI helpers below depend on Awake
    /// having run.
    /// </summary>
    private GameObject _onLoginUI;
    /// <summary>
    /// Stays null unless sceneArgs carried "loginDate". Whatever it holds is what
    /// saveDonotShowCheckDate writes.
    /// </summary>
    private string _loginDateStr;
    /// <summary>
    /// Created in initScene. The login button closes it before any save or scene change starts.
    /// </summary>
    private WebViewManager _webView;

    /// <summary>
    /// Both panels start hidden, so nothing flashes on screen before initScene picks which one to
    /// show.
    /// </summary>
    protected override void Awake() {

        base.Awake();

        // scene default ui 세팅
        _onLoginUI = canvas.transform.FindChild("OnLogin").gameObject;
        _onLoginUI.SetActive(false);
        mainMenu.gameObject.SetActive(false);
    }

    protected override void Start() {
        base.Start();

        // base.Init runs after base.Start and before initScene reads sceneArgs and builds the UI.
        base.Init();
        initScene();
    }

    private void initScene() {

        SceneHeader.setTitle(GameTextsAssetManager.getText("scene_header_announce"));
        // 로그인 후 넘어왔을 경우 처리 
        var sceneArgs = GameManager.gameManager.sceneArgs;

        // With no scene arguments at all, the scene behaves as a normal visit and shows the main
        // menu.
        if (sceneArgs == null) {
            setDefaultUI();
        } else {
            if (sceneArgs.ContainsKey("loginDate")) {
                _loginDateStr = sceneArgs["loginDate"];
            }

            if (sceneArgs.ContainsKey("onLogin")) {
                setOnLoginUI();
            } else {
                setDefaultUI();
            }
        }

        // 화면 호출 
        var url = GameTextsAssetManager.getUrl("announce");
        // The loading overlay is hidden before the web view opens.
        Loading.hide(null);
        _webView = WebViewManager.create();
        _webView.open(canvas, url,string.Empty);
    }

    private void setDefaultUI() {
        mainMenu.gameObject.SetActive(true);
        _onLoginUI.SetActive(false);
    }

    private void setOnLoginUI() {
        mainMenu.gameObject.SetActive(false);
        _onLoginUI.SetActive(true);

        // Takes the first Button found under the OnLogin panel.
        var btn = _onLoginUI.GetComponentInChildren<Button>();
        btn.onClick.AddListener(() => {
        
            // The chain is close, then save, then scene load. Each step starts only from the
            // previous one's callback, so the native web view is gone before the Calendar scene
            // loads.
            _webView.close(() => {
                saveDonotShowCheckDate(()=>{
                    loadScene("Calendar", null);
                });
            });
        });
    }


    #region ============================= SaveData =============================================
    /// <summary>
    /// 앞으로 보지 않기 체크 저장 날짜 저장 
    /// </summary>
    private void saveDonotShowCheckDate(UnityAction onDone) {
    
        // Guest players store data under "guest_user_data" and everyone else under "user_data".
        // Only the user branch checks whether the loaded object is null.
        if (GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST) {
        
            SaveData.SaveDataManager.load<SaveData.Guest>("guest_user_data",
                obj => {
                    var guestData = (SaveData.Guest)obj;
                    guestData.donotShowAnounceChekedDate = _loginDateStr;
                    // onDone is passed as both the success and failure callback, so a failed save
                    // still lets the scene move on.
                    SaveData.SaveDataManager.save(guestData, "guest_user_data", () => {
                        if (onDone != null) {
                            onDone();
                        }
                    }, () => {
                        if (onDone != null) {
                            onDone();
                        }
                    });
                },
                () => {
                    if (onDone != null) {
                        onDone();
                    }
                });

        } else {
        
            SaveData.SaveDataManager.load<SaveData.UserData>("user_data",
                obj => {

                    // With no saved user data, nothing is written, but onDone still runs so the
                    // login flow is never left waiting.
                    if (obj != null) {
                        var userData = (SaveData.UserData)obj;
                        userData.donotShowAnounceChekedDate = _loginDateStr;
                        SaveData.SaveDataManager.save(userData, "user_data", () => {
                            if (onDone != null) {
                                onDone();
                            }
                        }, () => {
                            if (onDone != null) {
                                onDone();
                            }
                        });
                    } else {
                        if (onDone != null) {
                            onDone();
                        }
                    }
                    
                },
                () => {
                    if (onDone != null) {
                        onDone();
                    }
                });
        }
    }

    #endregion
}
