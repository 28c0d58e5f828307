// Stand-in for NewVersionResponse of the client core (Codice.Client.Common.WebApi.Responses): a newer release.
using System;
using System.Collections.Generic;

namespace Codice.Client.Common.WebApi.Responses
{
    public class NewVersionResponse
    {
        public string Version;
        public int VersionsBehind;
        public DateTime ReleaseDate;
        public string ReleaseNotesLink;
        public string DownloadLink;
        public List<string> NewFeatures;
        public List<string> FixedBugs;
        public List<string> AlphaNewFeatures;
        public List<string> AlphaFixedBugs;

        public string GetInstallerUrl()
        {
            return DownloadLink;
        }
    }
}
