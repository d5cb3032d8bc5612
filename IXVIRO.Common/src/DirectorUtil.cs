/*
 * Reads director names from the director service and fills in their display forms, chosen through
 * the WU settings helpers with a flag set for directors whose country is "SRB". It also issues new
 * short director IDs that do not clash with the IDs already stored.
 */
using MMUtil;
using IXVIRO.Common;
using IXVIRO.Models.DB.Directors;
using IXVIRO.Services.DB;
using IXVIRO.Services.DB.Directors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace IXVIRO.Common
{
    public static class DirectorUtil
    {
        /// <summary>
        /// ConfigName is always formatted from the settings; with useSettings false, DisplayName is
        /// simply the raw Name.
        /// </summary>
        public static DirectorNamesList Create(WCfg cfg, DateTime onDate, bool useSettings = true)
        {
            DirectorNamesList _lst = cfg.DSM.Get<IDirectorService>().GetNamesList(onDate);
            cfg.DSM.Release<IDirectorService>();

            foreach (var d in _lst.Items)
            {
                d.ConfigName = WU.GetStrBySettings(cfg.Settings, d.Name, d.OName, d.Country == "SRB");
                d.DisplayName = useSettings == false ? d.Name : WU.GetStrBySettings2(cfg, d.Name, d.OName, d.Country == "SRB");
            }

            return _lst;
        }

        public static DirectorNames Create(WCfg cfg, string id)
        {
            DirectorNames result = cfg.DSM.Get<IDirectorService>().GetNames(id);
            cfg.DSM.Release<IDirectorService>();

            // A null result from the service is returned as it is, with no names filled in.
            if (result != null)
            {
                result.ConfigName = WU.GetStrBySettings(cfg.Settings, result.Name, result.OName, result.Country == "SRB");
                result.DisplayName = WU.GetStrBySettings2(cfg, result.Name, result.OName, result.Country == "SRB");
            }

            return result;
        }

        public static string ConfigName(WCfg cfg, string id)
        {
            if (string.IsNullOrWhiteSpace(id)) return null;
            IXVIRO.Models.DB.Directors.Director d = cfg.DSM.Get<IDirectorService>().Get(id);
            cfg.DSM.Release<IDirectorService>();
            return WU.GetStrBySettings(cfg.Settings, d.Name, d.OName, d.Country == "SRB");
        }

        /// <summary>
        /// Each try takes the first four hex characters of a new GUID in upper case, such as
        /// "3F2A", and repeats until the value is absent from the list of IDs read once at the
        /// start.
        /// </summary>
        public static string NewDirectorID(WCfg cfg)
        {
            List<string> list = cfg.DSM.Get<IDirectorService>().GetIDs();
            cfg.DSM.Release<IDirectorService>();

            string res;
            do
            {
                res = Guid.NewGuid().ToString().Substring(0, 4).ToUpper();
            }
            while (list.Contains(res));

            return res;
        }
    }
}
