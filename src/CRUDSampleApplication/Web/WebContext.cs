namespace CRUDSampleApplication {
    using System.ServiceModel;
    using System.ServiceModel.DomainServices;
    using System.ServiceModel.DomainServices.Client;
    using System.ServiceModel.DomainServices.Client.ApplicationServices;
    using System.ServiceModel.Web;


    /// <summary>
    /// A <see cref="WebContextBase"/> implementation that can be inherited to further extend
    /// the behavior of the <see cref="WebContextBase"/> for this project.
    /// </summary>
    public sealed class WebContext : WebContextBase {

        public WebContext()
            : base() {
        }

        /// <summary>
        /// Hides the base Current to return a typed instance. The cast throws if the current
        /// context is another WebContextBase type; null passes through.
        /// </summary>
        public static new WebContext Current {
            get {
                return ((WebContext)(WebContextBase.Current));
            }
        }
    }
}
