// Stand-in for the PlayFab SDK's error type (PlayFab.PlayFabError, PlayFabErrorCode) and its JSON
// helper (PlayFab.Json.PlayFabSimpleJson), here on Newtonsoft.Json.
using System;
using Newtonsoft.Json;

namespace PlayFab
{
    /// <summary>
    /// Error codes, the error object and JSON helpers; the helpers forward to Newtonsoft.Json.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Unknown,
        ServiceUnavailable,
        NotAuthenticated,
        AccountNotFound,
        InvalidFacebookToken,
        LinkedAccountAlreadyClaimed,
        InvalidReceipt,
        ReceiptAlreadyUsed,
        ReceiptCancelled,
        InvalidBundleID,
        InvalidCurrencyCode,
        ReceiptContainsMultipleInAppItems,
        ReceiptDoesNotContainInAppItems
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public PlayFabError(PlayFabErrorCode error, string message)
        {
            Error = error;
            ErrorMessage = message;
        }

        public string GenerateErrorReport()
        {
            return Error + ": " + ErrorMessage;
        }
    }
}

namespace PlayFab.Json
{
    public static class PlayFabSimpleJson
    {
        /// <summary>
        /// The strategy argument is ignored here, while the SDK's serializer uses it.
        /// </summary>
        public static string SerializeObject(object json, object jsonSerializerStrategy = null)
        {
            return JsonConvert.SerializeObject(json);
        }

        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static object DeserializeObject(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type);
        }
    }
}
