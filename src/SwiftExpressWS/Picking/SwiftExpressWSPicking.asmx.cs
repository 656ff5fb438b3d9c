/*
 * Exposes picking operations as ASMX SOAP web methods. Each method opens its own SQL Server
 * connection from the "connectionString" configuration entry, runs one stored procedure or fixed
 * view query, and closes the connection. Write methods report their outcome as a string: "OK" on
 * success, a readable message from ExceptionClassifier.HumanReadMessage for a DbException, or the
 * exception text otherwise. Read methods return a DataSet filled from the result sets, or null
 * with the message placed in the ref pResult argument. The Boolean methods set pResult from the
 * procedure's output parameter or the caught error, and return true only when it equals "OK". No
 * field keeps state between calls, so any sequencing across calls is left to the client and the
 * database.
 */
using MobilityScm.Verticial.Excepciones;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Services;

namespace SwiftExpressWS.Picking
{
    /// <summary>
    /// Descripción breve de SwiftExpressWSPicking
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWSPicking : System.Web.Services.WebService
    {
        /// <summary>
        /// Writes the edited fields of a temporary picking header through
        /// SWIFT_SP_UPDATE_TEMP_PICKING_HEADER. It returns "OK" or an error text instead of
        /// throwing, so callers must compare the returned string.
        /// </summary>
        [WebMethod]
        public string UpdatePickingTemp(string pickingHeader, string classificationPicking, string codeCustomer, string codeOperator, string reference, string docSapReception, string lastUpdateBy, string cs, DateTime scheduleFor , int seq)
        {
            // The connection is built inside the try. A missing "connectionString" entry makes
            // ConnectionStrings return null, and the ToString call then throws; that error is
            // reported through the general catch as a message rather than as a SOAP fault.
            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                // The using declaration disposes the connection when the method leaves its scope,
                // including when ExecuteNonQuery throws. The explicit Close below only ends the
                // connection earlier on the success path.
                SqlCommand varCommand = new SqlCommand("SWIFT_SP_UPDATE_TEMP_PICKING_HEADER", conn);
                // With CommandType.StoredProcedure, SqlClient binds parameters by name, so the Add
                // order below does not need to follow the procedure's declaration order.
                varCommand.CommandType = CommandType.StoredProcedure;

                //Parametros
                SqlParameter parameter1 = varCommand.CreateParameter();
                // No SqlDbType is set, so SqlClient infers it from each Value's CLR type: strings
                // go as NVarChar, scheduleFor as DateTime and seq as Int. A null string leaves
                // Value null, which SqlClient treats as not supplying the parameter. The procedure
                // then uses its default or raises an error that arrives through the DbException
                // catch.
                parameter1.ParameterName = "@PICKING_HEADER";
                parameter1.Value = pickingHeader;

                SqlParameter parameter2 = varCommand.CreateParameter();
                parameter2.ParameterName = "@CLASSIFICATIONPICKING";
                parameter2.Value = classificationPicking;

                SqlParameter parameter3 = varCommand.CreateParameter();
                parameter3.ParameterName = "@CODECUSTOMER";
                parameter3.Value = codeCustomer;

                SqlParameter parameter4 = varCommand.CreateParameter();
                parameter4.ParameterName = "@CODEOPERATOR";
                parameter4.Value = codeOperator;

                SqlParameter parameter5 = varCommand.CreateParameter();
                parameter5.ParameterName = "@REFERENCE";
                parameter5.Value = reference;

                SqlParameter parameter6 = varCommand.CreateParameter();
                parameter6.ParameterName = "@DOC_SAP_RECEPTION";
                parameter6.Value = docSapReception;

                SqlParameter parameter7 = varCommand.CreateParameter();
                parameter7.ParameterName = "@LASTUPDATEBY";
                parameter7.Value = lastUpdateBy;

                SqlParameter parameter8 = varCommand.CreateParameter();
                parameter8.ParameterName = "@SCHEDULE_FOR";
                parameter8.Value = scheduleFor;

                SqlParameter parameter9 = varCommand.CreateParameter();
                parameter9.ParameterName = "@SEQ";
                parameter9.Value = seq;

                // A parameter made with CreateParameter is not attached to the command until it is
                // added here; only added parameters are sent.
                varCommand.Parameters.Add(parameter1);
                varCommand.Parameters.Add(parameter2);
                varCommand.Parameters.Add(parameter3);
                varCommand.Parameters.Add(parameter4);
                varCommand.Parameters.Add(parameter5);
                varCommand.Parameters.Add(parameter6);
                varCommand.Parameters.Add(parameter7);
                varCommand.Parameters.Add(parameter8);
                varCommand.Parameters.Add(parameter9);

                // Open is the first contact with the server, so connection failures surface here
                // as SqlException and take the DbException path.
                conn.Open();
                // ExecuteNonQuery discards any rows the procedure returns; only completion or an
                // exception matters here.
                varCommand.ExecuteNonQuery();
                conn.Close();

                return "OK";
            }
            catch (DbException vException)
            {
                // SqlException derives from DbException, so database-side errors land here and are
                // turned into readable text by ExceptionClassifier.
                return ExceptionClassifier.HumanReadMessage(vException);
            }
            catch (Exception ex)
            {
                // Any other exception is returned as its raw message, so callers see either "OK"
                // or some text that is not "OK".
                return ex.Message;
            }
        }

