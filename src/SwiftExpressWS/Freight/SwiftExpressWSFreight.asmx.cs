/*
 * Exposes freight picking operations as ASMX web methods: reading the picking view, inserting
 * headers and detail lines, and updating detail results and header status. Each method opens its
 * own SqlConnection from the "connectionString" configuration entry and runs one query or stored
 * procedure. It then disposes the connection through a using declaration, and no state is shared
 * between calls. Writes return "OK" or error text. The picking read returns a DataSet, or null
 * with text in pResult, and the header insert returns the procedure's result set or null.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Services.Protocols;
using System.Web.Services;
using MobilityScm.Verticial.Excepciones;

namespace SwiftExpressWS.Freight
{
    /// <summary>
    /// Summary description for SwiftExpressWSFreight
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class SwiftExpressWSFreight : System.Web.Services.WebService
    {
        #region Freight


        /// <summary>
        /// Returns all rows of SWIFT_VIEW_GET_FREIGTH_PICKING. On a DbException it returns null
        /// with the classified message in pResult; on success pResult is left untouched.
        /// </summary>
        [WebMethod]
        public DataSet GetFreightPicking(string cn, ref string pResult)
        {
            DataSet ds = new DataSet();

            try
            {
                using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandText = "SELECT * FROM SWIFT_VIEW_GET_FREIGTH_PICKING";
                myCommand.CommandType = CommandType.Text;
                myCommand.Connection = myConnection;
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                myCommand.ExecuteNonQuery();
                // Naming the table lets clients read ds.Tables["SWIFT_FREIGTH_PICKING"]. Without
                // the name the table would be called Table, and a lookup by this name would find
                // nothing.
                myDataAdapter.Fill(ds, "SWIFT_FREIGTH_PICKING");
                myConnection.Close();

                return ds;
            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        [WebMethod]
        public string UpdatePickingDetailFf(string cn, string pickingDetail, string result)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand comando = new SqlCommand("SWIFT_SP_UPDATE_PICKING_DETAIL_FF", conexion);
                comando.CommandType = CommandType.StoredProcedure;
                // var still gives SqlParameter, because SqlCommand.CreateParameter returns that
                // type. Left untyped, each parameter infers NVarChar from its string value.
                var parametroPickingDetail = comando.CreateParameter();
                var parametroResult = comando.CreateParameter();

                parametroPickingDetail.ParameterName = "@PICKING_DETAIL";
                parametroResult.ParameterName = "@RESULT";

                parametroPickingDetail.Value = pickingDetail;
                parametroResult.Value = result;
                comando.Parameters.Add(parametroPickingDetail);
                comando.Parameters.Add(parametroResult);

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
        /// Runs SWIFT_UPDATE_PICKING_HEADER_FF_STATUS for a single picking header, passing only the
        /// header value; the status change itself is done by the procedure. It returns "OK" or
        /// error text, like the other writes.
        /// </summary>
        [WebMethod]
        public string UpdatePickingHeaderFF_STATUS(string cn, string pickingHeader)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand comando = new SqlCommand("SWIFT_UPDATE_PICKING_HEADER_FF_STATUS", conexion);
                comando.CommandType = CommandType.StoredProcedure;

                SqlParameter parametroPickingHeader = comando.CreateParameter();
                parametroPickingHeader.ParameterName = "@PICKING_HEADER";
                parametroPickingHeader.Value = pickingHeader;
                comando.Parameters.Add(parametroPickingHeader);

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
        /// Creates a picking header through SWIFT_SP_INSERT_PICKING_HEADER_FF and returns whatever
        /// result set the procedure selects, read with Fill. Every exception, from the database or
        /// elsewhere, becomes a bare null, so callers get no error text.
        /// </summary>
        [WebMethod]
        public DataSet InsertPickingHeaderFf(string cn, string classification, string codeClient, string codeUser, string reference, string docSap)
        {
            try
            {
                // The DataSet is created inside the try, so a failure always yields null and never
                // a partly filled object.
                DataSet ds = new DataSet();

                using SqlConnection conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand comando = new SqlCommand("SWIFT_SP_INSERT_PICKING_HEADER_FF", conexion);
                comando.CommandType = CommandType.StoredProcedure;

                SqlParameter parametroClassification = comando.CreateParameter();
                SqlParameter parametroCodeClient = comando.CreateParameter();
                SqlParameter parametroCodeUser = comando.CreateParameter();
                SqlParameter parametroReference = comando.CreateParameter();
                SqlParameter parametroDocSap = comando.CreateParameter();

                parametroClassification.ParameterName = "@CLASSIFICATION_PICKING";
                parametroCodeClient.ParameterName = "@CODE_CLIENT";
                parametroCodeUser.ParameterName = "@CODE_USER";
                parametroReference.ParameterName = "@REFERENCE";
                parametroDocSap.ParameterName = "@DOC_SAP_RECEPTION";

                parametroClassification.Value = classification;
                parametroCodeClient.Value = codeClient;
                parametroCodeUser.Value = codeUser;
                parametroReference.Value = reference;
                parametroDocSap.Value = docSap;

                comando.Parameters.Add(parametroClassification);
                comando.Parameters.Add(parametroCodeClient);
                comando.Parameters.Add(parametroCodeUser);
                comando.Parameters.Add(parametroReference);
                comando.Parameters.Add(parametroDocSap);

                // Fill on an already open connection leaves it open; the using declaration closes
                // it when the try block exits.
                conexion.Open();
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(comando);
                myDataAdapter.Fill(ds);
                conexion.Close();

                return ds;

            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Adds one SKU line to a picking header through SWIFT_SP_INSERT_PICKING_DETAIL_FF. Every
        /// value, including dispatch, is sent as text inferred from its string. It returns "OK",
        /// the classified database text, or the raw message.
        /// </summary>
        [WebMethod]
        public string InsertPickingDetailFf(string cn, string pickingHeader, string codeSku, string descriptionSku, string dispatch)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand comando = new SqlCommand("SWIFT_SP_INSERT_PICKING_DETAIL_FF", conexion);
                comando.CommandType = CommandType.StoredProcedure;

                SqlParameter parametroPickingHeader = comando.CreateParameter();
                SqlParameter parametroCodeSku = comando.CreateParameter();
                SqlParameter parametroDescriptionSku = comando.CreateParameter();
                SqlParameter parametroDispatch = comando.CreateParameter();

                parametroPickingHeader.ParameterName = "@PICKING_HEADER";
                parametroCodeSku.ParameterName = "@CODE_SKU";
                parametroDescriptionSku.ParameterName = "@DESCRIPTION_SKU";
                parametroDispatch.ParameterName = "@DISPATCH";

                parametroPickingHeader.Value = pickingHeader;
                parametroCodeSku.Value = codeSku;
                parametroDescriptionSku.Value = descriptionSku;
                parametroDispatch.Value = dispatch;

                comando.Parameters.Add(parametroPickingHeader);
                comando.Parameters.Add(parametroCodeSku);
                comando.Parameters.Add(parametroDescriptionSku);
                comando.Parameters.Add(parametroDispatch);

                // The connection is opened only after all four parameters are attached, so it is
                // held just for the execution.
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

        #endregion
    }
}
