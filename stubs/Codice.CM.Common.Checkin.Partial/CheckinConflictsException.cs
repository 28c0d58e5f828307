// Stand-in for CheckinConflictsException of the client core (Codice.CM.Common.Checkin.Partial): a Gluon check-in
// refused for its conflicts; the file conflicts among them (changed on both sides) can be merged.
using System;
using System.Collections.Generic;

using Codice.CM.Common.Partial;

namespace Codice.CM.Common.Checkin.Partial
{
    public class CheckinConflictsException : Exception
    {
        public List<CheckinConflict> Conflicts = new List<CheckinConflict>();
        public List<GluonFileConflict> FileConflicts = new List<GluonFileConflict>();

        public CheckinConflictsException() : base("The check-in has conflicts with the branch head")
        {
        }
    }
}