        /// <summary>
        /// Loads the document identified by erpDoc through SWIFT_SP_GET_SAP_PICKING into a DataSet,
        /// with one DataTable per result set.
        /// </summary>
        [WebMethod]
        public DataSet GetSapPicking(string cn, string erpDoc, ref string pResult)
        {
            DataSet varDataSet = new DataSet();

            try
            {
                // Only DbException is caught in this method. Other failures, such as a missing
                // connection string entry, reach the client as a SOAP fault instead of a message
                // in pResult.
                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand varComand = new SqlCommand("SWIFT_SP_GET_SAP_PICKING", conn);
                varComand.CommandType = CommandType.StoredProcedure;

                //PARAMETROS
                SqlParameter parameter2 = varComand.CreateParameter();
                parameter2.ParameterName = "@pERP_DOC";
                parameter2.Value = erpDoc;

                varComand.Parameters.Add(parameter2);

                // The connection is opened before Fill. When given an open connection,
                // SqlDataAdapter.Fill uses it and leaves it open; given a closed one, it opens and
                // closes the connection itself.
                conn.Open();
                SqlDataAdapter DataAdapter = new SqlDataAdapter(varComand);
                // Fill adds tables named Table, Table1 and so on, one per result set, so callers
                // index them by position or by those default names.
                DataAdapter.Fill(varDataSet);
                conn.Close();

                return varDataSet;


            }
            catch (DbException vException)
            {
                // On success pResult keeps whatever value the caller sent; only this path writes
                // to it. Returning null rather than an empty DataSet is how a caller tells a
                // failure from a query with no rows.
                pResult = ExceptionClassifier.HumanReadMessage(vException);
                return null;
            }
        }

        [WebMethod]
        public string UpdatePicking(string observation, int incomeHeader, string cs)
        {
            try
            {
                using SqlConnection varConn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand varComando = new SqlCommand("SWIFT_UPDATE_PICKING", varConn);
                varComando.CommandType = CommandType.StoredProcedure;

                //Parametro
                SqlParameter parametro5 = varComando.CreateParameter();
                SqlParameter parametro6 = varComando.CreateParameter();

                parametro5.ParameterName = "@OBSERVATION";
                parametro5.Value = observation;

                parametro6.ParameterName = "@PICKING_HEADER";
                parametro6.Value = incomeHeader;

                varComando.Parameters.Add(parametro5);
                varComando.Parameters.Add(parametro6);

                varConn.Open();
                varComando.ExecuteNonQuery();
                varConn.Close();

                return "OK";
            }
            catch (DbException vException)
            {
                return ExceptionClassifier.HumanReadMessage(vException);
            }
            catch (Exception ex)
            {
                // Non-database errors get a fixed Spanish prefix in front of the exception
                // message, so the returned text never equals "OK".
                return "Error en Actualizacion de Recepcion " + ex.Message;
            }

        }

        /// <summary>
        /// Calls SWIFT_SP_UNLOCK_PICKING with the header number, the ERP document and a status
        /// string. The meaning of each status value is decided by the procedure.
        /// </summary>
        [WebMethod]
        public string UnlockPicking(int pickingHeader, string erpDoc, string status, string cn)
        {
            try
            {
                using SqlConnection varConn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand varComando = new SqlCommand("SWIFT_SP_UNLOCK_PICKING", varConn);
                varComando.CommandType = CommandType.StoredProcedure;

                //Parametro
                SqlParameter parametro1 = varComando.CreateParameter();
                SqlParameter parametro2 = varComando.CreateParameter();
                SqlParameter parametro3 = varComando.CreateParameter();

                // The int header number is inferred as SqlDbType.Int, and erpDoc and status as
                // NVarChar.
                parametro1.ParameterName = "@PICKING_HEADER";
                parametro1.Value = pickingHeader;

                parametro2.ParameterName = "@ERP_DOC";
                parametro2.Value = erpDoc;

                parametro3.ParameterName = "@STATUS";
                parametro3.Value = status;


                varComando.Parameters.Add(parametro1);
                varComando.Parameters.Add(parametro2);
                varComando.Parameters.Add(parametro3);

                varConn.Open();
                varComando.ExecuteNonQuery();
                varConn.Close();

                return "OK";
            }
            catch (DbException vException)
            {
                return ExceptionClassifier.HumanReadMessage(vException);
            }
            catch (Exception ex)
            {
                return "Error en Actualizacion de Recepcion " + ex.Message;
            }

        }

