// Stand-in for MethodVersion of the product's client/server protocol (PlasticPipe.PlasticProtocol.Messages), which is not part of this project.
using System;

namespace PlasticPipe.PlasticProtocol.Messages
{
    public class MethodVersion
    {
        public class MethodNotFoundException : Exception
        {
        }
    }
}
