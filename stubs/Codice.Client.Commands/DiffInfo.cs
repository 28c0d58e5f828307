// Stand-in for DiffInfo of the client core (Codice.Client.Commands), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public class DiffInfo
    {
        public DiffRevisionData Left;

        public DiffRevisionData Right;

        public EnumRevisionType Type;

        public string Tool;

        public string ComparisonMethod;

        public string Encoding;

        public bool IsEditable()
        {
            // The right side is a workspace file.
            return Right != null && Right.bLocal;
        }
    }
}
