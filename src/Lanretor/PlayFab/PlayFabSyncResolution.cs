/*
 * Choice after a save conflict: keep the cloud save or the local one.
 */
namespace Lanretor.PlayFab
{
    public enum PlayFabSyncResolution
    {
        OverwriteLocalAndKeepCloud,
        KeepLocalAndOverwriteCloud
    }
}
