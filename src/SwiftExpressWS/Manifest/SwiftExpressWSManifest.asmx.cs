/*
 * Exposes SQL Server manifest operations as ASMX SOAP web methods, and each method is an
 * independent call. Every method builds its own SqlConnection from the "connectionString"
 * configuration entry, runs one stored procedure or view query, and lets the connection's using
 * declaration dispose it. Read methods return a DataSet or DataTable, or null on a DbException,
 * with the reason written to the ref pResult argument. Write methods return "OK" or a message
 * string instead of throwing. The class has no fields, so no state carries from one request to the
 * next, and the class itself enforces no call order.
 */
using MobilityScm.Verticial.Excepciones;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Services;

namespace SwiftExpressWS.Manifest
{
    /// <summary>
    /// Each SOAP request gets a new instance of this class with nothing stored on it, so everything
    /// a method uses arrives as an argument or comes from configuration.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWSManifest : System.Web.Services.WebService
    {

        /// <summary>
        /// Runs SWIFT_GET_PICKING with no parameters. Fill's default naming puts each result set in
        /// the DataSet as Table, Table1 and so on. pResult is written only on a DbException, so
        /// after a successful call the caller gets back whatever value it sent in.
        /// </summary>
        [WebMethod]
        public System.Data.DataSet GetManifest(string cs, ref string pResult)
        {
            DataSet ds = new DataSet();

            // The using declaration inside the try disposes the connection when the try block
            // exits, whether through the return or through an exception. That disposal, not the
            // explicit Close, is what releases the connection on the error path.
            try
            {
                using SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_GET_PICKING", cn);

                cmd.CommandType = CommandType.StoredProcedure;
                cn.Open();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(ds);
                cn.Close();
                return ds;
            }
            catch (DbException ex)
            {
                // Failure is signalled by a null result rather than an empty DataSet, so callers
                // must check for null before reading Tables.
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the rows of SWIFT_GET_DELIVERY_COMPLIANCE for the dtBegin to dtEnd window. How
        /// the window is applied is decided inside the procedure.
        /// </summary>
        [WebMethod]
        public DataSet GetDelivery(string cn,
            DateTime dtBegin,
            DateTime dtEnd,
            ref string pResult)
        {
            // The connection is built before the try. If the "connectionString" entry is absent,
            // the resulting NullReferenceException is not a DbException, so it reaches the caller
            // as a SOAP fault instead of a pResult message.
            DataSet ds = new DataSet();
            using SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                cnn.Open();
                SqlCommand cmd = new SqlCommand("SWIFT_GET_DELIVERY_COMPLIANCE", cnn);

                cmd.CommandType = CommandType.StoredProcedure;
                // No SqlDbType is set, so SqlClient infers it from Value, and a DateTime becomes
                // SqlDbType.DateTime. A date before 1753, such as DateTime.MinValue, raises
                // SqlTypeException, which is not a DbException and escapes the catch.
                SqlParameter pDtBegin = cmd.CreateParameter();
                SqlParameter pDtEnd = cmd.CreateParameter();

                pDtBegin.ParameterName = "@DTBEGIN";
                pDtBegin.Value = dtBegin;

                pDtEnd.ParameterName = "@DTEND";
                pDtEnd.Value = dtEnd;

                cmd.Parameters.Add(pDtBegin);
                cmd.Parameters.Add(pDtEnd);

                SqlDataAdapter cda = new SqlDataAdapter(cmd);

                cmd.ExecuteNonQuery();
                // Naming the source table makes the first result set SWIFT_DELIVERY_COMPLIANCE, so
                // callers can index by name. Any further result sets would become
                // SWIFT_DELIVERY_COMPLIANCE1 and so on.
                cda.Fill(ds, "SWIFT_DELIVERY_COMPLIANCE");

                cnn.Close();

                return ds;            
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Creates a manifest header through SWIFT_INSERT_IN_HEADER_MANIFEST and hands back two
        /// outputs. On success, the return value and pResult carry the same procedure message, and
        /// pHeaderManifest carries the header number. On failure, both ref arguments keep the
        /// caller's values and only the return value carries the error text.
        /// </summary>
        [WebMethod]
        public string InsertInHeadermanifest(string codeManifest, string codeDriver, string codeVehicle,
            string comments, string lastUpdateBy, string cs, string route,
            ref string pResult, ref string pHeaderManifest)
        {
            try
            {
                using SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_INSERT_IN_HEADER_MANIFEST", cnn);

                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter parameterCodeManifest = cmd.CreateParameter();
                SqlParameter parameterCodeDriver = cmd.CreateParameter();
                SqlParameter parameterCodeVehicle = cmd.CreateParameter();
                SqlParameter parameterComments = cmd.CreateParameter();
                SqlParameter parameterLastUpdateBy = cmd.CreateParameter();
                SqlParameter parameterRoute = cmd.CreateParameter();
                SqlParameter parameterHeaderManifest = cmd.CreateParameter();
                SqlParameter parameterResult = cmd.CreateParameter();

                // Each Value takes the string argument as it is. A null argument leaves Value
                // null, which SqlClient sends as a parameter not supplied rather than as SQL NULL.
                parameterCodeManifest.ParameterName = "@CODEMANIFEST";
                parameterCodeManifest.Value = codeManifest;

                parameterCodeDriver.ParameterName = "@CODE_DRIVER";
                parameterCodeDriver.Value = codeDriver;

                parameterCodeVehicle.ParameterName = "@CODE_VEHICLE";
                parameterCodeVehicle.Value = codeVehicle;

                parameterComments.ParameterName = "@COMMENTS";
                parameterComments.Value = comments;

                parameterLastUpdateBy.ParameterName = "@LAST_UPDATE_BY";
                parameterLastUpdateBy.Value = lastUpdateBy;

                parameterRoute.ParameterName = "@ROUTE";
                parameterRoute.Value = route;

                // Setting Value to 0 makes SqlClient infer an int type for this output parameter.
                // Without a value, the type would default to a string type.
                parameterHeaderManifest.ParameterName = "@pHeaderManifest";
                parameterHeaderManifest.Direction = ParameterDirection.Output;
                parameterHeaderManifest.Value = 0;

                parameterResult.ParameterName = "@pResult";
                // A variable-length string output parameter needs an explicit Size. This one
                // limits the message the procedure can hand back to 250 characters.
                parameterResult.Size = 250;
                parameterResult.Direction = ParameterDirection.Output;
                parameterResult.Value = "";

                cmd.Parameters.Add(parameterCodeManifest);
                cmd.Parameters.Add(parameterCodeDriver);
                cmd.Parameters.Add(parameterCodeVehicle);
                cmd.Parameters.Add(parameterComments);
                cmd.Parameters.Add(parameterLastUpdateBy);
                cmd.Parameters.Add(parameterRoute);
                cmd.Parameters.Add(parameterHeaderManifest);
                cmd.Parameters.Add(parameterResult);

                cnn.Open();

                cmd.ExecuteNonQuery();

                cnn.Close();

                // Output parameters are populated once ExecuteNonQuery returns, so reading them
                // after Close still works. A DBNull output becomes an empty string through
                // ToString. For example, if the procedure sets 57, pHeaderManifest becomes "57".
                pHeaderManifest = cmd.Parameters["@pHeaderManifest"].Value.ToString();
                pResult = cmd.Parameters["@pResult"].Value.ToString();

                return pResult;
            }
            catch (DbException ex)
            {
                // Unlike the read methods, database errors here come back as the return value and
                // are not written to pResult.
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ele)            
            {
                // Other exceptions, such as a missing connection-string entry, return a fixed
                // Spanish prefix followed by the exception message.
                return "Error en el Ingreso del Encabezado del Manifiesto " + ele.Message;
            }
        }

        /// <summary>
        /// Has no pResult parameter, so a DbException yields null with no reason attached. Any
        /// other exception propagates to the SOAP caller.
        /// </summary>
        [WebMethod]
        public DataSet GetHeadernumberManifest(string cs)
        {
            DataSet ds = new DataSet();

            try
            {
                using SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_GET_HEADER_NUMBER_MANIFEST", cn);

                cmd.CommandType = CommandType.StoredProcedure;

                cn.Open();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                cmd.ExecuteNonQuery();
                da.Fill(ds);

                cn.Close();
                return ds;
            }
            catch (DbException)
            {              
                return null;
            }
        }

        [WebMethod]
        public DataSet GetAllManifestDetail(int headerNumberManifest, string cs, ref string pResult)
        {
            DataSet ds = new DataSet();

            try
            {
                using SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_GET_ALL_DETAIL_MANIFEST", cn);

                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter parameterHeaderNumberManifest = cmd.CreateParameter();

                parameterHeaderNumberManifest.ParameterName = "@HEADER_NUMBER_MANIFEST";
                parameterHeaderNumberManifest.Value = headerNumberManifest;
                cmd.Parameters.Add(parameterHeaderNumberManifest);

                cn.Open();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                cmd.ExecuteNonQuery();
                da.Fill(ds);

                cn.Close();
                return ds;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Inserts one manifest detail per row of dsPicking's first table by calling
        /// SWIFT_INSERT_DETAIL_MANIFEST inside a single transaction, so the rows are stored all
        /// together or not at all. It returns "OK" on success and error text otherwise.
        /// </summary>
        [WebMethod]
        public string InsertIntoManifestDetail(int codeHeaderManifest, DataSet dsPicking, string lastUpdateBy, string cs)
        {
            using SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

            try
            {
                cn.Open();
                // Every command below must be given this transaction. SqlClient rejects a command
                // on a connection that has a pending local transaction unless the command is
                // enlisted in it.
                SqlTransaction transaction = cn.BeginTransaction();
                // Only Tables[0] is read, and any other tables are ignored. An empty table commits
                // nothing and still returns "OK". A null dsPicking, or one with no tables, throws,
                // and the general catch returns the exception message.
                foreach (DataRow dr in dsPicking.Tables[0].Rows)
                {
                    // A new command per row keeps each row's parameter set separate. Reusing one
                    // command would mean clearing and re-adding its parameters each time.
                    SqlCommand cmd = new SqlCommand("SWIFT_INSERT_DETAIL_MANIFEST", cn, transaction);
                    cmd.CommandType = CommandType.StoredProcedure;

                    SqlParameter pCodeManifest = cmd.CreateParameter();
                    SqlParameter pCodePicking = cmd.CreateParameter();
                    SqlParameter pLastUpdateBy = cmd.CreateParameter();
                    SqlParameter pCodeCustomer = cmd.CreateParameter();
                    SqlParameter pReference = cmd.CreateParameter();
                    SqlParameter pDocSapPicking = cmd.CreateParameter();
                    SqlParameter pType = cmd.CreateParameter();

                    pCodeManifest.ParameterName = "@CODE_MANIFEST_HEADER";
                    pCodeManifest.Value = codeHeaderManifest;

                    pCodePicking.ParameterName = "@CODE_PICKING";
                    // The row must contain the columns PICKING_HEADER, CODE_CLIENT, REFERENCE,
                    // DOC_SAP_RECEPTION and TYPE. A missing column throws ArgumentException, which
                    // the general catch returns as text. A DBNull cell is sent as SQL NULL.
                    pCodePicking.Value = dr["PICKING_HEADER"];

                    pLastUpdateBy.ParameterName = "@LAST_UPDATE_BY";
                    pLastUpdateBy.Value = lastUpdateBy;

                    pCodeCustomer.ParameterName = "@CODE_COSTUMER";
                    pCodeCustomer.Value = dr["CODE_CLIENT"];

                    pReference.ParameterName = "@REFERENCE";
                    pReference.Value = dr["REFERENCE"];

                    pDocSapPicking.ParameterName = "@DOC_SAP_PICKING";
                    // The row's DOC_SAP_RECEPTION column feeds the @DOC_SAP_PICKING parameter.
                    pDocSapPicking.Value = dr["DOC_SAP_RECEPTION"];

                    pType.ParameterName = "@TYPE";
                    pType.Value = dr["TYPE"];

                    cmd.Parameters.Add(pCodeManifest);
                    cmd.Parameters.Add(pCodePicking);
                    cmd.Parameters.Add(pLastUpdateBy);
                    cmd.Parameters.Add(pCodeCustomer);
                    cmd.Parameters.Add(pReference);
                    cmd.Parameters.Add(pDocSapPicking);
                    cmd.Parameters.Add(pType);

                    cmd.ExecuteNonQuery();
                }
                // Commit runs only after every row has succeeded. If, say, the second of three
                // rows throws, Commit is skipped, and disposing the connection rolls back the
                // first row too.
                transaction.Commit();
                cn.Close();

                // Callers detect success by comparing the result with the literal "OK". Any other
                // string is an error message.
                return "OK";
            }
            catch (DbException ex)
            {
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ele)
            {
                return ele.Message;
            }
        }

        /// <summary>
        /// Runs a plain SELECT over SWIFT_VIEW_ALL_DRIVER as command text. With no ORDER BY, rows
        /// come back in whatever order the server returns them.
        /// </summary>
        [WebMethod]
        public DataSet GetAllDriver(string cs, ref string pResult)
        {
            DataSet ds = new DataSet();

            try
            {
                using SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SELECT * FROM SWIFT_VIEW_ALL_DRIVER", cn);

                cmd.CommandType = CommandType.Text;

                cn.Open();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                cmd.ExecuteNonQuery();
                da.Fill(ds);

                cn.Close();
                return ds;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }       

        }

        /// <summary>
        /// Same shape as GetAllDriver, over SWIFT_VIEW_ALL_VEHICLE.
        /// </summary>
        [WebMethod]
        public DataSet GetAllVechile(string cs, ref string pResult)
        {
            DataSet ds = new DataSet();
            try
            {


                using SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SELECT * FROM SWIFT_VIEW_ALL_VEHICLE", cn);

                cmd.CommandType = CommandType.Text;

                cn.Open();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                cmd.ExecuteNonQuery();
                da.Fill(ds);

                cn.Close();
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
            // Reached only when the try completes without a DbException. By then the using
            // declaration has already disposed the connection, and the filled DataSet is returned.
            return ds;

        }

        /// <summary>
        /// Reads every row of SWIFT_VIEW_ALL_ROUTE, following the same shape as the driver and
        /// vehicle queries.
        /// </summary>
        [WebMethod]
        public DataSet GetAllRoute(string cs, ref string pResult)
        {
            DataSet ds = new DataSet();

            try
            {
                using SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("sELECT * FROM SWIFT_VIEW_ALL_ROUTE", cn);

                cmd.CommandType = CommandType.Text;

                cn.Open();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                cmd.ExecuteNonQuery();
                da.Fill(ds);

                cn.Close();
                return ds;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        [WebMethod]
        public string DeletePickingInManifest(int manifestDetail, string cs)
        {
            try
            {
                using SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_DELETE_PICKING_IN_MANIFEST", cn);

                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter pManifestDetail = cmd.CreateParameter();

                pManifestDetail.ParameterName = "@PICKING_NUMBER";
                pManifestDetail.Value = manifestDetail;

                cmd.Parameters.Add(pManifestDetail);

                cn.Open();

                cmd.ExecuteNonQuery();

                cn.Close();

                return "OK";
            }
            catch (DbException ex)
            {
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ele)
            {
                return ele.Message;
            }
        }

        [WebMethod]
        public string UpdateHeaderManifest(int manifestheader, string driver, string vehicle, string geoRute,
            string comment, string codeManifest, string cs)
        {
            try
            {
                using SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_UPDATE_HEADER_MANIFEST", cn);

                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter pManifestHeader = cmd.CreateParameter();
                SqlParameter pDriver = cmd.CreateParameter();
                SqlParameter pVehicle = cmd.CreateParameter();
                SqlParameter pComment = cmd.CreateParameter();
                SqlParameter pGeoRute = cmd.CreateParameter();
                SqlParameter pCodeManifest = cmd.CreateParameter();

                pManifestHeader.ParameterName = "@MANIFEST_HEADER";
                pManifestHeader.Value = manifestheader;

                pDriver.ParameterName = "@CODE_DRIVER";
                pDriver.Value = driver;

                pVehicle.ParameterName = "@CODE_VEHICLE";
                pVehicle.Value = vehicle;

                pComment.ParameterName = "@COMMENTS";
                pComment.Value = comment;

                pGeoRute.ParameterName = "@CODE_ROUTE";
                pGeoRute.Value = geoRute;

                pCodeManifest.ParameterName = "@CODE_MANIFEST_HEADER";
                pCodeManifest.Value = codeManifest;

                // For a stored procedure, SqlClient binds parameters by name, so the order of
                // these Add calls need not match the order the procedure declares them.
                cmd.Parameters.Add(pManifestHeader);
                cmd.Parameters.Add(pDriver);
                cmd.Parameters.Add(pVehicle);
                cmd.Parameters.Add(pComment);
                cmd.Parameters.Add(pGeoRute);
                cmd.Parameters.Add(pCodeManifest);

                cn.Open();

                cmd.ExecuteNonQuery();

                cn.Close();

                return "OK";
            }
            catch (DbException ex)
            {
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ele)
            {
                return ele.Message;
            }
        }

        /// <summary>
        /// Works like GetDelivery over SWIFT_GET_ALL_MANIFESTS, including the inferred DateTime
        /// parameters, but leaves the result tables with default names.
        /// </summary>
        [WebMethod]
        public DataSet GetAllManifest(string cn,
           DateTime dtBegin,
           DateTime dtEnd,
           ref string pResult)
        {
            DataSet ds = new DataSet();
            using SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                cnn.Open();
                SqlCommand cmd = new SqlCommand("SWIFT_GET_ALL_MANIFESTS", cnn);

                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pDtBegin = cmd.CreateParameter();
                SqlParameter pDtEnd = cmd.CreateParameter();

                pDtBegin.ParameterName = "@DTBEGIN";
                pDtBegin.Value = dtBegin;

                pDtEnd.ParameterName = "@DTEND";
                pDtEnd.Value = dtEnd;

                cmd.Parameters.Add(pDtBegin);
                cmd.Parameters.Add(pDtEnd);

                SqlDataAdapter cda = new SqlDataAdapter(cmd);

                cmd.ExecuteNonQuery();
                cda.Fill(ds);

                cnn.Close();

                return ds;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Sends no date arguments, so which manifests count as today is decided inside
        /// SWIFT_GET_ALL_MANIFESTS_TODAY.
        /// </summary>
        [WebMethod]
        public DataSet GetAllManifestToday(string cn,
          ref string pResult)
        {
            DataSet ds = new DataSet();
            using SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                cnn.Open();
                SqlCommand cmd = new SqlCommand("SWIFT_GET_ALL_MANIFESTS_TODAY", cnn);

                cmd.CommandType = CommandType.StoredProcedure;

                SqlDataAdapter cda = new SqlDataAdapter(cmd);

                cmd.ExecuteNonQuery();
                cda.Fill(ds);

                cnn.Close();

                return ds;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// manifestHeader is sent as a string, with an inferred string type. Any conversion to the
        /// procedure's declared type happens on the server, and a conversion error returns as a
        /// SqlException caught below.
        /// </summary>
        [WebMethod]
        public DataSet GetManifestReport(string cn,
         string manifestHeader,
         ref string pResult)
        {
            DataSet ds = new DataSet();
            using SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                cnn.Open();
                SqlCommand cmd = new SqlCommand("SWIFT_GET_REPORT_MANIFEST", cnn);

                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pDtBegin = cmd.CreateParameter();
                

                pDtBegin.ParameterName = "@MANIFEST_HEADER";
                pDtBegin.Value = manifestHeader;

                cmd.Parameters.Add(pDtBegin);

                SqlDataAdapter cda = new SqlDataAdapter(cmd);
               
                // Fill runs the procedure on the connection that is already open and loads its
                // result sets into ds.
                cda.Fill(ds);

                cnn.Close();

                return ds;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes through SWIFT_SP_DELETEMANIFEST using the header passed as a string. It returns
        /// "OK" or error text in the same way as the other write methods.
        /// </summary>
        [WebMethod]
        public String DeleteManifest(string cn,
         string manifestHeader)
        {

            try
            {
                using SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_DELETEMANIFEST", cnn);

                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pDtBegin = cmd.CreateParameter();


                pDtBegin.ParameterName = "@MANIFEST_HEADER";
                pDtBegin.Value = manifestHeader;

                cmd.Parameters.Add(pDtBegin);
                cnn.Open();
                cmd.ExecuteNonQuery();

                cnn.Close();

                return "OK";
            }
            catch (DbException ex)
            {
                return ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ele)
            {
                return ele.Message;
            }
        }

        /// <summary>
        /// Returns a single DataTable rather than a DataSet. ASMX can serialize a DataTable only
        /// when it has a TableName, which is why the table is created as MANIFEST_BY_CUSTOMER.
        /// </summary>
        [WebMethod]
        public System.Data.DataTable GetManifestHeader(string cn,
          int manifestHeader,
          ref string pResult)
        {
            DataTable dt = new DataTable("MANIFEST_BY_CUSTOMER");
            using SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                cnn.Open();
                SqlCommand cmd = new SqlCommand("SWIFT_SP_GET_MANIFEST_HEADER", cnn);

                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter pManifestHeader = cmd.CreateParameter();

                pManifestHeader.ParameterName = "@MANIFEST_HEADER";
                pManifestHeader.Value = manifestHeader;

                cmd.Parameters.Add(pManifestHeader);

                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                // Filling a DataTable loads only the first result set the procedure returns.
                sda.Fill(dt);

                cnn.Close();

                return dt;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Mirrors GetManifestHeader with SWIFT_SP_GET_MANIFEST_DETAILS, and the TableName
        /// MANIFEST_BY_SKU keeps the result serializable.
        /// </summary>
        [WebMethod]
        public DataTable GetManifestDetails(string cn,
         int manifestHeader,
         ref string pResult)
        {
            DataTable dt = new DataTable("MANIFEST_BY_SKU");
            using SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                cnn.Open();

                SqlCommand cmd = new SqlCommand("SWIFT_SP_GET_MANIFEST_DETAILS", cnn);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter pManifestHeader = cmd.CreateParameter();
                pManifestHeader.ParameterName = "@MANIFEST_HEADER";
                pManifestHeader.Value = manifestHeader;
                cmd.Parameters.Add(pManifestHeader);

                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                sda.Fill(dt);

                cnn.Close();

                return dt;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Runs SWIFT_SP_GET_DISTRIBUTION_CENTER with no parameters and returns its result sets in
        /// tables with default names.
        /// </summary>
        [WebMethod]
        public DataSet GetDistributionCenter(string cn, ref string pResult)
        {
            DataSet ds = new DataSet();
            using SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

            try
            {
                cnn.Open();

                SqlCommand cmd = new SqlCommand("SWIFT_SP_GET_DISTRIBUTION_CENTER", cnn);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                sda.Fill(ds);

                cnn.Close();

                return ds;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Looks up the driver and vehicle for a manifest within one distribution center, sending
        /// both ints with inferred int types. The named DRIVER_AND_VEHICLE table lets ASMX
        /// serialize the result.
        /// </summary>
        [WebMethod]
        public DataTable GetDriverAndVehicleByManifest(string cn,
            int manifestHeader,
            int centroDeDistribucionId,
            ref string pResult)
        {
            DataTable dt = new DataTable("DRIVER_AND_VEHICLE");
            using SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                cnn.Open();

                SqlCommand cmd = new SqlCommand("SWIFT_SP_GET_DRIVER_AND_VEHICLE_BY_MANIFEST", cnn);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter pManifestHeader = cmd.CreateParameter();
                SqlParameter pDistributionCenter = cmd.CreateParameter();

                pManifestHeader.ParameterName = "@MANIFEST_HEADER";
                pManifestHeader.Value = manifestHeader;

                pDistributionCenter.ParameterName = "@DISTRIBUTION_CENTER_ID";
                pDistributionCenter.Value = centroDeDistribucionId;

                cmd.Parameters.Add(pManifestHeader);
                cmd.Parameters.Add(pDistributionCenter);

                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                sda.Fill(dt);

                cnn.Close();

                return dt;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }
    }
}
