/*
 * Exposes user-administration SOAP methods: some write users through stored procedures, others
 * read sellers, users and zones through views or procedures. Each call opens its own SqlConnection
 * from the configured connectionString entry, adds named parameters and runs the command. The
 * using declaration disposes the connection when the method ends. Write methods report the outcome
 * as a string: "OK" on success, or an error text. Read methods return a DataSet, or null with a
 * message in their ref argument when the database raises an error. No state is kept between calls,
 * so the methods can be called in any order.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using MobilityScm.Verticial.Excepciones;


namespace SwiftExpressWS.Users
{
    /// <summary>
    /// The class holds no fields, so every web method builds and releases its own connection and
    /// command within the call.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWSUsers : System.Web.Services.WebService
    {
        /// <summary>
        /// Creates a user through dbo.SWIFT_SP_INSERT_USER with fourteen named values and returns
        /// "OK" when the procedure runs without raising an error. Because the connection is created
        /// inside the try, any failure comes back as text, including a missing connectionString
        /// entry that throws on ToString. Callers must therefore compare the result with "OK"
        /// rather than expect a SOAP fault.
        /// </summary>
        [WebMethod]
        public string InsertClient(string login, string namesuser, string typeuser, string password, string codeenterprise, int usercorrelative, string image, string sellerroute, string relatedseller, string usertype, string defaultwherehouse, string presalewherehouse, string userrole, int usePackUnit)
        {
            string result = "";
            try
            {
                using SqlConnection sqlcn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sqlcmd = new SqlCommand("[dbo].[SWIFT_SP_INSERT_USER]", sqlcn);
                sqlcmd.CommandType = CommandType.StoredProcedure;

                // No SqlDbType is set on these parameters, so SqlClient infers it from each value:
                // the strings go as NVarChar and the two ints as Int.
                SqlParameter param1 = sqlcmd.CreateParameter();
                SqlParameter param2 = sqlcmd.CreateParameter();
                SqlParameter param3 = sqlcmd.CreateParameter();
                SqlParameter param4 = sqlcmd.CreateParameter();
                SqlParameter param5 = sqlcmd.CreateParameter();
                SqlParameter param6 = sqlcmd.CreateParameter();
                SqlParameter param7 = sqlcmd.CreateParameter();
                SqlParameter param8 = sqlcmd.CreateParameter();
                SqlParameter param9 = sqlcmd.CreateParameter();
                SqlParameter param10 = sqlcmd.CreateParameter();
                SqlParameter param11 = sqlcmd.CreateParameter();
                SqlParameter param12 = sqlcmd.CreateParameter();
                SqlParameter param13 = sqlcmd.CreateParameter();
                SqlParameter param14 = sqlcmd.CreateParameter();
                // For a stored procedure, SqlClient binds these names to the procedure's declared
                // parameters. Each string must therefore match the procedure exactly, while the
                // order of the Add calls below does not affect binding.
                param1.ParameterName = "@LOGIN";
                param1.Value = login;
                param2.ParameterName = "@NAME_USER";
                param2.Value = namesuser;
                param3.ParameterName = "@TYPE_USER";
                param3.Value = typeuser;
                param4.ParameterName = "@PASSWORD";
                param4.Value = password;
                param5.ParameterName = "@CODE_ENTERPRISE";
                param5.Value = codeenterprise;
                param6.ParameterName = "@USER_CORRELATIVE";
                param6.Value = usercorrelative;
                param7.ParameterName = "@IMAGE";
                param7.Value = image;
                param8.ParameterName = "@SELLER_ROUTE";
                param8.Value = sellerroute;
                param9.ParameterName = "@RELATED_SELLER";
                param9.Value = relatedseller;
                param10.ParameterName = "@USER_TYPE";
                param10.Value = usertype;
                param11.ParameterName = "@DEFAULT_WAREHOUSE";
                param11.Value = defaultwherehouse;
                param12.ParameterName = "@USER_ROLE";
                param12.Value = userrole;
                param13.ParameterName = "@PRESALE_WAREHOUSE";
                param13.Value = presalewherehouse;
                param14.ParameterName = "@USE_PACK_UNIT";
                param14.Value = usePackUnit;

                sqlcmd.Parameters.Add(param1);
                sqlcmd.Parameters.Add(param2);
                sqlcmd.Parameters.Add(param3);
                sqlcmd.Parameters.Add(param4);
                sqlcmd.Parameters.Add(param5);
                sqlcmd.Parameters.Add(param6);
                sqlcmd.Parameters.Add(param7);
                sqlcmd.Parameters.Add(param8);
                sqlcmd.Parameters.Add(param9);
                sqlcmd.Parameters.Add(param10);
                sqlcmd.Parameters.Add(param11);
                sqlcmd.Parameters.Add(param12);
                sqlcmd.Parameters.Add(param13);
                sqlcmd.Parameters.Add(param14);

                // The connection is opened only after the command is fully built, so it stays open
                // just for the single ExecuteNonQuery. The dispose at method end also closes it on
                // the failure paths.
                sqlcn.Open();
                sqlcmd.ExecuteNonQuery();
                sqlcn.Close();
                // This is reached only when ExecuteNonQuery returned without throwing. The
                // affected-row count is ignored, so a procedure that inserts nothing still yields
                // "OK".
                result = "OK";
            }
            catch (System.Data.Common.DbException ex)
            {
                // DbException is caught before the general handler so that SQL Server errors
                // return the classified, readable text instead of the raw provider message.
                result = ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }
            return result;
        }

        [WebMethod]
        public string InsertClientLocal(string cn, string login, string namesuser, string typeuser, string password, string codeenterprise, string image, string sellerroute, string relatedseller, string usertype, string defaultwherehouse, string presalewherehouse, string userrole, int usePackUnit, int zoneId)
        {
            string retorno;
            try
            {
                using SqlConnection cnlocal = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand comlocal = new SqlCommand("[INSERT_SP_USER]", cnlocal);
                comlocal.CommandType = CommandType.StoredProcedure;
                SqlParameter param1 = comlocal.CreateParameter();
                SqlParameter param2 = comlocal.CreateParameter();
                SqlParameter param3 = comlocal.CreateParameter();
                SqlParameter param4 = comlocal.CreateParameter();
                SqlParameter param5 = comlocal.CreateParameter();
                SqlParameter param6 = comlocal.CreateParameter();
                SqlParameter param7 = comlocal.CreateParameter();
                SqlParameter param8 = comlocal.CreateParameter();
                SqlParameter param9 = comlocal.CreateParameter();
                SqlParameter param10 = comlocal.CreateParameter();
                SqlParameter param11 = comlocal.CreateParameter();
                SqlParameter param12 = comlocal.CreateParameter();
                SqlParameter param13 = comlocal.CreateParameter();
                SqlParameter param14 = comlocal.CreateParameter();
                // The parameter objects are numbered in a different order than in InsertClient.
                // Since binding is by name, only the ParameterName strings decide which value the
                // procedure receives.
                param1.ParameterName = "@LOGIN"; //Login
                param1.Value = login;
                param2.ParameterName = "@NAME_USER"; //NAME_USER
                param2.Value = namesuser;
                param3.ParameterName = "@TYPE_USER"; //TYPE_USER
                param3.Value = typeuser;
                param4.ParameterName = "@PASSWORD"; //PASSWORD
                param4.Value = password;
                param5.ParameterName = "@IMAGE"; //IMAGE
                param5.Value = image;
                param6.ParameterName = "@RELATED_SELLER"; //RELATED_SELLER
                param6.Value = relatedseller;
                param7.ParameterName = "@SELLER_ROUTE"; //SELLER_ROUTE
                param7.Value = sellerroute;
                param8.ParameterName = "@USER_TYPE"; //USER_TYPE
                param8.Value = usertype;
                param9.ParameterName = "@DEFAULT_WAREHOUSE"; //DEFAULT_WAREHOUSE
                param9.Value = defaultwherehouse;
                param10.ParameterName = "@USER_ROLE"; //USER_ROLE
                param10.Value = userrole;
                param11.ParameterName = "@CODE_ENTERPRISE"; //CODE_ENTERPRISE
                param11.Value = codeenterprise;
                param12.ParameterName = "@PRESALE_WAREHOUSE"; //PRESALE_WAREHOUSE
                param12.Value = presalewherehouse;
                param13.ParameterName = "@USE_PACK_UNIT"; //USEPACKUNIT
                param13.Value = usePackUnit;
                param14.ParameterName = "@ZONE_ID"; //ZONE ID
                // zoneId is sent as an Int, so a caller passing 0 reaches the procedure as 0, not
                // as NULL.
                param14.Value = zoneId;

                comlocal.Parameters.Add(param1); //Login
                comlocal.Parameters.Add(param2); //NAME_USER
                comlocal.Parameters.Add(param3); //TYPE_USER
                comlocal.Parameters.Add(param4); //PASSWORD
                comlocal.Parameters.Add(param5); //IMAGE
                comlocal.Parameters.Add(param6); //RELATED_SELLER
                comlocal.Parameters.Add(param7); //SELLER_ROUTE
                comlocal.Parameters.Add(param8); //USER_TYPE
                comlocal.Parameters.Add(param9); //DEFAULT_WAREHOUSE
                comlocal.Parameters.Add(param10); //USER_ROLE
                comlocal.Parameters.Add(param11); //CODE_ENTERPRISE
                comlocal.Parameters.Add(param12); //PRESALE_WAREHOUSE
                comlocal.Parameters.Add(param13); //USE_PACK_UNIT
                comlocal.Parameters.Add(param14);//ZONE_ID
                cnlocal.Open();
                comlocal.ExecuteNonQuery();
                cnlocal.Close();
                // This is set only after ExecuteNonQuery completes, and both catch blocks assign
                // it on failure. That is why retorno needs no initial value before the return.
                retorno = "OK";
            }
            catch (System.Data.Common.DbException ex)
            {
                retorno = ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex) {
                retorno = ex.Message;
            }
            return retorno;
        }

        /// <summary>
        /// Updates a user through SWIFT_SP_UPDATE_USER with thirteen values and returns "OK" or an
        /// error text. userRole is an int here, so it goes as Int, while the insert methods send
        /// the role as a string. Each catch block returns directly, so the final return runs only
        /// on success.
        /// </summary>
        [WebMethod]
        public string UpdateUser(string name, string login, string password, int correlative, string image, string userType, string relatedSeller, string defaultWarehouse, string presaleWarehouse, int userRole, string sellerRoute, int usePackUnit, int zoneId)
        {
            try
            {
                using SqlConnection sqlcn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sqlcmd = new SqlCommand("SWIFT_SP_UPDATE_USER", sqlcn);
                sqlcmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param1 = sqlcmd.CreateParameter();
                SqlParameter param2 = sqlcmd.CreateParameter();
                SqlParameter param3 = sqlcmd.CreateParameter();
                SqlParameter param4 = sqlcmd.CreateParameter();
                SqlParameter param5 = sqlcmd.CreateParameter();
                SqlParameter param6 = sqlcmd.CreateParameter();
                SqlParameter param7 = sqlcmd.CreateParameter();
                SqlParameter param8 = sqlcmd.CreateParameter();
                SqlParameter param9 = sqlcmd.CreateParameter();
                SqlParameter param10 = sqlcmd.CreateParameter();
                SqlParameter param11 = sqlcmd.CreateParameter();
                SqlParameter param12 = sqlcmd.CreateParameter();
                SqlParameter param13 = sqlcmd.CreateParameter();
                param1.ParameterName = "@NAME";
                param1.Value = name;
                param2.ParameterName = "@LOGIN";
                param2.Value = login;
                param3.ParameterName = "@PASSWORD";
                param3.Value = password;
                param4.ParameterName = "@CORRELATIVE";
                param4.Value = correlative;
                param5.ParameterName = "@IMAGE";
                param5.Value = image;
                param6.ParameterName = "@USER_TYPE";
                param6.Value = userType;
                param7.ParameterName = "@RELATED_SELLER";
                param7.Value = relatedSeller;
                param8.ParameterName = "@DEFAULT_WAREHOUSE";
                param8.Value = defaultWarehouse;
                param9.ParameterName = "@USER_ROLE";
                param9.Value = userRole;
                // This name follows a different style from the others. It must match the
                // procedure's declared parameter exactly as written.
                param10.ParameterName = "@SellerRoute";
                param10.Value = sellerRoute;
                param11.ParameterName = "@PRESALE_WAREHOUSE";
                param11.Value = presaleWarehouse;
                param12.ParameterName = "@USE_PACK_UNIT";
                param12.Value = usePackUnit;
                param13.ParameterName = "@ZONE_ID";
                param13.Value = zoneId;

                sqlcmd.Parameters.Add(param1);
                sqlcmd.Parameters.Add(param2);
                sqlcmd.Parameters.Add(param3);
                sqlcmd.Parameters.Add(param4);
                sqlcmd.Parameters.Add(param5);
                sqlcmd.Parameters.Add(param6);
                sqlcmd.Parameters.Add(param7);
                sqlcmd.Parameters.Add(param8);
                sqlcmd.Parameters.Add(param9);
                sqlcmd.Parameters.Add(param10);
                sqlcmd.Parameters.Add(param11);
                sqlcmd.Parameters.Add(param12);
                sqlcmd.Parameters.Add(param13);
                sqlcn.Open();
                sqlcmd.ExecuteNonQuery();
                sqlcn.Close();
            }
            catch (System.Data.Common.DbException ex)
            {
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            // This is reached only when the try block finished. The row count is not checked, so
            // an update that matches no user still reports "OK".
            return "OK";
        }

        /// <summary>
        /// Calls SWIFT_SP_UPDATE_USER_LOCAL with the same thirteen kinds of values as UpdateUser.
        /// As in the other methods, the connection comes from the configured connectionString entry
        /// rather than from the cs argument.
        /// </summary>
        [WebMethod]
        public String UpdateUserLocal(string name, string login, string password, int correlative, string image, string userType, string relatedSeller, string defaultWarehouse, string presaleWarehouse, int userRole, string sellerRoute, string cs, int usePackUnit, int zoneId)
        {
            try
            {
                using SqlConnection sqlcn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sqlcmd = new SqlCommand("SWIFT_SP_UPDATE_USER_LOCAL", sqlcn);
                sqlcmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param1 = sqlcmd.CreateParameter();
                SqlParameter param2 = sqlcmd.CreateParameter();
                SqlParameter param3 = sqlcmd.CreateParameter();
                SqlParameter param4 = sqlcmd.CreateParameter();
                SqlParameter param5 = sqlcmd.CreateParameter();
                SqlParameter param6 = sqlcmd.CreateParameter();
                SqlParameter param7 = sqlcmd.CreateParameter();
                SqlParameter param8 = sqlcmd.CreateParameter();
                SqlParameter param9 = sqlcmd.CreateParameter();
                SqlParameter param10 = sqlcmd.CreateParameter();
                SqlParameter param11 = sqlcmd.CreateParameter();
                SqlParameter param12 = sqlcmd.CreateParameter();
                SqlParameter param13 = sqlcmd.CreateParameter();
                param1.ParameterName = "@NAME";
                param1.Value = name;
                param2.ParameterName = "@LOGIN";
                param2.Value = login;
                param3.ParameterName = "@PASSWORD";
                param3.Value = password;
                param4.ParameterName = "@CORRELATIVE";
                param4.Value = correlative;
                param5.ParameterName = "@IMAGE";
                param5.Value = image;
                param6.ParameterName = "@USER_TYPE";
                param6.Value = userType;
                param7.ParameterName = "@RELATED_SELLER";
                param7.Value = relatedSeller;
                param8.ParameterName = "@DEFAULT_WAREHOUSE";
                param8.Value = defaultWarehouse;
                param9.ParameterName = "@USER_ROLE";
                param9.Value = userRole;
                param10.ParameterName = "@SellerRoute";
                param10.Value = sellerRoute;
                param11.ParameterName = "@PRESALE_WAREHOUSE";
                param11.Value = presaleWarehouse;
                param12.ParameterName = "@USE_PACK_UNIT";
                param12.Value = usePackUnit;
                param13.ParameterName = "ZONE_ID";
                param13.Value = zoneId;

                sqlcmd.Parameters.Add(param1);
                sqlcmd.Parameters.Add(param2);
                sqlcmd.Parameters.Add(param3);
                sqlcmd.Parameters.Add(param4);
                sqlcmd.Parameters.Add(param5);
                sqlcmd.Parameters.Add(param6);
                sqlcmd.Parameters.Add(param7);
                sqlcmd.Parameters.Add(param8);
                sqlcmd.Parameters.Add(param9);
                sqlcmd.Parameters.Add(param10);
                sqlcmd.Parameters.Add(param11);
                sqlcmd.Parameters.Add(param12);
                sqlcmd.Parameters.Add(param13);

                // A failure to open raises a SqlException, which is a DbException, so it returns
                // the classified text just like a failed execution.
                sqlcn.Open();
                sqlcmd.ExecuteNonQuery();
                sqlcn.Close();
            }
            catch (System.Data.Common.DbException ex)
            {
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return "OK";
        }

        /// <summary>
        /// Runs SWIFT_SP_DELETE_ROUTE_USER with only the login and returns "OK" or an error text.
        /// Which rows are removed is decided entirely by the procedure, and a login that matches
        /// nothing still returns "OK".
        /// </summary>
        [WebMethod]
        public String DeleteRouteUsers(string login, string cn)
        {
            try
            {
                using SqlConnection cnlocal = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand comlocal = new SqlCommand("SWIFT_SP_DELETE_ROUTE_USER", cnlocal);
                comlocal.CommandType = CommandType.StoredProcedure;
                SqlParameter param1 = comlocal.CreateParameter();
                param1.ParameterName = "@LOGIN";
                param1.Value = login;
                comlocal.Parameters.Add(param1);
                cnlocal.Open();
                comlocal.ExecuteNonQuery();
                cnlocal.Close();
            }
            catch (System.Data.Common.DbException ex)
            {
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return "OK";
        }

        /// <summary>
        /// Returns every row of SWIFT_VIEW_SELLERS as a DataSet. When the database raises an error,
        /// it returns null with a classified message in pResult. The connection is declared before
        /// the try and only DbException is caught, so a configuration error or any other exception
        /// reaches the caller as a SOAP fault.
        /// </summary>
        [WebMethod]
        public DataSet GetSellers(string cn, ref string pResult)
        {
            DataSet ds = new DataSet();
            using SqlConnection cnlocal = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                cnlocal.Open();
                // This is a parameterless text query that selects every column of the view. Any
                // column change in the view changes the shape of the table the caller receives.
                SqlCommand com = new SqlCommand(@"SELECT * FROM SWIFT_VIEW_SELLERS", cnlocal);
                com.CommandType = CommandType.Text;
                SqlDataAdapter da = new SqlDataAdapter(com);
                com.ExecuteNonQuery();
                // Fill reuses the connection that is already open and leaves it open. The rows are
                // loaded into a table named Table inside ds.
                da.Fill(ds);
                cnlocal.Close();
            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                // Null is the failure signal. On success pResult is left as the caller sent it, so
                // pResult alone does not tell success from failure.
                ds = null;
            }
            return ds;
        }

        /// <summary>
        /// Follows the same pattern as GetSellers but reads SWIFT_VIEW_SELLER_LOGIN, with the same
        /// null-plus-message result on database errors.
        /// </summary>
        [WebMethod]
        public DataSet GetPresaleSellers(string cn, ref string pResult)
        {
            DataSet ds = new DataSet();
            using SqlConnection cnlocal = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                cnlocal.Open();
                SqlCommand com = new SqlCommand(@"SELECT * FROM SWIFT_VIEW_SELLER_LOGIN", cnlocal);
                com.CommandType = CommandType.Text;
                SqlDataAdapter da = new SqlDataAdapter(com);
                com.ExecuteNonQuery();
                da.Fill(ds);
                cnlocal.Close();
            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                ds = null;
            }
            return ds;
        }

        /// <summary>
        /// Follows the same pattern as GetSellers over SWIFT_VIEW_USERS. The database is chosen by
        /// the configured connectionString entry, not by cs.
        /// </summary>
        [WebMethod]
        public DataSet GetUsers(string cs, ref string pResult)
        {
            DataSet ds = new DataSet();
            using SqlConnection cnlocal = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                cnlocal.Open();
                SqlCommand com = new SqlCommand(@"SELECT * FROM SWIFT_VIEW_USERS", cnlocal);
                com.CommandType = CommandType.Text;
                SqlDataAdapter da = new SqlDataAdapter(com);
                com.ExecuteNonQuery();
                da.Fill(ds);
                cnlocal.Close();
            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                ds = null;
            }
            return ds;
        }

        /// <summary>
        /// Loads the result sets of SWIFT_SP_GET_SELLER_USERS into a new DataSet. Here the
        /// connection is created inside the try, so a database error returns null plus a message.
        /// Exceptions other than DbException, including a missing connectionString entry, still
        /// propagate as a SOAP fault.
        /// </summary>
        [WebMethod]
        public DataSet GetSellerUsers(string cs, ref string pResult)
        {
            try
            {
                DataSet dsUsers = new DataSet();
                using SqlConnection sqlCnx = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sqlCmd = new SqlCommand("SWIFT_SP_GET_SELLER_USERS", sqlCnx);
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCnx.Open();
                SqlDataAdapter da = new SqlDataAdapter(sqlCmd);
                sqlCmd.ExecuteNonQuery();
                da.Fill(dsUsers);
                sqlCnx.Close();
                // Returning inside the using scope still disposes the connection once the DataSet
                // has been produced.
                return dsUsers;
            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                // pResult is assigned only on this path, so on success the caller's value comes
                // back unchanged.
                return null;
            }
        }

        /// <summary>
        /// Follows the same flow as GetSellerUsers but runs SWIFT_SP_GET_ZONE. The local named
        /// dsUsers holds the procedure's zone results here.
        /// </summary>
        [WebMethod]
        public DataSet GetAllZones(string cs, ref string pResult)
        {
            try
            {
                DataSet dsUsers = new DataSet();
                using SqlConnection sqlCnx = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sqlCmd = new SqlCommand("SWIFT_SP_GET_ZONE", sqlCnx);
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCnx.Open();
                SqlDataAdapter da = new SqlDataAdapter(sqlCmd);
                sqlCmd.ExecuteNonQuery();
                // Each result set the procedure returns becomes its own table in the DataSet,
                // named Table, Table1 and so on in order.
                da.Fill(dsUsers);
                sqlCnx.Close();
                return dsUsers;
            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                // As in the other read methods, null together with pResult is the only failure
                // report. Errors other than DbException are not caught here.
                return null;
            }
        }
    }
}
