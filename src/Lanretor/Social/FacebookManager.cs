/*
 * Wraps the Facebook SDK for login, logout, the invitable friends request and app event logging.
 * Login results are reported through events. The friends request uses callbacks that take the
 * manager as first argument.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;
using UnityEngine;
using Lanretor.Util;

namespace Lanretor.Social
{
    /// <summary>
    /// The Facebook session: login with read permissions, logout, invitable friends, and app events
    /// for analytics. The SDK is initialized on wake.
    /// </summary>
    public class FacebookManager : SingletonBehaviour<FacebookManager>
    {
        /// <summary>
        /// Read permissions requested at each login.
        /// </summary>
        static readonly string[] READ_PERMISSIONS = { "public_profile", "email", "user_friends" };

        public event Action<FacebookManager, IResult> LoggedInWithReadPermissions;
        public event Action<FacebookManager, IResult> FailedToLogInWithReadPermissions;
        public event Action<FacebookManager> LoggedOut;

        public bool IsLoggedIn
        {
            get { return FB.IsLoggedIn; }
        }

        protected override void SingleAwake()
        {
            if (!FB.IsInitialized)
            {
                // ActivateApp runs as the init callback, so the app activation is logged once the
                // SDK is ready. The call is skipped if the SDK is already initialized.
                FB.Init(FB.ActivateApp);
            }
        }

        public void LogInWithReadPermissions()
        {
            FB.LogInWithReadPermissions(READ_PERMISSIONS, result =>
            {
                // Counts as success only when the SDK reports logged in, there is no error and the
                // user did not cancel. Any other result raises the failure event with the raw
                // result.
                if (FB.IsLoggedIn && result.Error == null && !result.Cancelled)
                {
                    LoggedInWithReadPermissions?.Invoke(this, result);
                }
                else
                {
                    FailedToLogInWithReadPermissions?.Invoke(this, result);
                }
            });
        }

        public void LogOut()
        {
            FB.LogOut();
            // Raised right after the SDK logout call, without waiting for any response.
            LoggedOut?.Invoke(this);
        }

        public void FetchInvitableFriendsForCurrentUser(Action<FacebookManager, List<FacebookInvitableFriend>> resultCallback, Action<FacebookManager, string> errorCallback)
        {
            FB.API("me/invitable_friends?fields=id,name", HttpMethod.GET, result =>
            {
                if (result.Error == null)
                {
                    // The raw response is read as an object whose data field holds the friend
                    // list.
                    resultCallback(this, JsonConvert.DeserializeAnonymousType(result.RawResult, new { data = new List<FacebookInvitableFriend>() }).data);
                }
                else
                {
                    errorCallback?.Invoke(this, result.Error);
                }
            });
        }

        public void LogEvent(string eventName, float value, Dictionary<string, object> parameters)
        {
            FB.LogAppEvent(eventName, value, parameters);
        }

        public void LogEvent(string eventName, Dictionary<string, object> parameters)
        {
            // No value is passed with this overload.
            FB.LogAppEvent(eventName, null, parameters);
        }

        public void LogPurchase(float amount, string currency, Dictionary<string, object> parameters)
        {
            FB.LogPurchase(amount, currency, parameters);
        }
    }
}
