/*
 * Holds the same access account settings as Accessinformation, but with mixed-case property names
 * and int fields instead of nullable decimals. It also has the same optional link to a protocol
 * configuration. The properties pass straight through to their fields with no checks.
 */
namespace TorsaLin.Forward.DBEntity {
    public class Accessinformation1 {

        /// <summary>
        /// Starts null, and nothing here ties it to Protocolid, so code that sets one must keep the
        /// other consistent.
        /// </summary>
        private ProtocolConfigureEntity protocolConfigEntity;

        private string _protocolid;

        private string _signature;

        /// <summary>
        /// The three int fields default to 0 when unassigned, so 0 cannot be told apart from a
        /// missing value. Copying from Accessinformation needs a null check and an explicit cast.
        /// That cast truncates toward zero, so 12.7 becomes 12, and a value above int.MaxValue
        /// throws OverflowException.
        /// </summary>
        private int _terminalbaseserial;

        private int _hostport;

        private string _hostname;

        private int _accesstype;

        /// <summary>
        /// Accessuserpasswd is stored and returned as given, with no transformation in this class.
        /// </summary>
        private string _accessuserpasswd;

        private string _customid;

        private string _accessuser;

        private string _accessinfoid;

        public string Accessinfoid {
            get {
                return _accessinfoid;
            }
            set {
                _accessinfoid = value;
            }
        }
        public string Customid {
            get {
                return _customid;
            }
            set {
                _customid = value;
            }
        }
        public string Accessuser {
            get {
                return _accessuser;
            }
            set {
                _accessuser = value;
            }
        }
        public string Accessuserpasswd {
            get {
                return _accessuserpasswd;
            }
            set {
                _accessuserpasswd = value;
            }
        }
        public int Accesstype {
            get {
                return _accesstype;
            }
            set {
                _accesstype = value;
            }
        }
        public string Hostname {
            get {
                return _hostname;
            }
            set {
                _hostname = value;
            }
        }
        public int Hostport {
            get {
                return _hostport;
            }
            set {
                _hostport = value;
            }
        }
        public int Terminalbaseserial {
            get {
                return _terminalbaseserial;
            }
            set {
                _terminalbaseserial = value;
            }
        }
        public string Signature {
            get {
                return _signature;
            }
            set {
                _signature = value;
            }
        }
        public string Protocolid {
            get {
                return _protocolid;
            }
            set {
                _protocolid = value;
            }
        }
        public ProtocolConfigureEntity ProtocolConfigEntity {
            get { return protocolConfigEntity; }
            set { protocolConfigEntity = value; }
        }
    }
}
