namespace CRUDSampleApplication.Example
{
    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.DomainServices.Client;
    using CRUDSampleApplication.Web;

    /// <summary>
    /// Does the Silverlight page's part, which cannot run here: loads the order details and prints them; given an
    /// order id, a product id and a quantity, sets that row's Quantity and submits the change.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var context = new NorthwindContext();
            context.Load(context.GetOrder_DetailsQuery());
            Print(context);
            if (args.Length == 3)
            {
                var order_Detail = context.Order_Details.Single(d => d.OrderID == int.Parse(args[0]) && d.ProductID == int.Parse(args[1]));
                order_Detail.Quantity = short.Parse(args[2]);
                try
                {
                    context.SubmitChanges();
                    Print(context);
                }
                catch (FaultException<DomainServiceFault> e)
                {
                    Console.WriteLine("Refused: " + e.Detail.ErrorMessage);
                }
            }
        }

        private static void Print(NorthwindContext context)
        {
            Console.WriteLine("OrderID ProductID UnitPrice Quantity Discount");
            foreach (var d in context.Order_Details)
            {
                Console.WriteLine("{0,7} {1,9} {2,9:0.00} {3,8} {4,8}", d.OrderID, d.ProductID, d.UnitPrice, d.Quantity, d.Discount);
            }
        }
    }
}
