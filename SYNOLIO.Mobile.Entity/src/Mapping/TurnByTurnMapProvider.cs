/*
 * Turn-by-turn navigation provider; GoogleMaps and HEREMAPS are spelling aliases.
 */
namespace SYNOLIO.Mobile.Entity.Mapping
{
    public enum TurnByTurnMapProvider
    {
        Google,
        HERE,
        GoogleMaps = Google,
        HEREMAPS = HERE
    }
}
