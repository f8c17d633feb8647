/*
 * Starts from the standard locator, then replaces only the application and user services with
 * design-mode versions that reuse the asset and network services the base constructor already
 * built.
 */
using UnityEngine;

public class DesignModeServiceLocator : StandardServiceLocator
{
    public DesignModeServiceLocator(SharedInfoProfile profile, PlatformConfig config) : base(profile, config)
    {
        applicationService_ = new DesignApplicationService(profile, assetService_, networkService_);
        userService_ = new DesignUserService(networkService_, profile, new BMG.ServiceLogger("User"), config);
    }
}
