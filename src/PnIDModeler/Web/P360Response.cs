/*
 * Abstract base for request results. Dispose does nothing unless overridden.
 */
using System;

namespace PnIDModeler.Web
{
    public abstract class P360Response: IDisposable
    {
        public virtual void Dispose()
        {
        }

        protected P360Response()
        {
        }
    }

}
