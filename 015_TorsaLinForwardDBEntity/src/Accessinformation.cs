/*
 * Holds one access account row: credentials, target host and port, terminal base serial,
 * signature, flag and protocol id. It also carries an optional in-memory link to the loaded
 * protocol configuration. Every property passes straight through to its backing field, so an
 * assignment does no validation, trimming or conversion. The numeric columns are nullable
 * decimals, so a value absent from the database stays null. Callers must check HasValue before
 * converting one, for example before casting HOSTPORT to an int port.
 */
namespace TorsaLin.Forward.DBEntity {
    /// <summary>
    /// The class represents mapping table of 【ACCESSINFORMATION】.
    /// </summary>
    /// <template>
    /// POCO trackable
    /// </template>
    public class Accessinformation {

        private string _accessinfoid;

        private string _customid;

        private string _accessuser;

        private string _accessuserpasswd;

        /// <summary>
        /// The nullable decimal fields here keep a database NULL as null instead of turning it into
        /// 0, so 0 and "not set" stay distinguishable for ACCESSTYPE, HOSTPORT, TERMINALBASESERIAL
        /// and FLAG.
        /// </summary>
        private decimal? _accesstype;

        private string _hostname;

        private decimal? _hostport;

        private decimal? _terminalbaseserial;

        private string _signature;

        private decimal? _flag;

        private string _protocolid;

        public string ACCESSINFOID {
            get {
                return _accessinfoid;
            }
            set {
                _accessinfoid = value;
            }
        }
        public string CUSTOMID {
            get {
                return _customid;
            }
            set {
                _customid = value;
            }
        }
        public string ACCESSUSER {
            get {
                return _accessuser;
            }
            set {
                _accessuser = value;
            }
        }
        public string ACCESSUSERPASSWD {
            get {
                return _accessuserpasswd;
            }
            set {
                _accessuserpasswd = value;
            }
        }
        public decimal? ACCESSTYPE {
            get {
                return _accesstype;
            }
            set {
                _accesstype = value;
            }
        }
        public string HOSTNAME {
            get {
                return _hostname;
            }
            set {
                _hostname = value;
            }
        }
        public decimal? HOSTPORT {
            get {
                return _hostport;
            }
            set {
                _hostport = value;
            }
        }
        public decimal? TERMINALBASESERIAL {
            get {
                return _terminalbaseserial;
            }
            set {
                _terminalbaseserial = value;
            }
        }
        public string SIGNATURE {
            get {
                return _signature;
            }
            set {
                _signature = value;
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
        /// <summary>
        /// PROTOCOLID and ProtocolConfigEntity are set independently, and assigning one never
        /// updates the other. Code that attaches a configuration must itself keep
        /// ProtocolConfigEntity.PROTOCOLID equal to this value.
        /// </summary>
        public string PROTOCOLID {
            get {
                return _protocolid;
            }
            set {
                _protocolid = value;
            }
        }
        /// <summary>
        /// Starts null and stays null until a caller assigns it, so readers of ProtocolConfigEntity
        /// must handle a missing configuration.
        /// </summary>
        private ProtocolConfigureEntity protocolConfigEntity;

        public ProtocolConfigureEntity ProtocolConfigEntity {
            get { return protocolConfigEntity; }
            set { protocolConfigEntity = value; }
        }

    }
}
