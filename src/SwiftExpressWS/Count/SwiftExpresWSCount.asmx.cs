/*
 * Exposes SOAP web methods for cycle counts stored in SQL Server. They read counts by warehouse,
 * batch, location or counted SKU, read headers by date range or by id, create a header, add detail
 * lines, and update, cancel or delete counts by id. Each call opens its own connection from the
 * "connectionString" entry and runs one stored procedure or view query, so no state is shared
 * between calls. Reads return a DataSet, or null with a readable message in the ref pResult
 * argument where the method has one. Writes return "OK" or error text instead of throwing, so the
 * caller decides what a failure means from the returned string.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Services;
using MobilityScm.Verticial.Excepciones;

namespace SwiftExpressWS.Count
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpresWSCount : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns the count rows for one warehouse from SWIFT_SP_GET_WAREHOUSE_COUNT. The
        /// connection is built before the try, so it is disposed at method exit, and a failure
        /// building it is not caught and leaves pResult untouched.
        /// </summary>
        [WebMethod]
        public DataSet GetWarehouseCount(string cn, string warehouse, ref string pResult)
        {
            var lDt = new DataSet();
            using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
        
            try
            {

                conn.Open();

                var cmdd2 = new SqlCommand("SWIFT_SP_GET_WAREHOUSE_COUNT", conn) { CommandType = CommandType.StoredProcedure };

                var param9 = cmdd2.CreateParameter();

                param9.ParameterName = "@WAREHOUSE";
                param9.Value = warehouse;

                cmdd2.Parameters.Add(param9);


                var da2 = new SqlDataAdapter(cmdd2);

                // Any exception other than a DbException, such as one from the adapter, is not
                // caught here and reaches the client as a SOAP fault.
                cmdd2.ExecuteNonQuery();
             
                da2.Fill(lDt);

                conn.Close();
                return lDt;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Creates a count header from five string values and returns whatever rows the procedure
        /// selects back. The catch takes every exception type and returns null without a message,
        /// so null is the only failure signal a caller gets.
        /// </summary>
        [WebMethod]
        public DataSet InsertCountHeader(string cn, string countType, string countName, string countAssignedTo, string assignedBy, string seq)
        {
            var pData = new DataSet();
            using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
        
            try
            {
                conn.Open();
               
                var cmdd = new SqlCommand("SWIFT_SP_INSERT_COUNT_HEADER", conn) { CommandType = CommandType.StoredProcedure };

                var param = cmdd.CreateParameter();
                var param2 = cmdd.CreateParameter();
                var param3 = cmdd.CreateParameter();
                var param4 = cmdd.CreateParameter();
                var param5 = cmdd.CreateParameter();

                param.ParameterName = "@COUNT_TYPE";
                param.Value = countType;

                param2.ParameterName = "@COUNT_NAME";
                param2.Value = countName;

                param3.ParameterName = "@COUNT_ASSIGNED_TO";
                param3.Value = countAssignedTo;

                param4.ParameterName = "@ASSIGNED_BY";
                param4.Value = assignedBy;

                param5.ParameterName = "@SEQ";
                param5.Value = seq;

                cmdd.Parameters.Add(param);
                cmdd.Parameters.Add(param2);
                cmdd.Parameters.Add(param3);
                cmdd.Parameters.Add(param4);
                cmdd.Parameters.Add(param5);


                var da = new SqlDataAdapter(cmdd);
             
                // Fill is the only execution of the procedure in this method, so the insert runs
                // once. Any rows it selects arrive in the DataSet's first table, named "Table".
                da.Fill(pData);
                 
                conn.Close();

                return pData;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends countId and correlative as strings to SWIFT_SP_UPDATE_USER_COUNT. No rows are read
        /// back, so the caller learns only "OK" or the error text.
        /// </summary>
        [WebMethod]
        public string UpdateUserCount(string cn, string countId, string correlative)
        {
            try
            {
                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

                var cmdd = new SqlCommand("SWIFT_SP_UPDATE_USER_COUNT", conn) { CommandType = CommandType.StoredProcedure };


                var param1 = cmdd.CreateParameter();
                var param2 = cmdd.CreateParameter();

                param1.ParameterName = "@COUNT_ID";
                param1.Value = countId;

                param2.ParameterName = "@CORRELATIVE";
                param2.Value = correlative;


                cmdd.Parameters.Add(param1);
                cmdd.Parameters.Add(param2);

                conn.Open();

                cmdd.ExecuteNonQuery();

                conn.Close();

                return "OK";
            }
            catch (DbException ex)
            {
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Cancels one count through SWIFT_SP_CANCEL_COUNT. The row count from ExecuteNonQuery is
        /// discarded, so "OK" means the procedure raised no error, not that a count with that id
        /// existed.
        /// </summary>
        [WebMethod]
        public string CancelCount(string cn, string countId)
        {
            try
            {
                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

                var cmdd = new SqlCommand("SWIFT_SP_CANCEL_COUNT", conn) { CommandType = CommandType.StoredProcedure };


                var param1 = cmdd.CreateParameter();


                param1.ParameterName = "@COUNT_ID";
                param1.Value = countId;


                cmdd.Parameters.Add(param1);


                conn.Open();

                cmdd.ExecuteNonQuery();

                conn.Close();

                return "OK";
            }
            catch (DbException ex)
            {
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        [WebMethod]
        public string DeleteCount(string cn, string countId)
        {
            try
            {
                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

                var cmdd = new SqlCommand("SWIFT_SP_DELETE_COUNT_DETAIL", conn) { CommandType = CommandType.StoredProcedure };


                var param1 = cmdd.CreateParameter();


                param1.ParameterName = "@COUNT";
                param1.Value = countId;


                cmdd.Parameters.Add(param1);
                


                conn.Open();

                cmdd.ExecuteNonQuery();

                conn.Close();

                return "OK";
            }
            catch (DbException ex)
            {
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }


        /// <summary>
        /// Adds one detail line to a count. Location, SKU, SKU description and batch id accept the
        /// literal text "NULL" to store a database NULL, while countId and countOperator are always
        /// sent exactly as given.
        /// </summary>
        [WebMethod]
        public string InsertCountDetail(string cn, string countId, string location, string countOperator, string countSku, string countSkuDescription, string countBatchId)
        {
            try
            {
                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

                var cmdd = new SqlCommand("SWIFT_SP_INSERT_COUNT_DETAIL", conn) { CommandType = CommandType.StoredProcedure };
              

                var param1 = cmdd.CreateParameter();
                var param2 = cmdd.CreateParameter();
                var param3 = cmdd.CreateParameter();
                var param4 = cmdd.CreateParameter();
                var param5 = cmdd.CreateParameter();
                var param6 = cmdd.CreateParameter();

                param1.ParameterName = "@COUNT_ID";
                param1.Value = countId;

                param2.ParameterName = "@LOCATION";
                // The comparison is exact and case-sensitive. For example, "NULL" becomes
                // DBNull.Value, and "A-01" is sent as text. "null" or "" are sent as ordinary
                // strings, and a C# null leaves the parameter without any value, which is not the
                // same as SQL NULL.
                if (location == "NULL")
                {
                    param2.Value = DBNull.Value;
 
                }
                else
                {
                    param2.Value = location;
                }

                param3.ParameterName = "@COUNT_OPERATOR";
                param3.Value = countOperator;

                param4.ParameterName = "@COUNT_SKU";
                // Same "NULL" rule as the location: only that exact text becomes a database NULL.
                if (countSku == "NULL")
                {
                    param4.Value = DBNull.Value;
                }
                else
                {
                    param4.Value = countSku;
                }    

                param5.ParameterName = "@COUNT_SKU_DESCRIPTION";
                // The description follows the same "NULL" rule, so a real description spelled
                // exactly "NULL" cannot be stored through this method.
                if (countSkuDescription == "NULL")
                {
                    param5.Value = DBNull.Value;
                }
                else
                {
                    param5.Value = countSkuDescription;
                }

                param6.ParameterName = "@COUNT_BATCH_ID";
                if (countBatchId == "NULL")
                {
                    param6.Value = DBNull.Value;
                }
                else
                {
                    param6.Value = countBatchId;
                }

                cmdd.Parameters.Add(param1);
                cmdd.Parameters.Add(param2);
                cmdd.Parameters.Add(param3);
                cmdd.Parameters.Add(param4);
                cmdd.Parameters.Add(param5);
                cmdd.Parameters.Add(param6);


                conn.Open();

                cmdd.ExecuteNonQuery();

                conn.Close();

                // "OK" is returned only after ExecuteNonQuery completes without an exception; the
                // caller gets no identifier for the new line.
                return "OK";
            }
            catch (DbException ex)
            {
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        [WebMethod]
        public DataSet GetBatchCount(string cn, string batch, ref string pResult)
        {
            var lDt = new DataSet();
            using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
        
            try
            {
              
                conn.Open();
                var cmdd2 = new SqlCommand("SWIFT_SP_GET_BATCH_COUNT", conn) { CommandType = CommandType.StoredProcedure };

                var param9 = cmdd2.CreateParameter();

                param9.ParameterName = "@BATCH";
                param9.Value = batch;

                cmdd2.Parameters.Add(param9);

                var da2 = new SqlDataAdapter(cmdd2);

                cmdd2.ExecuteNonQuery();

                da2.Fill(lDt);
                
                conn.Close();
                return lDt;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        [WebMethod]
        public DataSet GetLocationCount(string cn, string location, ref string pResult)
        {
            var lDt = new DataSet();
            using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
          
            try
            {
              
                conn.Open();

                var cmdd2 = new SqlCommand("SWIFT_SP_GET_LOCATION_COUNT", conn) { CommandType = CommandType.StoredProcedure };

                var param9 = cmdd2.CreateParameter();

                // The location value is bound under the name @WAREHOUSE. Because binding is by
                // name, this must stay the parameter name SWIFT_SP_GET_LOCATION_COUNT declares,
                // whatever the argument is called here.
                param9.ParameterName = "@WAREHOUSE";
                param9.Value = location;


                cmdd2.Parameters.Add(param9);

                var da2 = new SqlDataAdapter(cmdd2);

                cmdd2.ExecuteNonQuery();

                da2.Fill(lDt);
               
                conn.Close();
                return lDt;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }


        /// <summary>
        /// Reads every row of SWIFT_VIEW_COUNTED_SKU without a filter. Here the connection is
        /// declared inside the try, so it is disposed as soon as the try block exits.
        /// </summary>
        [WebMethod]
        public DataSet GetSkuCount(string cn, ref string pResult)
        {
            var lDt = new DataSet();

            try
            {
                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

                conn.Open();

                var cmdd2 = new SqlCommand("SELECT * FROM SWIFT_VIEW_COUNTED_SKU", conn) { CommandType = CommandType.Text };

                var da2 = new SqlDataAdapter(cmdd2);

                cmdd2.ExecuteNonQuery();

                da2.Fill(lDt);

                conn.Close();
                return lDt;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns count headers for a date range. The DateTime arguments keep their type, so
        /// SqlClient sends them as datetime values rather than text. Whether the end points are
        /// included is decided by the procedure.
        /// </summary>
        [WebMethod]
        public DataSet GetCountHeaders(string cn, DateTime dtBegin, DateTime dtEnd, ref string pResult)
        {
            try
            {
                var pData = new DataSet();

                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

                conn.Open();

                var cmdd = new SqlCommand("SWIFT_GET_COUNT_HEADERS", conn) { CommandType = CommandType.StoredProcedure };

                var param = cmdd.CreateParameter();
                var param2 = cmdd.CreateParameter();

                param.ParameterName = "@DTBEGIN";
                param.Value = dtBegin;

                param2.ParameterName = "@DTEND";
                param2.Value = dtEnd;

                cmdd.Parameters.Add(param);
                cmdd.Parameters.Add(param2);


                var da = new SqlDataAdapter(cmdd);

                cmdd.ExecuteNonQuery();

                // Naming the table makes the rows readable as
                // pData.Tables["SWIFT_CYCLE_COUNT_HEADER"]; a second result set would be named
                // "SWIFT_CYCLE_COUNT_HEADER1".
                da.Fill(pData, "SWIFT_CYCLE_COUNT_HEADER");

                conn.Close();
                return pData;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the header for one count id. Fill is called without a table name, so the rows
        /// are in a table named "Table", not under the name GetCountHeaders uses, and code shared
        /// between the two must not read them by table name.
        /// </summary>
        [WebMethod]
        public DataSet GetCountHeaderById(string cn, string countId, ref string pResult)
        {
            using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                var pData = new DataSet();

                conn.Open();

                var cmdd = new SqlCommand("SWIFT_SP_GET_COUNT_HEADER_BY_ID", conn) { CommandType = CommandType.StoredProcedure };

                var param = cmdd.CreateParameter();

                param.ParameterName = "@COUNT_ID";
                param.Value = countId;

                cmdd.Parameters.Add(param);


                var da = new SqlDataAdapter(cmdd);

                cmdd.ExecuteNonQuery();

                // The countId string is sent as nvarchar and converted by SQL Server to the
                // procedure's parameter type. A value that cannot be converted raises a
                // SqlException, which the catch turns into the pResult message.
                da.Fill(pData);

                conn.Close();
                return pData;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

    }
}
