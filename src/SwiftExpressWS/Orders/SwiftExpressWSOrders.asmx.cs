using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using MobilityScm.Verticial.Excepciones;

namespace SwiftExpressWS.Orders
{
    /// <summary>
    /// Summary description for SwiftExpressWSOrders
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWSOrders : System.Web.Services.WebService
    {
        /// <summary>
        /// Retorna dataset con todos los pedidos creados en un rango de fechas
        /// </summary>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param>        
        /// <param name="dbegin">Fecha inicial</param>
        /// <param name="dend">Fecha final</param>
        /// <returns>DataSet con todos los pedidos creados en el rango de fechas. En caso de error, retorna null</returns>
        [WebMethod]
        public DataSet GetOrders(string cn, DateTime dbegin, DateTime dend, ref string pResult)
        {
            // On success pResult is never written, so it keeps whatever the caller sent. Null
            // comes back only for a DbException; any other exception propagates to the caller.
            DataSet pResultado = new DataSet();
            try
            {
                using SqlConnection sqlcn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                sqlcn.Open();

                SqlCommand sqlcmd = new SqlCommand("SWIFT_SP_GET_ORDERS", sqlcn);
                sqlcmd.CommandType = CommandType.StoredProcedure;
                SqlParameter parametro1 = sqlcmd.CreateParameter();
                SqlParameter parametro2 = sqlcmd.CreateParameter();
                parametro1.ParameterName = "@DTBEGIN";
                // No SqlDbType is set, so SqlClient infers SQL datetime from the DateTime value.
                // Dates before 1753 then fail on execution with an exception that is not a
                // DbException, so the catch below does not handle it.
                parametro1.Value = dbegin;

                parametro2.ParameterName = "@DTEND";
                parametro2.Value = dend;

                sqlcmd.Parameters.Add(parametro1);
                sqlcmd.Parameters.Add(parametro2);

                SqlDataAdapter ObjAdapter = new SqlDataAdapter(sqlcmd);
                sqlcmd.ExecuteNonQuery();
                ObjAdapter.Fill(pResultado);
                sqlcn.Close();
                return pResultado;
            }
            catch (System.Data.Common.DbException dbex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
                return null;
            }
        }

        /// <summary>
        /// Retorna dataset con todos los skus de una determinada factura
        /// </summary>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param>     
        /// <param name="tipo">Tipo de documento</param>
        /// <param name="resolucion">Resolución de la factura</param>
        /// <param name="serie">Serie de la factura</param>
        /// <param name="numero">Número de la factura</param>
        /// <returns>DataSet con todos los skus de una factura. En caso de error, retorna null</returns>
        [WebMethod]
        public DataSet GetSkuByOrder(string cn, string tipo, string resolucion, string serie, string numero, ref string pResult)
        {
            // The connection is created outside the try, so a missing connectionString entry
            // throws before the catch. Only a DbException is turned into a null result plus a
            // message.
            DataSet pResultado = new DataSet();
            using SqlConnection sqlcn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                sqlcn.Open();

                SqlCommand sqlcmd = new SqlCommand("SWIFT_SP_GET_SKU_BY_ORDER", sqlcn);
                sqlcmd.CommandType = CommandType.StoredProcedure;
                SqlParameter parametro1 = sqlcmd.CreateParameter();
                SqlParameter parametro2 = sqlcmd.CreateParameter();
                SqlParameter parametro3 = sqlcmd.CreateParameter();
                SqlParameter parametro4 = sqlcmd.CreateParameter();
                parametro1.ParameterName = "@DOC_TYPE";
                // A null argument leaves Value null, which SqlClient sends as no value at all. The
                // procedure then uses its default for that parameter or raises an error, and the
                // caller gets null.
                parametro1.Value = tipo;

                parametro2.ParameterName = "@DOC_RESOLUTION";
                parametro2.Value = resolucion;

                parametro3.ParameterName = "@DOC_SERIE";
                parametro3.Value = serie;

                parametro4.ParameterName = "@DOC_ID";
                parametro4.Value = numero;
                sqlcmd.Parameters.Add(parametro1);
                sqlcmd.Parameters.Add(parametro2);
                sqlcmd.Parameters.Add(parametro3);
                sqlcmd.Parameters.Add(parametro4);

                SqlDataAdapter ObjAdapter = new SqlDataAdapter(sqlcmd);
                sqlcmd.ExecuteNonQuery();
                ObjAdapter.Fill(pResultado);
                sqlcn.Close();
                return pResultado;
            }
            catch (System.Data.Common.DbException dbex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
                return null;
            }
        }


        /// <summary>
        /// Retorn la tabla de los pedidos afectados
        /// </summary>
        /// <param name="xml">Documentos a reiniciar</param>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <param name="login">Usuario que realiza la operación</param>
        /// <returns>DATATABLE</returns>
        [WebMethod]
        public DataTable ResetSendErp(string xml, string cn, string login, ref string pResult)
       {
           // The table needs a name to be XML-serialized as the web method result.
           DataTable dtDocument = new DataTable("Documents");
           using SqlConnection Conection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                Conection.Open();
                SqlCommand Command = new SqlCommand("SWIFT_SP_RESET_OF_DOCUMENT_SHIPMENTS", Conection);
                Command.CommandType = CommandType.StoredProcedure;
                // The string must be well-formed XML. Otherwise the server rejects it, and the
                // caller gets null with the message in pResult.
                Command.Parameters.Add("@XML", SqlDbType.Xml).Value = xml;
                // Because the size is 50, a longer login is cut to 50 characters before it reaches
                // the procedure.
                Command.Parameters.Add("@LOGIN_ID", SqlDbType.VarChar, 50).Value = login;
                SqlDataAdapter Data = new SqlDataAdapter(Command);
                Data.Fill(dtDocument);
                Conection.Close();
                return dtDocument;
            }
            catch (System.Data.Common.DbException dbex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
                return null;
            }
       }
    }

}
