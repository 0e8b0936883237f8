namespace CRUDSampleApplication.Tests
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.DomainServices.Client;
    using CRUDSampleApplication.Web;
    using Npgsql;
    using Xunit;

    /// <summary>
    /// The page's jobs through NorthwindContext, against NorthwindService hosted as Program starts it, over the
    /// database that Northwind.sql sets up anew before each test.
    /// </summary>
    public class NorthwindContextTests
    {
        private static readonly ServiceHost Host;

        static NorthwindContextTests()
        {
            Host = Program.Start();
        }

        public NorthwindContextTests()
        {
            using (var connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["Northwind"].ConnectionString))
            {
                connection.Open();
                new NpgsqlCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Northwind.sql")), connection).ExecuteNonQuery();
            }
        }

        private static NorthwindContext Loaded()
        {
            var context = new NorthwindContext();
            context.Load(context.GetOrder_DetailsQuery());
            return context;
        }

        private static Order_Detail Find(NorthwindContext context, int orderID, int productID)
        {
            return context.Order_Details.SingleOrDefault(d => d.OrderID == orderID && d.ProductID == productID);
        }

        [Fact]
        public void LoadShowsTheOrderDetailsOnce()
        {
            var context = Loaded();
            context.Load(context.GetOrder_DetailsQuery());

            Assert.Equal(8, context.Order_Details.Count());
            var order_Detail = Find(context, 10250, 51);
            Assert.Equal(42.4m, order_Detail.UnitPrice);
            Assert.Equal(35, order_Detail.Quantity);
            Assert.Equal(0.15f, order_Detail.Discount);
            Assert.False(context.HasChanges);
        }

        [Fact]
        public void SubmitChangesSavesEdits()
        {
            var context = Loaded();
            var order_Detail = Find(context, 10248, 11);
            order_Detail.Quantity = 20;
            order_Detail.UnitPrice = 15.5m;
            order_Detail.Discount = 0.05f;
            Assert.True(context.HasChanges);

            context.SubmitChanges();

            Assert.False(context.HasChanges);
            var saved = Find(Loaded(), 10248, 11);
            Assert.Equal(20, saved.Quantity);
            Assert.Equal(15.5m, saved.UnitPrice);
            Assert.Equal(0.05f, saved.Discount);
        }

        [Fact]
        public void SubmitChangesSavesAddsAndDeletes()
        {
            var context = Loaded();
            context.Order_Details.Add(new Order_Detail { OrderID = 10249, ProductID = 42, UnitPrice = 9.8m, Quantity = 3 });
            context.Order_Details.Remove(Find(context, 10248, 72));

            context.SubmitChanges();

            Assert.Null(Find(context, 10248, 72));
            var saved = Loaded();
            Assert.Equal(3, Find(saved, 10249, 42).Quantity);
            Assert.Null(Find(saved, 10248, 72));
        }

        [Fact]
        public void RejectChangesUndoesEditsAddsAndDeletes()
        {
            var context = Loaded();
            var edited = Find(context, 10249, 14);
            edited.Quantity = 1;
            edited.Quantity = 2;
            var added = new Order_Detail { OrderID = 10251, ProductID = 22, Quantity = 6 };
            context.Order_Details.Add(added);
            var deleted = Find(context, 10249, 51);
            deleted.Discount = 0.5f;
            context.Order_Details.Remove(deleted);

            context.RejectChanges();

            Assert.False(context.HasChanges);
            Assert.Equal(9, edited.Quantity);
            Assert.Equal(EntityState.Detached, added.EntityState);
            Assert.Equal(0f, deleted.Discount);
            Assert.Equal(8, context.Order_Details.Count());
            context.SubmitChanges();
            Assert.Equal(9, Find(Loaded(), 10249, 14).Quantity);
        }

        [Fact]
        public void KeysAreSetOnlyOnNewRows()
        {
            var order_Detail = Find(Loaded(), 10248, 11);

            Assert.Throws<InvalidOperationException>(() => order_Detail.OrderID = 10300);
            Assert.Throws<InvalidOperationException>(() => order_Detail.ProductID = 1);
            Assert.Equal(10248, order_Detail.OrderID);
        }

        [Fact]
        public void RefusedSubmitReportsTheServersMessageAndAppliesNothing()
        {
            var context = Loaded();
            Find(context, 10248, 11).Quantity = 30;
            context.Order_Details.Add(new Order_Detail { OrderID = 10250, ProductID = 41, Quantity = 1 });

            var fault = Assert.Throws<FaultException<DomainServiceFault>>(() => context.SubmitChanges());

            Assert.Contains("PK_Order_Details", fault.Detail.ErrorMessage);
            Assert.True(context.HasChanges);
            Assert.Equal(12, Find(Loaded(), 10248, 11).Quantity);
        }

        [Fact]
        public void WebContextCurrentIsTheCreatedOne()
        {
            var webContext = new WebContext();

            Assert.Same(webContext, WebContext.Current);
        }
    }
}
