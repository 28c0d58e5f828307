// Stand-in for CheckinParams of the client core (Codice.Client.Commands), which is not part of this project.
using System;

namespace Codice.Client.Commands
{
    public class CheckinParams
    {
        public string[] paths;

        public string comment;

        public DateTime time;

        public CheckinFlags flags;
    }
}
