/*
 * xUnit tests that make real HTTP round trips to NorthwindService. The static Host starts the
 * service once, and because xUnit builds a new instance per test, the constructor reruns
 * Northwind.sql before each test so every test starts from the same rows. Loaded gives a fresh
 * context holding all rows, and Find gives null for a missing key pair. The expected numbers come
 * from that script.
 */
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

    public class NorthwindContextTests
    {
        private static readonly ServiceHost Host = Program.Start();

        public NorthwindContextTests()
        {
            using (var connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["Northwind"].ConnectionString))
            {
                connection.Open();
                // The whole script runs as one command to reset the table to its known rows.
                new NpgsqlCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Northwind.sql")), connection).ExecuteNonQuery();
            }
            // Reading Host forces its static initializer, so the service is listening before the
            // test's first context calls it.
            GC.KeepAlive(Host);
        }

        private static NorthwindContext Loaded()
        {
            var context = new NorthwindContext();
            context.Load(context.GetOrder_DetailsQuery());
            return context;
        }

        private static Order_Detail Find(NorthwindContext context, int orderID, int productID) => context.Order_Details.SingleOrDefault(d => d.OrderID == orderID && d.ProductID == productID);

        [Fact]
        public void LoadShowsEachOrderDetailOnce()
        {
            var context = Loaded();
            // Load skips results whose identity matches an entity already held, so a second load
            // must leave the count at 7.
            context.Load(context.GetOrder_DetailsQuery());
            var d = Find(context, 10250, 51);
            Assert.Equal((7, 42.4m, (short)35, 0.15f), (context.Order_Details.Count(), d.UnitPrice, d.Quantity, d.Discount));
        }

        [Fact]
        public void SubmitChangesSavesEditsAddsAndDeletes()
        {
            var context = Loaded();
            var d = Find(context, 10248, 11);
            d.Quantity = 20;
            d.UnitPrice = 15.5m;
            d.Discount = 0.05f;
            context.Order_Details.Add(new Order_Detail { OrderID = 10249, ProductID = 42, Quantity = 3 });
            context.Order_Details.Remove(Find(context, 10248, 72));
            // One submit carries an Update, an Insert and a Delete together.
            context.SubmitChanges();
            Assert.False(context.HasChanges);
            context = Loaded();
            d = Find(context, 10248, 11);
            Assert.Equal((15.5m, (short)20, 0.05f, (short)3), (d.UnitPrice, d.Quantity, d.Discount, Find(context, 10249, 42).Quantity));
            Assert.Null(Find(context, 10248, 72));
        }

        [Fact]
        public void RejectChangesUndoesEditsAddsAndDeletes()
        {
            var context = Loaded();
            var edited = Find(context, 10249, 14);
            edited.Quantity = 1;
            // The original is captured only on the first change made while Unmodified, so
            // rejecting restores 9, not 1.
            edited.Quantity = 2;
            context.Order_Details.Add(new Order_Detail { OrderID = 10251, ProductID = 22, Quantity = 6 });
            var deleted = Find(context, 10249, 51);
            deleted.Discount = 0.5f;
            // Removing the edited row marks it Deleted, and rejecting brings back both the row and
            // its discount of 0.
            context.Order_Details.Remove(deleted);
            context.RejectChanges();
            // Nothing is pending after the reject, so this submit sends an empty change set and
            // the stored quantity stays 9.
            context.SubmitChanges();
            Assert.Equal(((short)9, 0f, 7, false), (edited.Quantity, deleted.Discount, context.Order_Details.Count(), context.HasChanges));
            Assert.Equal(9, Find(Loaded(), 10249, 14).Quantity);
        }

        [Fact]
        public void RefusedChangesReachNothing()
        {
            var context = Loaded();
            var d = Find(context, 10248, 11);
            // Once loaded, the key is read-only, and setting it throws before the value changes.
            Assert.Throws<InvalidOperationException>(() => d.OrderID = 10300);
            d.Quantity = 30;
            // The key pair 10250/41 already exists, so the insert violates the primary key.
            context.Order_Details.Add(new Order_Detail { OrderID = 10250, ProductID = 41, Quantity = 1 });
            Assert.Contains("PK_Order_Details", Assert.Throws<FaultException<DomainServiceFault>>(() => context.SubmitChanges()).Detail.ErrorMessage);
            // The throw skipped acceptance, so both changes are still pending.
            Assert.True(context.HasChanges);
            // The transaction also rolled back the quantity update that came before the failing
            // insert, so the database still holds 12.
            Assert.Equal(12, Find(Loaded(), 10248, 11).Quantity);
        }

        [Fact]
        public void WebContextCurrentIsTheCreatedOne()
        {
            // Constructing a WebContext makes it the current one.
            Assert.Same(new WebContext(), WebContext.Current);
        }
    }
}