        /// <summary>
        /// Runs SWIFT_SP_UPDATE_PICKING_FREIGHT for one picking header. The header arrives here as
        /// a string and is sent as NVarChar.
        /// </summary>
        [WebMethod]
        public string UpdatePickingFreigth(string cn, string pickingHeader)
        {
            try
            {
                using SqlConnection varConn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand varComando = new SqlCommand("SWIFT_SP_UPDATE_PICKING_FREIGHT", varConn);
                varComando.CommandType = CommandType.StoredProcedure;

                //Parametro
                SqlParameter parametro1 = varComando.CreateParameter();

                parametro1.ParameterName = "@PICKING_HEADER";
                // If the procedure declares @PICKING_HEADER as a number, SQL Server converts the
                // text, and a non-numeric value fails there as a DbException.
                parametro1.Value = pickingHeader;

  
                varComando.Parameters.Add(parametro1);

                varConn.Open();
                varComando.ExecuteNonQuery();
                varConn.Close();

                return "OK";
            }
            catch (DbException vException)
            {
                return ExceptionClassifier.HumanReadMessage(vException);
            }
            catch (Exception ex)
            {
                return "Error en Actualizacion de Recepcion " + ex.Message;
            }

        }

        [WebMethod]
        public DataSet GePickingInPanelReception(int pickingHeader, string cs, ref string pResult)
        {
            DataSet varDataSet = new DataSet();

            try
            {
                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand varCommand = new SqlCommand("SWIFT_GET_PICKING_PANEL_RECEPTION", conn);
                varCommand.CommandType = CommandType.StoredProcedure;

                //PARAMETRO
                SqlParameter parameter = varCommand.CreateParameter();
                parameter.ParameterName = "@PICKINGHEADER";
                parameter.Value = pickingHeader;

                varCommand.Parameters.Add(parameter);

                conn.Open();
                SqlDataAdapter DataAdapter = new SqlDataAdapter(varCommand);
                varCommand.ExecuteNonQuery();
                DataAdapter.Fill(varDataSet);
                conn.Close();

                return varDataSet;


            }
            catch (DbException vException)
            {
                // As in GetSapPicking, only DbException is caught, and a failure is signalled by a
                // null return with the message in pResult.
                pResult = ExceptionClassifier.HumanReadMessage(vException);
                return null;

            }

        }

        /// <summary>
        /// Lists pickings between dtBegin and dtEnd by passing both dates unchanged to
        /// SWIFT_GET_ALL_PICKING. The procedure decides whether the range is inclusive and what
        /// happens when dtBegin is after dtEnd.
        /// </summary>
        [WebMethod]
        public DataSet GetAllPicking(string cs, DateTime dtBegin, DateTime dtEnd, ref string pResult)
        {
            DataSet varDataSet = new DataSet();

            // Here the connection is created before the try, so a failure to build it is not
            // caught and reaches the client as a SOAP fault. Only errors from Open onwards can
            // produce the null-and-pResult result.
            using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {

                // Because the connection is opened first, Fill below reuses it and does not close
                // it; the Close call and the using disposal release it.
                conn.Open();
                SqlCommand varCommand = new SqlCommand("SWIFT_GET_ALL_PICKING", conn);
                varCommand.CommandType = CommandType.StoredProcedure;

                //AGREGAR PARAMETROS
                SqlParameter parameter1 = varCommand.CreateParameter();
                SqlParameter parameter2 = varCommand.CreateParameter();
                parameter1.ParameterName = "@DTBEGIN";
                // DateTime values are inferred as SqlDbType.DateTime, whose range starts in 1753.
                // A value such as DateTime.MinValue raises a SqlDateTime overflow, which is not a
                // DbException and so reaches the client as a SOAP fault.
                parameter1.Value = dtBegin;
                parameter2.ParameterName = "@DTEND";
                parameter2.Value = dtEnd;

                varCommand.Parameters.Add(parameter1);
                varCommand.Parameters.Add(parameter2);

                SqlDataAdapter DataAdapter = new SqlDataAdapter(varCommand);
                varCommand.ExecuteNonQuery();
                DataAdapter.Fill(varDataSet);
                conn.Close();

                return varDataSet;
            }
            catch (DbException vException)
            {
                pResult = ExceptionClassifier.HumanReadMessage(vException);
                return null;

            }

        }

