// Stand-in for DiffViewerData of the client's difference viewer (Codice.CM.Client.Differences.Graphic), which is not part of this project.
using System;

using CodiceApp.EventTracking;

namespace Codice.CM.Client.Differences.Graphic
{
    public class DiffViewerData
    {
        public string Extension;

        public bool IsBinaryDiff;

        public string Message;

        public string PathForEdition;

        public EntryData Left;

        public Func<EventCloudOrganizationInfo> GetCloudOrganization;

        public EntryData Right;

        public bool DeleteLeftFile;

        public bool DeleteRightFile;

        public DiffViewerData()
            : this(new EntryData(), new EntryData())
        {
        }

        public DiffViewerData(EntryData left, EntryData right)
        {
            Left = left;
            Right = right;
        }
    }
}
