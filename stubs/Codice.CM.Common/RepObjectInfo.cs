// Stand-in for RepObjectInfo of the client core (Codice.CM.Common): the fields every repository object has.
using System;

namespace Codice.CM.Common
{
    public class RepObjectInfo : ObjectInRepInfo
    {
        public Guid GUID { get; set; }

        public DateTime LocalTimeStamp { get; set; }

        public DateTime UtcTimeStamp
        {
            get { return LocalTimeStamp.ToUniversalTime(); }
            set { LocalTimeStamp = value.ToLocalTime(); }
        }

        public long FIdAcl { get; set; }

        public string Comment { get; set; }
    }
}