        /// <summary>
        /// Creates a temporary picking header through SWIFT_SP_INSERT_TEMP_HEADER_PICKING from the
        /// same fields UpdatePickingTemp sends, but without a header number. Nothing from the
        /// procedure is read back, so the method yields only "OK" or an error text.
        /// </summary>
        [WebMethod]
        public string InsertPickingTemp(string classificationPicking, string codeCostumer, string codeOperator, string reference, string docSapReception, string lastUpdateBy, string cs, DateTime scheduleFor, int seq)
        {
            try
            {
                using SqlConnection varConn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand varCommand = new SqlCommand("SWIFT_SP_INSERT_TEMP_HEADER_PICKING", varConn);
                varCommand.CommandType = CommandType.StoredProcedure;

                //Parametros
                SqlParameter parameter1 = varCommand.CreateParameter();
                SqlParameter parameter2 = varCommand.CreateParameter();
                SqlParameter parameter3 = varCommand.CreateParameter();
                SqlParameter parameter4 = varCommand.CreateParameter();
                SqlParameter parameter5 = varCommand.CreateParameter();
                SqlParameter parameter6 = varCommand.CreateParameter();
                SqlParameter parameter7 = varCommand.CreateParameter();
                SqlParameter parameter8 = varCommand.CreateParameter();

                parameter1.ParameterName = "@CLASSIFICATIONPICKING";
                parameter1.Value = classificationPicking;

                // The customer parameter here is spelled @CODECOSTUMER, while UpdatePickingTemp
                // and InsertPickingHeader send @CODECUSTOMER. Each name has to match its own
                // procedure's declaration.
                parameter2.ParameterName = "@CODECOSTUMER";
                parameter2.Value = codeCostumer;

                parameter3.ParameterName = "@CODEOPERATOR";
                parameter3.Value = codeOperator;

                parameter4.ParameterName = "@REFERENCE";
                parameter4.Value = reference;

                parameter5.ParameterName = "@DOC_SAP_RECEPTION";
                parameter5.Value = docSapReception;

                parameter6.ParameterName = "@LASTUPDATEBY";
                parameter6.Value = lastUpdateBy;

                parameter7.ParameterName = "@SCHEDULE_FOR";
                parameter7.Value = scheduleFor;

                parameter8.ParameterName = "@SEQ";
                parameter8.Value = seq;

                varCommand.Parameters.Add(parameter1);
                varCommand.Parameters.Add(parameter2);
                varCommand.Parameters.Add(parameter3);
                varCommand.Parameters.Add(parameter4);
                varCommand.Parameters.Add(parameter5);
                varCommand.Parameters.Add(parameter6);
                varCommand.Parameters.Add(parameter7);
                varCommand.Parameters.Add(parameter8);

                varConn.Open();
                varCommand.ExecuteNonQuery();
                varConn.Close();

                return "OK";

            }

            catch (DbException vException)
            {
                return ExceptionClassifier.HumanReadMessage(vException);
            }
            catch (Exception ex)
            {
                return ex.Message;

            }

        }

        /// <summary>
        /// Returns the rows of SWIFT_VIEW_CLASSIFICATION_PICKING as a DataSet through a fixed text
        /// query. The query takes no input, so nothing from the caller is placed into the SQL.
        /// </summary>
        [WebMethod]
        public DataSet GetClassificationPicking(string cs, ref string pResult)
        {
            DataSet varDataSet = new DataSet();

            using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {

                // As in GetAllPicking, the connection is constructed outside the try and opened
                // before the command is built.
                conn.Open();
                SqlCommand varCommand = new SqlCommand("SELECT * FROM SWIFT_VIEW_CLASSIFICATION_PICKING", conn);
                varCommand.CommandType = System.Data.CommandType.Text;
                SqlDataAdapter DataAdapter = new SqlDataAdapter(varCommand);
                varCommand.ExecuteNonQuery();
                DataAdapter.Fill(varDataSet);
                conn.Close();

                return varDataSet;
            }
            catch (DbException vException)
            {
                pResult = ExceptionClassifier.HumanReadMessage(vException);
                return null;

            }

        }

        /// <summary>
        /// Follows the same flow as GetClassificationPicking, over SWIFT_VIEW_ALL_COSTUMER. Because
        /// of SELECT *, the DataSet's columns follow whatever the view defines, so renaming a view
        /// column changes the names callers see.
        /// </summary>
        [WebMethod]
        public DataSet GetAllCostumers(string cs, ref string pResult)
        {
            DataSet varDataSet = new DataSet();

            using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {

                conn.Open();
                SqlCommand varCommand = new SqlCommand("SELECT * FROM SWIFT_VIEW_ALL_COSTUMER", conn);
                varCommand.CommandType = CommandType.Text;
                SqlDataAdapter DataAdapter = new SqlDataAdapter(varCommand);
                varCommand.ExecuteNonQuery();
                DataAdapter.Fill(varDataSet);
                conn.Close();

                return varDataSet;
            }
            catch (DbException vException)
            {
                pResult = ExceptionClassifier.HumanReadMessage(vException);
                return null;

            }

        }

