/*
 * Exposes customer reads and writes as ASMX SOAP web methods. Each method opens its own
 * SqlConnection from the "connectionString" configuration entry and disposes it through a using
 * statement or declaration. Reads run a view query or stored procedure and hand back a DataSet.
 * Insert and update run a stored procedure and return "OK", while the delete returns the
 * procedure's own output message. Database errors are turned into text by
 * ExceptionClassifier.HumanReadMessage and delivered through the ref pResult argument or as the
 * returned string. The methods share no fields, so each call stands alone and they can be called
 * in any order.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Services.Protocols;
using System.Web.Services;
using MobilityScm.Verticial.Excepciones;

namespace SwiftExpressWS.Customer
{
    /// <summary>
    /// Summary description for SwiftExpressWSCustomer
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class SwiftExpressWSCustomer : System.Web.Services.WebService
    {
        #region Customer
        /// <summary>
        /// Returns every row of SWIFT_VIEW_CUSTOMERS in a DataSet table named Table. pResult is
        /// written only on a DbException, which also makes the method return null; on success
        /// pResult keeps whatever the caller sent. Any other exception is not caught and reaches
        /// the client as a SOAP fault, for example the NullReferenceException raised when the
        /// "connectionString" entry is missing and ToString runs on null.
        /// </summary>
        [WebMethod]
        public DataSet GetCustomer(string cn, ref string pResult)
        {
            DataSet ds = new DataSet();

            try
            {
                using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                // The using declaration disposes the connection when the try block exits, so it is
                // released on the error path too. The explicit Close further down is reached only
                // on success.
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandText = "SELECT * FROM SWIFT_VIEW_CUSTOMERS";
                myCommand.CommandType = CommandType.Text;
                myCommand.Connection = myConnection;
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                myCommand.ExecuteNonQuery();
                // Fill runs the SELECT on the already open connection and leaves it open, because
                // an adapter only closes connections it opened itself.
                myDataAdapter.Fill(ds);
                myConnection.Close();

                return ds;
            }
            catch (System.Data.Common.DbException ex)
            {
                // The null return tells the client to read pResult instead of a DataSet.
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Fetches customers for a route, frequency and day pattern through
        /// SWIFT_SP_GET_CUSTOMERS_TO_POLYGON. Unlike the other readers, it returns the DataSet on
        /// every path and reports the outcome only through pResult. That is "Exito" on success, the
        /// classifier's text for database errors, and "Error: " plus the message for anything else.
        /// </summary>
        [WebMethod]
        public DataSet GetLatLngxCustomer(string cn, string ruta, int frecuencia, int[] dias, ref string pResult)
        {
            DataSet ds = new DataSet();

            try
            {
                using (SqlConnection conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand comando = new SqlCommand("SWIFT_SP_GET_CUSTOMERS_TO_POLYGON", conexion);
                    comando.CommandType = CommandType.StoredProcedure;

                    // VarChar is given no size, so SqlClient sizes the parameter from the length
                    // of ruta.
                    comando.Parameters.Add("@CODE_ROUTE", SqlDbType.VarChar).Value = ruta;
                    comando.Parameters.Add("@FREQUENCY", SqlDbType.Int).Value = frecuencia;
                    // dias is read by position, with index 0 for Sunday through index 6 for
                    // Saturday, so it needs at least seven elements. For example, {0,1,0,1,0,1,0}
                    // sends 1 for Monday, Wednesday and Friday. A shorter array throws
                    // IndexOutOfRangeException and a null one throws NullReferenceException; both
                    // land in the general catch. Elements past index 6 are ignored.
                    comando.Parameters.Add("@SUNDAY", SqlDbType.Int).Value = dias[0];
                    comando.Parameters.Add("@MONDAY", SqlDbType.Int).Value = dias[1];
                    comando.Parameters.Add("@TUESDAY", SqlDbType.Int).Value = dias[2];
                    comando.Parameters.Add("@WEDNESDAY", SqlDbType.Int).Value = dias[3];
                    comando.Parameters.Add("@THURSDAY", SqlDbType.Int).Value = dias[4];
                    comando.Parameters.Add("@FRIDAY", SqlDbType.Int).Value = dias[5];
                    comando.Parameters.Add("@SATURDAY", SqlDbType.Int).Value = dias[6];

                    SqlDataAdapter myDataAdapter = new SqlDataAdapter(comando);
                    // Opening the connection before Fill means the adapter leaves it open, and the
                    // enclosing using block closes it at its closing brace.
                    conexion.Open();

                    myDataAdapter.Fill(ds);
                    // pResult is set only after Fill completes, so "Exito" never accompanies a
                    // failed query.
                    pResult = "Exito";
                }
            }
            catch (System.Data.Common.DbException ex)
            {
                // This DbException handler must come before the general Exception handler, as C#
                // requires for the more specific type, so database errors get the classifier's
                // wording instead of the raw message.
                pResult = ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception e)
            {
                // Any non-database failure, such as a short dias array, is reported as the raw
                // exception message prefixed with "Error: ".
                pResult = string.Format("Error: " + e.Message);
            }
            // This line is reached on every path, so this method never returns null. Callers must
            // check pResult to tell an empty result from a failure.
            return ds;
        }

        /// <summary>
        /// Returns the rows SWIFT_SP_GET_FREQUENCY_BY_CUSTOMER produces for one customer code. It
        /// follows the same error contract as GetCustomer: null plus pResult text on a DbException,
        /// and pResult left untouched on success.
        /// </summary>
        [WebMethod]
        public DataSet GetFrequencyByCustomer(string cn, string customercode, ref string pResult)
        {
            DataSet ds = new DataSet();

            try
            {
                using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand("SWIFT_SP_GET_FREQUENCY_BY_CUSTOMER", myConnection)
                {
                    CommandType = CommandType.StoredProcedure
                };
                // The parameter is created untyped, so SqlClient infers NVarChar from the string
                // value. A null customercode leaves Value as null rather than DBNull, so the
                // parameter is not supplied and the procedure reports it as missing unless it has
                // a default.
                SqlParameter parameterCustomerCode = myCommand.CreateParameter();

                parameterCustomerCode.ParameterName = "@CODE_CUSTOMER";
                parameterCustomerCode.Value = customercode;

                myCommand.Parameters.Add(parameterCustomerCode);
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                myCommand.ExecuteNonQuery();
                myDataAdapter.Fill(ds);
                myConnection.Close();

                return ds;
            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns customers from SWIFT_SP_GET_CUSTOMER_BY_DATE for the calendar day of dtBegin.
        /// Here the using declaration sits outside the try, so the connection is disposed only when
        /// the method returns, after the catch has set pResult.
        /// </summary>
        [WebMethod]
        public DataSet GetCustomersByDate(string cn, DateTime dtBegin, ref string pResult)
        {
            DataSet ds = new DataSet();
            using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand("SWIFT_SP_GET_CUSTOMER_BY_DATE", myConnection)
                {
                    CommandType = CommandType.StoredProcedure
                };
                SqlParameter parameterDate = myCommand.CreateParameter();

                parameterDate.ParameterName = "@DATE";
                // The date is sent as yyyy-MM-dd text, so the time of day is dropped. A value at
                // 23:59 sends the same string as midnight of that same day, and the procedure must
                // convert the text back to a date.
                parameterDate.Value = dtBegin.ToString("yyyy-MM-dd");

                myCommand.Parameters.Add(parameterDate);
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                myCommand.ExecuteNonQuery();
                myDataAdapter.Fill(ds);
                myConnection.Close();
                return ds;
            }
            catch (System.Data.Common.DbException ex)
            {
                // On a database error the caller gets null plus the classified text; on success
                // pResult is left as sent.
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Inserts one customer through SWIFT_SP_INSERTCUSTOMER and reports the outcome only in its
        /// return value. That value is "OK" on success, the classifier's text for database errors,
        /// or the raw message for anything else. There is no ref result argument, so callers
        /// compare the returned string with "OK".
        /// </summary>
        [WebMethod]
        public string InsertCustomer(string cn, string codeCustomer, string nameCustomer, string classificationCustomer, string contactCustomer, string codeRoute, string lastUpdate, string lastUpdateBy)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand comando = new SqlCommand("SWIFT_SP_INSERTCUSTOMER", conexion);
                comando.CommandType = CommandType.StoredProcedure;

                // Each parameter is created without a type, so SqlClient infers NVarChar from the
                // string values. That includes lastUpdate, so any date conversion happens inside
                // the procedure.
                SqlParameter parametroCustomer = comando.CreateParameter();
                SqlParameter parametroNameCustomer = comando.CreateParameter();
                SqlParameter parametroClassificationCustomer = comando.CreateParameter();
                SqlParameter parametroContactCustomer = comando.CreateParameter();
                SqlParameter parametroCodeRoute = comando.CreateParameter();
                SqlParameter parametroLastUpdate = comando.CreateParameter();
                SqlParameter parametroLastUpdateBy = comando.CreateParameter();

                // These names must match the procedure's parameter names. With
                // CommandType.StoredProcedure, SqlClient binds parameters by name, so the order of
                // the Add calls does not matter.
                parametroCustomer.ParameterName = "@CODE_CUSTOMER";
                parametroNameCustomer.ParameterName = "@NAME_CUSTOMER";
                parametroClassificationCustomer.ParameterName = "@CLASSIFICATION_CUSTOMER";
                parametroContactCustomer.ParameterName = "@CONTACT_CUSTOMER";
                parametroCodeRoute.ParameterName = "@CODE_ROUTE";
                parametroLastUpdate.ParameterName = "@LAST_UPDATE";
                parametroLastUpdateBy.ParameterName = "@LAST_UPDATE_BY";

                parametroCustomer.Value = codeCustomer;
                parametroNameCustomer.Value = nameCustomer;
                parametroClassificationCustomer.Value = classificationCustomer;
                parametroContactCustomer.Value = contactCustomer;
                parametroCodeRoute.Value = codeRoute;
                parametroLastUpdate.Value = lastUpdate;
                parametroLastUpdateBy.Value = lastUpdateBy;

                comando.Parameters.Add(parametroCustomer);
                comando.Parameters.Add(parametroNameCustomer);
                comando.Parameters.Add(parametroClassificationCustomer);
                comando.Parameters.Add(parametroContactCustomer);
                comando.Parameters.Add(parametroCodeRoute);
                comando.Parameters.Add(parametroLastUpdate);
                comando.Parameters.Add(parametroLastUpdateBy);

                // The connection is opened only after the command is fully built, so it is held
                // just for the single execution; the using declaration disposes it on every path.
                conexion.Open();
                comando.ExecuteNonQuery();
                conexion.Close();

                // "OK" is returned whenever ExecuteNonQuery finishes without throwing; the
                // affected-row count is not examined.
                return "OK";
            }
            catch (System.Data.Common.DbException ex)
            {
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Sets a customer's per-day visit values through SWIFT_UPDATE_FREQUENCY. The days arrive
        /// as strings, unlike the int array GetLatLngxCustomer takes, and are passed to the
        /// procedure unchanged. It returns "OK", the classified database text, or the raw message.
        /// </summary>
        [WebMethod]
        public string UpdateFrequency(string cn, string sunday, string monday, string tuesday, string wednesday, string thursday,
            string friday, string saturday, string codecustomer)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand comando = new SqlCommand("SWIFT_UPDATE_FREQUENCY", conexion);
                comando.CommandType = CommandType.StoredProcedure;

                // The parameters are created starting with Monday, while the method's arguments
                // start with Sunday. This does not matter because each value is tied to its
                // parameter by name; for example, sunday always goes to @SUNDAY wherever it sits
                // in the collection.
                SqlParameter parametroMonday = comando.CreateParameter();
                SqlParameter parametroTuesday = comando.CreateParameter();
                SqlParameter parametroWednesday = comando.CreateParameter();
                SqlParameter parametroThursday = comando.CreateParameter();
                SqlParameter parametroFriday = comando.CreateParameter();
                SqlParameter parametroSaturday = comando.CreateParameter();
                SqlParameter parametroSunday = comando.CreateParameter();
                SqlParameter parametroCodeCustomer = comando.CreateParameter();

                parametroMonday.ParameterName = "@MONDAY";
                parametroTuesday.ParameterName = "@TUESDAY";
                parametroWednesday.ParameterName = "@WEDNESDAY";
                parametroThursday.ParameterName = "@THURSDAY";
                parametroFriday.ParameterName = "@FRIDAY";
                parametroSaturday.ParameterName = "@SATURDAY";
                parametroSunday.ParameterName = "@SUNDAY";
                parametroCodeCustomer.ParameterName = "@CODE_CUSTOMER";

                parametroMonday.Value = monday;
                parametroTuesday.Value = tuesday;
                parametroWednesday.Value = wednesday;
                parametroThursday.Value = thursday;
                parametroFriday.Value = friday;
                parametroSaturday.Value = saturday;
                parametroSunday.Value = sunday;
                parametroCodeCustomer.Value = codecustomer;

                comando.Parameters.Add(parametroMonday);
                comando.Parameters.Add(parametroTuesday);
                comando.Parameters.Add(parametroWednesday);
                comando.Parameters.Add(parametroThursday);
                comando.Parameters.Add(parametroFriday);
                comando.Parameters.Add(parametroSaturday);
                comando.Parameters.Add(parametroSunday);
                comando.Parameters.Add(parametroCodeCustomer);

                conexion.Open();
                comando.ExecuteNonQuery();
                conexion.Close();

                return "OK";
            }
            catch (System.Data.Common.DbException ex)
            {
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Looks up a single customer in SWIFT_VIEW_CUSTOMERS by CODE_CUSTOMER. It has no pResult,
        /// so a DbException produces a bare null with no explanation, and other exceptions are not
        /// caught.
        /// </summary>
        [WebMethod]
        public DataSet GetIdentity(string cn, string param)
        {

            DataSet ds = new DataSet();
            try
            {
                using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand();
                myCommand.Connection = myConnection;
                // The code is bound as an NChar parameter instead of being concatenated into the
                // SQL text, so a quote inside param is compared as data. The parameter's size is
                // inferred from the length of param.
                myCommand.Parameters.Add("@CODE_CUSTOMER", SqlDbType.NChar).Value = param;
                myCommand.CommandText = "SELECT * FROM SWIFT_VIEW_CUSTOMERS WHERE CODE_CUSTOMER= @CODE_CUSTOMER";
                myCommand.CommandType = CommandType.Text;
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                myCommand.ExecuteNonQuery();
                // An unknown code produces a DataSet whose table has the view's columns and no
                // rows, not null.
                myDataAdapter.Fill(ds);
                myConnection.Close();

                return ds;
            }
            catch (System.Data.Common.DbException)
            {
                return null;
            }
        }

        [WebMethod]
        public string UpdateCustomer(string cn, string customer, string nameCustomer, string classificationCustomer, string contactCustomer, string codeRoute, string lastUpdate, string lastUpdateBy)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand comando = new SqlCommand("SWIFT_SP_UPDATECUSTOMER", conexion);
                comando.CommandType = CommandType.StoredProcedure;

                SqlParameter parametroCustomer = comando.CreateParameter();
                SqlParameter parametroNameCustomer = comando.CreateParameter();
                SqlParameter parametroClassificationCustomer = comando.CreateParameter();
                SqlParameter parametroContactCustomer = comando.CreateParameter();
                SqlParameter parametroCodeRoute = comando.CreateParameter();
                SqlParameter parametroLastUpdate = comando.CreateParameter();
                SqlParameter parametroLastUpdateBy = comando.CreateParameter();

                parametroCustomer.ParameterName = "@CUSTOMER";
                parametroNameCustomer.ParameterName = "@NAME_CUSTOMER";
                parametroClassificationCustomer.ParameterName = "@CLASSIFICATION_CUSTOMER";
                parametroContactCustomer.ParameterName = "@CONTACT_CUSTOMER";
                parametroCodeRoute.ParameterName = "@CODE_ROUTE";
                parametroLastUpdate.ParameterName = "@LAST_UPDATE";
                parametroLastUpdateBy.ParameterName = "@LAST_UPDATE_BY";

                parametroCustomer.Value = customer;
                parametroNameCustomer.Value = nameCustomer;
                parametroClassificationCustomer.Value = classificationCustomer;
                parametroContactCustomer.Value = contactCustomer;
                parametroCodeRoute.Value = codeRoute;
                parametroLastUpdate.Value = lastUpdate;
                parametroLastUpdateBy.Value = lastUpdateBy;

                comando.Parameters.Add(parametroCustomer);
                comando.Parameters.Add(parametroNameCustomer);
                comando.Parameters.Add(parametroClassificationCustomer);
                comando.Parameters.Add(parametroContactCustomer);
                comando.Parameters.Add(parametroCodeRoute);
                comando.Parameters.Add(parametroLastUpdate);
                comando.Parameters.Add(parametroLastUpdateBy);

                conexion.Open();
                comando.ExecuteNonQuery();
                conexion.Close();

                return "OK";
            }
            catch (System.Data.Common.DbException ex)
            {
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        [WebMethod]
        public string DeleteCustomer(string cn, string customer, ref string pResult)
        {
            // pResult must be non-null on entry; an empty string is accepted. A null throws before
            // any database work, and because the check is outside the try, it reaches the client
            // as a SOAP fault.
            if (pResult == null) throw new ArgumentNullException("pResult");
            try
            {
                using SqlConnection conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand comando = new SqlCommand("SWIFT_SP_DELETECUSTOMER", conexion);
                comando.CommandType = CommandType.StoredProcedure;

                SqlParameter parametroCustomer = comando.CreateParameter();
                SqlParameter parametroResult = comando.CreateParameter();

                parametroCustomer.ParameterName = "@CUSTOMER";
                parametroResult.ParameterName = "@pResult";

                parametroCustomer.Value = customer;
                // A size must be set for a variable-length string output parameter. The value 250
                // caps the returned message at 250 characters, so longer text is cut off.
                parametroResult.Size = 250;
                parametroResult.Direction = ParameterDirection.Output;
                // The empty string gives SqlClient a string value from which to infer NVarChar for
                // this output parameter.
                parametroResult.Value = "";

                comando.Parameters.Add(parametroCustomer);
                comando.Parameters.Add(parametroResult);

                conexion.Open();
                comando.ExecuteNonQuery();
                conexion.Close();

                // SqlClient fills output values only after the command completes, so this read
                // must follow ExecuteNonQuery. If the procedure leaves @pResult NULL, Value is
                // DBNull, and its ToString returns an empty string.
                pResult = comando.Parameters["@pResult"].Value.ToString();

                return pResult;
            }
            catch (System.Data.Common.DbException ex)
            {
                // Assigning and returning in one expression keeps pResult and the return value
                // identical on failure.
                return pResult = ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception e)
            {
                return pResult = e.Message;
            }
        }

        /// <summary>
        /// Searches SWIFT_VIEW_CUSTOMERS for rows whose code or name matches filtro under LIKE. The
        /// filter is used as given, so the caller supplies any wildcards: "%AB%" finds every code
        /// or name containing AB, while "AB" alone matches only equal values. filtro comes before
        /// cn in the argument list, unlike the other methods in this class. The error contract is
        /// the same as GetCustomer's.
        /// </summary>
        [WebMethod]
        public DataSet GetCustomerByIncome(string filtro, string cn, ref string pResult)
        {
            DataSet ds = new DataSet();

            try
            {
                using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand();
                myCommand.Connection = myConnection;
                // The single @FILTER parameter is used by both LIKE conditions, so the code and
                // the name are tested against the same pattern.
                myCommand.Parameters.Add("@FILTER", SqlDbType.NChar).Value = filtro;
                myCommand.CommandText = "SELECT * FROM SWIFT_VIEW_CUSTOMERS WHERE CODE_CUSTOMER LIKE @FILTER OR NAME_CUSTOMER LIKE @FILTER";
                myCommand.CommandType = CommandType.Text;
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                myCommand.ExecuteNonQuery();
                myDataAdapter.Fill(ds);
                myConnection.Close();

                return ds;
            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        #endregion
    }
}
