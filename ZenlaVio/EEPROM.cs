/*
 * Describes one memory part by id, name, manufacturer and parent, and forwards every region query
 * and clock change to a Regions object. SetRegions must run before any other region member,
 * because each of them dereferences that object. Region lists are built as new lists from the
 * Regions dictionaries, so adding to or removing from them leaves the part unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZenlaVio
{
    public class EEPROM
    {
        public string id;
        public string name;
        public string manufacturer;
        public string parent;

        Regions region;
        public void SetRegions(Regions regions)
        {
            region = regions;
        }

        public void SetDefMain(string mainType)
        {
            region.MainInterface = mainType;
        }

        public string MainInterface => region.MainInterface;

        public List<BusTypeConfig> GetRegions()
        {
            return region.GetRegions().Values.ToList();
        }

        public List<BusTypeConfig> GetSpecialRegions()
        {
            return region.GetSpecialRegions().Values.ToList();
        }

        public BusTypeConfig GetRegion(string busType)
        {
            return region.GetRegionByType(busType);
        }

        public string msinterface => region.msinterface;
        
        
        public byte maxclock => region.maxclock;

        public void SetAreaData(string regionType, byte[] data)
        {
            // An unknown region type returns null here, and the data is then dropped without any
            // error.
            var r = region.GetRegionByType(regionType);
            if (r != null)
            {
                // The array replaces the buffer allocated by the constructor and is not checked
                // against byteSize.
                r.Data = data;
            }
        }

        /// <summary>
        /// Overrides bus clock for eeprom region
        /// </summary>
        public void SetOverrideClock(byte clock)
        {
            region.SetOverrideClock(clock);
        }


        /// <summary>
        /// Resets bus clock for eeprom region
        /// </summary>
        public void RestOverrideClock()
        {
            region.RestOverrideClock();
        }
    }
}
