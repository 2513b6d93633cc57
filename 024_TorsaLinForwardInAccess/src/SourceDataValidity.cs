/*
 * Rejects an entity whose Vin is null or empty or whose TravelTime is earlier than the fixed
 * cutoff in MinTime; any other entity passes.
 */
using System;

namespace TorsaLin.Forward.InAccess
{
    public class SourceDataValidity
    {
        public bool CheckValidity(BaseExchangeProtocolEntity frameData)
        {
            if (string.IsNullOrEmpty(frameData.Vin) || frameData.TravelTime < MinTime)
            {
                return false;
            }

            return true;
        }

        private DateTime MinTime = DateTime.Parse("2010-01-01");
    }
}
