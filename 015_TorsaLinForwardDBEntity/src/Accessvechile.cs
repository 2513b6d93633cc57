/*
 * Holds one vehicle-to-account link row: vehicle id, account id, plate, terminal code and serial,
 * and flag. It also carries two thread-safe dictionaries of further Accessvechile objects, so one
 * instance can serve as an index of other links. Both dictionaries are created with the object and
 * exposed without a setter. Callers can add and remove entries, but they can never replace the
 * collection or set it to null.
 */
using System.Collections.Concurrent;

namespace TorsaLin.Forward.DBEntity {
    /// <summary>
    /// The class represents mapping table of accsessVechile.
    /// </summary>
    /// <template>
    /// POCO trackable
    /// </template>
    public class Accessvechile {

        private string _vehicleid;

        private string _accessinforid;

        private string _licenseplate;

        private decimal? _terminalcode;

        private decimal? _terminalserial;

        private decimal? _flag;

        /// <summary>
        /// Keys are whatever strings the caller supplies. TryAdd with an existing key returns false
        /// and keeps the old entry, the indexer replaces it, and a null key throws
        /// ArgumentNullException.
        /// </summary>
        private ConcurrentDictionary<string, Accessvechile> _dicVehicle = new ConcurrentDictionary<string, Accessvechile>();

        public ConcurrentDictionary<string, Accessvechile> DicVehicle {
            get {
                return _dicVehicle;
            }
        }

        private ConcurrentDictionary<string, Accessvechile> _dicAccessinfor = new ConcurrentDictionary<string, Accessvechile>();

        public ConcurrentDictionary<string, Accessvechile> DicAccessinfor {
            get {
                return _dicAccessinfor;
            }
        }

        public string VEHICLEID {
            get {
                return _vehicleid;
            }
            set {
                _vehicleid = value;
            }
        }
        public string ACCESSINFORID {
            get {
                return _accessinforid;
            }
            set {
                _accessinforid = value;
            }
        }
        public string LICENSEPLATE {
            get {
                return _licenseplate;
            }
            set {
                _licenseplate = value;
            }
        }
        public decimal? TERMINALCODE {
            get {
                return _terminalcode;
            }
            set {
                _terminalcode = value;
            }
        }
        public decimal? TERMINALSERIAL {
            get {
                return _terminalserial;
            }
            set {
                _terminalserial = value;
            }
        }
        public decimal? FLAG {
            get {
                return _flag;
            }
            set {
                _flag = value;
            }
        }

    }
}
