/*
 * Plugin lifecycle contract with Start, Stop and a read-only Summary.
 */
namespace TorsaLin.Utilities
{
    public interface IinComPlugin
    {

        void Start();

        void Stop();

        string Summary 
        {  
            get;
        }

    }
}
