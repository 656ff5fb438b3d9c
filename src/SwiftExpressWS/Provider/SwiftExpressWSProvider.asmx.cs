/*
 * Exposes provider records as ASMX SOAP methods. Two read methods fill a DataSet from the
 * SWIFT_VIEW_PROVIDERS view, and three write methods call the insert, update and delete stored
 * procedures. Each method opens its own SqlConnection from the "connectionString" configuration
 * entry, so calls share no state and need no set order. Database failures are turned into text by
 * ExceptionClassifier.HumanReadMessage and come back through the return value or the ref pResult
 * argument instead of being thrown. GetIdentity is the exception: it swallows every error.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
using System.Data.Common;
using MobilityScm.Verticial.Excepciones;
namespace SwiftExpressWS.Provider
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWSProvider : System.Web.Services.WebService
    {

        /// <summary>
        /// Returns every row of the provider view. On a DbException it returns null and writes the
        /// classified message to pResult. On success pResult is left untouched, so a caller must
        /// test the DataSet for null rather than read pResult. Exceptions of other types are not
        /// caught and reach the caller as a SOAP fault. One example is a missing "connectionString"
        /// entry, which makes ToString be called on null.
        /// </summary>
        [WebMethod]
        public DataSet GetProvider(string cn, ref string pResult)
        {
            DataSet dt = new DataSet();
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                con.Open();

                SqlCommand loadData = new SqlCommand("SELECT * FROM SWIFT_VIEW_PROVIDERS", con);
                loadData.CommandType = CommandType.Text;
                SqlDataAdapter da = new SqlDataAdapter(loadData);
                loadData.ExecuteNonQuery();
                // With no table name given, Fill loads the rows into a table named "Table".
                // Because the connection is already open, Fill leaves it open, and the Close below
                // releases it, as the using disposal would if anything threw.
                da.Fill(dt);
                con.Close();
                return dt;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }

        }
        /// <summary>
        /// Looks up one provider by its code. There is no message channel: any exception, including
        /// connection and SQL errors, yields null. An unknown code still returns a DataSet with no
        /// rows, so null means only failure.
        /// </summary>
        [WebMethod]
        public DataSet GetIdentity(string cn, string param)
        {
            DataSet dt = new DataSet();
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                con.Open();

                SqlCommand loadData = new SqlCommand("SELECT * FROM SWIFT_VIEW_PROVIDERS WHERE CODE_PROVIDER= @CODE_PROVIDER", con);
                loadData.CommandType = CommandType.Text;
                // The code is bound as an NChar parameter instead of being joined into the SQL
                // text. With no Size set, the length sent follows the length of param.
                loadData.Parameters.Add("@CODE_PROVIDER", SqlDbType.NChar).Value = param;
                SqlDataAdapter da = new SqlDataAdapter(loadData);
                loadData.ExecuteNonQuery();
                da.Fill(dt);
                con.Close();
                return dt;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Updates one provider through SWIFT_SP_UPDATEPROVIDER and returns the literal "OK" on
        /// success. Any other return value is an error message: the classified text for database
        /// errors, or the raw exception message for anything else. Callers must therefore compare
        /// the result with "OK" exactly.
        /// </summary>
        [WebMethod]
        public string UpdateProvider(string cn, string provider, string nameProvider, string classificationProvider, string contactProvider, string lastUpdate, string lastUpdateBy)
        {
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sp = new System.Data.SqlClient.SqlCommand("SWIFT_SP_UPDATEPROVIDER", con);
                sp.CommandType = CommandType.StoredProcedure;
                // None of the parameters gets an explicit type, so SqlClient infers one from each
                // string value. That means lastUpdate is sent as text, not as a date value.
                SqlParameter oSqlParameterP1 = sp.CreateParameter();
                SqlParameter oSqlParameterP2 = sp.CreateParameter();
                SqlParameter oSqlParameterP3 = sp.CreateParameter();
                SqlParameter oSqlParameterP4 = sp.CreateParameter();
                SqlParameter oSqlParameterP5 = sp.CreateParameter();
                SqlParameter oSqlParameterP6 = sp.CreateParameter();
                // The key goes out as @PROVIDER here, while InsertProvider sends @CODE_PROVIDER.
                // Each name must match the procedure's declared parameter, or the call fails with
                // a DbException that is returned as a message.
                oSqlParameterP1.ParameterName = "@PROVIDER";
                oSqlParameterP1.Value = provider;
                oSqlParameterP2.ParameterName = "@NAME_PROVIDER";
                oSqlParameterP2.Value = nameProvider;
                oSqlParameterP3.ParameterName = "@CLASSIFICATION_PROVIDER";
                oSqlParameterP3.Value = classificationProvider;
                oSqlParameterP4.ParameterName = "@CONTACT_PROVIDER";
                oSqlParameterP4.Value = contactProvider;
                oSqlParameterP5.ParameterName = "@LAST_UPDATE";
                oSqlParameterP5.Value = lastUpdate;
                oSqlParameterP6.ParameterName = "@LAST_UPDATE_BY";
                oSqlParameterP6.Value = lastUpdateBy;
                sp.Parameters.Add(oSqlParameterP1);
                sp.Parameters.Add(oSqlParameterP2);
                sp.Parameters.Add(oSqlParameterP3);
                sp.Parameters.Add(oSqlParameterP4);
                sp.Parameters.Add(oSqlParameterP5);
                sp.Parameters.Add(oSqlParameterP6);
                con.Open();
                sp.ExecuteNonQuery();
                con.Close();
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
        /// Creates a provider through SWIFT_SP_INSERTPROVIDER, with the same "OK"-or-message
        /// contract as UpdateProvider. If the database rejects the row, for example on a constraint
        /// violation, the caller gets the classified message instead of "OK".
        /// </summary>
        [WebMethod]
        public string InsertProvider(string cn, string codeProvider, string nameProvider, string classificationProvider, string contactProvider, string lastUpdate, string lastUpdateBy)
        {
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sp = new System.Data.SqlClient.SqlCommand("SWIFT_SP_INSERTPROVIDER", con);
                sp.CommandType = CommandType.StoredProcedure;
                SqlParameter oSqlParameterP1 = sp.CreateParameter();
                SqlParameter oSqlParameterP2 = sp.CreateParameter();
                SqlParameter oSqlParameterP3 = sp.CreateParameter();
                SqlParameter oSqlParameterP4 = sp.CreateParameter();
                SqlParameter oSqlParameterP5 = sp.CreateParameter();
                SqlParameter oSqlParameterP6 = sp.CreateParameter();
                oSqlParameterP1.ParameterName = "@CODE_PROVIDER";
                oSqlParameterP1.Value = codeProvider;
                oSqlParameterP2.ParameterName = "@NAME_PROVIDER";
                oSqlParameterP2.Value = nameProvider;
                oSqlParameterP3.ParameterName = "@CLASSIFICATION_PROVIDER";
                oSqlParameterP3.Value = classificationProvider;
                oSqlParameterP4.ParameterName = "@CONTACT_PROVIDER";
                oSqlParameterP4.Value = contactProvider;
                oSqlParameterP5.ParameterName = "@LAST_UPDATE";
                oSqlParameterP5.Value = lastUpdate;
                oSqlParameterP6.ParameterName = "@LAST_UPDATE_BY";
                oSqlParameterP6.Value = lastUpdateBy;
                sp.Parameters.Add(oSqlParameterP1);
                sp.Parameters.Add(oSqlParameterP2);
                sp.Parameters.Add(oSqlParameterP3);
                sp.Parameters.Add(oSqlParameterP4);
                sp.Parameters.Add(oSqlParameterP5);
                sp.Parameters.Add(oSqlParameterP6);
                con.Open();
                sp.ExecuteNonQuery();
                con.Close();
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
        public string DeleteProvider(string cn, string provider, ref string pResult)
        {
            if (pResult == null) throw new ArgumentNullException("pResult");
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sp = new SqlCommand("SWIFT_SP_DELETEPROVIDER", con);
                sp.CommandType = CommandType.StoredProcedure;
                SqlParameter oSqlParameterSUPPLIER = sp.CreateParameter();
                SqlParameter param = sp.CreateParameter();
                oSqlParameterSUPPLIER.ParameterName = "@PROVIDER";
                oSqlParameterSUPPLIER.Value = provider;
                param.ParameterName = "@pResult";
                // A variable-length output parameter needs a Size; 250 caps the text the procedure
                // can send back, and longer text arrives truncated. The type is inferred as
                // NVarChar from the empty-string Value.
                param.Size = 250;
                param.Direction = ParameterDirection.Output;
                param.Value = "";
                sp.Parameters.Add(oSqlParameterSUPPLIER);
                sp.Parameters.Add(param);
                con.Open();
                sp.ExecuteNonQuery();
                con.Close();
                // The output value can only be read after ExecuteNonQuery finishes. If the
                // procedure leaves it NULL, the Value is DBNull, whose ToString gives an empty
                // string.
                pResult = sp.Parameters["@pResult"].Value.ToString();
                return pResult;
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
    }
}
