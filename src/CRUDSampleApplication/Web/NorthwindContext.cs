namespace CRUDSampleApplication.Web
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ServiceModel;
    using System.ServiceModel.DomainServices;
    using System.ServiceModel.DomainServices.Client;
    using System.ServiceModel.DomainServices.Client.ApplicationServices;
    using System.ServiceModel.Web;


    /// <summary>
    /// The DomainContext corresponding to the 'NorthwindService' DomainService.
    /// </summary>
    public sealed class NorthwindContext : DomainContext
    {
        #region Client Service Contract

        /// <summary>
        /// Contract for client endpoint on the 'NorthwindService' DomainService, allowing a DomainClient to be created.
        /// </summary>
        [ServiceContract()]
        public interface INorthwindServiceContract
        {
            /// <summary>
            /// Begin/End pair in the async pattern. WebGet lets this side-effect-free query be sent
            /// as an HTTP GET.
            /// </summary>
            [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/NorthwindService/GetOrder_Details", ReplyAction="http://tempuri.org/NorthwindService/GetOrder_DetailsResponse")]
            [FaultContractAttribute(typeof(DomainServiceFault), Action="http://tempuri.org/NorthwindService/GetOrder_DetailsDomainServiceFault", Name="DomainServiceFault", Namespace="DomainServices")]
            [WebGet()]
            System.IAsyncResult BeginGetOrder_Details(System.AsyncCallback callback, object asyncState);
            /// <summary>
            /// Completes the call started by BeginGetOrder_Details and returns its results.
            /// </summary>
            QueryResult<Order_Detail> EndGetOrder_Details(System.IAsyncResult result);

            /// <summary>
            /// Carries no WebGet attribute: every pending add, edit and remove goes to the service
            /// in this one call.
            /// </summary>
            [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/NorthwindService/SubmitChanges", ReplyAction="http://tempuri.org/NorthwindService/SubmitChangesResponse")]
            [FaultContractAttribute(typeof(DomainServiceFault), Action="http://tempuri.org/NorthwindService/SubmitChangesDomainServiceFault", Name="DomainServiceFault", Namespace="DomainServices")]
            System.IAsyncResult BeginSubmitChanges(IEnumerable<ChangeSetEntry> changeSet, System.AsyncCallback callback, object asyncState);
            /// <summary>
            /// Returns the change-set entries as processed by the service.
            /// </summary>
            IEnumerable<ChangeSetEntry> EndSubmitChanges(System.IAsyncResult result);
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="NorthwindContext"/> class.
        /// </summary>
        public NorthwindContext() :
                this(new WebDomainClient<INorthwindServiceContract>(new System.Uri("CRUDSampleApplication-Web-NorthwindService.svc", System.UriKind.Relative)))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NorthwindContext"/> class with the
        /// specified service URI.
        /// </summary>
        public NorthwindContext(System.Uri serviceUri) :
                this(new WebDomainClient<INorthwindServiceContract>(serviceUri))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NorthwindContext"/> class with the
        /// specified <see cref="DomainClient"/> instance.
        /// </summary>
        public NorthwindContext(DomainClient domainClient) :
                base(domainClient)
        {
        }

        #region Entity Set Properties

        /// <summary>
        /// Gets the set of <see cref="Order_Detail"/> entities that can be
        /// queried using the current DomainContext.
        /// </summary>
        public EntitySet<Order_Detail> Order_Details
        {
            get
            {
                // Returns the single set registered by NorthwindContextEntityContainer, so every
                // query on this context shares it.
                return base.EntityContainer.GetEntitySet<Order_Detail>();
            }
        }

        #endregion

        #region Query Methods

        /// <summary>
        /// Creates a new Query instance that can be executed using the current DomainContext.
        /// </summary>
        public EntityQuery<Order_Detail> GetOrder_DetailsQuery()
        {
            // Checks the named operation with no parameters (null) before the query is built.
            this.ValidateMethod("GetOrder_DetailsQuery", null);
            // Arguments: operation name, no parameters, hasSideEffects false (matching the WebGet
            // above), isComposable true so callers can add Where or OrderBy clauses.
            return this.CreateQuery<Order_Detail>("GetOrder_Details", null, false, true);
        }

        #endregion

        /// <summary>
        /// Creates an instance of the <see cref="EntityContainer"/> corresponding to the 'NorthwindContext' DomainContext.
        /// </summary>
        protected override EntityContainer CreateEntityContainer()
        {
            // The base DomainContext calls this to build its container; it must register every
            // entity type the context exposes.
            return new NorthwindContextEntityContainer();
        }

        /// <summary>
        /// Holds the entity sets for each root entity type exposed
        /// by the 'NorthwindService' DomainService.
        /// </summary>
        internal sealed class NorthwindContextEntityContainer : EntityContainer
        {
            public NorthwindContextEntityContainer()
            {
                // EntitySetOperations.All allows add, edit and remove on the client; a narrower
                // value would make the set reject those operations.
                this.CreateEntitySet<Order_Detail>(EntitySetOperations.All);
            }
        }
    }
}
