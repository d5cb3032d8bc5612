/*
 * Looks up a local tournament's location by its LocationID in the configuration's location
 * collection.
 */
using IXVIRO.Models.DB.Locations;
using IXVIRO.Models.DB.LocalTournaments;

namespace IXVIRO.Common
{
    public static class LocalTournamentUtil
    {
        public static Location Location(WCfg cfg, LocalTournament lt)
        {
            return cfg.Locations[lt.LocationID];
        }
    }
}
