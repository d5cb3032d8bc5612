/*
 * Finds a location by name and country or creates it, and keeps its original name up to date.
 * FromDB returns the stored record when one exists and posts a new one otherwise; AddIfNotExists
 * builds on it to update the original name.
 */
using IXVIRO.Models.DB.Locations;
using IXVIRO.Services.DB;
using IXVIRO.Services.DB.Locations;
using System;

namespace IXVIRO.Common
{
    public static class LocationUtil
    {
        public static Location FromDB(WCfg cfg, string name, string country)
        {
            ILocationService ls = cfg.DSM.Get<ILocationService>();

            Location l;
            if (ls.Exists(name, country))
            {
                // Names match regardless of case because both sides are upper-cased, with single
                // quotes doubled for the SQL literal; the country must match exactly.
                int id = cfg.DB.ExecIntQuery($"SELECT id FROM Location WHERE UPPER(name)='{name.Replace("'", "''").ToUpper()}' AND country_id='{country?.Replace("'", "''")}'");
                l = ls.Get(id);
            }
            else
            {
                // The new location is posted through the service, and this same object is
                // returned.
                l = new Location() { Name = name, CountryID = country };
                ls.Post(l);
            }

            cfg.DSM.Release<ILocationService>();
            return l;
        }

        public static Location AddIfNotExists(WCfg cfg, string name, string originalName, string country)
        {
            Location l = FromDB(cfg, name, country);
            if (!string.IsNullOrWhiteSpace(originalName))
            {
                // The original name is stored and written back only when one is given and it
                // differs from the stored value, ignoring case.
                if (l.OriginalName == null || l.OriginalName.ToUpper() != originalName.ToUpper())
                {
                    l.OriginalName = originalName;
                    cfg.DSM.Get<ILocationService>().Put(l);
                    cfg.DSM.Release<ILocationService>();
                }
            }

            return l;
        }
    }
}
