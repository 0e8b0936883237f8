/*
 * WCF service that reads and writes the "Order Details" table in PostgreSQL through Npgsql, and
 * each call opens its own connection. GetOrder_Details reads every row, sorted by its first two
 * columns, into a QueryResult. SubmitChanges runs one statement per change-set entry inside a
 * single transaction. A PostgresException becomes a FaultException<DomainServiceFault> carrying
 * the database's message, which the client can catch by type.
 */
namespace CRUDSampleApplication.Web
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.ServiceModel;
    using System.ServiceModel.DomainServices.Client;
    using Npgsql;

    // The 'NorthwindService' DomainService, whose actions NorthwindContext's contract names.
    [ServiceContract]
    public class NorthwindService
    {
        // By EntityOperationType: Insert, Update, Delete.
        private static readonly string[] Statements =
        {
            "INSERT INTO \"Order Details\" VALUES ($1, $2, $3, $4, $5)",
            "UPDATE \"Order Details\" SET \"UnitPrice\" = $3, \"Quantity\" = $4, \"Discount\" = $5 WHERE \"OrderID\" = $1 AND \"ProductID\" = $2",
            "DELETE FROM \"Order Details\" WHERE \"OrderID\" = $1 AND \"ProductID\" = $2"
        };

        [OperationContract]
        public QueryResult<Order_Detail> GetOrder_Details()
        {
            var order_Details = new List<Order_Detail>();
            using (var connection = Open())
            using (var reader = new NpgsqlCommand("SELECT * FROM \"Order Details\" ORDER BY 1, 2", connection).ExecuteReader())
            {
                // Rows are read by column position, so the table's column order must be OrderID,
                // ProductID, UnitPrice, Quantity, Discount; a NULL, or a column of another type,
                // makes its getter throw.
                while (reader.Read())
                {
                    order_Details.Add(new Order_Detail { OrderID = reader.GetInt32(0), ProductID = reader.GetInt32(1), UnitPrice = reader.GetDecimal(2), Quantity = reader.GetInt16(3), Discount = reader.GetFloat(4) });
                }
            }
            return new QueryResult<Order_Detail> { RootResults = order_Details };
        }

        // In one transaction: when the database refuses a change, none is applied.
        [OperationContract]
        [FaultContract(typeof(DomainServiceFault), Name = "DomainServiceFault", Namespace = "DomainServices")]
        public IEnumerable<ChangeSetEntry> SubmitChanges(IEnumerable<ChangeSetEntry> changeSet)
        {
            // If any statement throws before Commit, disposing the uncommitted transaction rolls
            // it back, so earlier entries of the same change set are undone as well.
            using (var connection = Open())
            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    foreach (var entry in changeSet)
                    {
                        var order_Detail = (Order_Detail)entry.Entity;
                        // The enum value picks the statement: Update, which is 1, selects the
                        // UPDATE, which matches the row by $1 and $2 and sets the other three.
                        var command = new NpgsqlCommand(Statements[(int)entry.Operation], connection, transaction);
                        // All five values are added in $1 to $5 order for every statement,
                        // whatever the operation.
                        foreach (var value in new object[] { order_Detail.OrderID, order_Detail.ProductID, order_Detail.UnitPrice, order_Detail.Quantity, order_Detail.Discount })
                        {
                            command.Parameters.Add(new NpgsqlParameter { Value = value });
                        }
                        command.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                catch (PostgresException e)
                {
                    // Only database errors are turned into faults; other failures, such as an
                    // entity that is not an Order_Detail at the cast above, propagate as they are.
                    throw new FaultException<DomainServiceFault>(new DomainServiceFault { ErrorMessage = e.MessageText }, e.MessageText);
                }
            }
            // The entries go back unchanged; no value generated by the database is copied into
            // them.
            return changeSet;
        }

        /// <summary>
        /// The caller owns the opened connection and must dispose it.
        /// </summary>
        private static NpgsqlConnection Open()
        {
            var connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["Northwind"].ConnectionString);
            connection.Open();
            return connection;
        }
    }
}
