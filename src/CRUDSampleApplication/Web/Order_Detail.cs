/*
 * Client-side entity for one order-detail row: discount, quantity and unit price, keyed by the
 * pair of order and product IDs. Each setter ignores an unchanged value, validates the new one,
 * stores it, then raises a notification. Non-key members are wrapped in data-member changing and
 * changed calls. Key members raise only a property-changed notification. GetIdentity builds the
 * entity key from the two ID fields.
 */
namespace CRUDSampleApplication.Web
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using System.ServiceModel.DomainServices.Client;

    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/CRUDSampleApplication.Web")]
    public sealed class Order_Detail : Entity
    {
        private float _discount;

        private int _orderID;

        private int _productID;

        private short _quantity;

        private decimal _unitPrice;

        [DataMember]
        public float Discount
        {
            get
            {
                return _discount;
            }
            set
            {
                // Setting Discount to a value equal to the current one, such as 0.1f when it is
                // already 0.1f, skips validation and both notifications.
                if ((_discount != value))
                {
                    this.RaiseDataMemberChanging("Discount");
                    this.ValidateProperty("Discount", value);
                    // The field is written only after ValidateProperty has been called, and the
                    // changed notification follows the write.
                    this._discount = value;
                    this.RaiseDataMemberChanged("Discount");
                }
            }
        }
        
        /// <summary>
        /// A key part that is editable only for its initial value, with its original value sent
        /// back on round trips.
        /// </summary>
        [Key()]
        [RoundtripOriginal()]
        [Editable(false, AllowInitialValue=true)]
        [DataMember()]
        public int OrderID
        {
            get
            {
                return _orderID;
            }
            set
            {
                if ((_orderID != value))
                {
                    // Unlike the non-key setters, this one makes no data-member changing or
                    // changed calls and only raises a property-changed notification.
                    this.ValidateProperty("OrderID", value);
                    this._orderID = value;
                    this.RaisePropertyChanged("OrderID");
                }
            }
        }
        
        [Key()]
        [RoundtripOriginal()]
        [Editable(false, AllowInitialValue=true)]
        [DataMember()]
        public int ProductID
        {
            get
            {
                return _productID;
            }
            set
            {
                if ((_productID != value))
                {
                    this.ValidateProperty("ProductID", value);
                    this._productID = value;
                    this.RaisePropertyChanged("ProductID");
                }
            }
        }
        
        [DataMember]
        public short Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                if ((_quantity != value))
                {
                    this.RaiseDataMemberChanging("Quantity");
                    this.ValidateProperty("Quantity", value);
                    this._quantity = value;
                    this.RaiseDataMemberChanged("Quantity");
                }
            }
        }
        
        [DataMember]
        public decimal UnitPrice
        {
            get
            {
                return _unitPrice;
            }
            set
            {
                if ((_unitPrice != value))
                {
                    this.RaiseDataMemberChanging("UnitPrice");
                    this.ValidateProperty("UnitPrice", value);
                    this._unitPrice = value;
                    this.RaiseDataMemberChanged("UnitPrice");
                }
            }
        }
        
        public override object GetIdentity()
        {
            // The key is built from both fields in order. For example, OrderID 10248 with
            // ProductID 11 gives the key (10248, 11), so two details share an identity only when
            // both IDs match.
            return EntityKey.Create(this._orderID, this._productID);
        }
    }
}
