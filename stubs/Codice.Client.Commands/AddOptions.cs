// Stand-in for AddOptions of the client core (Codice.Client.Commands), which is not part of this project.
namespace Codice.Client.Commands
{
    public class AddOptions
    {
        public bool AddPrivateParents;
        public bool CheckoutParent;
        public bool NeedCheckPlatformPath;
        public bool Recurse;
        public bool SearchForPrivatePaths;
        public bool HandleMetaFiles;
    }
}
