using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Services;
using MobilityScm.Verticial.Excepciones;

namespace SwiftExpressWS.Invoice
{
    /// <summary>
    /// Web Methods
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]

    public class SwiftExpressWsInvoice : WebService
    {
        /// <summary>
        /// Función para Obtener la Factura
        /// </summary>
        /// <param name="pFechaIncio">Fecha de Inicio para buscar Facturas</param>
        /// <param name="pFechaFinal">Fecha Final para buscar Facturas</param>
        /// <param name="pResult">Retorno de información</param>
        /// <param name="pCn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <returns>DataTable con la Factura encontrada, solamente devolverá la factura si la fecha lo permite</returns>
        [WebMethod]
        public DataTable GetInvoice(DateTime pFechaIncio, DateTime pFechaFinal, ref string pResult, string pCn)
        {
            /*Tabla a Retornar*/
            DataTable dtbInvoice = new DataTable("GetInvoice");

            // This method never returns null. On any failure, the caller gets the table as filled
            // so far, which is empty if Open failed, with the message in pResult. "OK" is set only
            // after Fill completes.
            try
            {
                // The table is given the name GetInvoice because ASMX cannot serialize an unnamed
                // DataTable.
                using (SqlConnection objCon = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand objCommand = new SqlCommand("SWIFT_SP_GET_INVOICE", objCon) { CommandType = CommandType.StoredProcedure };

                    /*Agregando Parametros para ejecutar SP*/
                    objCommand.Parameters.Add("@DATE_FROM", SqlDbType.Date).Value = pFechaIncio.Date;
                    // .Date and SqlDbType.Date both drop the time, so 00:00 and 23:59 on the same
                    // day send the same value.
                    objCommand.Parameters.Add("@DATE_TO", SqlDbType.Date).Value = pFechaFinal.Date;

                    SqlDataAdapter objDat = new SqlDataAdapter(objCommand);

                    objCon.Open();

                    /*Llenar Tabla con Información*/
                    objDat.Fill(dtbInvoice);

                    pResult = "OK";
                }
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex)
            {
                // DbException is caught first. Other errors get an "Error: " prefix so callers can
                // tell them apart from database messages.
                pResult = "Error: " + ex.Message;
            }
            return dtbInvoice;
        }
    }
}
