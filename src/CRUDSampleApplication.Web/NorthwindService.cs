namespace CRUDSampleApplication.Web
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.ServiceModel;
    using System.ServiceModel.DomainServices;
    using System.ServiceModel.DomainServices.Client;
    using Npgsql;

    /// <summary>
    /// The 'NorthwindService' DomainService: the "Order Details" of the Northwind database.
    /// Its actions are those of NorthwindContext.INorthwindServiceContract.
    /// </summary>
    [ServiceContract]
    public class NorthwindService
    {
        [OperationContract]
        public QueryResult<Order_Detail> GetOrder_Details()
        {
            var order_Details = new List<Order_Detail>();
            using (var connection = Open())
            using (var reader = new NpgsqlCommand("SELECT \"OrderID\", \"ProductID\", \"UnitPrice\", \"Quantity\", \"Discount\" FROM \"Order Details\" ORDER BY 1, 2", connection).ExecuteReader())
            {
                while (reader.Read())
                {
                    order_Details.Add(new Order_Detail
                    {
                        OrderID = reader.GetInt32(0),
                        ProductID = reader.GetInt32(1),
                        UnitPrice = reader.GetDecimal(2),
                        Quantity = reader.GetInt16(3),
                        Discount = reader.GetFloat(4)
                    });
                }
            }
            return new QueryResult<Order_Detail> { RootResults = order_Details };
        }

        /// <summary>
        /// Applies every insert, update and delete in one transaction; when the database refuses one, none is applied.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DomainServiceFault), Name = "DomainServiceFault", Namespace = "DomainServices")]
        public IEnumerable<ChangeSetEntry> SubmitChanges(IEnumerable<ChangeSetEntry> changeSet)
        {
            using (var connection = Open())
            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    foreach (var entry in changeSet)
                    {
                        var order_Detail = (Order_Detail)entry.Entity;
                        var command = new NpgsqlCommand(
                            entry.Operation == EntityOperationType.Insert ? "INSERT INTO \"Order Details\" VALUES (@OrderID, @ProductID, @UnitPrice, @Quantity, @Discount)"
                            : entry.Operation == EntityOperationType.Update ? "UPDATE \"Order Details\" SET \"UnitPrice\" = @UnitPrice, \"Quantity\" = @Quantity, \"Discount\" = @Discount WHERE \"OrderID\" = @OrderID AND \"ProductID\" = @ProductID"
                            : "DELETE FROM \"Order Details\" WHERE \"OrderID\" = @OrderID AND \"ProductID\" = @ProductID",
                            connection, transaction);
                        command.Parameters.AddWithValue("OrderID", order_Detail.OrderID);
                        command.Parameters.AddWithValue("ProductID", order_Detail.ProductID);
                        command.Parameters.AddWithValue("UnitPrice", order_Detail.UnitPrice);
                        command.Parameters.AddWithValue("Quantity", order_Detail.Quantity);
                        command.Parameters.AddWithValue("Discount", order_Detail.Discount);
                        command.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                catch (PostgresException e)
                {
                    throw new FaultException<DomainServiceFault>(new DomainServiceFault { ErrorMessage = e.MessageText }, e.MessageText);
                }
            }
            return changeSet;
        }

        private static NpgsqlConnection Open()
        {
            var connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["Northwind"].ConnectionString);
            connection.Open();
            return connection;
        }
    }
}
