/*
 * Exposes driver lookups and maintenance as ASMX web methods backed by SWIFT_VIEW_DRIVER and the
 * driver stored procedures. Every method opens a fresh SqlConnection from the "connectionString"
 * configuration entry, disposes it with a using declaration, and keeps no state between calls.
 * Reads return a DataSet or null on failure. Insert and update return "OK" or error text, and
 * delete returns the procedure's own @pResult message. Database errors are phrased by
 * ExceptionClassifier.HumanReadMessage, while the lookup by code turns every exception into a bare
 * null.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Services.Protocols;
using System.Web.Services;
using MobilityScm.Verticial.Excepciones;

namespace SwiftExpressWS.Driver
{
    /// <summary>
    /// Summary description for Driver
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class SwiftExpressWSDriver : System.Web.Services.WebService
    {
        #region Driver
        /// <summary>
        /// Returns all rows of SWIFT_VIEW_DRIVER. On a DbException, pResult receives the classified
        /// message and the method returns null. On success pResult is left unchanged, and
        /// non-database exceptions reach the client as SOAP faults.
        /// </summary>
        [WebMethod]
        public DataSet GetDriver(string cn, ref string pResult)
        {
            DataSet ds = new DataSet();

            try
            {
                using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                // Because the connection is open before Fill, the adapter leaves it open. The
                // using declaration disposes it when the try block exits, on success or on
                // failure.
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandText = "SELECT * FROM SWIFT_VIEW_DRIVER";
                myCommand.CommandType = CommandType.Text;
                myCommand.Connection = myConnection;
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
        /// Fetches one driver by CODE_DRIVER. Unlike the customer GetIdentity, it catches every
        /// exception type, so a database error, a missing connection string entry and any other
        /// failure all become null with no message. An unknown code instead produces a table with
        /// no rows.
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
                // The code is bound as an NChar parameter, so quotes in param are compared as data
                // rather than read as SQL.
                myCommand.Parameters.Add("@CODE_DRIVER", SqlDbType.NChar).Value = param;
                myCommand.CommandText = "SELECT * FROM SWIFT_VIEW_DRIVER WHERE CODE_DRIVER= @CODE_DRIVER";
                myCommand.CommandType = CommandType.Text;
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                myCommand.ExecuteNonQuery();
                myDataAdapter.Fill(ds);
                myConnection.Close();

                return ds;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Inserts a driver through SWIFT_SP_INSERTDRIVER from seven string values; lastUpdate is
        /// passed as text for the procedure to convert. It returns "OK" when the procedure
        /// completes, the classified text for database errors, or the raw message otherwise.
        /// </summary>
        [WebMethod]
        public string InsertDriver(string cn, string codeDriver, string nameDriver, string licenseDriver, string phoneDriver, string classificationDriver, string lastUpdate, string lastUpdateBy)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand comando = new SqlCommand("SWIFT_SP_INSERTDRIVER", conexion);
                comando.CommandType = CommandType.StoredProcedure;

                // Untyped parameters take NVarChar from their string values. A null argument
                // leaves Value as null, which SqlClient does not send, so the procedure treats
                // that parameter as not supplied.
                SqlParameter parametroCodeDriver = comando.CreateParameter();
                SqlParameter parametroNameDriver = comando.CreateParameter();
                SqlParameter parametroLicenseDriver = comando.CreateParameter();
                SqlParameter parametroPhoneDriver = comando.CreateParameter();
                SqlParameter parametroClassificationDriver = comando.CreateParameter();
                SqlParameter parametroLastUpdate = comando.CreateParameter();
                SqlParameter parametroLastUpdateBy = comando.CreateParameter();

                parametroCodeDriver.ParameterName = "@CODE_DRIVER";
                parametroNameDriver.ParameterName = "@NAME_DRIVER";
                parametroLicenseDriver.ParameterName = "@LICENSE_DRIVER";
                parametroPhoneDriver.ParameterName = "@PHONE_DRIVER";
                parametroClassificationDriver.ParameterName = "@CLASSIFICATION_DRIVER";
                parametroLastUpdate.ParameterName = "@LAST_UPDATE";
                parametroLastUpdateBy.ParameterName = "@LAST_UPDATE_BY";

                parametroCodeDriver.Value = codeDriver;
                parametroNameDriver.Value = nameDriver;
                parametroLicenseDriver.Value = licenseDriver;
                parametroPhoneDriver.Value = phoneDriver;
                parametroClassificationDriver.Value = classificationDriver;
                parametroLastUpdate.Value = lastUpdate;
                parametroLastUpdateBy.Value = lastUpdateBy;

                comando.Parameters.Add(parametroCodeDriver);
                comando.Parameters.Add(parametroNameDriver);
                comando.Parameters.Add(parametroLicenseDriver);
                comando.Parameters.Add(parametroPhoneDriver);
                comando.Parameters.Add(parametroClassificationDriver);
                comando.Parameters.Add(parametroLastUpdate);
                comando.Parameters.Add(parametroLastUpdateBy);

                // The command is fully built before the connection opens, so the connection is
                // held only for the single execution.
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
        public string UpdateDriver(string cn, string driver, string nameDriver, string licenseDriver, string phoneDriver, string classificationDriver, string lastUpdate, string lastUpdateBy)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand comando = new SqlCommand("SWIFT_SP_UPDATEDRIVER", conexion);
                comando.CommandType = CommandType.StoredProcedure;

                SqlParameter parametroDriver = comando.CreateParameter();
                SqlParameter parametroNameDriver = comando.CreateParameter();
                SqlParameter parametroLicenseDriver = comando.CreateParameter();
                SqlParameter parametroPhoneDriver = comando.CreateParameter();
                SqlParameter parametroClassificationDriver = comando.CreateParameter();
                SqlParameter parametroLastUpdate = comando.CreateParameter();
                SqlParameter parametroLastUpdateBy = comando.CreateParameter();

                parametroDriver.ParameterName = "@DRIVER";
                parametroNameDriver.ParameterName = "@NAME_DRIVER";
                parametroLicenseDriver.ParameterName = "@LICENSE_DRIVER";
                parametroPhoneDriver.ParameterName = "@PHONE_DRIVER";
                parametroClassificationDriver.ParameterName = "@CLASSIFICATION_DRIVER";
                parametroLastUpdate.ParameterName = "@LAST_UPDATE";
                parametroLastUpdateBy.ParameterName = "@LAST_UPDATE_BY";

                parametroDriver.Value = driver;
                parametroNameDriver.Value = nameDriver;
                parametroLicenseDriver.Value = licenseDriver;
                parametroPhoneDriver.Value = phoneDriver;
                parametroClassificationDriver.Value = classificationDriver;
                parametroLastUpdate.Value = lastUpdate;
                parametroLastUpdateBy.Value = lastUpdateBy;

                // SqlClient binds stored procedure parameters by name, so the Add order can vary;
                // only the names set above must match the procedure.
                comando.Parameters.Add(parametroDriver);
                comando.Parameters.Add(parametroNameDriver);
                comando.Parameters.Add(parametroLicenseDriver);
                comando.Parameters.Add(parametroPhoneDriver);
                comando.Parameters.Add(parametroClassificationDriver);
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
        public string DeleteDriver(string cn, string driver, ref string pResult)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand comando = new SqlCommand("SWIFT_SP_DELETEDRIVER", conexion);
                comando.CommandType = CommandType.StoredProcedure;

                SqlParameter parametroDriver = comando.CreateParameter();
                SqlParameter parametroResult = comando.CreateParameter();

                parametroDriver.ParameterName = "@DRIVER";
                parametroResult.ParameterName = "@pResult";

                parametroDriver.Value = driver;
                // A size must be set for the variable-length output parameter; 250 caps the
                // message read back at 250 characters.
                parametroResult.Size = 250;
                parametroResult.Direction = ParameterDirection.Output;
                parametroResult.Value = "";

                comando.Parameters.Add(parametroDriver);
                comando.Parameters.Add(parametroResult);

                conexion.Open();
                comando.ExecuteNonQuery();
                conexion.Close();

                // This read must follow execution, because SqlClient fills output values only
                // then. A NULL output becomes DBNull, whose ToString returns an empty string.
                pResult = comando.Parameters["@pResult"].Value.ToString();

                return pResult;
            }
            catch (System.Data.Common.DbException ex)
            {
                // The error text is returned but not copied into pResult.
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        #endregion
    }
}
