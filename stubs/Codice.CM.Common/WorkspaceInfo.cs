// Stand-in for WorkspaceInfo of the client core (Codice.CM.Common): a workspace (a folder on disk) and its identity.
using System;

namespace Codice.CM.Common
{
    public class WorkspaceInfo
    {
        public enum WorkspaceType
        {
            Standard,
            Dynamic
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string ClientPath { get; set; }

        public bool IsDynamic { get; set; }

        public bool IsTemporary { get; set; }

        public WorkspaceInfo(string name, string clientPath)
        {
            Id = Guid.NewGuid();
            Name = name;
            ClientPath = clientPath;
        }
    }
}
