/*
 * Serves query-list operations over ASMX SOAP, all through stored procedures. It lists saved
 * queries, runs a chosen one, reads and saves per-user grid layouts, and reads and saves which
 * roles may use a query. Each method builds its own SqlConnection from the "connectionString"
 * configuration entry, so calls share no state and can arrive in any order. Read methods return a
 * DataSet, or null with the HumanReadMessage text in pResult when a DbException occurs. Write
 * methods return a string: either the procedure's @pResult output or an error message. The read
 * methods catch only DbException; other exceptions reach the caller as a SOAP fault.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Services;
using System.Xml.Serialization;
using MobilityScm.Verticial.Excepciones;

namespace SwiftExpressWS.QueryList
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [Serializable]
    public class SwiftExpressWSQueryList : System.Web.Services.WebService
    {

        /// <summary>
        /// Lists saved queries, filtered by login when one is given. The results go into a table
        /// named "SWIFT_QUERY_LIST". GetQuerySelected and GetPermissionsQuery use that same name
        /// for different result shapes, so client code has to know which call produced a table.
        /// </summary>
        [WebMethod]
        public DataSet GetQueryList(string cn, string LoginId, ref string pResult)
        {
            try
            {
                DataSet dt = new DataSet();
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_GET_QUERY_LIST", con);
                cmd.CommandType = CommandType.StoredProcedure;
                // An empty LoginId adds no @LOGIN parameter, so the procedure is called without
                // it. A null LoginId is not equal to "", so it still gets a parameter, with a null
                // value.
                if (LoginId != "")
                {
                    SqlParameter oSqlParameter = cmd.CreateParameter();
                    oSqlParameter.ParameterName = "@LOGIN";
                    oSqlParameter.Value = LoginId;
                    cmd.Parameters.Add(oSqlParameter);
                }
                // Fill on an already-open connection leaves it open, so the explicit Close is what
                // releases it on success. If Fill throws, the using block closes the connection.
                con.Open();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(dt, "SWIFT_QUERY_LIST");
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
        /// Reads grid layout rows for one query list ID and one login. Fill is given no table name,
        /// so result sets land in tables named "Table", "Table1" and so on, in the order the
        /// procedure returns them.
        /// </summary>
        [WebMethod]
        public DataSet GetStatusByQueryList(string cn, int idQuery, string IdUser, ref string pResult)
        {
            try
            {
                DataSet dt = new DataSet();
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_GET_GRIDS_LAYOUT_BY_QUERY_LIST", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter oSqlParameter = cmd.CreateParameter();
                SqlParameter oSqlParameter1 = cmd.CreateParameter();
                oSqlParameter.ParameterName = "@QUERY_LIST_ID";
                oSqlParameter.Value = idQuery;
                oSqlParameter1.ParameterName = "@LOGIN_ID";
                oSqlParameter1.Value = IdUser;
                cmd.Parameters.Add(oSqlParameter);
                cmd.Parameters.Add(oSqlParameter1);
                con.Open();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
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
        /// Returns the roles from SWIFT_SP_GET_ROLE in a table named "SWIFT_ROLE". No filter
        /// parameter is sent, so every row the procedure returns goes back to the caller.
        /// </summary>
        [WebMethod]
        public DataSet GetTeam(string cn, ref string pResult)
        {
            try
            {
                DataSet dt = new DataSet();
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_GET_ROLE", con);
                cmd.CommandType = CommandType.StoredProcedure;
                con.Open();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(dt, "SWIFT_ROLE");
                con.Close();
                return dt;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        [WebMethod]
        public DataSet GetQuerySelected(string cn, int sQuery, string sWhere, string LoginId, ref string pResult)
        {
            try
            {
                DataSet dt = new DataSet();
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_EXECUTE_QUERY_FROM_QUERY_LIST", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter oSqlParameter = cmd.CreateParameter();
                SqlParameter oSqlParameter1 = cmd.CreateParameter();
                SqlParameter oSqlParameter2 = cmd.CreateParameter();
                oSqlParameter.ParameterName = "@QUERY_LIST_ID";
                oSqlParameter.Value = sQuery;
                oSqlParameter1.ParameterName = "@WHERE";
                oSqlParameter1.Value = sWhere;
                oSqlParameter2.ParameterName = "@LOGIN";
                oSqlParameter2.Value = LoginId;
                cmd.Parameters.Add(oSqlParameter);
                cmd.Parameters.Add(oSqlParameter1);
                cmd.Parameters.Add(oSqlParameter2);
                con.Open();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(dt, "SWIFT_QUERY_LIST");
                con.Close();
                return dt;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        [WebMethod]
        public string InsertUpdatePermissionsQuery(string cn, int IdQuery, string Role, ref string pResult)
        {
            if (pResult == null) throw new ArgumentNullException("pResult");
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sp = new SqlCommand("SWIFT_INSERT_OR_UPDATE_QUERY_LIST_BY_ROLE", con);
                sp.CommandType = CommandType.StoredProcedure;
                SqlParameter oSqlParameterQueryListID = sp.CreateParameter();
                SqlParameter oSqlParameterTeamID = sp.CreateParameter();
                oSqlParameterQueryListID.ParameterName = "@QUERY_LIST_ID";
                oSqlParameterQueryListID.Value = IdQuery;
                oSqlParameterTeamID.ParameterName = "@TEAM_ID";
                oSqlParameterTeamID.Value = Role;
                sp.Parameters.Add(oSqlParameterQueryListID);
                sp.Parameters.Add(oSqlParameterTeamID);
                // Parameters.Add returns the new parameter, which lets Direction be set inline.
                // The explicit VarChar(250) type caps the procedure's message at 250 characters.
                sp.Parameters.Add("@pResult", SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                con.Open();
                sp.ExecuteNonQuery();
                con.Close();
                // If the procedure never assigns @pResult, the value is DBNull and ToString gives
                // an empty string. A caller can then receive "" on success.
                pResult = sp.Parameters["@pResult"].Value.ToString();
                return pResult;

            }
            catch (DbException ex)
            {
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Reads the roles linked to one query list ID into a table named "SWIFT_QUERY_LIST".
        /// pResult must be non-null even though it is written only on a DbException: the check runs
        /// before the try, so a null throws ArgumentNullException to the caller.
        /// </summary>
        [WebMethod]
        public DataSet GetPermissionsQuery(string cn, int IdQuery, ref string pResult)
        {
            if (pResult == null) throw new ArgumentNullException("pResult");
            try
            {
                DataSet dt = new DataSet();
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_GET_ROLE_BY_QUERY_LIST", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter oSqlParameter = cmd.CreateParameter();
                oSqlParameter.ParameterName = "@QUERY_LIST_ID";
                oSqlParameter.Value = IdQuery;
                cmd.Parameters.Add(oSqlParameter);
                con.Open();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(dt, "SWIFT_QUERY_LIST");
                con.Close();
                return dt;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        [WebMethod]
        public DataSet GetAccess(string cn, string LoginId, string Accesso, ref string pResult)
        {
            if (pResult == null) throw new ArgumentNullException("pResult");
            try
            {
                DataSet dt = new DataSet();
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_GET_ROLE_ACCESS", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter SqlParameterLoginID = cmd.CreateParameter();
                SqlParameter SqlParameterPrivilegeID = cmd.CreateParameter();
                SqlParameterLoginID.ParameterName = "@LOGIN_ID";
                SqlParameterLoginID.Value = LoginId;
                SqlParameterPrivilegeID.ParameterName = "@PRIVILEGE_ID";
                SqlParameterPrivilegeID.Value = Accesso;
                cmd.Parameters.Add(SqlParameterLoginID);
                cmd.Parameters.Add(SqlParameterPrivilegeID);
                con.Open();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(dt, "SWIFT_PRIVILEGES_X_ROLE");
                con.Close();
                return dt;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        [WebMethod]
        public string InsertUpdateXMLQuery(string cn, int IdQuery, string LoginId, string xml, ref string pResult)
        {
            if (pResult == null) throw new ArgumentNullException("pResult");
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sp = new SqlCommand("SWIFT_INSERT_OR_UPDATE_QUERY_LIST_BY_GRIDS_LAYOUT", con);
                sp.CommandType = CommandType.StoredProcedure;
                SqlParameter paramQueryListId = sp.CreateParameter();
                SqlParameter paramLoginId = sp.CreateParameter();
                SqlParameter paramLayoutXML = sp.CreateParameter();
                paramQueryListId.ParameterName = "@QUERY_LIST_ID";
                paramQueryListId.Value = IdQuery;
                paramLoginId.ParameterName = "@LOGIN_ID";
                paramLoginId.Value = LoginId;
                paramLayoutXML.ParameterName = "@LAYOUT_XML";
                paramLayoutXML.Value = xml;
                sp.Parameters.Add(paramQueryListId);
                sp.Parameters.Add(paramLoginId);
                sp.Parameters.Add(paramLayoutXML);
                // The 250-character output limit means a longer message from the procedure arrives
                // truncated. The output is read back after ExecuteNonQuery.
                sp.Parameters.Add("@pResult", SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                con.Open();
                sp.ExecuteNonQuery();
                con.Close();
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
