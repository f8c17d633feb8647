using RSG;
using DorsaTra.Profile;
using DorsaTra.AccountSystem;
using DorsaTra.Authentication;

public abstract class IPlatformService
{
}
