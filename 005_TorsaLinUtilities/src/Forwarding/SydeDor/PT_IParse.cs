/*
 * Converts PT_BaseProtocolEntity objects to byte messages and back.
 */
namespace TorsaLin.Utilities.Forwarding.SydeDor
{
    public interface PT_IParse
    {
        byte[] Create(PT_BaseProtocolEntity entity);

        PT_BaseProtocolEntity Resolve(byte[] message);
    }
}
