/*
 * Status codes held in the registry value: 1 means discovery is in progress, 2 means it is
 * complete.
 */
namespace BreadCrumbGenerator
{
    enum BreadCrumbDiscoveryStatus
    {
        DISCOVERYINPROGRESS = 1,
        DISCOVERYCOMPLETE
    }
}
