using System;

namespace Lanretor.PlayFab
{
    public interface IPlayFabSyncDelegate
    {
        /// <summary>The cloud save changed elsewhere since this device last synced and differs from the local one.</summary>
        void ResolveConflict(PlayFabData localData, PlayFabData cloudData, Action<PlayFabSyncResolution> resolution);

        /// <summary>The account has no cloud save yet: answer true to upload the local one.</summary>
        void ResolveTransfer(PlayFabData localData, Action<bool> resolution);
    }
}
