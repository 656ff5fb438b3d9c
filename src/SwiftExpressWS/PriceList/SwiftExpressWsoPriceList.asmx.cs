/*
 * Exposes price-list maintenance as ASMX web methods over SQL Server: creating, updating and
 * deleting price lists, linking them to customers and to SKUs with a cost, and reading lists and
 * links back as DataTables. Each method opens its own connection from the "connectionString"
 * configuration entry, runs one stored procedure or query, and releases the connection when its
 * using block ends, so calls share no state and can be made in any order. Write methods return
 * true only when the procedure's 250-character @pResult output equals "OK". Read methods set
 * pResult to "OK" themselves. Any exception is turned into a message in pResult rather than thrown
 * to the SOAP caller.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
using MobilityScm.Verticial.Excepciones;
using System.Data.Common;

namespace SwiftExpressWS.PriceList
{
    /// <summary>
    /// The service is bound to WS-I Basic Profile 1.1, so its web methods keep distinct names.
    /// Callers learn the outcome of each method through its by-reference pResult string, not
    /// through SOAP faults.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWsoPriceList : System.Web.Services.WebService
    {
        //insert priceList
        [WebMethod]
        public Boolean InsertPriceList(string pCode, string pName, string pComment, string pUserId, ref string pResult, string pCn)
        {
            // Everything that can fail sits inside this try, including a missing
            // "connectionString" entry. A missing entry makes the indexer return null, so ToString
            // throws and the general catch below reports it.
            try
            {
                // The using block closes and disposes the connection on both the normal path and
                // when an exception propagates to the catches.
                using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {


                    // The procedure name alone is the command text; CommandType.StoredProcedure on
                    // the next line makes ADO.NET call it as a procedure instead of parsing it as
                    // SQL.
                    SqlCommand comm = new SqlCommand("SWIFT_SP_INSERT_PRICE_LIST", cnn);
                    comm.CommandType = CommandType.StoredProcedure;
                    // VarChar parameters are given no size, so ADO.NET infers it from each value.
                    // A null argument leaves the parameter unsent, and the procedure's resulting
                    // error arrives as a DbException.
                    comm.Parameters.Add("@CODE_PRICE_LIST", System.Data.SqlDbType.VarChar).Value = pCode;
                    comm.Parameters.Add("@NAME_PRICE_LIST", System.Data.SqlDbType.VarChar).Value = pName;
                    comm.Parameters.Add("@COMMENT", System.Data.SqlDbType.VarChar).Value = pComment;
                    comm.Parameters.Add("@LAST_UPDATE_BY", System.Data.SqlDbType.VarChar).Value = pUserId;
                    // An output VarChar needs an explicit size or execution throws; 250 caps the
                    // message the procedure can return, and longer text is cut.
                    comm.Parameters.Add("@pResult", System.Data.SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                    // The connection is opened only after the command is fully built and is held
                    // just for the single ExecuteNonQuery call.
                    cnn.Open();
                    comm.ExecuteNonQuery();
                    // Output values are readable only after execution. If the procedure leaves
                    // @pResult unset, the DBNull converts to an empty string and the method
                    // returns false.
                    pResult = comm.Parameters["@pResult"].Value.ToString();

                }
            }
            catch (DbException dbex)
            {
                // SqlException derives from DbException, so server-side errors land here. The
                // general catch must follow this one, because C# rejects a general catch placed
                // before a more specific one.
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
            }
            catch (Exception ex)
            {
                // Non-database failures, such as configuration or connection-string problems,
                // become "Error: " plus the exception message, which never equals "OK".
                pResult = String.Format("Error: " + ex.Message);
            }

            // Equals is ordinal and case-sensitive, so "ok" or "OK " from the procedure counts as
            // failure. The same string is handed back through pResult for display.
            return pResult.Equals("OK");
        }
        //Update priceList
        [WebMethod]
        public Boolean UpdatePriceList(string pCode, string pName, string pComment, string pUserId, ref string pResult, string pCn)
        {
            try
            {
                // Built like InsertPriceList, with the same four inputs and output, but calling
                // the update procedure; the list code identifies the row to change.
                using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {


                    SqlCommand comm = new SqlCommand("SWIFT_SP_UPDATE_PRICE_LIST", cnn);
                    comm.CommandType = CommandType.StoredProcedure;
                    comm.Parameters.Add("@CODE_PRICE_LIST", System.Data.SqlDbType.VarChar).Value = pCode;
                    comm.Parameters.Add("@NAME_PRICE_LIST", System.Data.SqlDbType.VarChar).Value = pName;
                    comm.Parameters.Add("@COMMENT", System.Data.SqlDbType.VarChar).Value = pComment;
                    comm.Parameters.Add("@LAST_UPDATE_BY", System.Data.SqlDbType.VarChar).Value = pUserId;
                    comm.Parameters.Add("@pResult", System.Data.SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                    cnn.Open();
                    comm.ExecuteNonQuery();
                    // As in the insert, success depends solely on the text the procedure writes to
                    // @pResult.
                    pResult = comm.Parameters["@pResult"].Value.ToString();

                }
            }
            catch (DbException dbex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
            }
            catch (Exception ex)
            {
                pResult = String.Format("Error: " + ex.Message);
            }

            return pResult.Equals("OK");
        }
        //Delete priceList
        [WebMethod]
        public Boolean DeletePriceList(string pCode, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {


                    // Deletion is keyed by the price-list code alone; whether linked customer or
                    // SKU rows block or follow the delete is decided by the procedure.
                    SqlCommand comm = new SqlCommand("SWIFT_SP_DELETE_PRICE_LIST", cnn);
                    comm.CommandType = CommandType.StoredProcedure;
                    comm.Parameters.Add("@CODE_PRICE_LIST", System.Data.SqlDbType.VarChar).Value = pCode;
                    comm.Parameters.Add("@pResult", System.Data.SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                    cnn.Open();
                    comm.ExecuteNonQuery();
                    // A code that matches nothing still yields whatever message the procedure
                    // sets, so the return value reflects that message, not a row count.
                    pResult = comm.Parameters["@pResult"].Value.ToString();

                }
            }
            catch (DbException dbex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
            }
            catch (Exception ex)
            {
                pResult = String.Format("Error: " + ex.Message);
            }

            return pResult.Equals("OK");
        }
        //get pricelist information
        [WebMethod]
        public DataTable GetPriceList(ref string pResult, string pCn)
        {
            // The table is named because a DataTable returned from a web method cannot be
            // XML-serialized without a TableName; the name also labels the result for the client.
            DataTable res = new DataTable("GetPriceList");

            try
            {
                using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    // Plain SQL text with no parameters returns every column and row of the view,
                    // so the client's columns follow the view's definition.
                    SqlCommand comm = new SqlCommand("SELECT * FROM SWIFT_VIEW_PRICE_LIST", cnn);
                    comm.CommandType = CommandType.Text;
                    SqlDataAdapter da = new SqlDataAdapter(comm);
                    cnn.Open();
                    // Fill adds one row per result row. On failure the method still returns this
                    // table, empty or partly filled, so callers must check pResult before using
                    // it.
                    da.Fill(res);
                    // "OK" is set here in code, not read from the database, so an empty result is
                    // still reported as success.
                    pResult = "OK";

                }
            }
            catch (DbException dbex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
            }
            catch (Exception ex)
            {
                pResult = string.Format("Error: " + ex.Message);
            }

            return res;

        }
        
        /*#############   METODOS DE LISTAS DE PRECIO POR CLIENTE   ##############*/
        //insert pricelist by customer
        [WebMethod]
        public Boolean InsertPriceListCustomer(string pCodePriceList, string pCodeCustomer, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {


                    // Links one customer to one price list. Both codes are required inputs, and
                    // duplicate or unknown codes are judged by the procedure through @pResult.
                    SqlCommand comm = new SqlCommand("SWIFT_SP_INSERT_PRICE_LIST_BY_CUSTOMER", cnn);
                    comm.CommandType = CommandType.StoredProcedure;
                    comm.Parameters.Add("@CODE_PRICE_LIST", System.Data.SqlDbType.VarChar).Value = pCodePriceList;
                    comm.Parameters.Add("@CODE_CUSTOMER", System.Data.SqlDbType.VarChar).Value = pCodeCustomer;
                    comm.Parameters.Add("@pResult", System.Data.SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                    cnn.Open();
                    comm.ExecuteNonQuery();
                    pResult = comm.Parameters["@pResult"].Value.ToString();

                }
            }
            catch (DbException dbex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
            }
            catch (Exception ex)
            {
                pResult = String.Format("Error: " + ex.Message);
            }

            return pResult.Equals("OK");
        }

        //Delete pricelist by customer
        [WebMethod]
        public Boolean DeletePriceListCustomer(string pCodeCustomer, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {


                    // Only the customer code is sent, so the procedure removes that customer's
                    // price-list link without being told which list it belongs to.
                    SqlCommand comm = new SqlCommand("SWIFT_SP_DELETE_PRICE_LIST_BY_CUSTOMER", cnn);
                    comm.CommandType = CommandType.StoredProcedure;
                    comm.Parameters.Add("@CODE_CUSTOMER", System.Data.SqlDbType.VarChar).Value = pCodeCustomer;
                    comm.Parameters.Add("@pResult", System.Data.SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                    cnn.Open();
                    comm.ExecuteNonQuery();
                    pResult = comm.Parameters["@pResult"].Value.ToString();

                }
            }
            catch (DbException dbex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
            }
            catch (Exception ex)
            {
                pResult = String.Format("Error: " + ex.Message);
            }

            return pResult.Equals("OK");
        }
        //Delete all customers of a pricelist
        [WebMethod]
        public Boolean DeleteAllPriceListCustomer(string pCodePriceList, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {


                    // Removes every customer link of the given price list in one call; the list
                    // itself is left to DeletePriceList.
                    SqlCommand comm = new SqlCommand("SWIFT_SP_DELETE_ALL_PRICE_LIST_BY_CUSTOMER", cnn);
                    comm.CommandType = CommandType.StoredProcedure;
                    comm.Parameters.Add("@CODE_PRICE_LIST", System.Data.SqlDbType.VarChar).Value = pCodePriceList;
                    comm.Parameters.Add("@pResult", System.Data.SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                    cnn.Open();
                    comm.ExecuteNonQuery();
                    pResult = comm.Parameters["@pResult"].Value.ToString();

                }
            }
            catch (DbException dbex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
            }
            catch (Exception ex)
            {
                pResult = String.Format("Error: " + ex.Message);
            }

            return pResult.Equals("OK");
        }
        //get pricelist customer available by pricelist
        [WebMethod]
        public DataTable GetPriceListCustomerAvailable(string pCodePriceList, ref string pResult, string pCn)
        {
            // Same shape as GetPriceList, but the rows come from a procedure filtered by the
            // price-list code passed in.
            DataTable res = new DataTable("GetPriceListCustomerAvailable");

            try
            {
                using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand comm = new SqlCommand("SWIFT_SP_GET_PRICE_LIST_CUSTOMER_AVAILABLE", cnn);
                    comm.CommandType = CommandType.StoredProcedure;
                    // The code is the procedure's only input; the result is taken from the first
                    // result set Fill receives.
                    comm.Parameters.Add("@CODE_PRICE_LIST", System.Data.SqlDbType.VarChar).Value = pCodePriceList;
                    SqlDataAdapter da = new SqlDataAdapter(comm);
                    cnn.Open();
                    da.Fill(res);
                    pResult = "OK";

                }
            }
            catch (DbException dbex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
            }
            catch (Exception ex)
            {
                pResult = string.Format("Error: " + ex.Message);
            }

            return res;

        }
        //get pricelist customer assigned by pricelist
        [WebMethod]
        public DataTable GetPriceListCustomerAssigned(string pCodePortfolio, ref string pResult, string pCn)
        {
            DataTable res = new DataTable("GetPriceListCustomerAssigned");

            try
            {
                using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand comm = new SqlCommand("SWIFT_SP_GET_PRICE_LIST_CUSTOMER_ASSIGNED", cnn);
                    comm.CommandType = CommandType.StoredProcedure;
                    // The value of pCodePortfolio is sent as the price-list code, so callers pass
                    // a price-list code in that argument.
                    comm.Parameters.Add("@CODE_PRICE_LIST", System.Data.SqlDbType.VarChar).Value = pCodePortfolio;
                    SqlDataAdapter da = new SqlDataAdapter(comm);
                    cnn.Open();
                    da.Fill(res);
                    // As with the other reads, no assigned customers still returns an empty table
                    // with pResult "OK".
                    pResult = "OK";

                }
            }
            catch (DbException dbex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
            }
            catch (Exception ex)
            {
                pResult = string.Format("Error: " + ex.Message);
            }

            return res;

        }
        /*#############   METODOS DE LISTAS DE PRECIO POR SKU   ##############*/
        //insert pricelist by sku
        [WebMethod]
        public Boolean InsertPriceListBySku(string pCodePriceList, string pCodeSku, decimal pCost, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {


                    // Links a SKU to a price list with its cost, giving the list a price per
                    // product.
                    SqlCommand comm = new SqlCommand("SWIFT_SP_INSERT_PRICE_LIST_BY_SKU", cnn);
                    comm.CommandType = CommandType.StoredProcedure;
                    comm.Parameters.Add("@CODE_PRICE_LIST", System.Data.SqlDbType.VarChar).Value = pCodePriceList;
                    comm.Parameters.Add("@CODE_SKU", System.Data.SqlDbType.VarChar).Value = pCodeSku;
                    // The cost is sent as SQL decimal without an explicit precision or scale, so
                    // both are taken from the value passed, for example 12.50 goes with scale 2.
                    comm.Parameters.Add("@COST", System.Data.SqlDbType.Decimal).Value = pCost;
                    comm.Parameters.Add("@pResult", System.Data.SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                    cnn.Open();
                    comm.ExecuteNonQuery();
                    pResult = comm.Parameters["@pResult"].Value.ToString();

                }
            }
            catch (DbException dbex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
            }
            catch (Exception ex)
            {
                pResult = String.Format("Error: " + ex.Message);
            }

            return pResult.Equals("OK");
        }
        //Delete pricelist by sku
        [WebMethod]
        public Boolean DeletePriceListBySku(string pCodePriceList,string pCodeSku, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {


                    // Both the list code and the SKU code are sent, so only that single SKU entry
                    // of that list is targeted.
                    SqlCommand comm = new SqlCommand("SWIFT_SP_DELETE_PRICE_LIST_BY_SKU", cnn);
                    comm.CommandType = CommandType.StoredProcedure;
                    comm.Parameters.Add("@CODE_PRICE_LIST", System.Data.SqlDbType.VarChar).Value = pCodePriceList;
                    comm.Parameters.Add("@CODE_SKU", System.Data.SqlDbType.VarChar).Value = pCodeSku;
                    comm.Parameters.Add("@pResult", System.Data.SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                    cnn.Open();
                    comm.ExecuteNonQuery();
                    pResult = comm.Parameters["@pResult"].Value.ToString();

                }
            }
            catch (DbException dbex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
            }
            catch (Exception ex)
            {
                pResult = String.Format("Error: " + ex.Message);
            }

            return pResult.Equals("OK");
        }
        //Delete all skus of a pricelist
        [WebMethod]
        public Boolean DeleteAllPriceListBySku(string pCodePriceList, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {


                    // Removes every SKU entry of the list in one call, leaving the list header and
                    // its customer links to the other methods.
                    SqlCommand comm = new SqlCommand("SWIFT_SP_DELETE_ALL_PRICE_LIST_BY_SKU", cnn);
                    comm.CommandType = CommandType.StoredProcedure;
                    comm.Parameters.Add("@CODE_PRICE_LIST", System.Data.SqlDbType.VarChar).Value = pCodePriceList;
                    comm.Parameters.Add("@pResult", System.Data.SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                    cnn.Open();
                    comm.ExecuteNonQuery();
                    pResult = comm.Parameters["@pResult"].Value.ToString();

                }
            }
            catch (DbException dbex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
            }
            catch (Exception ex)
            {
                pResult = String.Format("Error: " + ex.Message);
            }

            return pResult.Equals("OK");
        }
        //get pricelist Sku available by pricelist
        [WebMethod]
        public DataTable GetPriceListSkuAvailable(string pCodePriceList, ref string pResult, string pCn)
        {
            DataTable res = new DataTable("GetPriceListSkuAvailable");

            try
            {
                using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    // Returns the SKUs the procedure considers available for this price list; the
                    // counterpart of GetPriceListSkuAssigned below.
                    SqlCommand comm = new SqlCommand("SWIFT_SP_GET_PRICE_LIST_SKU_AVAILABLE", cnn);
                    comm.CommandType = CommandType.StoredProcedure;
                    comm.Parameters.Add("@CODE_PRICE_LIST", System.Data.SqlDbType.VarChar).Value = pCodePriceList;
                    SqlDataAdapter da = new SqlDataAdapter(comm);
                    cnn.Open();
                    da.Fill(res);
                    // pResult is set only after Fill returns, so a failure partway leaves the
                    // message from the catch instead.
                    pResult = "OK";

                }
            }
            catch (DbException dbex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
            }
            catch (Exception ex)
            {
                pResult = string.Format("Error: " + ex.Message);
            }

            return res;

        }
        //get pricelist Sku assigned by pricelist
        [WebMethod]
        public DataTable GetPriceListSkuAssigned(string pCodePriceList, ref string pResult, string pCn)
        {
            DataTable res = new DataTable("GetPriceListSkuAssigned");

            try
            {
                using (SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    // Reads the SKUs already on the list, with whatever cost columns the procedure
                    // chooses to return.
                    SqlCommand comm = new SqlCommand("SWIFT_SP_GET_PRICE_LIST_SKU_ASSIGNED", cnn);
                    comm.CommandType = CommandType.StoredProcedure;
                    comm.Parameters.Add("@CODE_PRICE_LIST", System.Data.SqlDbType.VarChar).Value = pCodePriceList;
                    SqlDataAdapter da = new SqlDataAdapter(comm);
                    cnn.Open();
                    da.Fill(res);
                    pResult = "OK";

                }
            }
            catch (DbException dbex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
            }
            catch (Exception ex)
            {
                pResult = string.Format("Error: " + ex.Message);
            }

            // The table is returned even after an error, so the client reads pResult to tell an
            // empty list from a failed call.
            return res;

        }
    }
}
