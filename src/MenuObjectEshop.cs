/*
 * Opens the Steam overlay store page for StoreAppId when this menu entry activates.
 */
using UnityEngine;

public class MenuObjectEshop : MenuObject
{
    const uint StoreAppId = 0;

    bool SSA = false;

    protected override void Activate()
    {
        Steamworks.SteamFriends.ActivateGameOverlayToStore(new Steamworks.AppId_t(StoreAppId), Steamworks.EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
    }
}