        /// <summary>
        /// Fills a DataSet from SWIFT_GET_NUMBER_HEADER_PICKING, which is called with no
        /// parameters. Its data comes back as result-set rows, not through an output parameter.
        /// </summary>
        [WebMethod]
        public DataSet GetNumberHeaderPicking(string cs, ref string pResult)
        {
            DataSet varDataSet = new DataSet();

            using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                conn.Open();
                SqlCommand varCommand = new SqlCommand("SWIFT_GET_NUMBER_HEADER_PICKING", conn);
                varCommand.CommandType = CommandType.StoredProcedure;

                SqlDataAdapter DataAdapter = new SqlDataAdapter(varCommand);
                varCommand.ExecuteNonQuery();
                DataAdapter.Fill(varDataSet);
                conn.Close();

                return varDataSet;
            }
            catch (DbException vException)
            {
                pResult = ExceptionClassifier.HumanReadMessage(vException);
                return null;

            }

        }

        /// <summary>
        /// Adds one detail line, made of SKU code, description and dispatched quantity, to a
        /// picking header via SWIFT_SP_INSERT_DETAIL_PICKING.
        /// </summary>
        [WebMethod]
        public string InsertPickingetail(int pickingHeader, string codeSku, decimal dispatch, string cs, string descriptionSku)
        {
            try
            {
                using SqlConnection varConn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand varComando = new SqlCommand("SWIFT_SP_INSERT_DETAIL_PICKING", varConn);
                varComando.CommandType = CommandType.StoredProcedure;

                //Parametros
                SqlParameter parameter1 = varComando.CreateParameter();
                SqlParameter parameter2 = varComando.CreateParameter();
                SqlParameter parameter3 = varComando.CreateParameter();
                SqlParameter parameter4 = varComando.CreateParameter();

                parameter1.ParameterName = "@PICKINGHEADER";
                parameter1.Value = pickingHeader;

                parameter2.ParameterName = "@CODE_SKU";
                parameter2.Value = codeSku;

                parameter3.ParameterName = "@DISPATCH";
                // dispatch is a decimal, so it is inferred as SqlDbType.Decimal and keeps its
                // exact value. UpdateDetailPicking and InsertPickingDetail send the same kind of
                // quantity as a float instead.
                parameter3.Value = dispatch;

                parameter4.ParameterName = "@DESCRIPTION_SKU";
                parameter4.Value = descriptionSku;

                varComando.Parameters.Add(parameter1);
                varComando.Parameters.Add(parameter2);
                varComando.Parameters.Add(parameter3);
                varComando.Parameters.Add(parameter4);

                varConn.Open();
                varComando.ExecuteNonQuery();
                varConn.Close();

                return "OK";

            }

            catch (DbException vException)
            {
                return ExceptionClassifier.HumanReadMessage(vException);
            }
            catch (Exception ex)
            {
                return "Error en la Insercion" + ex.Message;

            }
        }

        /// <summary>
        /// Fills a DataSet with the detail rows of one picking header from
        /// SWIFT_GET_PICKING_DETAIL_FOR_PICKING_HEADER. A header without details still returns a
        /// DataSet, because null is reserved for the DbException path.
        /// </summary>
        [WebMethod]
        public DataSet GetPickingDetailForPickingHeader(int pickingHeader, string cs, ref string pResult)
        {
            DataSet varDataSet = new DataSet();

            try
            {
                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

                SqlCommand varCommand = new SqlCommand("SWIFT_GET_PICKING_DETAIL_FOR_PICKING_HEADER", conn);
                varCommand.CommandType = CommandType.StoredProcedure;

                //PARAMETRO
                SqlParameter parameter = varCommand.CreateParameter();
                parameter.ParameterName = "@PICKINGHEADER";
                parameter.Value = pickingHeader;

                varCommand.Parameters.Add(parameter);

                conn.Open();
                SqlDataAdapter DataAdapter = new SqlDataAdapter(varCommand);
                varCommand.ExecuteNonQuery();
                DataAdapter.Fill(varDataSet);
                conn.Close();

                return varDataSet;

            }

            catch (DbException vException)
            {
                pResult = ExceptionClassifier.HumanReadMessage(vException);
                return null;
            }

        }

        /// <summary>
        /// Calls SWIFT_INSERT_IN_PICKING_HEADER for the number given as receptionHeader, together
        /// with comments and a source warehouse code.
        /// </summary>
        [WebMethod]
        public string InsertInPickginnHeader(int receptionHeader, string pComments, string codigoBodega, string cs)
        {
            try
            {
                using SqlConnection varConn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand varCommand = new SqlCommand("SWIFT_INSERT_IN_PICKING_HEADER", varConn);
                varCommand.CommandType = CommandType.StoredProcedure;

                //PARAMETROS
                SqlParameter parameter = varCommand.CreateParameter();
                parameter.ParameterName = "@PICKING_HEADER";
                // The argument named receptionHeader is the value bound to @PICKING_HEADER.
                parameter.Value = receptionHeader;

                SqlParameter parameter2 = varCommand.CreateParameter();
                parameter2.ParameterName = "@COMMENTS";
                parameter2.Value = pComments;

                varCommand.Parameters.Add(parameter);
                varCommand.Parameters.Add(parameter2);
                // The third parameter is created and added after the first two were already
                // attached. With named stored-procedure parameters, this order does not change the
                // call.
                SqlParameter parameter3 = varCommand.CreateParameter();
                parameter3.ParameterName = "@CODE_WAREHOUSE_SOURCE";
                parameter3.Value = codigoBodega;
                varCommand.Parameters.Add(parameter3);

                varConn.Open();
                varCommand.ExecuteNonQuery();
                varConn.Close();

                return "OK";
            }

            catch (DbException vException)
            {
                return ExceptionClassifier.HumanReadMessage(vException);
            }
            catch (Exception ex)
            {
                return ex.Message;

            }

        }

        /// <summary>
        /// Calls SWIFT_INSERT_IN_PICKING_DETAIL with only the header number. The rows it writes are
        /// decided entirely inside the procedure.
        /// </summary>
        [WebMethod]
        public string InsertInPickingDetail(int receptionHeader, string cs)
        {
            try
            {
                using var varConn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand varCommand = new SqlCommand("SWIFT_INSERT_IN_PICKING_DETAIL", varConn);
                varCommand.CommandType = CommandType.StoredProcedure;

                //PARAMETROS
                SqlParameter parameter = varCommand.CreateParameter();
                parameter.ParameterName = "@PICKING_HEADER";
                parameter.Value = receptionHeader;

                varCommand.Parameters.Add(parameter);

                varConn.Open();
                varCommand.ExecuteNonQuery();
                varConn.Close();

                return "OK";
            }
            catch (DbException vException)
            {
                return ExceptionClassifier.HumanReadMessage(vException);
            }
            catch (Exception ex)
            {
                return ex.Message;

            }

        }

        /// <summary>
        /// Runs SWIFT_GET_ULTIMATE_VALUE_IN_HEADER_PICKING for a temporary header number. Although
        /// its name starts with Get, this method returns only "OK" or an error text, because
        /// ExecuteNonQuery discards any result set.
        /// </summary>
        [WebMethod]
        public string GetUltimateValueAndUpdatePicking(int receptionHeader, string cs)
        {
            try
            {
                using var varConn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand varCommand = new SqlCommand("SWIFT_GET_ULTIMATE_VALUE_IN_HEADER_PICKING", varConn);
                varCommand.CommandType = CommandType.StoredProcedure;

                //PARAMETROS
                SqlParameter parameter = varCommand.CreateParameter();
                parameter.ParameterName = "@HEADER_NUMBER_TEMP_PICKING";
                parameter.Value = receptionHeader;

                varCommand.Parameters.Add(parameter);

                varConn.Open();
                varCommand.ExecuteNonQuery();
                varConn.Close();

                return "OK";
            }
            catch (DbException vException)
            {
                return ExceptionClassifier.HumanReadMessage(vException);
            }

            catch (Exception ex)
            {
                return ex.Message;

            }
        }

        /// <summary>
        /// Runs SWIFT_DELETE_TEMP_PICKING for one temporary header number. "OK" means the call ran
        /// without an error, not that a row was deleted, because the affected-row count from
        /// ExecuteNonQuery is not read.
        /// </summary>
        [WebMethod]
        public string DeleteTempPicking(int receptionHeader, string cs)
        {
            try
            {
                using var varConn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand varCommand = new SqlCommand("SWIFT_DELETE_TEMP_PICKING", varConn);
                varCommand.CommandType = CommandType.StoredProcedure;

                //Parametros
                SqlParameter parameter = varCommand.CreateParameter();
                parameter.ParameterName = "@HEADER_NUMBER_TEMP_PICKING";
                parameter.Value = receptionHeader;

                varCommand.Parameters.Add(parameter);

                varConn.Open();
                varCommand.ExecuteNonQuery();
                varConn.Close();

                return "OK";
            }
            catch (DbException vException)
            {
                return ExceptionClassifier.HumanReadMessage(vException);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }


        }

        [WebMethod]
        public string UpdateDetailPicking(int receptionDetailTemp, string codeSku, string descriptionSku, float expected, string cs)
        {
            try
            {
                using var varConn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand varCommand = new SqlCommand("SWIFT_UPDATE_DETAIL_PICKING", varConn);
                varCommand.CommandType = CommandType.StoredProcedure;

                //Parametros
                SqlParameter parameter1 = varCommand.CreateParameter();
                SqlParameter parameter2 = varCommand.CreateParameter();
                SqlParameter parameter3 = varCommand.CreateParameter();
                SqlParameter parameter4 = varCommand.CreateParameter();

                parameter1.ParameterName = "@PICKING_DETAIL_TEMP";
                parameter1.Value = receptionDetailTemp;

                parameter2.ParameterName = "@CODESKU";
                parameter2.Value = codeSku;

                parameter3.ParameterName = "@DESCRIPTION_SKU";
                parameter3.Value = descriptionSku;

                parameter4.ParameterName = "@DISPATCH";
                // expected is a float, so its inferred type is SqlDbType.Real. A value such as 0.1
                // is already rounded to single precision before it reaches the server.
                parameter4.Value = expected;

                varCommand.Parameters.Add(parameter1);
                varCommand.Parameters.Add(parameter2);
                varCommand.Parameters.Add(parameter3);
                varCommand.Parameters.Add(parameter4);

                varConn.Open();
                varCommand.ExecuteNonQuery();
                varConn.Close();

                return "OK";
            }

            catch (DbException vException)
            {
                return ExceptionClassifier.HumanReadMessage(vException);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }

        [WebMethod]
        public string DeleteDetailPicking(int receptionHeader, string cs)
        {
            try
            {
                using var varConn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand varCommand = new SqlCommand("SWIFT_DELETE_DETAIL_PICKING", varConn);
                varCommand.CommandType = CommandType.StoredProcedure;

                //Parametros
                SqlParameter parameter = varCommand.CreateParameter();
                parameter.ParameterName = "@PICKING_DETAIL_TEMP";
                parameter.Value = receptionHeader;
                varCommand.Parameters.Add(parameter);

                varConn.Open();
                varCommand.ExecuteNonQuery();
                varConn.Close();

                return "OK";
            }

            catch (DbException vException)
            {
                return ExceptionClassifier.HumanReadMessage(vException);
            }
            catch (Exception ex)
            {
                return ex.Message;

            }
        }

        [WebMethod]
        public Boolean InsertPickingHeader(string pClasification, string pCodeClient, string pCoderOperator, string pReference,
                                          string pDocSap, string pUserLogin, DateTime pSqheduleFor, int pSeq, ref int pPickingHeader,
                                          ref string pResult, string pCn)
        {

            try
            {
                using (SqlConnection vConn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand vCommand = new SqlCommand("SWIFT_SP_INSERT_PICKING_HEADER", vConn);

                    vCommand.CommandType = CommandType.StoredProcedure;
                    // Input parameters are typed explicitly as VarChar without a size, so
                    // SqlClient sizes each one from the length of its value.
                    vCommand.Parameters.Add("@CLASSIFICATIONPICKING", SqlDbType.VarChar).Value = pClasification;
                    vCommand.Parameters.Add("@CODECUSTOMER", SqlDbType.VarChar).Value = pCodeClient;
                    vCommand.Parameters.Add("@CODEOPERATOR", SqlDbType.VarChar).Value = pCoderOperator;
                    vCommand.Parameters.Add("@REFERENCE", SqlDbType.VarChar).Value = pReference;
                    vCommand.Parameters.Add("@DOC_SAP_RECEPTION", SqlDbType.VarChar).Value = pDocSap;
                    vCommand.Parameters.Add("@LASTUPDATEBY", SqlDbType.VarChar).Value = pUserLogin;
                    // SqlDbType.Date sends only the date part of pSqheduleFor; any time of day is
                    // dropped.
                    vCommand.Parameters.Add("@SCHEDULE_FOR", SqlDbType.Date).Value = pSqheduleFor;
                    vCommand.Parameters.Add("@SEQ", SqlDbType.Int).Value = pSeq;
                    // A variable-length output parameter needs a size, set here to 250. A longer
                    // message from the procedure is cut to 250 characters.
                    vCommand.Parameters.Add("@pResult", SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;
                    vCommand.Parameters.Add("@PICKING_HEADER", SqlDbType.Int).Direction = ParameterDirection.Output;

                    vConn.Open();
                    vCommand.ExecuteNonQuery();
                    // The header number is read back as text and parsed. If the procedure leaves
                    // @PICKING_HEADER NULL, the value is DBNull and ToString gives an empty
                    // string. int.Parse then throws FormatException, the general catch writes an
                    // "Error: " message, and the method returns false.
                    pPickingHeader = int.Parse(vCommand.Parameters["@PICKING_HEADER"].Value.ToString());
                    // If the procedure reports anything other than exactly "OK", for example a
                    // validation text, the method returns false even though pPickingHeader already
                    // holds the parsed number.
                    pResult = vCommand.Parameters["@pResult"].Value.ToString();
                }
            }
            catch (DbException Ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(Ex);

            }
            catch (Exception e)
            {
                pResult = string.Format("Error: " + e.Message);
            }

            // Equals is an exact, case-sensitive comparison, so "ok" or "OK " with a trailing
            // space counts as failure.
            return pResult.Equals("OK");
        }

        [WebMethod]
        public Boolean InsertPickingDetail(int pPolizaHeader, string pCodeSku, string pDescriptionSku, float pDispacth,
                                           string pUserLogin, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection vConn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand vCommand = new SqlCommand("SWIFT_SP_INSERT_PICKING_DETAIL", vConn);

                    vCommand.CommandType = CommandType.StoredProcedure;
                    vCommand.Parameters.Add("@POLIZAHEADER", SqlDbType.Int).Value = pPolizaHeader;
                    vCommand.Parameters.Add("@CODE_SKU", SqlDbType.VarChar).Value = pCodeSku;
                    vCommand.Parameters.Add("@DESCRIPTION_SKU", SqlDbType.VarChar).Value = pDescriptionSku;
                    // SqlDbType.Float is double precision on the server, and the single-precision
                    // argument is widened to it. The value keeps its float rounding, so 0.1f
                    // arrives as about 0.100000001.
                    vCommand.Parameters.Add("@DISPATCH", SqlDbType.Float).Value = pDispacth;
                    vCommand.Parameters.Add("@LAST_UPDATE_BY", SqlDbType.VarChar).Value = pUserLogin;
                    vCommand.Parameters.Add("@pResult", SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;


                    vConn.Open();
                    vCommand.ExecuteNonQuery();
                    // Only @pResult is read back; no detail id is returned to the caller.
                    pResult = vCommand.Parameters["@pResult"].Value.ToString();
                }
            }
            catch (DbException Ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(Ex);

            }
            catch (Exception e)
            {

                pResult = string.Format("Error: " + e.Message);
            }

            return pResult.Equals("OK");
        }

        [WebMethod]
        public DataSet ValidatePickingUnlock(string cs, string user, string pass, ref string pResult)
        {
            DataSet varDataSet = new DataSet();

            try
            {
                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand varCommand = new SqlCommand("SWIFT_SP_VALIDATE_PICKING_UNLOCK", conn);
                varCommand.CommandType = CommandType.StoredProcedure;

                //PARAMETRO
                SqlParameter parameter = varCommand.CreateParameter();
                SqlParameter parameter1 = varCommand.CreateParameter();
                SqlParameter parameter2 = varCommand.CreateParameter();

                parameter.ParameterName = "@USER";
                parameter.Value = user;

                parameter1.ParameterName = "@PASS";
                parameter1.Value = pass;

                // No SqlDbType is set, so the type is inferred from Value, or stays at the default
                // NVarChar when the incoming pResult is null. The size of 250 bounds the text read
                // back.
                parameter2.ParameterName = "@pResult";
                parameter2.Size = 250;
                parameter2.Direction = ParameterDirection.Output;
                parameter2.Value = pResult;

                varCommand.Parameters.Add(parameter);
                varCommand.Parameters.Add(parameter1);
                varCommand.Parameters.Add(parameter2);

                conn.Open();
                varCommand.ExecuteNonQuery();

                // A NULL output comes back as DBNull, whose ToString is an empty string, so
                // pResult is then empty rather than null.
                pResult = varCommand.Parameters["@pResult"].Value.ToString();


                SqlDataAdapter DataAdapter = new SqlDataAdapter(varCommand);

                DataAdapter.Fill(varDataSet);
                conn.Close();

                return varDataSet;


            }
            catch (DbException dbException)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbException);
                return null;

            }
            catch (Exception vException)
            {
                // Unlike GetSapPicking, this method also catches non-database exceptions, so each
                // failure path returns null with a message in pResult.
                pResult = vException.Message;
                return null;
            }

        }

        /// <summary>
        /// Lists the ERP documents available for picking from SWIFT_SP_GET_ERP_DOCS_FOR_PICKING. It
        /// never returns null: on failure the same table, possibly empty, is returned and pResult
        /// starts with "Error: ".
        /// </summary>
        [WebMethod]
        public DataTable GetDocErpPicking(ref string pResult, string pCn)
        {
            // The table is given a name because an ASMX method cannot serialize a DataTable whose
            // TableName is empty.
            DataTable vResDataTable = new DataTable("GetDocErpPicking");
            try
            {
                using (SqlConnection vConn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand vCommand = new SqlCommand("SWIFT_SP_GET_ERP_DOCS_FOR_PICKING", vConn);

                    vCommand.CommandType = CommandType.StoredProcedure;

                    SqlDataAdapter vDataAdapter = new SqlDataAdapter(vCommand);

                    // The adapter is built before Open. Because the connection is already open
                    // when Fill runs, Fill leaves it open and the using block closes it.
                    vConn.Open();


                    vDataAdapter.Fill(vResDataTable);
                    pResult = "OK";

                }
            }
            catch (DbException dbEx)
            {
                pResult = string.Format("Error: {0}", ExceptionClassifier.HumanReadMessage(dbEx));
            }

            catch (Exception e)
            {
                pResult = string.Format("Error: " + e.Message);
            }
            return vResDataTable;
        }

        [WebMethod]
        public DataSet GetSapPickingItr(string cn, string erpDoc, ref string pResult)
        {
            DataSet varDataSet = new DataSet();

            try
            {
                using var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand varComand = new SqlCommand("SWIFT_SP_GET_SAP_PICKING_ITR", conn);
                varComand.CommandType = CommandType.StoredProcedure;

                //PARAMETROS
                varComand.Parameters.Add("@pERP_DOC", SqlDbType.VarChar).Value = erpDoc;


                conn.Open();
                SqlDataAdapter DataAdapter = new SqlDataAdapter(varComand);
                DataAdapter.Fill(varDataSet);
                conn.Close();

                return varDataSet;
            }
            catch (DbException vException)
            {
                pResult = ExceptionClassifier.HumanReadMessage(vException);
                return null;
            }
        }

        /// <summary>
        /// Runs SWIFT_SP_SONDA_INVENTORY_TRANSFER for one picking header. It returns true when the
        /// call completes without an exception, since "OK" is set locally after ExecuteNonQuery
        /// rather than read from the procedure.
        /// </summary>
        [WebMethod]
        public Boolean SondaInventoryTransfer(int pickingId, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection vConn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand vCommand = new SqlCommand("SWIFT_SP_SONDA_INVENTORY_TRANSFER", vConn);
                    vCommand.CommandType = CommandType.StoredProcedure;
                    vCommand.Parameters.Add("@PICKING_HEADER", SqlDbType.Int).Value = pickingId;
                    vConn.Open();
                    vCommand.ExecuteNonQuery();
                    pResult = "OK";
                }
            }
            catch (DbException Ex)
            {
                // Database errors replace pResult with the classified message, which is not "OK",
                // so the method returns false.
                pResult = ExceptionClassifier.HumanReadMessage(Ex);

            }
            catch (Exception e)
            {
                pResult = string.Format("Error: " + e.Message);
            }

            return pResult.Equals("OK");
        }
    }
}
