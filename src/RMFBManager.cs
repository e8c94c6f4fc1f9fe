/*
 * Relays the Facebook login, login-failure and logout callbacks from FacebookManager to the game's
 * EventManager as FBLoggedIn, FBLoggedInError and FBLoggedOut events. Start subscribes and
 * OnDestroy unsubscribes, so these handlers fire only while this object is alive. On a successful
 * login it picks the success or error event from PlayFabManager's own Facebook login state, then
 * starts profile and friend-list requests. LoginFB and LogoutFB need Start to have run first,
 * because that is where the FacebookManager reference is cached.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using PlayFab.ClientModels;

using Lanretor.Util;
using Lanretor.Social;
using Lanretor.PlayFab;
using Lanretor.Events;

public class RMFBManager : SingletonBehaviour<RMFBManager> {

	FacebookManager _facebookManager;
	
	//--------------------------------------------------
	// UnityEvents
	//--------------------------------------------------

    void Start()
    {
        // The cached reference is reused by OnDestroy to detach the same handlers, and by LoginFB,
        // LogoutFB and PrintInvitableFriends.
        _facebookManager = FacebookManager.Instance;
        _facebookManager.FailedToLogInWithReadPermissions += LoggedInFailedOnFB;
        _facebookManager.LoggedInWithReadPermissions += LoggedInSuccessfullyOnFB;
		_facebookManager.LoggedOut += LoggedOutFB;
    }

    void OnDestroy()
    {
        // The field is still null if the object is destroyed before Start ran, so there would be
        // nothing to unsubscribe.
        if (_facebookManager != null)
        {
            _facebookManager.FailedToLogInWithReadPermissions -= LoggedInFailedOnFB;
            _facebookManager.LoggedInWithReadPermissions -= LoggedInSuccessfullyOnFB;
            _facebookManager.LoggedOut -= LoggedOutFB;
        }
    }

	//--------------------------------------------------
	// PublicMethods
	//--------------------------------------------------	

	public void LoggedOutFB(FacebookManager fbManager)
	{
		EventManager.Instance.TriggerEvent (new FBLoggedOut ());
	}

	public void LoggedInFailedOnFB(FacebookManager fbManager, IResult result)
	{
		EventManager.Instance.TriggerEvent (new FBLoggedInError ());
	}

	public void LoggedInSuccessfullyOnFB(FacebookManager fbManager, IResult result)
	{
		// A successful read-permission callback still raises the error event when PlayFabManager's
		// Facebook manager does not report a login. The fetches below run in both cases.
		if (PlayFabManager.Instance.facebookManager.IsLoggedIn) {
			EventManager.Instance.TriggerEvent (new FBLoggedIn ());
		} else {
			EventManager.Instance.TriggerEvent (new FBLoggedInError ());
		}
		FetchProfilePicture();
		PrintFriends();
		PrintInvitableFriends();
	}
	
	public void LoginFB()
	{
		// New-skin flags are cleared before both login and logout, so they start fresh whichever
		// account becomes active.
		PlayerDataManager.Instance.ResetNewSkinFlags ();
		_facebookManager.LogInWithReadPermissions();
	}
	public void LogoutFB()
	{
		PlayerDataManager.Instance.ResetNewSkinFlags ();
		_facebookManager.LogOut();
	}

	public void FetchProfilePicture() {
        PlayFabManager.Instance.FetchProfilePicture(PlayFabManager.Instance.PlayFabId, 100, 100,
            (PlayFabManager playfabManager, Texture2D texture) => {
            }, null);
        PlayFabManager.Instance.FetchProfileName(PlayFabManager.Instance.PlayFabId, (PlayFabManager p, string name) => {
            Debug.Log("the name fetched: " + name);
        }, null);
    }

	public void PrintFriends() {
        PlayFabManager.Instance.FetchFriendsList((PlayFabManager m_lambda, List<FriendInfo> friends) => {
            foreach (var friend in friends) {
            }
        }, null);
    }
    public void PrintInvitableFriends() {
        _facebookManager.FetchInvitableFriendsForCurrentUser((FacebookManager m_lambda, List<FacebookInvitableFriend> friends) => {
            foreach(var friend in friends) {
            }
        }, null);
    }
}
