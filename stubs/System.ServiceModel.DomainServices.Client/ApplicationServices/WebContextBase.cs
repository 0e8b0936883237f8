// Stand-in for WCF RIA Services' client library (not served by any registry): the application's context.
namespace System.ServiceModel.DomainServices.Client.ApplicationServices
{
    public abstract class WebContextBase
    {
        /// <summary>
        /// Becomes the current context.
        /// </summary>
        protected WebContextBase()
        {
            Current = this;
        }

        /// <summary>
        /// The context that was created last, or null before any is.
        /// </summary>
        public static WebContextBase Current { get; private set; }
    }
}
