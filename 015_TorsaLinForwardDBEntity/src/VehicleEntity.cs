/*
 * Groups per-vehicle data: a vehicle id, its link row, and a thread-safe dictionary of
 * AccessinforEntity entries, each pairing an account id with a link row. Nothing here keeps
 * VEHICLEID equal to Accessvechile.VEHICLEID, or the dictionary keys equal to ACCESSINFORID.
 */
using System.Collections.Concurrent;
namespace TorsaLin.Forward.DBEntity {

    public class VehicleEntity {

        public string VEHICLEID { get; set; }
        public Accessvechile Accessvechile { get; set; }

        private ConcurrentDictionary<string, AccessinforEntity> _dicAccessinfor = new ConcurrentDictionary<string, AccessinforEntity>();

        public ConcurrentDictionary<string, AccessinforEntity> DicAccessinfor {
            get {
                return _dicAccessinfor;
            }
        }
    }

    public class AccessinforEntity {
        public string ACCESSINFORID { get; set; }
        public Accessvechile Accessvechile { get; set; }
    }
}
