using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Lanretor.Data;
using Lanretor.Util;

namespace Lanretor.PlayFab
{
    /// <summary>
    /// Keeps the save of saveDataSlot on the device and as player data on the server. Initialized
    /// comes once, after the first login attempt (online or not); Synced after a sync that took
    /// the cloud's save, the one that changes what the device shows. A cloud save changed elsewhere since this device's last sync that differs from the
    /// local one goes to the Delegate's ResolveConflict; an account without a cloud save asks
    /// ResolveTransfer before uploading.
    /// </summary>
    public class PlayFabSyncManager : SingletonBehaviour<PlayFabSyncManager>
    {
        const string SYNCED_STAMP_KEY = "PlayFabSyncedStamp";

        public int saveDataSlot;

        public IPlayFabSyncDelegate Delegate;

        public event Action<PlayFabSyncManager> Initialized;
        public event Action<PlayFabSyncManager> Synced;

        bool online;
        bool syncing;
        bool syncAgain;

        string SlotKey
        {
            get { return "SaveData" + saveDataSlot; }
        }

        void Start()
        {
            PlayFabManager.Instance.Login(manager =>
            {
                online = true;
                Initialized?.Invoke(this);
            }, (manager, error) =>
            {
                Debug.LogWarning("PlayFab login failed: " + error);
                Initialized?.Invoke(this);
            });
        }

        /// <summary>
        /// True while logged in and the last exchange with the server succeeded.
        /// </summary>
        public bool IsOnline()
        {
            return online && PlayFabClientAPI.IsClientLoggedIn();
        }

        /// <summary>
        /// Stamps and writes the local save, then syncs it (logging in first if needed). A call
        /// during a sync runs one more sync after it.
        /// </summary>
        public void SaveAndSync()
        {
            DataManager.Instance.GetSaveData(saveDataSlot).DataTimestamp = DateTime.Now;
            DataManager.Instance.Save(saveDataSlot);
            if (syncing)
            {
                syncAgain = true;
                return;
            }
            syncing = true;
            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                Pull();
            }
            else
            {
                PlayFabManager.Instance.Login(manager => Pull(), (manager, error) => Finish(false));
            }
        }

        void Pull()
        {
            PlayFabClientAPI.GetUserData(new GetUserDataRequest { Keys = new List<string> { SlotKey } }, result =>
            {
                PlayFabData local = DataManager.Instance.GetSaveData(saveDataSlot);
                UserDataRecord record;
                if (!result.Data.TryGetValue(SlotKey, out record))
                {
                    Delegate.ResolveTransfer(local, upload =>
                    {
                        if (upload)
                        {
                            Push(local);
                        }
                        else
                        {
                            Finish(true);
                        }
                    });
                    return;
                }
                PlayFabData cloud = DataManager.Instance.FromJson(record.Value);
                if (Stamp(cloud) == PlayerPrefs.GetString(SYNCED_STAMP_KEY, string.Empty) || record.Value == DataManager.Instance.ToJson(local))
                {
                    Push(local);
                    return;
                }
                Delegate.ResolveConflict(local, cloud, resolution =>
                {
                    if (resolution == PlayFabSyncResolution.OverwriteLocalAndKeepCloud)
                    {
                        DataManager.Instance.SetSaveData(saveDataSlot, cloud);
                        Remember(Stamp(cloud));
                        Synced?.Invoke(this);
                        Finish(true);
                    }
                    else
                    {
                        Push(DataManager.Instance.GetSaveData(saveDataSlot));
                    }
                });
            }, error => Finish(false));
        }

        void Push(PlayFabData local)
        {
            // The stamp sent, not the one a save made meanwhile gives the local data.
            string sent = Stamp(local);
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = new Dictionary<string, string> { { SlotKey, DataManager.Instance.ToJson(local) } } }, result =>
            {
                Remember(sent);
                Finish(true);
            }, error => Finish(false));
        }

        static string Stamp(PlayFabData data)
        {
            return data.DataTimestamp.ToString("o");
        }

        static void Remember(string stamp)
        {
            PlayerPrefs.SetString(SYNCED_STAMP_KEY, stamp);
            PlayerPrefs.Save();
        }

        void Finish(bool succeeded)
        {
            online = succeeded;
            syncing = false;
            if (syncAgain)
            {
                syncAgain = false;
                SaveAndSync();
            }
        }
    }
}
