/*
 * Stores an IP address exactly as given, null included, and a port that is range-checked on every
 * assignment and stays 0 until set.
 */
using System;
using System.Net;

namespace TorsaLin.Utilities
{
    public class ControlServerConfig
    {
        public IPAddress HostAddress { 
            get { return hostAddress; } 
            set { hostAddress = value; } 
        }
        public int Port {
            get { return _port; }
            set
            {
                // Both ends of the range are accepted: 0 and 65535 pass.
                if (value < 0 || value > 65535)
                    throw new ArgumentOutOfRangeException();
                _port = value;
            }
        }

        private int _port;
        private IPAddress hostAddress;
    }
}
