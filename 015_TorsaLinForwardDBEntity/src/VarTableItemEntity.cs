/*
 * Holds one protocol variable row: its id, name, value-range text, owning protocol id and serial
 * number. Each is a plain pass-through property with no validation.
 */
namespace TorsaLin.Forward.DBEntity {
    /// <summary>
    /// 表CONFIGUREVARIABLE值变量项列表
    /// </summary>
    public class VarTableItemEntity {
        /// <summary>
        /// VARIABLEID is a non-nullable decimal, so an object created without assigning it reports
        /// 0 rather than null. SERIALNUMBER, by contrast, stays null when unset. VALUERANGE is kept
        /// as raw text and is not parsed here.
        /// </summary>
        private decimal _variableid;

        private string _variablename;

        private string _valuerange;

        private string _protocolid;

        private decimal? _serialnumber;

        public decimal VARIABLEID {
            get {
                return _variableid;
            }
            set {
                _variableid = value;
            }
        }
        public string VARIABLENAME {
            get {
                return _variablename;
            }
            set {
                _variablename = value;
            }
        }
        public string VALUERANGE {
            get {
                return _valuerange;
            }
            set {
                _valuerange = value;
            }
        }
        public string PROTOCOLID {
            get {
                return _protocolid;
            }
            set {
                _protocolid = value;
            }
        }
        public decimal? SERIALNUMBER {
            get {
                return _serialnumber;
            }
            set {
                _serialnumber = value;
            }
        }
    }
}
