/*
 * Holds a terminal's hardware version string as a plain record on top of the terminal protocol
 * base, with no validation or conversion applied.
 */
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Entities
{
    public class HardwareVersionEntity : TerminalBaseProtocolEntity
    {



        private string hardwareVersion;

        public string HardwareVersion
        {
            get
            {
                return hardwareVersion;
            }
            set
            {
                hardwareVersion = value;
            }
        }




        public HardwareVersionEntity()
        {
          

        }
    }
}
