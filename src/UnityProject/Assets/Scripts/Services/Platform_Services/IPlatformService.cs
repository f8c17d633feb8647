/*
 * Empty abstract base that only serves as the platform service's type.
 */
using RSG;

public abstract class IPlatformService
{
}
