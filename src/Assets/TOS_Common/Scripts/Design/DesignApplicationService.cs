/*
 * Subclasses ApplicationService; its ShowScene override passes the scene and runAsync flag
 * straight to the base implementation.
 */
using UnityEngine;

public class DesignApplicationService : ApplicationService
{
    public DesignApplicationService(
        SharedInfoProfile profile,
        IAssetService assetService,
        INetworkService networkService) :
        base(profile, assetService, networkService)
    {}

    public override void ShowScene(Scene scene, bool runAsync = true)
    {
        base.ShowScene(scene, runAsync);
    }
}
