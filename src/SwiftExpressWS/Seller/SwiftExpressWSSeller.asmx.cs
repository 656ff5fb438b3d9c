using MobilityScm.Verticial.Excepciones;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Services;


namespace SwiftExpressWS.Seller
{
    /// <summary>
    /// Summary description for SwiftExpressWSSeller
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWSSeller : WebService
    {

        /// <summary>
        /// 2017/07/24 - 08:19
        /// Metodo que se usa para obtener todas las sellers relacionadas a una Sku
        /// </summary>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <param name="pResult">Resultado de la operación</param>
        /// <returns>Una lista de sellers relacionadas a una sku
        /// </returns>

        [WebMethod]
        public DataSet GetSellerBySku(string cn, ref string pResult)
        {
            // On success the filled DataSet is returned and pResult keeps whatever the caller
            // sent. Only a DbException writes pResult and makes the method return null. Other
            // exceptions are not caught and reach the client as a SOAP fault. One example is a
            // missing "connectionString" entry: ConnectionStrings returns null, so ToString throws
            // NullReferenceException.
            DataSet ds = new DataSet();

            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                conn.Open();
                // Rows come back sorted by FREQUENT descending, so the highest counter is always
                // the first row.
                SqlCommand com = new SqlCommand("SELECT * FROM SWIFT_VIEW_SELLER_BY_SKU ORDER BY FREQUENT DESC", conn);
                com.CommandType = CommandType.Text;

                SqlDataAdapter dataadapter = new SqlDataAdapter(com);

                com.ExecuteNonQuery();

                // Fill adds one DataTable per result set. An empty view still yields a table with
                // zero rows, so null from this method always means a caught DbException.
                dataadapter.Fill(ds);
                conn.Close();
                return ds;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// 2017/07/24 - 0840
        /// Metodo que se usa para obtener la lista de todos los sellers registrados
        /// </summary>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <param name="pResult">Resultado de la operación</param>
        /// <returns>Una lista total de sellers
        /// </returns>
        [WebMethod]
        public DataSet GetAllSellers(string cn, ref string pResult)
        {
            // Same contract as GetSellerBySku: pResult is written only on a DbException, which
            // also returns null. Other exceptions escape as SOAP faults.
            DataSet ds = new DataSet();

            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                conn.Open();
                SqlCommand com = new SqlCommand("SELECT * FROM SWIFT_VIEW_ALL_SELLERS", conn);
                com.CommandType = CommandType.Text;

                SqlDataAdapter dataadapter = new SqlDataAdapter(com);

                com.ExecuteNonQuery();

                dataadapter.Fill(ds);
                conn.Close();
                return ds;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// 2017/07/24 - 11:30
        /// Metodo que se usa para extraer la relacion que hay entre una sku y su seller
        /// </summary>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <param name="codeSeller">Código de la sku</param>
        /// <param name="pResult">Resultado de la operación</param>
        /// <returns>Un mensaje con el resultado de la operación
        /// </returns>
        [WebMethod]
        public DataSet GetSkuSellerBySku(string cn, string codeSeller, ref string pResult)
        {
            // Here the connection is created outside the try. The using declaration still disposes
            // it on every exit from the method, including the catch path.
            DataSet nData = new DataSet();
            using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                conn.Open();
                SqlCommand miCommand = new SqlCommand("SWIFT_GET_SKU_SELLER_BY_SKU", conn);
                miCommand.CommandType = CommandType.StoredProcedure;

                SqlParameter param1 = miCommand.CreateParameter();

                param1.ParameterName = "@CODE_SELLER";
                // codeSeller is bound to @CODE_SELLER. A null value is not sent as SQL NULL;
                // SqlClient treats the parameter as not supplied, so the procedure uses its own
                // default or fails.
                param1.Value = codeSeller;

                miCommand.Parameters.Add(param1);

                SqlDataAdapter dataadapter = new SqlDataAdapter(miCommand);
                miCommand.ExecuteNonQuery();

                dataadapter.Fill(nData);
                conn.Close();
                return nData;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// 2017/07/25 - 09:49
        /// Metodo que se usa para Insertar un nuevo registro Seller - Sku
        /// </summary>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <param name="skuCode">Código de la Sku</param>
        /// <param name="sellerCode">Código del Seller</param>
        /// <param name="lastUpdateBy">Ultima Actualización por</param>
        /// <returns>Un mensaje con el resultado de la operación
        /// </returns>
        [WebMethod]
        public string InsertSellerBySku(string cn, string skuCode, string sellerCode, string lastUpdateBy)
        {
            // The return value is "OK" on success and otherwise an error text, so callers must
            // compare it against "OK" exactly. The DbException catch must stay before the
            // Exception catch, because the compiler rejects a general catch placed ahead of a more
            // specific one. The general catch turns a missing connection string into a message
            // too.
            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand miCommand = new SqlCommand("SWIFT_INSERT_SELLER_BY_SKU", conn);
                miCommand.CommandType = CommandType.StoredProcedure;

                SqlParameter param1 = miCommand.CreateParameter();
                SqlParameter param2 = miCommand.CreateParameter();
                SqlParameter param3 = miCommand.CreateParameter();

                param1.ParameterName = "@SKU_CODE";
                param1.Value = skuCode;

                param2.ParameterName = "@SELLER_CODE";
                param2.Value = sellerCode;

                param3.ParameterName = "@LAST_UPDATE_BY";
                param3.Value = lastUpdateBy;

                // Parameters are bound by name for a stored procedure, so the order of these Add
                // calls doesn't matter. Each name must match the procedure's declaration.
                miCommand.Parameters.Add(param1);
                miCommand.Parameters.Add(param2);
                miCommand.Parameters.Add(param3);

                conn.Open();
                miCommand.ExecuteNonQuery();
                conn.Close();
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
        /// 2017/07/24 - 0840
        /// Metodo que se usa para actulizar el contador de frecuencia de proveedor
        /// </summary>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <param name="codeRelation">Código de la relacion</param>
        /// <param name="frequent">Numerico del contador</param>
        /// <returns>Mensaje con el resultado de la opración
        /// </returns>
        [WebMethod]
        public string UpdateFrequentSellerBySku(string cn, string codeRelation, string frequent)
        {
            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand miCommand = new SqlCommand("SWIFT_UPDATE_FREQUENT_SELLER_BY_SKU", conn);
                miCommand.CommandType = CommandType.StoredProcedure;

                SqlParameter param1 = miCommand.CreateParameter();
                SqlParameter param2 = miCommand.CreateParameter();

                param1.ParameterName = "@CODE_RELATION";
                param1.Value = codeRelation;

                param2.ParameterName = "@FREQUENT";
                // frequent is sent as text, since NVarChar is inferred from the string. Any
                // conversion to a number happens on the server, and a failed one comes back
                // through the DbException catch as a message.
                param2.Value = frequent;

                miCommand.Parameters.Add(param1);
                miCommand.Parameters.Add(param2);

                conn.Open();
                miCommand.ExecuteNonQuery();
                conn.Close();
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
        /// 2017/07/24 - 0840
        /// Metodo que se usa para eliminar un registro de la DB de la relacion Seller - sku
        /// </summary>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <param name="skuCode">Código de la Sku</param>
        /// <param name="sellerCode">Código del Seller</param>
        /// <returns>Mensaje con el resultado de las operaciones
        /// </returns>
        [WebMethod]
        public string DeleteSellerBySku(string cn, string skuCode, string sellerCode)
        {
            // Same "OK"-or-message contract as InsertSellerBySku. A null skuCode or sellerCode is
            // treated as a parameter that was not supplied, not as SQL NULL.
            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand miCommand = new SqlCommand("SWIFT_DELETE_SELLER_BY_SKU", conn);
                miCommand.CommandType = CommandType.StoredProcedure;

                SqlParameter param1 = miCommand.CreateParameter();
                SqlParameter param2 = miCommand.CreateParameter();

                param1.ParameterName = "@SKU_CODE";
                param1.Value = skuCode;

                param2.ParameterName = "@SELLER_CODE";
                param2.Value = sellerCode;

                miCommand.Parameters.Add(param1);
                miCommand.Parameters.Add(param2);

                conn.Open();
                miCommand.ExecuteNonQuery();
                conn.Close();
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
    }
}
