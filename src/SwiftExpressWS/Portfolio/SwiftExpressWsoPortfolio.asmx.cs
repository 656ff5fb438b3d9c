/*
 * Exposes portfolio maintenance as SOAP web methods: creating, updating, deleting and listing
 * portfolios, and linking sellers and SKUs to a portfolio or removing those links. Every method
 * opens its own SQL Server connection from the "connectionString" configuration entry, runs one
 * stored procedure or one view query, and closes the connection when its using block ends, so no
 * state is shared between calls and they can come in any order. Write methods copy the procedure's
 * @pResult output into the ref pResult argument and return true only when it equals "OK". Read
 * methods return a DataTable and set pResult to "OK" themselves. Exceptions never leave a method;
 * they become a message in pResult.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Services;
using System.ComponentModel;
using MobilityScm.Verticial.Excepciones;
namespace SwiftExpressWS.Portfolio
{
    /// <summary>
    /// The class has no fields; each [WebMethod] below is a self-contained operation. The ref
    /// pResult argument travels both in the SOAP request and in the response, so the caller gets
    /// back the status text.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWsoPortfolio : System.Web.Services.WebService
    {
        /// <summary>
        /// Adds a portfolio through SWIFT_SP_INSERT_PORTFOLIO. The outcome comes back twice: as
        /// text in pResult, which holds the procedure's message or an error, and as the bool
        /// return, which is true only when that text is exactly "OK". For example, a procedure
        /// answer of "ok" or "Duplicate code" returns false.
        /// </summary>
        [WebMethod]
        public bool InsertPortFolio(string pCode, string pName, string pComment, string pUserId, ref string pResult, string pCn)
        {
            try
            {
                // The configuration lookup sits inside the try. If there is no "connectionString"
                // entry, ConnectionStrings returns null and ToString throws; the catch below turns
                // that into an "Error: ..." text and a false result, not a SOAP fault.
                using (SqlConnection oSqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand oSqlCommand = new SqlCommand("SWIFT_SP_INSERT_PORTFOLIO", oSqlConnection);
                    oSqlCommand.CommandType = CommandType.StoredProcedure;
                    // These VarChar parameters have no size, so SqlClient sizes each one from the
                    // value sent. A null argument leaves Value null, and SqlClient omits such a
                    // parameter from the call. The procedure then fails unless it declares a
                    // default, and the error reaches pResult through the DbException branch.
                    oSqlCommand.Parameters.Add("@CODE_PORTFOLIO", SqlDbType.VarChar).Value = pCode;
                    oSqlCommand.Parameters.Add("@NAME_PORTFOLIO", SqlDbType.VarChar).Value = pName;
                    oSqlCommand.Parameters.Add("@COMMENT", SqlDbType.VarChar).Value = pComment;
                    oSqlCommand.Parameters.Add("@LAST_UPDATE_BY", SqlDbType.VarChar).Value = pUserId;
                    // A variable-length output parameter must declare a size or SqlClient rejects
                    // the command. The size of 250 also caps the message the procedure can return;
                    // longer text arrives cut to 250 characters.
                    oSqlCommand.Parameters.Add("@pResult", SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;

                    // The connection opens only after the command is fully built. The using block
                    // closes it on success and on exception alike.
                    oSqlConnection.Open();
                    oSqlCommand.ExecuteNonQuery();
                    // Output values can be read only after ExecuteNonQuery returns. If the
                    // procedure leaves @pResult unset, Value is DBNull and ToString gives an empty
                    // string, so the method returns false with an empty pResult.
                    pResult = oSqlCommand.Parameters["@pResult"].Value.ToString();
                }
            }
            catch (Exception oException)
            {
                // SqlException derives from DbException, so server-side errors are passed to
                // ExceptionClassifier.HumanReadMessage to build pResult. Any other failure, such
                // as a configuration or connection-string problem, has "Error: " put in front of
                // its message.
                if (oException is DbException)
                {
                    pResult = ExceptionClassifier.HumanReadMessage((System.Data.Common.DbException)oException);
                }
                else
                {
                    pResult = string.Format("Error: " + oException.Message);
                }
            }
            // This is an ordinal, case-sensitive comparison. Only the exact text "OK" counts as
            // success, so any database message and every "Error: ..." text yield false.
            return pResult.Equals("OK");
        }
        [WebMethod]
        public bool UpdatePortFolio(string pCode, string pName, string pComment, string pUserId, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection oSqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand oSqlCommand = new SqlCommand("SWIFT_SP_UPDATE_PORTFOLIO", oSqlConnection);
                    oSqlCommand.CommandType = CommandType.StoredProcedure;
                    oSqlCommand.Parameters.Add("@CODE_PORTFOLIO", SqlDbType.VarChar).Value = pCode;
                    oSqlCommand.Parameters.Add("@NAME_PORTFOLIO", SqlDbType.VarChar).Value = pName;
                    oSqlCommand.Parameters.Add("@COMMENT", SqlDbType.VarChar).Value = pComment;
                    oSqlCommand.Parameters.Add("@LAST_UPDATE_BY", SqlDbType.VarChar).Value = pUserId;
                    oSqlCommand.Parameters.Add("@pResult", SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;

                    oSqlConnection.Open();
                    oSqlCommand.ExecuteNonQuery();
                    // This is read only after the procedure has run, as in InsertPortFolio. A
                    // DBNull output therefore becomes an empty string, and the return value is
                    // false.
                    pResult = oSqlCommand.Parameters["@pResult"].Value.ToString();
                }
            }
            catch (Exception oException)
            {
                if (oException is DbException)
                {
                    pResult = ExceptionClassifier.HumanReadMessage((System.Data.Common.DbException)oException);
                }
                else
                {
                    pResult = string.Format("Error: " + oException.Message);
                }
            }
            return pResult.Equals("OK");
        }
        [WebMethod]
        public bool DeletePortFolio(string pCode, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection oSqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand oSqlCommand = new SqlCommand("SWIFT_SP_DELETE_PORTFOLIO", oSqlConnection);
                    oSqlCommand.CommandType = CommandType.StoredProcedure;
                    oSqlCommand.Parameters.Add("@CODE_PORTFOLIO", SqlDbType.VarChar).Value = pCode;
                    // This method gets the same 250-character output parameter as the insert and
                    // update methods, so callers parse every write result the same way.
                    oSqlCommand.Parameters.Add("@pResult", SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                    oSqlConnection.Open();
                    oSqlCommand.ExecuteNonQuery();
                    pResult = oSqlCommand.Parameters["@pResult"].Value.ToString();
                }
            }
            catch (Exception oException)
            {
                if (oException is DbException)
                {
                    pResult = ExceptionClassifier.HumanReadMessage((System.Data.Common.DbException)oException);
                }
                else
                {
                    pResult = string.Format("Error: " + oException.Message);
                }
            }
            return pResult.Equals("OK");
        }

        /// <summary>
        /// Returns every row and column of SWIFT_VIEW_PORTFOLIO. It runs a plain SQL text query
        /// rather than a procedure, so there is no output parameter, and pResult is set to "OK" by
        /// this method, not by the database.
        /// </summary>
        [WebMethod]
        public DataTable GetPortFolio(ref string pResult, string pCn)
        {
            // ASMX XML serialization of a DataTable needs a TableName, so each read method names
            // its table. The table is created before the try so that an object is returned even
            // when the query fails.
            DataTable oResultset = new DataTable("GetPortFolio");
            try
            {
                using (SqlConnection oSqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand oSqlCommand = new SqlCommand("SELECT * FROM SWIFT_VIEW_PORTFOLIO", oSqlConnection);
                    oSqlCommand.CommandType = CommandType.Text;
                    SqlDataAdapter oSqlDataAdapter = new SqlDataAdapter(oSqlCommand);

                    oSqlConnection.Open();
                    // Fill leaves the connection in the state it found it. Because the connection
                    // was opened above, it stays open until the using block disposes it.
                    oSqlDataAdapter.Fill(oResultset);
                    // This line is reached only if Fill finished without throwing.
                    pResult = "OK";
                }
            }
            catch (Exception oException)
            {
                if (oException is DbException)
                {
                    pResult = ExceptionClassifier.HumanReadMessage((System.Data.Common.DbException)oException);
                }
                else
                {
                    pResult = string.Format("Error: " + oException.Message);
                }
            }
            // On failure the returned table is empty, or holds whatever rows were loaded before
            // the error. Callers must check pResult rather than the row count, because an empty
            // view also yields zero rows with "OK".
            return oResultset;
        }



        [WebMethod]
        public bool InsertPortFolioBySeller(string pCodePortfolio, string pCodeSeller, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection oSqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand oSqlCommand = new SqlCommand("SWIFT_SP_INSERT_PORTFOLIO_BY_SELLER", oSqlConnection);
                    oSqlCommand.CommandType = CommandType.StoredProcedure;
                    oSqlCommand.Parameters.Add("@CODE_PORTFOLIO", SqlDbType.VarChar).Value = pCodePortfolio;
                    oSqlCommand.Parameters.Add("@CODE_SELLER", SqlDbType.VarChar).Value = pCodeSeller;
                    // The output parameter is added after the inputs. SqlClient binds
                    // stored-procedure parameters by name, so this order is not what matters; the
                    // name must match the procedure's declaration.
                    oSqlCommand.Parameters.Add("@pResult", SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;

                    oSqlConnection.Open();
                    oSqlCommand.ExecuteNonQuery();
                    pResult = oSqlCommand.Parameters["@pResult"].Value.ToString();
                }
            }
            catch (Exception oException)
            {
                if (oException is DbException)
                {
                    pResult = ExceptionClassifier.HumanReadMessage((System.Data.Common.DbException)oException);
                }
                else
                {
                    pResult = string.Format("Error: " + oException.Message);
                }
            }
            return pResult.Equals("OK");
        }
        /// <summary>
        /// Only the seller code is sent to SWIFT_SP_DELETE_PORTFOLIO_BY_SELLER; no portfolio code
        /// is passed. It follows the same "OK" convention.
        /// </summary>
        [WebMethod]
        public bool DeletePortFolioBySeller(string pCodeSeller, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection oSqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand oSqlCommand = new SqlCommand("SWIFT_SP_DELETE_PORTFOLIO_BY_SELLER", oSqlConnection);
                    oSqlCommand.CommandType = CommandType.StoredProcedure;
                    oSqlCommand.Parameters.Add("@CODE_SELLER", SqlDbType.VarChar).Value = pCodeSeller;
                    oSqlCommand.Parameters.Add("@pResult", SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                    oSqlConnection.Open();
                    oSqlCommand.ExecuteNonQuery();
                    // pResult is overwritten with whatever text the procedure returned. Any value
                    // the caller sent in through ref is discarded on this path.
                    pResult = oSqlCommand.Parameters["@pResult"].Value.ToString();
                }
            }
            catch (Exception oException)
            {
                if (oException is DbException)
                {
                    pResult = ExceptionClassifier.HumanReadMessage((System.Data.Common.DbException)oException);
                }
                else
                {
                    pResult = string.Format("Error: " + oException.Message);
                }
            }
            return pResult.Equals("OK");
        }

        [WebMethod]
        public bool DeleteAllPortFolioBySeller(string pCodePortfolio, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection oSqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand oSqlCommand = new SqlCommand("SWIFT_SP_DELETE_ALL_PORTFOLIO_BY_SELLER", oSqlConnection);
                    oSqlCommand.CommandType = CommandType.StoredProcedure;
                    oSqlCommand.Parameters.Add("@CODE_PORTFOLIO", SqlDbType.VarChar).Value = pCodePortfolio;
                    oSqlCommand.Parameters.Add("@pResult", SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                    oSqlConnection.Open();
                    oSqlCommand.ExecuteNonQuery();
                    pResult = oSqlCommand.Parameters["@pResult"].Value.ToString();
                }
            }
            catch (Exception oException)
            {
                if (oException is DbException)
                {
                    pResult = ExceptionClassifier.HumanReadMessage((System.Data.Common.DbException)oException);
                }
                else
                {
                    pResult = string.Format("Error: " + oException.Message);
                }
            }
            return pResult.Equals("OK");
        }

        [WebMethod]
        public DataTable GetPortFolioSellerAvailable(string pCodePortfolio, ref string pResult, string pCn)
        {
            DataTable oResultset = new DataTable("GetPortFolioSellerAvailable");
            try
            {
                using (SqlConnection oSqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand oSqlCommand = new SqlCommand("SWIFT_SP_GET_PORTFOLIO_SELLERS_AVAILABLE", oSqlConnection);
                    // The adapter runs its command exactly as configured here. Without
                    // StoredProcedure, the procedure name would be sent as SQL text and
                    // @CODE_PORTFOLIO would not be bound as a procedure argument.
                    oSqlCommand.CommandType = CommandType.StoredProcedure;
                    oSqlCommand.Parameters.Add("@CODE_PORTFOLIO", SqlDbType.VarChar).Value = pCodePortfolio;
                    // The command becomes the adapter's SelectCommand. No insert, update or delete
                    // commands are set, because the table is only filled, never written back.
                    SqlDataAdapter oSqlDataAdapter = new SqlDataAdapter(oSqlCommand);

                    oSqlConnection.Open();
                    oSqlDataAdapter.Fill(oResultset);
                    // This status is set locally after Fill. It does not reflect any message from
                    // the procedure.
                    pResult = "OK";
                }
            }
            catch (Exception oException)
            {
                if (oException is DbException)
                {
                    pResult = ExceptionClassifier.HumanReadMessage((System.Data.Common.DbException)oException);
                }
                else
                {
                    pResult = string.Format("Error: " + oException.Message);
                }
            }
            return oResultset;
        }

        /// <summary>
        /// Same flow as GetPortFolioSellerAvailable, but it reads
        /// SWIFT_SP_GET_PORTFOLIO_SELLERS_ASSIGNED into a table named GetPortFolioSellerAssigned.
        /// Failures leave that table empty or partly filled and put the message in pResult.
        /// </summary>
        [WebMethod]
        public DataTable GetPortFolioSellerAssigned(string pCodePortfolio, ref string pResult, string pCn)
        {
            DataTable oResultset = new DataTable("GetPortFolioSellerAssigned");
            try
            {
                using (SqlConnection oSqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand oSqlCommand = new SqlCommand("SWIFT_SP_GET_PORTFOLIO_SELLERS_ASSIGNED", oSqlConnection);
                    oSqlCommand.CommandType = CommandType.StoredProcedure;
                    oSqlCommand.Parameters.Add("@CODE_PORTFOLIO", SqlDbType.VarChar).Value = pCodePortfolio;
                    SqlDataAdapter oSqlDataAdapter = new SqlDataAdapter(oSqlCommand);

                    oSqlConnection.Open();
                    oSqlDataAdapter.Fill(oResultset);
                    pResult = "OK";
                }
            }
            catch (Exception oException)
            {
                if (oException is DbException)
                {
                    pResult = ExceptionClassifier.HumanReadMessage((System.Data.Common.DbException)oException);
                }
                else
                {
                    pResult = string.Format("Error: " + oException.Message);
                }
            }
            return oResultset;
        }



        [WebMethod]
        public bool InsertPortFolioBySku(string pCodePortfolio, string pCodeSku, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection oSqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand oSqlCommand = new SqlCommand("SWIFT_SP_INSERT_PORTFOLIO_BY_SKU", oSqlConnection);
                    oSqlCommand.CommandType = CommandType.StoredProcedure;
                    oSqlCommand.Parameters.Add("@CODE_PORTFOLIO", SqlDbType.VarChar).Value = pCodePortfolio;
                    oSqlCommand.Parameters.Add("@CODE_SKU", SqlDbType.VarChar).Value = pCodeSku;
                    oSqlCommand.Parameters.Add("@pResult", SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;

                    oSqlConnection.Open();
                    oSqlCommand.ExecuteNonQuery();
                    // An empty string here, from a DBNull output, makes the method return false
                    // even though ExecuteNonQuery did not throw.
                    pResult = oSqlCommand.Parameters["@pResult"].Value.ToString();
                }
            }
            catch (Exception oException)
            {
                if (oException is DbException)
                {
                    pResult = ExceptionClassifier.HumanReadMessage((System.Data.Common.DbException)oException);
                }
                else
                {
                    pResult = string.Format("Error: " + oException.Message);
                }
            }
            return pResult.Equals("OK");
        }
        /// <summary>
        /// Unlike DeletePortFolioBySeller, this method sends both the portfolio code and the SKU
        /// code, so the procedure receives the exact pair to remove.
        /// </summary>
        [WebMethod]
        public bool DeletePortFolioBySku(string pCodePortfolio, string pCodeSku, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection oSqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand oSqlCommand = new SqlCommand("SWIFT_SP_DELETE_PORTFOLIO_BY_SKU", oSqlConnection);
                    oSqlCommand.CommandType = CommandType.StoredProcedure;
                    oSqlCommand.Parameters.Add("@CODE_PORTFOLIO", SqlDbType.VarChar).Value = pCodePortfolio;
                    oSqlCommand.Parameters.Add("@CODE_SKU", SqlDbType.VarChar).Value = pCodeSku;
                    oSqlCommand.Parameters.Add("@pResult", SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                    oSqlConnection.Open();
                    oSqlCommand.ExecuteNonQuery();
                    pResult = oSqlCommand.Parameters["@pResult"].Value.ToString();
                }
            }
            catch (Exception oException)
            {
                if (oException is DbException)
                {
                    // Database errors raised by the delete procedure are turned into readable text
                    // here. The method then returns false, because that text is not "OK".
                    pResult = ExceptionClassifier.HumanReadMessage((System.Data.Common.DbException)oException);
                }
                else
                {
                    pResult = string.Format("Error: " + oException.Message);
                }
            }
            return pResult.Equals("OK");
        }

        /// <summary>
        /// Sends only the portfolio code to SWIFT_SP_DELETE_ALL_PORTFOLIO_BY_SKU and reports
        /// through pResult and the "OK" comparison like the other write methods.
        /// </summary>
        [WebMethod]
        public bool DeleteAllPortFolioBySku(string pCodePortfolio, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection oSqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand oSqlCommand = new SqlCommand("SWIFT_SP_DELETE_ALL_PORTFOLIO_BY_SKU", oSqlConnection);
                    oSqlCommand.CommandType = CommandType.StoredProcedure;
                    oSqlCommand.Parameters.Add("@CODE_PORTFOLIO", SqlDbType.VarChar).Value = pCodePortfolio;
                    oSqlCommand.Parameters.Add("@pResult", SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                    oSqlConnection.Open();
                    oSqlCommand.ExecuteNonQuery();
                    // The procedure's own message is the only success signal. ExecuteNonQuery's
                    // affected-row count is not checked, so a run that touches zero rows still
                    // returns true if @pResult is "OK".
                    pResult = oSqlCommand.Parameters["@pResult"].Value.ToString();
                }
            }
            catch (Exception oException)
            {
                if (oException is DbException)
                {
                    pResult = ExceptionClassifier.HumanReadMessage((System.Data.Common.DbException)oException);
                }
                else
                {
                    pResult = string.Format("Error: " + oException.Message);
                }
            }
            return pResult.Equals("OK");
        }

        /// <summary>
        /// Reads SWIFT_SP_GET_PORTFOLIO_SKU_AVAILABLE for one portfolio code into a table named
        /// GetPortFolioSkuAvailable. It sets pResult to "OK" once Fill completes.
        /// </summary>
        [WebMethod]
        public DataTable GetPortFolioSkuAvailable(string pCodePortfolio, ref string pResult, string pCn)
        {
            DataTable oResultset = new DataTable("GetPortFolioSkuAvailable");
            try
            {
                using (SqlConnection oSqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand oSqlCommand = new SqlCommand("SWIFT_SP_GET_PORTFOLIO_SKU_AVAILABLE", oSqlConnection);
                    oSqlCommand.CommandType = CommandType.StoredProcedure;
                    oSqlCommand.Parameters.Add("@CODE_PORTFOLIO", SqlDbType.VarChar).Value = pCodePortfolio;
                    SqlDataAdapter oSqlDataAdapter = new SqlDataAdapter(oSqlCommand);

                    oSqlConnection.Open();
                    // Fill builds the table's columns from the result set the procedure returns,
                    // so the returned schema follows that procedure's column list.
                    oSqlDataAdapter.Fill(oResultset);
                    pResult = "OK";
                }
            }
            catch (Exception oException)
            {
                if (oException is DbException)
                {
                    pResult = ExceptionClassifier.HumanReadMessage((System.Data.Common.DbException)oException);
                }
                else
                {
                    // Non-database failures, such as a missing configuration entry, arrive here.
                    // The caller receives "Error: " followed by the exception message, along with
                    // an empty table.
                    pResult = string.Format("Error: " + oException.Message);
                }
            }
            return oResultset;
        }

        /// <summary>
        /// Same flow as GetPortFolioSkuAvailable, but it reads SWIFT_SP_GET_PORTFOLIO_SKU_ASSIGNED
        /// into a table named GetPortFolioSkuAssigned. The portfolio code is its only input.
        /// </summary>
        [WebMethod]
        public DataTable GetPortFolioSkuAssigned(string pCodePortfolio, ref string pResult, string pCn)
        {
            DataTable oResultset = new DataTable("GetPortFolioSkuAssigned");
            try
            {
                using (SqlConnection oSqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand oSqlCommand = new SqlCommand("SWIFT_SP_GET_PORTFOLIO_SKU_ASSIGNED", oSqlConnection);
                    oSqlCommand.CommandType = CommandType.StoredProcedure;
                    oSqlCommand.Parameters.Add("@CODE_PORTFOLIO", SqlDbType.VarChar).Value = pCodePortfolio;
                    SqlDataAdapter oSqlDataAdapter = new SqlDataAdapter(oSqlCommand);

                    oSqlConnection.Open();
                    oSqlDataAdapter.Fill(oResultset);
                    // "OK" here means only that Fill completed. A portfolio code with no matching
                    // rows still produces "OK" and an empty table.
                    pResult = "OK";
                }
            }
            catch (Exception oException)
            {
                if (oException is DbException)
                {
                    pResult = ExceptionClassifier.HumanReadMessage((System.Data.Common.DbException)oException);
                }
                else
                {
                    pResult = string.Format("Error: " + oException.Message);
                }
            }
            // The table is returned whether or not the query succeeded, so pResult is the only
            // reliable indicator of failure for this method.
            return oResultset;
        }
    }
}
