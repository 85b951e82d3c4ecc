// Stand-in for the LocationData type of the Dorteria GDPR plugin: the fields of an IP location
// lookup's answer that the game reads with JsonUtility. Not the real plugin.
using System;

namespace Dorteria.GDPR
{
    [Serializable]
    public class LocationData
    {
        public string status;
        public string countryCode;
    }
}
