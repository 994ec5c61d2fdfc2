/*
 * Decides whether the announcement screen should open at login and reports the answer through one
 * bool callback. check() picks a path by login type. The normal path loads "user_data", then asks
 * the "badges" API for the server time and the information ids. The guest path loads
 * "guest_user_data" and uses the device clock instead. Both compare the saved "do not show" date
 * with today in checkIsShow, and each result goes through complateCheck, which destroys the
 * checker's GameObject, so one instance serves one check.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class InformationUpdateChecker : MonoBehaviour
{
	/// <summary>
	/// Set by check(); complateCheck passes it true to show the announcement and false otherwise.
	/// </summary>
	private UnityEngine.Events.UnityAction<bool> _onDone = null;

	private SaveData.UserData _userData = null;
  private SaveData.Guest _guestUserData = null;

	/// <summary>
	/// Filled from the server's datetime on the normal path and from DateTime.Now on the guest
	/// path, then parsed in checkIsShow.
	/// </summary>
	private string _nowDate = string.Empty;
  /// <summary>
  /// Information ids from the "badges" response; only read on the non-guest path.
  /// </summary>
  private List<int> _ids = null;
  private bool _isShow = false;

  /// <summary>
  /// The checker needs its own GameObject because its coroutines need a live MonoBehaviour;
  /// complateCheck destroys that object when the check ends.
  /// </summary>
  public static InformationUpdateChecker create()
	{
    GameObject obj = new GameObject("InformationUpdateChecker");
    InformationUpdateChecker ins = obj.AddComponent<InformationUpdateChecker>();
		return ins;
	}

	public void check(UnityEngine.Events.UnityAction<bool> onDone)
	{
		// init() must run before _onDone is assigned, because init clears _onDone.
		init();
		this._onDone = onDone;
    if(GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST)
    {
      StartCoroutine(startCheckForGuest());
      return;
    }
		StartCoroutine(startCheck());
	}

	private void init()
	{
		_onDone = null;
		_userData = null;

		_nowDate = string.Empty;
	}


	/// <summary>
	/// Each async step becomes a wait by polling a local flag once per frame. If a load fails,
	/// complateCheck destroys the object, and that also ends this coroutine while it is still
	/// waiting.
	/// </summary>
	IEnumerator startCheck()
	{
		
		bool isDoneLoadUserData = false;
		loadUserData(() => {
			isDoneLoadUserData = true;
		});
		while(!isDoneLoadUserData)
		{
			yield return null;
		}
		
		string latestShowDate = _userData.donotShowAnounceChekedDate;
		// No saved date means the user never chose to hide announcements, so the screen is shown
		// without asking the server.
		if(string.IsNullOrEmpty(latestShowDate))
		{
			complateCheck(true);
			yield break;
		}
		
		
		bool isDoneGetInfo = false;
		getLatestInfo(() => {
			isDoneGetInfo = true;
		});
		while(!isDoneGetInfo)
		{
			yield return null;
		}

		if(checkIsShow(latestShowDate))
		{
			complateCheck(true);
		}
		else
		{
			complateCheck(false);
		}
	}

  IEnumerator startCheckForGuest()
  {
    
    bool isDoneLoadUserData = false;
    loadGuestUserData(() => {
      isDoneLoadUserData = true;
    });
    while(!isDoneLoadUserData)
    {
      yield return null;
    }
    
    string latestShowDate = _guestUserData.donotShowAnounceChekedDate;
    if(string.IsNullOrEmpty(latestShowDate))
    {
      complateCheck(true);
      yield break;
    }

    // Guests compare against the device clock in DateTime.ToString() form rather than a server
    // time.
    _nowDate = DateTime.Now.ToString();

    if(checkIsShow(latestShowDate))
    {
      complateCheck(true);
    }
    else
    {
      complateCheck(false);
    }
  }

	/// <summary>
	/// A null result and the failure callback both end the check with false; onDoneLoad runs only
	/// after _userData has been set.
	/// </summary>
	private void loadUserData(UnityEngine.Events.UnityAction onDoneLoad)
	{
		SaveData.SaveDataManager.load<SaveData.UserData>("user_data", (object obj) => {
			if(obj != null)
			{
				_userData = (SaveData.UserData)obj;
				if(onDoneLoad != null) { onDoneLoad(); }
			}
			else
			{
				complateCheck(false);
			}
		}, () => {
			complateCheck(false);
		});
	}

	private void saveUserData(UnityEngine.Events.UnityAction onDoneSave)
	{
		SaveData.SaveDataManager.save(_userData, "user_data", () => {
			if(onDoneSave != null) { onDoneSave(); }
		}, () => {
			complateCheck(false);
		});
	}

  private void loadGuestUserData(UnityEngine.Events.UnityAction onDoneLoad)
  {
    SaveData.SaveDataManager.load<SaveData.Guest>("guest_user_data", (object obj) => {
      if(obj != null)
      {
        _guestUserData = (SaveData.Guest)obj;
        if(onDoneLoad != null) { onDoneLoad(); }
      }
      else
      {
        complateCheck(false);
      }
    }, () => {
      complateCheck(false);
    });
  }



  /// <summary>
  /// Posts only the api_code. On success it stores the server datetime and the information id list
  /// before signalling; on error it ends the check with false.
  /// </summary>
  private void getLatestInfo(UnityEngine.Events.UnityAction onDoneGet)
  {
    var param = new Dictionary<object, object>() {
      {"api_code",   GameManager.gameManager.apiCode},
    };
    ApiAccessor.request("badges", param, (JsonDeserialization.Results results) => {
      _nowDate = results.core.server_datetime;	
      _ids = results.success.badge_info.information;	
      if(onDoneGet != null) { onDoneGet(); }
    }, (JsonDeserialization.Results results) => {
      complateCheck(false);
    }, ApiAccessor.TYPE.POST, true);
  }


  /// <summary>
  /// Only the calendar day of each value counts, so two times on the same day compare equal, and a
  /// different day shows the announcement.
  /// </summary>
  private bool checkIsShow(string date)
  {
    DateTime dateA = DateTime.Parse(date).Date;
    DateTime dateB = DateTime.Parse(_nowDate).Date;
    if(dateA != dateB)
    {
      return true;
    }

		if(GameManager.gameManager.loginType != GameDefine.LOGIN_TYPE.GUEST)
		{
      foreach(int id in _ids)
      {
        // Example: _ids {3, 5} with saved information {3} finds 5 missing and returns true; with
        // {3, 5} saved it falls through to false. Guests skip this loop and get false on the same
        // day.
        if( _userData.information.FindIndex(i => i == id ) < 0 )
        {
          return true;
        }
      }
		}

    return false;
  }

	/// <summary>
	/// The callback runs before Destroy, so the caller still gets the result even though the object
	/// is removed right after.
	/// </summary>
	private void complateCheck(bool isShow)
	{
		if(_onDone != null) { _onDone(isShow); }
		Destroy(gameObject);
	}

}
