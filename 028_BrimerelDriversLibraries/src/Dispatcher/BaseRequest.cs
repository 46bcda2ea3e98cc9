/*
 * Stores a delegate and its argument array; subclasses call Execute later, which passes those
 * arguments and returns the delegate's result.
 */
namespace Brimerel.Drivers.Libraries.Dispatcher
{
    internal class BaseRequest
    {
        protected object Execute()
        {
            return this.mRequest(this.mArgs);
        }

        public BaseRequest(DispatcherRequest request, object[] args)
        {
            this.mRequest = request;
            this.mArgs = args;
        }

        private DispatcherRequest mRequest;

        private object[] mArgs;
    }
}
