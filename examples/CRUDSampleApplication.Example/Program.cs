/*
 * Command-line client for NorthwindContext. It loads every order detail, prints them, and, given
 * three arguments (order ID, product ID, new quantity), changes that one quantity and submits it.
 * A successful submit prints the list again; a refusal prints the service's message instead.
 */
namespace CRUDSampleApplication.Example
{
    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.DomainServices.Client;
    using CRUDSampleApplication.Web;

    // Does the page's part.
    public static class Program
    {
        public static void Main(string[] args)
        {
            var context = new NorthwindContext();
            context.Load(context.GetOrder_DetailsQuery());
            Print(context);
            if (args.Length == 3)
            {
                // Single throws InvalidOperationException when no loaded row has both IDs, and
                // int.Parse or short.Parse throws FormatException on a non-numeric argument; none
                // of these is caught here.
                context.Order_Details.Single(d => d.OrderID == int.Parse(args[0]) && d.ProductID == int.Parse(args[1])).Quantity = short.Parse(args[2]);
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
            foreach (var d in context.Order_Details)
            {
                // The 0.00 format gives the unit price two decimals, so 42.4 prints as 42.40.
                Console.WriteLine("OrderID {0} ProductID {1} UnitPrice {2:0.00} Quantity {3} Discount {4}", d.OrderID, d.ProductID, d.UnitPrice, d.Quantity, d.Discount);
            }
        }
    }
}
