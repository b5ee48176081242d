/*
 * Wraps a map of BusTypeConfig entries and splits it into main regions, whose ConfigName is one of
 * two fixed config names, and special regions, which are all the others. The constructor stores
 * the map and records the busTypeName of the first main region as MainInterface. GetRegions
 * returns the whole map when there is at most one main region. Otherwise it keeps every special
 * region plus only the MainInterface entry. The msinterface and maxclock getters need every config
 * to agree and throw otherwise. SetOverrideClock and RestOverrideClock write overrideClock on
 * every config.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZenlaVio
{
    public class Regions
    {
        /// <summary>
        /// Holds the caller's dictionary itself, not a copy, so later changes to it show up in
        /// every method here.
        /// </summary>
        private Dictionary<string, BusTypeConfig> region;
        /// <summary>
        /// Stays null when no config has a main config name.
        /// </summary>
        public string MainInterface;

        public Regions(Dictionary<string, BusTypeConfig> regions)
        {
            region = regions;

            Dictionary<string, BusTypeConfig> mainaregions = GetMainRegions();
            if (mainaregions.Count >= 1)
            {
                // The first main region in dictionary enumeration order wins.
                MainInterface = mainaregions.First().Value.busTypeName;
            }
        }

        public string msinterface
        {
            get
            {
                // First throws on an empty collection. After that, every config, including the
                // first, must share the same interface.
                string iface = regions.First().busTypeInterface;
                foreach (BusTypeConfig p in regions)
                {
                    if (iface != p.busTypeInterface)
                    {
                        throw new System.Exception("主区域未找到");
                    }

                }
                return iface;
            }
        }

        public byte maxclock
        {
            get
            {
                byte clock = 0;

                // Same check as msinterface: one differing maxclock across the configs throws.
                clock = regions.First().maxclock;
                foreach (BusTypeConfig p in regions)
                {
                    if (clock != p.maxclock)
                    {
                        throw new System.Exception("主区域未找到");
                    }

                }
                return clock;
            }

        }

        public Dictionary<string, BusTypeConfig> GetRegions()
        {
            // With zero or one main region, the full map is returned as is. With two main and
            // three special regions, the result has four entries.
            if (MainAreaCount <= 1)
            {
                return region;
            }
            Dictionary<string, BusTypeConfig> data = new Dictionary<string, BusTypeConfig>();
            Dictionary<string, BusTypeConfig> specialregion = GetSpecialRegions();
            foreach (KeyValuePair<string, BusTypeConfig> reg in specialregion)
            {
                data.Add(reg.Key, reg.Value);
            }

            //add main region
            data.Add(region[MainInterface].busTypeName, region[MainInterface]);
            return data;

        }

        public Dictionary<string, BusTypeConfig> GetMainRegions()
        {
            Dictionary<string, BusTypeConfig> reg = new Dictionary<string, BusTypeConfig>();
            foreach (KeyValuePair<string, BusTypeConfig> reg1 in region)
            {
                // A config counts as main when its ConfigName matches either fixed name;
                // GetSpecialRegions uses the exact complement.
                if (reg1.Value.ConfigName == "tlconfiguration.ini" || reg1.Value.ConfigName == "<MAIN_CONFIG_NAME_2>")
                {
                    reg.Add(reg1.Key, reg1.Value);
                }
            }
            return reg;

        }

        public Dictionary<string, BusTypeConfig> GetSpecialRegions()
        {
            Dictionary<string, BusTypeConfig> reg = new Dictionary<string, BusTypeConfig>();
            foreach (KeyValuePair<string, BusTypeConfig> reg1 in region)
            {
                if (reg1.Value.ConfigName != "tlconfiguration.ini" && reg1.Value.ConfigName != "<MAIN_CONFIG_NAME_2>")
                {
                    reg.Add(reg1.Key, reg1.Value);
                }
            }
            return reg;

        }

        public BusTypeConfig GetRegionByType(string type)
        {
            BusTypeConfig data = null;
            // An unknown type leaves data null, so callers must check for null.
            region.TryGetValue(type, out data);
            return data;
        }

        public Dictionary<string, BusTypeConfig> FindRegionByName(string name)
        {
            Dictionary<string, BusTypeConfig> data = new Dictionary<string, BusTypeConfig>();
            foreach (BusTypeConfig b in regions)
            {
                if (b.ConfigName == name)
                {
                    // Add throws if two matching configs share a busTypeName.
                    data.Add(b.busTypeName, b);
                }
            }
            return data;
        }

        public int MainAreaCount
        {
            get
            {
                // Rescans the whole map on every read.
                return GetMainRegions().Count;
            }
        }
        public ICollection<BusTypeConfig> regions
        {
            get
            {
                return region.Values;
            }
        }

        /// <summary>
        /// 用于在进行枚举的时候重置时钟
        /// </summary>
        /// <param name="clock"></param>
        public void SetOverrideClock(byte clock)
        {
            foreach (BusTypeConfig a in regions)
            {
                a.overrideClock = clock;
            }
        }

        /// <summary>
        /// 用于在进行枚举的时候重置时钟
        /// </summary>
        public void RestOverrideClock()
        {
            foreach (BusTypeConfig a in regions)
            {
                // Each config goes back to its own maxclock, not to one shared value.
                a.overrideClock = a.maxclock;
            }
        }

    }
}
