/*
 * Builds and shows error dialogs on a canvas loaded from a prefab. The static show method
 * instantiates that prefab, attaches a new ErrorModalManager to it and dispatches on ErrorType;
 * API errors go through showApiError, which maps the status code to one of the open* methods. Each
 * open* method dims the canvas with InertFilter, builds a Modal with a header, message lines and
 * buttons, then opens it. A button either closes the modal and destroys this manager's object,
 * opens a URL, or sends the player back to the title.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class ErrorModalManager : ModalManager
{

    /// <summary>
    /// Selects the dispatch in show: API routes by status code through showApiError, and the other
    /// three pick a fixed layout: OK, retry plus back-to-title, or retry alone.
    /// </summary>
    public enum ErrorType
    {
        API,
        UNEXPECTED,
        UNEXPECTED_WITH_RETRY,
        UNEXPECTED_ONLY_RETRY,
    }

    /// <summary>
    /// Read when the OK button of openUnexpectedErrorModal is pressed, not when the modal is built,
    /// so it can be assigned after opening; when it is null that button returns to the title
    /// instead.
    /// </summary>
    public UnityAction onRetry;

    public static void show(JsonDeserialization.Error errors, int code, UnityAction retryAction = null, ErrorType type = ErrorType.API)
    {
        // The prefab must carry a Canvas, which is fetched below and handed to every open* method
        // as the parent of the modal.
        ErrorModalManager errorModal = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/ErrorModalCanvas"))).AddComponent<ErrorModalManager>();
        errorModal.transform.SetAsLastSibling();
        // errors is dereferenced for every type, the unexpected ones included, so callers must
        // pass a non-null Error.
        List<string> messages = errors.messages;
        
        Canvas canvas = errorModal.gameObject.GetComponent<Canvas>();
        switch (type)
        {
            case ErrorType.API:
                errorModal.showApiError(canvas,errors, code, retryAction);
                break;
            case ErrorType.UNEXPECTED:
                errorModal.openUnexpectedErrorModal(canvas,messages, code);
                break;
            case ErrorType.UNEXPECTED_WITH_RETRY:
                errorModal.openUnexpectedErrorModalWithRetry(canvas,messages, code, retryAction);
                break;
            case ErrorType.UNEXPECTED_ONLY_RETRY:
                errorModal.openUnexpectedErrorModalOnlyRetry(canvas,messages, code, retryAction);
                break;
        }
    }

    /// <summary>
    /// Picks a layout from code with an if/else chain, so the first matching constant wins.
    /// Messages come from the server, except for an outdated master and for code 500, which show
    /// localized text instead. For example, code 500 gives one generic line, the number 500 and an
    /// OK button.
    /// </summary>
    public void showApiError(Canvas canvas, JsonDeserialization.Error errors, int code, UnityAction retryAction)
    {
        Debug.Log("Error code: " + code);
        List<string> messages = errors.messages;
        if (code == GameDefine.API_STATUS_CODE_MASTER_OLD) //マスタが古い
        {
            messages = new List<string>();
            messages.Add(GameTextsAssetManager.getText("error_modal_message_master_old"));
            openUnexpectedErrorModal(canvas, messages, code);
        }
        else if (code == GameDefine.ERROR_INTERNET_NOT_REACHABLE)
        {
            // With no retryAction, the unreachable-network error falls back to the OK layout,
            // whose button leads to the title unless onRetry is set.
            if (retryAction != null)
                openUnexpectedErrorModalWithRetry(canvas, messages, code, retryAction);
            else
                openUnexpectedErrorModal(canvas, messages, code);
        }
        else if (code == 500)
        {
            openUnexpectedErrorModal(canvas, new List<string> { GameTextsAssetManager.getText("error_modal_message_unexpected") }, 500);
        }
        else if (code == GameDefine.API_STATUS_CODE_ERROR_APP_VERSION) //アプリが古い
        {
            openAppVersionErrorModal(canvas, messages, code, errors.store_url);
        }
        else if (code == GameDefine.API_STATUS_CODE_MAINTENANCE_MOBILE) //メンテナンス
        {
            openMaintenanceModal(canvas, messages, code);
        }
        else if (code == GameDefine.API_STATUS_CODE_ERROR_VALIDATION)
        {
            openDefaultErrorModal(canvas, messages, code);
        }
        else if (code == GameDefine.API_STATUS_CODE_ERROR_OS_TYPE)
        {
            openUnexpectedErrorModal(canvas, messages, code);
        }
        else if (code == GameDefine.API_STATUS_CODE_ERROR_LOGIN)
        {
            openUnexpectedErrorModal(canvas, messages, code);
        }
        else if (code == GameDefine.API_STATUS_CODE_ERROR_EXCHANGE)
        {
            openUnexpectedErrorModal(canvas, messages, code);
        }
        else if (code == GameDefine.API_STATUS_CODE_ERROR_NOT_EXIST)
        {
            openDefaultErrorModal(canvas, messages, code);
        }
        else if (code == GameDefine.API_STATUS_CODE_MAINTENANCE_PC)
        {
            openUnexpectedErrorModalWithRetry(canvas, messages, code, retryAction);
        }
        else if (code == GameDefine.ERROR_CODE_NO_MASTER)
        {
            openUnexpectedErrorModal(canvas, messages, code);
        }
        else if (code == GameDefine.ERROR_CODE_SAVE_DATA)
        {
            openUnexpectedErrorModal(canvas, messages, code);
        }
        else
        {
            // An unmatched code removes the prefab instance without showing anything, so unknown
            // codes produce no dialog.
            Destroy(gameObject);
        }
    }

	/// <summary>
	/// Makes a bare object named after the class, without the error canvas prefab that show
	/// instantiates.
	/// </summary>
	public static ErrorModalManager create()
	{
		GameObject go = new GameObject("ErrorModalManager");
		ErrorModalManager component = go.AddComponent<ErrorModalManager>();
		return component;
	}
	/// <summary>
	/// Stores the canvas and end callback in the fields inherited from ModalManager; the error
	/// layouts here take their canvas as an argument instead and never read targetCanvas.
	/// </summary>
	public void init (Canvas targetCanvas, UnityAction<Dictionary<string,string>> onEnd)
	{
		this.targetCanvas = targetCanvas;
		this.onEnd = onEnd;
	}
	public void openUnexpectedErrorModal (Canvas canvas, List<string> messages, int errorCode)
	{
        // Blocks input on the canvas behind the modal; only openDefaultErrorModal hides this
        // filter again.
        InertFilter.show(canvas,false);
        modal = Modal.create(canvas);
        modal.setHeaderText(GameTextsAssetManager.getText("error_modal_header"));
        
        foreach(string str in messages)
        {
            modal.addTextContent(str, GameDefine.Color.Main, TextAnchor.MiddleLeft);
        }
        // The code is printed right-aligned under the messages only when it is positive, so 0 or a
        // negative value is left off.
        if (errorCode > 0)
            modal.addTextContent(errorCode.ToString(), GameDefine.Color.Main, TextAnchor.MiddleRight);

        modal.addButton(GameTextsAssetManager.getText("error_modal_btn_ok"), () =>
        {
            // With onRetry set, the button closes the modal at once (duration 0), and the queued
            // callback runs onRetry before destroying this object, so the destroy waits until the
            // close has completed.
            if (onRetry != null) {
                modal.onCompleteClose.Add(() => {
                    onRetry();
                    Destroy(this.gameObject);
                });
                modal.close(0f);
            }
            else
            {
                // The modal is not closed here; BackToTitle handles leaving.
                BackToTitle backToTitle = BackToTitle.create();
                backToTitle.back();
            }
        }, Modal.ButtonColor.GREEN);

        modal.open();
	}
    /// <summary>
    /// The onRetry parameter shadows the field of the same name, so this layout retries with the
    /// argument, not with the field.
    /// </summary>
    public void openUnexpectedErrorModalWithRetry(Canvas canvas, List<string> messages, int errorCode, UnityAction onRetry)
	{
        InertFilter.show(canvas,false);
        modal = Modal.create(canvas);
        modal.setHeaderText(GameTextsAssetManager.getText("error_modal_header"));

        foreach (string str in messages)
        {
            modal.addTextContent(str, GameDefine.Color.Main, TextAnchor.MiddleLeft);
        }
        if (errorCode > 0)
            modal.addTextContent(errorCode.ToString(), GameDefine.Color.Main, TextAnchor.MiddleRight); 

        modal.addButton(GameTextsAssetManager.getText("error_modal_btn_retry"), () =>
        {
            // After the close completes, the retry runs first, and then both the modal's object
            // and this manager's object are destroyed.
            modal.onCompleteClose.Add(() => {
                if(onRetry != null)
                    onRetry();
                Destroy(modal.gameObject);
                Destroy(gameObject);
            });
            modal.close(0f);
        },Modal.ButtonColor.BLUE);
        // Unlike retry, going back to the title leaves the modal open and destroys nothing here.
        modal.addButton(GameTextsAssetManager.getText("error_modal_btn_backtotitle"), () =>
        {
            BackToTitle backToTitle = BackToTitle.create();
            backToTitle.back();
        }, Modal.ButtonColor.BLUE);

        modal.open();
    }

    public void openUnexpectedErrorModalOnlyRetry(Canvas canvas, List<string> messages, int errorCode, UnityAction retryAction)
    {
        InertFilter.show(canvas, false);
        modal = Modal.create(canvas);
        modal.setHeaderText(GameTextsAssetManager.getText("error_modal_header"));

        foreach (string str in messages)
        {
            modal.addTextContent(str, GameDefine.Color.Main, TextAnchor.MiddleLeft);
        }
        if (errorCode > 0)
            modal.addTextContent(errorCode.ToString(), GameDefine.Color.Main, TextAnchor.MiddleRight);

        modal.addButton(GameTextsAssetManager.getText("error_modal_btn_retry"), () =>
        {
            // This manager's object is destroyed only inside the retryAction branch, after the
            // action has run.
            modal.onCompleteClose.Add(() => {
                if (retryAction != null) {
                    retryAction();
                    Destroy(gameObject);
                }
            });
            modal.close(0f);
        }, Modal.ButtonColor.BLUE);

        modal.open();
    }

    /// <summary>
    /// Used for validation and not-found codes: the code is logged rather than displayed, and OK
    /// returns to the screen underneath.
    /// </summary>
    public void openDefaultErrorModal (Canvas canvas, List<string> messages, int errorCode)
	{
        InertFilter.show(canvas,false);
        modal = Modal.create(canvas);
        modal.setHeaderText(GameTextsAssetManager.getText("error_modal_header"));
        
        foreach(string str in messages)
        {
            modal.addTextContent(str,GameDefine.Color.Main, TextAnchor.MiddleLeft);
        }
		Debug.LogWarning(errorCode);
        modal.addButton(GameTextsAssetManager.getText("error_modal_btn_ok"), () =>
        {
            // Hiding InertFilter here re-enables the screen underneath before this object is
            // destroyed.
            modal.onCompleteClose.Add(() =>
            {
                InertFilter.hide();
                Destroy(this.gameObject);
            });
            modal.close(0f);
        },Modal.ButtonColor.GREEN);

        modal.open();
	}

    /// <summary>
    /// Has a single update button that opens storeUrl and never closes the modal, so the dialog
    /// stays up after the player returns; errorCode is not shown.
    /// </summary>
    public void openAppVersionErrorModal(Canvas canvas, List<string> messages, int errorCode, string storeUrl)
    {
        InertFilter.show(canvas, false);
        modal = Modal.create(canvas);
        modal.setHeaderText(GameTextsAssetManager.getText("error_modal_header"));

        foreach (string str in messages)
        {
            modal.addTextContent(str, GameDefine.Color.Main, TextAnchor.MiddleLeft);
        }

        modal.addButton(GameTextsAssetManager.getText("error_modal_btn_update"), () =>
        {
            Application.OpenURL(storeUrl);
        }, Modal.ButtonColor.BLUE);

        modal.open();
    }

    public void openMaintenanceModal(Canvas canvas, List<string> messages, int errorCode)
    {
        InertFilter.show(canvas, false);
        modal = Modal.create(canvas);
        // Maintenance uses its own header text, and the reload button goes back to the title
        // without closing the modal.
        modal.setHeaderText(GameTextsAssetManager.getText("error_modal_maintenance_header"));
        
        foreach (string str in messages)
        {
            modal.addTextContent(str, GameDefine.Color.Main, TextAnchor.MiddleLeft);
        }
        modal.addButton(GameTextsAssetManager.getText("error_modal_btn_reload"), () =>
        {
            BackToTitle backToTitle = BackToTitle.create();
            backToTitle.back();
        }, Modal.ButtonColor.BLUE);

        modal.open();
    }
    public override void end ()
	{
		base.end ();
	}
}
