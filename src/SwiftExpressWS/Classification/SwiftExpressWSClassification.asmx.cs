/*
 * Exposes SOAP web methods that read and maintain classification rows in SQL Server. Each method
 * opens its own connection from the "connectionString" configuration entry, runs one stored
 * procedure or one SELECT on a view, and closes it, so calls share no state. Read methods return
 * the rows as a DataSet, or null on a database error, with a readable message placed in the ref
 * pResult argument where the method has one. Insert and update return "OK" and delete returns the
 * procedure's own status text, and all three return error text instead of throwing, so callers
 * must inspect the returned string.
 */
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Services;
using MobilityScm.Verticial.Excepciones;
using System;

namespace SwiftExpressWS.Classification
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWSClassification : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns the rows SWIFT_GET_CLASSIFICATION gives for one group. pResult is written only
        /// when a DbException is caught, so on success it keeps whatever value the caller sent.
        /// </summary>
        [WebMethod]
        public DataSet GetClassification(string cn, string classification, ref string pResult)
        {
            var lDt = new DataSet();
            try
            {
                // The using declaration disposes the connection when the try block ends, so it is
                // released even when an exception leaves early. A missing "connectionString" entry
                // makes ToString throw a NullReferenceException, which is not a DbException and
                // reaches the client as a SOAP fault.
                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

                var cmdd = new SqlCommand("SWIFT_GET_CLASSIFICATION", conn) { CommandType = CommandType.StoredProcedure };

                // No type is set, so SqlClient infers nvarchar from the string value. A null
                // classification leaves the parameter without a value rather than sending SQL
                // NULL.
                var param = cmdd.CreateParameter();

                param.ParameterName = "@GROUP";
                param.Value = classification;

                cmdd.Parameters.Add(param);

                conn.Open();

                var da = new SqlDataAdapter(cmdd);

                cmdd.ExecuteNonQuery();

                // The rows land in a table named "Table"; any further result sets become "Table1",
                // "Table2" and so on.
                da.Fill(lDt);

                conn.Close();

                return lDt;
            }
            catch (DbException ex)
            {
                // Null is the failure signal, so a caller must check for it before reading tables
                // and then read pResult for the reason.
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Looks up the rows matching both a classification name and a group. There is no pResult
        /// here, so a database error shows only as a null DataSet.
        /// </summary>
        [WebMethod]
        public DataSet GetIdentity(string cn, string param, string group)
        {
            var pData = new DataSet();

            try
            {
                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

                conn.Open();

                var cmdd2 = new SqlCommand("SELECT * FROM SWIFT_VIEW_ALL_CLASSIFICATION WHERE NAME_CLASSIFICATION= @NAME_CLASSIFICATION AND GROUP_CLASSIFICATION = @GROUP_CLASSIFICATION", conn) { CommandType = CommandType.Text };
                // Both values are bound as parameters with an explicit NChar type, unlike the
                // inferred types used elsewhere in this class.
                cmdd2.Parameters.Add("@NAME_CLASSIFICATION", SqlDbType.NChar).Value = param;
                cmdd2.Parameters.Add("@GROUP_CLASSIFICATION", SqlDbType.NChar).Value = group;

                var da = new SqlDataAdapter(cmdd2);

                cmdd2.ExecuteNonQuery();

                da.Fill(pData);

                conn.Close();
                return pData;
            }
            catch (DbException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns every row of SWIFT_VIEW_ALL_CLASSIFICATION without a filter, so the result grows
        /// with the view.
        /// </summary>
        [WebMethod]
        public DataSet GetAllClassification(string cn, ref string pResult)
        {
            var lDt = new DataSet();
            try
            {
                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                conn.Open();

                var cmdd2 = new SqlCommand("SELECT * FROM SWIFT_VIEW_ALL_CLASSIFICATION", conn) { CommandType = CommandType.Text };

                var da = new SqlDataAdapter(cmdd2);

                cmdd2.ExecuteNonQuery();

                da.Fill(lDt);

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
        public string DeleteClassification(string cn, string classification, ref string pResult)
        {
            // This check runs before the try, so a null pResult throws ArgumentNullException to
            // the caller instead of becoming a returned message. An empty string passes.
            if (pResult == null) throw new ArgumentNullException("pResult");
            try
            {
                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

                var cmdd = new SqlCommand("SWIFT_SP_DELETECLASSIFICATION", conn) { CommandType = CommandType.StoredProcedure };

                var param1 = cmdd.CreateParameter();
                var param2 = cmdd.CreateParameter();


                param1.ParameterName = "@CLASSIFICATION";
                param1.Value = classification;

                // Size must be set on a variable-length output parameter or SqlClient rejects the
                // command. Here the procedure may write up to 250 characters of status text.
                param2.ParameterName = "@pResult";
                param2.Size = 250;
                param2.Direction = ParameterDirection.Output;
                param2.Value = "";

                cmdd.Parameters.Add(param1);
                cmdd.Parameters.Add(param2);

                conn.Open();

                cmdd.ExecuteNonQuery();

                conn.Close();

                // Output values are readable once ExecuteNonQuery has returned. If the procedure
                // leaves the value as DBNull, ToString yields an empty string, which is both
                // stored in pResult and returned.
                pResult = cmdd.Parameters["@pResult"].Value.ToString();

                return pResult;
            }
            catch (DbException ex)
            {
                // On failure pResult keeps the caller's value and only the return value carries
                // the message.
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        [WebMethod]
        public string InsertClassification(string cn, string groupClassification, string nameClassification, string priorityClassification, string valueTextClassification, string lastUpdate, string lastUpdateBy, string mpc)
        {
            try
            {
                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

                var cmdd = new SqlCommand("SWIFT_SP_INSERTCLASSIFICATION", conn) { CommandType = CommandType.StoredProcedure };

                var param1 = cmdd.CreateParameter();
                var param2 = cmdd.CreateParameter();
                var param3 = cmdd.CreateParameter();
                var param4 = cmdd.CreateParameter();
                var param5 = cmdd.CreateParameter();
                var param6 = cmdd.CreateParameter();
                var param7 = cmdd.CreateParameter();

                param1.ParameterName = "@GROUP_CLASSIFICATION";
                param1.Value = groupClassification;

                param2.ParameterName = "@NAME_CLASSIFICATION";
                param2.Value = nameClassification;

                param3.ParameterName = "@PRIORITY_CLASSIFICATION";
                param3.Value = priorityClassification;

                param4.ParameterName = "@VALUE_TEXT_CLASSIFICATION";
                param4.Value = valueTextClassification;

                param5.ParameterName = "@LAST_UPDATE";
                param5.Value = lastUpdate;

                param6.ParameterName = "@LAST_UPDATE_BY";
                param6.Value = lastUpdateBy;

                param7.ParameterName = "@INTERFACE";
                param7.Value = mpc;

                cmdd.Parameters.Add(param1);
                cmdd.Parameters.Add(param2);
                cmdd.Parameters.Add(param3);
                cmdd.Parameters.Add(param4);
                cmdd.Parameters.Add(param5);
                cmdd.Parameters.Add(param6);
                cmdd.Parameters.Add(param7);

                conn.Open();

                cmdd.ExecuteNonQuery();

                conn.Close();
                // "OK" is the success marker; any other return value is error text from one of the
                // catch blocks.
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
        public string UpdateClassification(string cn, string classification, string groupClassification, string nameClassification, string priorityClassification, string valueTextClassification, string lastUpdate, string lastUpdateBy, string mpc)
        {
            try
            {
                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

                var cmdd = new SqlCommand("SWIFT_SP_UPDATECLASSIFICATION", conn) { CommandType = CommandType.StoredProcedure };

                var param1 = cmdd.CreateParameter();
                var param2 = cmdd.CreateParameter();
                var param3 = cmdd.CreateParameter();
                var param4 = cmdd.CreateParameter();
                var param5 = cmdd.CreateParameter();
                var param6 = cmdd.CreateParameter();
                var param7 = cmdd.CreateParameter();
                var param8 = cmdd.CreateParameter();

                param1.ParameterName = "@CLASSIFICATION";
                param1.Value = classification;

                param2.ParameterName = "@GROUP_CLASSIFICATION";
                param2.Value = groupClassification;

                param3.ParameterName = "@NAME_CLASSIFICATION";
                param3.Value = nameClassification;

                param4.ParameterName = "@PRIORITY_CLASSIFICATION";
                param4.Value = priorityClassification;

                param5.ParameterName = "@VALUE_TEXT_CLASSIFICATION";
                param5.Value = valueTextClassification;

                param6.ParameterName = "@LAST_UPDATE";
                param6.Value = lastUpdate;

                param7.ParameterName = "@LAST_UPDATE_BY";
                param7.Value = lastUpdateBy;

                param8.ParameterName = "@INTERFACE";
                param8.Value = mpc;

                cmdd.Parameters.Add(param1);
                cmdd.Parameters.Add(param2);
                cmdd.Parameters.Add(param3);
                cmdd.Parameters.Add(param4);
                cmdd.Parameters.Add(param5);
                cmdd.Parameters.Add(param6);
                cmdd.Parameters.Add(param7);
                cmdd.Parameters.Add(param8);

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
        /// The connection is created before the try, so a configuration failure while building it
        /// escapes without setting pResult. Disposal still happens when the method returns.
        /// </summary>
        [WebMethod]
        public DataSet GetClassificationReception(string cs, ref string pResult)
        {
            var pds = new DataSet();
            using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
           

            try
            {
                conn.Open();

                var cmdd2 = new SqlCommand("SELECT * FROM SWIFT_VIEW_CLASSIFICATION_INCOME", conn) { CommandType = CommandType.Text };

                var da2 = new SqlDataAdapter(cmdd2);

                cmdd2.ExecuteNonQuery();

                da2.Fill(pds);

                conn.Close();
                return pds;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }

        }



    }
}
