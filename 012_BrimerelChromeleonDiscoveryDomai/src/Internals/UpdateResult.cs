/*
 * Lists the possible outcomes of an update: no change, or an item added, removed, changed or
 * upgraded.
 */
namespace Brimerel.Chromeleon.Discovery.DomainResources.Server.Internals;

internal enum UpdateResult
{
    NoChange,
    ItemAdded,
    ItemRemoved,
    ItemChanged,
    ItemUpgraded
};
