// Stand-in for CmCallContext of the client core (Codice.CM.Common): the call context of the calling thread.
using System.Threading;

namespace Codice.CM.Common
{
    public class CmCallContext
    {
        public static readonly CurrentContext Current = new CurrentContext();

        public class CurrentContext
        {
            public CmCallContext Get()
            {
                return mContext.Value;
            }

            readonly ThreadLocal<CmCallContext> mContext =
                new ThreadLocal<CmCallContext>(() => new CmCallContext());
        }
    }
}
