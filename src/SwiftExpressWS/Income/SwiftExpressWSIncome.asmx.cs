/*
 * Exposes ASMX SOAP operations over a SQL Server database, each wrapping a single stored procedure
 * or a SELECT against a view. Every method builds its own SqlConnection from the configured
 * "connectionString" entry, attaches named parameters, executes, and disposes the connection
 * through a using declaration or block. The class keeps no state between calls and imposes no call
 * order itself. Write operations report success as the literal "OK" or a procedure output value,
 * and failure as a message from ExceptionClassifier or the exception text. Most read operations
 * return a DataSet and, on a database error, return null with the message in a ref string.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
using System.Data.Common;
using MobilityScm.Verticial.Excepciones;

namespace SwiftExpressWS.Income
{
    /// <summary>
    /// Summary description for SwiftExpressWS
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWSIncome : System.Web.Services.WebService
    {
        [WebMethod]
        public string InsertTxnDocSap(string cs, string docEntry, string erpDoc, string codeSku, string qty, string lineNum, ref string pResult) {
            try {
                using SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_INSERT_TXN_X_DOC_ERP", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                // CreateParameter only builds a parameter object; each one becomes part of the
                // call only once it is added to cmd.Parameters below.
                SqlParameter pDocEntry = cmd.CreateParameter();
                SqlParameter pErpDoc = cmd.CreateParameter();
                SqlParameter pCodeSku = cmd.CreateParameter();
                SqlParameter pQty = cmd.CreateParameter();
                SqlParameter pLineNum = cmd.CreateParameter();
                SqlParameter pResultado = cmd.CreateParameter();
                pDocEntry.ParameterName = "@DOC_ENTRY";
                pDocEntry.Value = docEntry;
                pErpDoc.ParameterName = "@ERP_DOC";
                pErpDoc.Value = erpDoc;
                pCodeSku.ParameterName = "@CODE_SKU";
                pCodeSku.Value = codeSku;
                pQty.ParameterName = "@QTY";
                pQty.Value = qty;
                pLineNum.ParameterName = "@LINE_NUM";
                pLineNum.Value = lineNum;
                pResultado.ParameterName = "@pResult";
                // Size is required for a string output parameter: with the default of 0, SqlClient
                // rejects the command before it reaches the server. It also caps the text handed
                // back, so an output longer than 250 characters comes back cut to that length.
                pResultado.Size = 250;
                pResultado.Direction = ParameterDirection.Output;
                pResultado.Value = "";
                cmd.Parameters.Add(pDocEntry);
                cmd.Parameters.Add(pErpDoc);
                cmd.Parameters.Add(pCodeSku);
                cmd.Parameters.Add(pQty);
                cmd.Parameters.Add(pLineNum);
                cmd.Parameters.Add(pResultado);
                cn.Open();
                cmd.ExecuteNonQuery();
                cn.Close();
                // Output parameters are filled once ExecuteNonQuery returns and stay readable
                // after Close because the value is held on the SqlParameter object. If the
                // procedure leaves @pResult NULL, Value is DBNull and ToString yields an empty
                // string, so the method returns "" rather than throwing.
                pResult = cmd.Parameters["@pResult"].Value.ToString();
                return pResult;
            }
            catch (DbException dbEx) {
                // Database errors are translated by ExceptionClassifier. Assigning inside the
                // return keeps the ref parameter and the return value identical on failure, as on
                // success.
                return pResult = ExceptionClassifier.HumanReadMessage(dbEx);
            }
            catch (Exception ex)
            {
                // Any other exception, such as a missing "connectionString" entry making ToString
                // throw a NullReferenceException, is reported by its raw message. This catch must
                // stay after the DbException one, because C# rejects a specific catch that follows
                // a catch for its base type.
                return pResult = ex.Message;
            }
        }

        [WebMethod]
        public string GetNextSequence(string cn, string sequenceName, ref string pResult, ref string pError) {
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_GET_NEXT_SEQUENCE", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pSequenceName = cmd.CreateParameter();
                SqlParameter pResultado = cmd.CreateParameter();
                //Parametro de entrada
                pSequenceName.ParameterName = "@SEQUENCE_NAME";
                pSequenceName.Value = sequenceName;
                pResultado.ParameterName = "@pResult";
                pResultado.Direction = ParameterDirection.Output;
                // The integer initial value makes SqlClient infer SqlDbType.Int for @pResult, a
                // fixed-size type, which is why no Size is set here, unlike the string output in
                // InsertTxnDocSap.
                pResultado.Value = 0;
                cmd.Parameters.Add(pSequenceName);
                cmd.Parameters.Add(pResultado);
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                // For example, if the procedure sets @pResult to 17, Value is the boxed int 17 and
                // the method returns "17"; a NULL output gives an empty string instead.
                pResult = cmd.Parameters["@pResult"].Value.ToString();
                return pResult;
            }
            catch (DbException dbEx)
            {
                pError = ExceptionClassifier.HumanReadMessage(dbEx);
                return null;
            }
        }

         /// <summary>
         /// Fills a DataSet with the result sets SWIFT_SP_GET_SAP_RECEPTION returns for one ERP
         /// document; the adapter names them Table, Table1 and so on. A DbException yields null
         /// with the message in pResult, and on success pResult is left as the caller sent it.
         /// </summary>
         [WebMethod]
        public DataSet GetSapReception(string cn, string erpDoc, ref string pResult) {
            // The DataSet is created before the try but is only returned on success; a database
            // failure returns null, not this empty set.
            DataSet recival = new DataSet();
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_GET_SAP_RECEPTION", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pErpDoc = cmd.CreateParameter();
                //Parametro de entrada
                pErpDoc.ParameterName = "@pERP_DOC";
                // A null erpDoc leaves Value null, which SqlClient does not send, so either the
                // procedure's default applies or the call fails with a DbException reported
                // through pResult.
                pErpDoc.Value = erpDoc;
                cmd.Parameters.Add(pErpDoc);
                con.Open();
                SqlDataAdapter adaptador = new SqlDataAdapter(cmd);
                // Fill runs the command itself. Because the connection is already open, Fill
                // leaves it open, and the explicit Close or the using declaration ends it.
                adaptador.Fill(recival);
                con.Close();
                return recival;
            }
            catch (DbException dbEx)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbEx);
                return null;
            }
        }

        [WebMethod]
        public string DeleteDetail(int receptionHeader, string cs) {
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_DELETE_DETAIL", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pReceptionHeader = cmd.CreateParameter();
                //Parametro de entrada
                pReceptionHeader.ParameterName = "@RECEPTION_DETAIL_TEMP";
                pReceptionHeader.Value = receptionHeader;
                cmd.Parameters.Add(pReceptionHeader);
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                return "OK";
            }
            catch (DbException dbEx)
            {
                return ExceptionClassifier.HumanReadMessage(dbEx);
            }
            catch (Exception ex) {
                return ex.Message;
            }
        }

        [WebMethod]
        public string DeleteTemp(int receptionHeader, string cs)
        {
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_DELETE_TEMP", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pReceptionHeader = cmd.CreateParameter();
                //Parametro de entrada
                pReceptionHeader.ParameterName = "@HEADER_NUMBER_TEMP";
                pReceptionHeader.Value = receptionHeader;
                cmd.Parameters.Add(pReceptionHeader);
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                return "OK";
            }
            catch (DbException dbEx)
            {
                return ExceptionClassifier.HumanReadMessage(dbEx);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Executes SWIFT_GET_ULTIMATE_VALUE_IN_HEADER for one temporary header number.
        /// ExecuteNonQuery discards any rows the procedure selects, so nothing is read back and the
        /// caller only ever receives "OK" or an error message.
        /// </summary>
        [WebMethod]
        public string GetUltimateValueAndUpdate(int receptionHeader, string cs) {
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_GET_ULTIMATE_VALUE_IN_HEADER", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pReceptionHeader = cmd.CreateParameter();
                //Parametro de entrada
                pReceptionHeader.ParameterName = "@HEADER_NUMBER_TEMP";
                pReceptionHeader.Value = receptionHeader;
                cmd.Parameters.Add(pReceptionHeader);
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                return "OK";
            }
            catch (DbException dbEx)
            {
                return ExceptionClassifier.HumanReadMessage(dbEx);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Runs SWIFT_INSERT_IN_RECEPTION_DETAIL with only the header number. Since no line data is
        /// sent, whatever rows the procedure inserts must come from data already in the database.
        /// </summary>
        [WebMethod]
        public string InsertInReceptionDetail(int receptionHeader, string cs) {
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_INSERT_IN_RECEPTION_DETAIL", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pReceptionHeader = cmd.CreateParameter();
                //Parametro de entrada
                pReceptionHeader.ParameterName = "@RECEPTION_HEADER";
                pReceptionHeader.Value = receptionHeader;
                cmd.Parameters.Add(pReceptionHeader);
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                return "OK";
            }
            catch (DbException dbEx)
            {
                return ExceptionClassifier.HumanReadMessage(dbEx);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
      
        /// <summary>
        /// Sends the header number and free-text comments to SWIFT_INSERT_IN_RECEPTION_HEADER. A
        /// null comments argument leaves the parameter's Value null, which SqlClient does not send,
        /// so the procedure's default applies or the call fails with a DbException returned as
        /// text. An empty string, by contrast, is sent as an explicit empty value.
        /// </summary>
        [WebMethod]
        public string InsertInReceptionHeader(int receptionHeader, string comments, string cs) {
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_INSERT_IN_RECEPTION_HEADER", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pReceptionHeader = cmd.CreateParameter();
                SqlParameter pComments = cmd.CreateParameter();
                //Parametro de entrada
                pReceptionHeader.ParameterName = "@RECEPTION_HEADER";
                pReceptionHeader.Value = receptionHeader;
                pComments.ParameterName = "@COMMENTS";
                pComments.Value = comments;
                cmd.Parameters.Add(pReceptionHeader);
                cmd.Parameters.Add(pComments);
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                return "OK";
            }
            catch (DbException dbEx)
            {
                return ExceptionClassifier.HumanReadMessage(dbEx);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Returns the result sets of SWIFT_GET_INCOME_DETAIL_FOR_INCOME_HEADER for one income
        /// header as a DataSet, or null with the database message in pResult. Only DbException is
        /// caught, so other failures propagate to the SOAP client.
        /// </summary>
        [WebMethod]
        public DataSet GetIncomeDetailForIncomeHeader(int incomeHeader, string cs, ref string pResult) {
            DataSet recival = new DataSet();
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_GET_INCOME_DETAIL_FOR_INCOME_HEADER", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pIncomeHeaderC = cmd.CreateParameter();
                //Parametro de entrada
                pIncomeHeaderC.ParameterName = "@INCOMEHEADER";
                pIncomeHeaderC.Value = incomeHeader;
                cmd.Parameters.Add(pIncomeHeaderC);
                con.Open();
                SqlDataAdapter adaptador = new SqlDataAdapter(cmd);
                cmd.ExecuteNonQuery();
                adaptador.Fill(recival);
                con.Close();
                return recival;
            }
            catch (DbException dbEx)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbEx);
                return null;
            }
        }

        /// <summary>
        /// Updates one temporary detail line through SWIFT_UPDATE_DETAIL. The expected quantity
        /// arrives as float, so SqlClient infers SqlDbType.Real and the procedure receives single
        /// precision: 12.3 is held as about 12.30000019, and any rounding to the column's type
        /// happens in the database.
        /// </summary>
        [WebMethod]
        public string UpdateDetail(int receptionDetailTemp, string codeSku, string descriptionSku, float expected, 
            string cs) {
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_UPDATE_DETAIL", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pReceptionDetailTemp = cmd.CreateParameter();
                SqlParameter pCodeSku = cmd.CreateParameter();
                SqlParameter pDescriptionSku = cmd.CreateParameter();
                SqlParameter pExpected = cmd.CreateParameter();
                //Parametro de entrada
                pReceptionDetailTemp.ParameterName = "@RECEPTION_DETAIL_TEMP";
                pReceptionDetailTemp.Value = receptionDetailTemp;
                pCodeSku.ParameterName = "@CODESKU";
                pCodeSku.Value = codeSku;
                pDescriptionSku.ParameterName = "@DESCRIPTION_SKU";
                pDescriptionSku.Value = descriptionSku;
                pExpected.ParameterName = "@EXPECTED";
                pExpected.Value = expected;

                cmd.Parameters.Add(pReceptionDetailTemp);
                cmd.Parameters.Add(pCodeSku);
                cmd.Parameters.Add(pDescriptionSku);
                cmd.Parameters.Add(pExpected);
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                return "OK";
            }
            catch (DbException dbEx)
            {
                return ExceptionClassifier.HumanReadMessage(dbEx);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Creates a temporary reception header via SWIFT_SP_INSERT_TEMP_HEADER_RECEPTION from six
        /// text fields, a scheduled date and a sequence number, returning "OK" or an error message.
        /// No sequence is generated here; seq is sent exactly as the caller gives it.
        /// </summary>
        [WebMethod]
        public string InsertIncomeTemp(string classificationIncome, string codeProvider, string codeOperator, string reference,
           string docSapReception, string lastUpdateBy, string cs, DateTime scheduleFor, int seq)
        {
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_INSERT_TEMP_HEADER_RECEPTION", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pClassificationIncome = cmd.CreateParameter();
                SqlParameter pCodeProvider = cmd.CreateParameter();
                SqlParameter pCodeOperator = cmd.CreateParameter();
                SqlParameter pReference = cmd.CreateParameter();
                SqlParameter pDocSapReception = cmd.CreateParameter();
                SqlParameter pLastUpdateBy = cmd.CreateParameter();

                //Parametro de entrada
                pClassificationIncome.ParameterName = "@CLASSIFICATIONINCOME";
                pClassificationIncome.Value = classificationIncome;
                pCodeProvider.ParameterName = "@CODEPROVIDER";
                pCodeProvider.Value = codeProvider;
                pCodeOperator.ParameterName = "@CODEOPERATOR";
                pCodeOperator.Value = codeOperator;
                pReference.ParameterName = "@REFERENCE";
                pReference.Value = reference;
                pDocSapReception.ParameterName = "@DOC_SAP_RECEPTION";
                pDocSapReception.Value = docSapReception;
                pLastUpdateBy.ParameterName = "@LASTUPDATEBY";
                pLastUpdateBy.Value = lastUpdateBy;

                SqlParameter pScheduleFor = cmd.CreateParameter();
                pScheduleFor.ParameterName = "@SCHEDULE_FOR";
                // A DateTime value makes SqlClient infer SqlDbType.DateTime, whose range begins
                // well after DateTime.MinValue. An unset DateTime therefore fails with
                // SqlTypeException, which is not a DbException, so it lands in the general catch
                // and comes back as its message.
                pScheduleFor.Value = scheduleFor;
                SqlParameter pRightIncomeNumber = cmd.CreateParameter();
                pRightIncomeNumber.ParameterName = "@SEQ";
                pRightIncomeNumber.Value = seq;

                // With CommandType.StoredProcedure, SqlClient passes parameters to the procedure
                // by name, so the order of these Add calls does not matter.
                cmd.Parameters.Add(pClassificationIncome);
                cmd.Parameters.Add(pCodeProvider);
                cmd.Parameters.Add(pCodeOperator);
                cmd.Parameters.Add(pReference);
                cmd.Parameters.Add(pDocSapReception);
                cmd.Parameters.Add(pLastUpdateBy);
                cmd.Parameters.Add(pScheduleFor);
                cmd.Parameters.Add(pRightIncomeNumber);
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                return "OK";
            }
            catch (DbException dbEx)
            {
                return ExceptionClassifier.HumanReadMessage(dbEx);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }

         [WebMethod]
        public string UpdateReceptionTemp(string receptionHeader, string classificationIncome, string codeProvider, string codeOperator, string reference,
           string docSapReception, string lastUpdateBy, string cs, DateTime scheduleFor, int seq)
        {
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_UPDATE_TEMP_RECEPTION_HEADER", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pReceptionHeader = cmd.CreateParameter();
                SqlParameter pClassificationIncome = cmd.CreateParameter();
                SqlParameter pCodeProvider = cmd.CreateParameter();
                SqlParameter pCodeOperator = cmd.CreateParameter();
                SqlParameter pReference = cmd.CreateParameter();
                SqlParameter pDocSapReception = cmd.CreateParameter();
                SqlParameter pLastUpdateBy = cmd.CreateParameter();
                //Parametro de entrada
                pReceptionHeader.ParameterName = "@RECEPTION_HEADER";
                pReceptionHeader.Value = receptionHeader;
                pClassificationIncome.ParameterName = "@CLASSIFICATIONINCOME";
                pClassificationIncome.Value = classificationIncome;
                pCodeProvider.ParameterName = "@CODEPROVIDER";
                pCodeProvider.Value = codeProvider;
                pCodeOperator.ParameterName = "@CODEOPERATOR";
                pCodeOperator.Value = codeOperator;
                pReference.ParameterName = "@REFERENCE";
                pReference.Value = reference;
                pDocSapReception.ParameterName = "@DOC_SAP_RECEPTION";
                pDocSapReception.Value = docSapReception;
                pLastUpdateBy.ParameterName = "@LASTUPDATEBY";
                pLastUpdateBy.Value = lastUpdateBy;

                SqlParameter pScheduleFor = cmd.CreateParameter();
                pScheduleFor.ParameterName = "@SCHEDULE_FOR";
                pScheduleFor.Value = scheduleFor;
                SqlParameter pRightIncomeNumber = cmd.CreateParameter();
                pRightIncomeNumber.ParameterName = "@SEQ";
                pRightIncomeNumber.Value = seq;

                cmd.Parameters.Add(pReceptionHeader);
                cmd.Parameters.Add(pClassificationIncome);
                cmd.Parameters.Add(pCodeProvider);
                cmd.Parameters.Add(pCodeOperator);
                cmd.Parameters.Add(pReference);
                cmd.Parameters.Add(pDocSapReception);
                cmd.Parameters.Add(pLastUpdateBy);

                cmd.Parameters.Add(pScheduleFor);
                cmd.Parameters.Add(pRightIncomeNumber);
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                return "OK";
            }
            catch (DbException dbEx)
            {
                return ExceptionClassifier.HumanReadMessage(dbEx);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Returns whatever SWIFT_GET_NUMBER_HEADER selects and takes no parameters. Unlike the
        /// other DataSet readers it has no ref message: a DbException yields a bare null, and any
        /// other exception propagates as a SOAP fault. The connection is created outside the try,
        /// so a missing "connectionString" entry also throws out of the method.
        /// </summary>
        [WebMethod]
        public DataSet GetNumberHeader(string cs) {
            DataSet dset = new DataSet();
            using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                con.Open();
                SqlCommand cmd = new SqlCommand("SWIFT_GET_NUMBER_HEADER", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlDataAdapter adaptador = new SqlDataAdapter(cmd);
                cmd.ExecuteNonQuery();
                adaptador.Fill(dset);
                con.Close();
                return dset;
            }
            catch (DbException)
            {
                return null;
            }

        }

        /// <summary>
        /// Saves an observation text for one income header through SWIFT_UPDATE_INCOME.
        /// Non-database failures come back with a fixed Spanish prefix ahead of the exception text,
        /// so only the literal "OK" reliably marks success.
        /// </summary>
        [WebMethod]
        public string UpdateIncome(string observation, int incomeHeader, string cs)
        {
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_UPDATE_INCOME", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pObservation = cmd.CreateParameter();
                SqlParameter pIncomeHeader = cmd.CreateParameter();
                //Parametro de entrada
                pObservation.ParameterName = "@OBSERVATION";
                pObservation.Value = observation;
                pIncomeHeader.ParameterName = "@INCOME_HEADER";
                pIncomeHeader.Value = incomeHeader;

                cmd.Parameters.Add(pObservation);
                cmd.Parameters.Add(pIncomeHeader);

                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                return "OK";
            }
            catch (DbException dbEx)
            {
                return ExceptionClassifier.HumanReadMessage(dbEx);
            }
            catch (Exception ex)
            {
                return "Error en Actualizacion de Recepcion " + ex.Message;
            }

        }

        /// <summary>
        /// Loads the result sets of SWIFT_GET_INCOME_PANEL_RECEPTION for one income header. It
        /// returns null and sets pResult on a database error, and leaves pResult untouched on
        /// success.
        /// </summary>
        [WebMethod]
        public DataSet GetIncomeInPanelReception(int incomeHeader, string cs, ref string pResult)
        {
            DataSet recival = new DataSet();
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_GET_INCOME_PANEL_RECEPTION", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pIncomeHeader = cmd.CreateParameter();
                //Parametro de entrada
                pIncomeHeader.ParameterName = "@INCOMEHEADER";
                pIncomeHeader.Value = incomeHeader;

                cmd.Parameters.Add(pIncomeHeader);
                con.Open();
                SqlDataAdapter adaptador = new SqlDataAdapter(cmd);
                cmd.ExecuteNonQuery();
                adaptador.Fill(recival);
                con.Close();
                return recival;
            }
            catch (DbException dbEx)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbEx);
                return null;
            }
        }

        /// <summary>
        /// Lists income records for a date range by passing dtBegin and dtEnd to
        /// SWIFT_GET_ALL_INCOME; whether the bounds are inclusive is decided by the procedure. Both
        /// values are inferred as SqlDbType.DateTime, and because only DbException is caught, an
        /// out-of-range date raises SqlTypeException straight to the SOAP client instead of filling
        /// pResult.
        /// </summary>
        [WebMethod]
        public DataSet GetAllIncome(string cs, DateTime dtBegin, DateTime dtEnd, ref string pResult)
        {
            DataSet dset = new DataSet();
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                try
                {
                    con.Open();
                    SqlCommand cmd = new SqlCommand("SWIFT_GET_ALL_INCOME", con);
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    SqlParameter pDtBegin = cmd.CreateParameter();
                    SqlParameter pDtEnd = cmd.CreateParameter();
                    pDtBegin.ParameterName = "@DTBEGIN";
                    pDtBegin.Value = dtBegin;
                    pDtEnd.ParameterName = "@DTEND";
                    pDtEnd.Value = dtEnd;
                    cmd.Parameters.Add(pDtBegin);
                    cmd.Parameters.Add(pDtEnd);
                    SqlDataAdapter adaptador = new SqlDataAdapter(cmd);
                    cmd.ExecuteNonQuery();
                    adaptador.Fill(dset);
                    con.Close();
                    return dset;
                }
                catch (DbException dbEx)
                {
                    pResult = ExceptionClassifier.HumanReadMessage(dbEx);
                    return null;
                }
        }

        /// <summary>
        /// Reads every row and column of the SWIFT_VIEW_ALL_PROVIDERS view with a plain text
        /// SELECT. The DataSet's single table, named Table, takes whatever columns the view
        /// defines.
        /// </summary>
        [WebMethod]
        public DataSet GetProviders(string cs, ref string pResult) {
            DataSet providers = new DataSet();
            using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                con.Open();
                SqlCommand cmd = new SqlCommand("SELECT * FROM SWIFT_VIEW_ALL_PROVIDERS", con) { CommandType = CommandType.Text };
                SqlDataAdapter adaptador = new SqlDataAdapter(cmd);
                cmd.ExecuteNonQuery();
                adaptador.Fill(providers);
                con.Close();
                return providers;
            }
            catch (DbException dbEx)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbEx);
                return null;
            }
        }

        /// <summary>
        /// Same as GetProviders but for SWIFT_VIEW_OPERATOR. An empty view gives a DataSet whose
        /// table has columns and no rows, not null; null means a database error described in
        /// pResult.
        /// </summary>
        [WebMethod]
        public DataSet GetOperator(string cs, ref string pResult) {
            DataSet operators = new DataSet();
            using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                con.Open();
                SqlCommand cmd = new SqlCommand("SELECT * FROM SWIFT_VIEW_OPERATOR", con) { CommandType = CommandType.Text };
                SqlDataAdapter adaptador = new SqlDataAdapter(cmd);
                cmd.ExecuteNonQuery();
                adaptador.Fill(operators);
                con.Close();
                return operators;
            }
            catch (DbException dbEx)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbEx);
                return null;
            }
        }

        /// <summary>
        /// Returns the full SWIFT_VIEW_ALL_SKU view. Null means a database error described in
        /// pResult, while a missing connection string or other non-database failure throws out of
        /// the method.
        /// </summary>
        [WebMethod]
        public DataSet GetSku(string cs, ref string pResult)
        {
            DataSet skus = new DataSet();
            using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                con.Open();
                SqlCommand cmd = new SqlCommand("SELECT * FROM SWIFT_VIEW_ALL_SKU", con) { CommandType = CommandType.Text };
                SqlDataAdapter adaptador = new SqlDataAdapter(cmd);
                cmd.ExecuteNonQuery();
                adaptador.Fill(skus);
                con.Close();
                return skus;
            }
            catch (DbException dbEx)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbEx);
                return null;
            }

        }

        /// <summary>
        /// Creates an income header with SWIFT_SP_INSERT_HEADER_INCOME from the same six text
        /// fields InsertIncomeTemp sends, but without the schedule date or sequence number. No
        /// identifier is read back from the procedure; callers get only "OK" or an error message.
        /// </summary>
        [WebMethod]
        public string InsertIncome(string classificationIncome, string codeProvider, string codeOperator, string reference,
           string docSapReception, string lastUpdateBy, string cs)
        {
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_INSERT_HEADER_INCOME", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pClassificationIncome = cmd.CreateParameter();
                SqlParameter pCodeProvider = cmd.CreateParameter();
                SqlParameter pCodeOperator = cmd.CreateParameter();
                SqlParameter pReference = cmd.CreateParameter();
                SqlParameter pDocSapReception = cmd.CreateParameter();
                SqlParameter pLastUpdateBy = cmd.CreateParameter();
                //Parametro de entrada
                pClassificationIncome.ParameterName = "@CLASSIFICATIONINCOME";
                pClassificationIncome.Value = classificationIncome;
                pCodeProvider.ParameterName = "@CODEPROVIDER";
                pCodeProvider.Value = codeProvider;
                pCodeOperator.ParameterName = "@CODEOPERATOR";
                pCodeOperator.Value = codeOperator;
                pReference.ParameterName = "@REFERENCE";
                pReference.Value = reference;
                pDocSapReception.ParameterName = "@DOC_SAP_RECEPTION";
                pDocSapReception.Value = docSapReception;
                pLastUpdateBy.ParameterName = "@LASTUPDATEBY";
                pLastUpdateBy.Value = lastUpdateBy;

                cmd.Parameters.Add(pClassificationIncome);
                cmd.Parameters.Add(pCodeProvider);
                cmd.Parameters.Add(pCodeOperator);
                cmd.Parameters.Add(pReference);
                cmd.Parameters.Add(pDocSapReception);
                cmd.Parameters.Add(pLastUpdateBy);
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                return "OK";
            }
            catch (DbException dbEx)
            {
                return ExceptionClassifier.HumanReadMessage(dbEx);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }

        /// <summary>
        /// Looks up one SKU code through SWIFT_SP_OBTAIN_SKU_DESCRIPTION and returns the
        /// procedure's result sets. A code with no match gives whatever the procedure selects,
        /// typically a table with no rows; null is returned only on a DbException, with the message
        /// in pResult.
        /// </summary>
        [WebMethod]
        public DataSet ObtainDescriptionSku(string codeSku, string cs, ref string pResult) {
            DataSet setValues = new DataSet();
            try
            {
                using SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_OBTAIN_SKU_DESCRIPTION", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pCodeSku = cmd.CreateParameter();
                pCodeSku.ParameterName = "@CODE_SKU";
                pCodeSku.Value = codeSku;
                cmd.Parameters.Add(pCodeSku);
                cn.Open();
                SqlDataAdapter adap = new SqlDataAdapter(cmd);
                cmd.ExecuteNonQuery();
                adap.Fill(setValues);
                cn.Close();
                return setValues;
            }
            catch (DbException dbEx)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbEx);
                return null;
            }

        }

        /// <summary>
        /// Adds one detail line to an income header through SWIFT_SP_INSERT_DETAIL_INCOME. The
        /// expected quantity is decimal, so SqlClient infers SqlDbType.Decimal with precision and
        /// scale taken from the value: 12.50m is sent with scale 2 and then fitted to the
        /// procedure's declared type.
        /// </summary>
        [WebMethod]
        public string InsertIncomeDetail(int incomeHeader, string codeSku, decimal expected, string cs,
           string descriptionSku) {
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_INSERT_DETAIL_INCOME", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter pIncomeHeader = cmd.CreateParameter();
                SqlParameter pCodeSku = cmd.CreateParameter();
                SqlParameter pExpected = cmd.CreateParameter();
                SqlParameter pDescriptionSku = cmd.CreateParameter();
                //Parametro de entrada
                pIncomeHeader.ParameterName = "@INCOMEHEADER";
                pIncomeHeader.Value = incomeHeader;
                pCodeSku.ParameterName = "@CODE_SKU";
                pCodeSku.Value = codeSku;
                pExpected.ParameterName = "@EXPECTED";
                pExpected.Value = expected;
                pDescriptionSku.ParameterName = "@DESCRIPTION_SKU";
                pDescriptionSku.Value = descriptionSku;

                cmd.Parameters.Add(pIncomeHeader);
                cmd.Parameters.Add(pCodeSku);
                cmd.Parameters.Add(pExpected);
                cmd.Parameters.Add(pDescriptionSku);
                con.Open();
                cmd.ExecuteNonQuery();
                con.Close();
                return "OK";
            }
            catch (DbException dbEx)
            {
                return ExceptionClassifier.HumanReadMessage(dbEx);
            }
            catch (Exception ex)
            {
                // The prefix is joined to the exception text with no separator, so an exception
                // message "X" comes back as "Error en la InsercionX".
                return "Error en la Insercion" + ex.Message;
            }
        }

        /// <summary>
        /// Searches SWIFT_VIEW_ALL_PROVIDERS for rows whose CODE_PROVIDER or NAME_PROVIDER contains
        /// the filter text. The filter is bound as a parameter and wrapped in % inside the SQL, so
        /// "ab" becomes the pattern %ab% and matches any code or name containing it, with case
        /// sensitivity set by the column's collation.
        /// </summary>
        [WebMethod]
        public DataSet GetProvidersByIncome(string filtro, string cs, ref string pResult)
        {
            DataSet providers = new DataSet();
            using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                con.Open();
                SqlCommand cmd = new SqlCommand("SELECT * FROM SWIFT_VIEW_ALL_PROVIDERS WHERE CODE_PROVIDER LIKE '%' + @FITLER + '%' "
                    + "OR NAME_PROVIDER LIKE '%' + @FITLER + '%'", con) { CommandType = CommandType.Text };
                // A null filter becomes an empty string, giving the pattern %%, which matches
                // every row with a non-null code or name. The single parameter is used twice in
                // the text. With no Size given, SqlClient sizes the NChar value from the string's
                // length, so no padding is added. Characters such as % or _ in the filter still
                // act as LIKE wildcards.
                cmd.Parameters.Add("@FITLER", System.Data.SqlDbType.NChar).Value = filtro ?? string.Empty;
                SqlDataAdapter adaptador = new SqlDataAdapter(cmd);
                cmd.ExecuteNonQuery();
                adaptador.Fill(providers);
                con.Close();
                return providers;
            }
            catch (DbException dbEx)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbEx);
                return null;
            }
        }

        /// <summary>
        /// Fills a DataTable from SWIFT_SP_GET_ERP_DOCS_FOR_INCOME and, unlike the DataSet readers,
        /// always returns the table rather than null. pResult is set to "OK" after a successful
        /// fill, or to a message starting with "Error: " when any exception is caught, so callers
        /// check pResult instead of testing for null.
        /// </summary>
        [WebMethod]
        public DataTable GetDocErpIncome(ref string pResult, string pCn) {
            // The table is given a name because ASMX can only serialize a returned DataTable whose
            // TableName is set.
            var dtPendRec = new DataTable("GetDocErpIncome");
            try
            {
                // The using block disposes the connection when it exits, including when Fill
                // throws, so no explicit Close is needed here.
                using (var conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    var cmd = new SqlCommand("SWIFT_SP_GET_ERP_DOCS_FOR_INCOME", conexion) { CommandType = CommandType.StoredProcedure };

                    var datos = new SqlDataAdapter(cmd);
                    conexion.Open();
                    datos.Fill(dtPendRec);
                    pResult = "OK";
                }
            }
            catch (DbException dbEx)
            {
                pResult = string.Format("Error: " + ExceptionClassifier.HumanReadMessage(dbEx));
            }
            catch (Exception ex)
            {
                pResult = string.Format("Error: " + ex.Message);
            }
            return dtPendRec;
        }

        [WebMethod]
        public DataSet GetSapIncomeItr(string cn, string erpDoc, ref string pResult)
        {
            DataSet recival = new DataSet();
            try
            {
                using SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_GET_SAP_RECEPTION_ITR", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@pERP_DOC", SqlDbType.VarChar).Value = erpDoc;
                con.Open();
                SqlDataAdapter adaptador = new SqlDataAdapter(cmd);
                adaptador.Fill(recival);
                con.Close();
                return recival;
            }
            catch (DbException dbEx)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbEx);
                return null;
            }
        }

    }

}
