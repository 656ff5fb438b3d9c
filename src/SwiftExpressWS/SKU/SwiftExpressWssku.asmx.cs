using MobilityScm.Verticial.Excepciones;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.Services;

namespace SwiftExpressWS.SKU
{
    /// <summary>
    /// Summary description for SwiftExpressWS
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWssku : WebService
    {
        /// <summary>
        /// 2017/04/19 - 09:39
        /// Metodo que se usa para extraer todas las skus activas
        /// </summary>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <param name="pResult">Resultado de la consulta </param>
        /// 
        /// 2020/05/14 - Se agrego parámetro de login para filtrar skus por centro de distribución asignado
        /// <returns>un Dataset que contiene las skus activas </returns>
        [WebMethod]
        public DataSet GetSku(string login, string cn, ref string pResult)
        {
            // The result set goes to a table named "Table". On a database error the method returns
            // null and sets pResult. On success pResult is left unchanged. Other exceptions, such
            // as a missing connectionString entry, reach the caller as a fault.
            DataSet ds = new DataSet();

            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                conn.Open();
                SqlCommand com = new SqlCommand("SWIFT_SP_GET_SKU_WITH_INVETORY_BY_DISTRIBUTION_CENTER", conn);
                com.CommandType = CommandType.StoredProcedure;

                // The adapter holds this same command object, so the @LOGIN parameter added below
                // is still sent when Fill runs.
                SqlDataAdapter dataadapter = new SqlDataAdapter(com);

                SqlParameter param1 = com.CreateParameter();
                param1.ParameterName = "@LOGIN";
                // A null login is not sent, so the procedure uses its default for @LOGIN or fails.
                param1.Value = login;

                com.Parameters.Add(param1);
                com.ExecuteNonQuery();

                dataadapter.Fill(ds);
                // If an exception skips this line, the using declaration still disposes the
                // connection when the method exits.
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
        /// 2017/06/08 - 10:30
        /// Metodo que se usa para extraer todas las familias sku existentes en la base de datos
        /// </summary>
        /// <returns>Un dataset con las familias sku existentes en la base de datos
        /// </returns>

        [WebMethod]
        public DataSet GetFamilySku(string cn, ref string pResult)
        {
            // A Text command that holds an EXECUTE batch runs the procedure with no parameters.
            // Its rows land in "Table". Database errors return null with the message in pResult.
            DataSet nData = new DataSet();

            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                conn.Open();

                SqlCommand miCommand = new SqlCommand("EXECUTE [SWIFT_SP_GET_FAMILY_SKU] ", conn);
                miCommand.CommandType = CommandType.Text;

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
        /// 2017/07/03 - 08:59
        /// Metodo que se usa para extraer la unidad de peso existente en la base de datos
        /// </summary>
        /// <returns>Un dataset con la unida de peso existente en la base de datos
        /// </returns>
        [WebMethod]
        public DataSet GetWeightUnit(string cn, ref string pResult)
        {
            // Same pattern as GetFamilySku: a parameterless EXECUTE batch, with null and pResult
            // set on a database error.
            DataSet nData = new DataSet();

            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                conn.Open();

                SqlCommand miCommand = new SqlCommand("EXECUTE [SWIFT_SP_GET_WEIGHT_UNIT]", conn);
                miCommand.CommandType = CommandType.Text;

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
        /// 2017/04/19 - 10:00
        /// Metodo que se usa para extraer una sku por medio de su código sku
        /// </summary>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <param name="param">Valor del sku</param>
        /// <returns> Un dataset con la Sku solicitada
        /// </returns>
        [WebMethod]
        public DataSet GetIdentity(string cn, string param)
        {
            // Returns the rows of SWIFT_VIEW_SKU whose CODE_SKU equals param. No match gives an
            // empty table. Null means the lookup failed for any reason, and no message is
            // returned.
            DataSet ds = new DataSet();

            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                conn.Open();

                SqlCommand com = new SqlCommand("SELECT * FROM SWIFT_VIEW_SKU WHERE CODE_SKU = @CODE_SKU", conn);
                com.CommandType = CommandType.Text;
                // NChar without a size takes its length from the value. SQL Server ignores
                // trailing spaces when comparing with =, so padded codes still match.
                com.Parameters.Add("@CODE_SKU", SqlDbType.NChar).Value = param;

                SqlDataAdapter dataadapter = new SqlDataAdapter(com);
                com.ExecuteNonQuery();
                
                dataadapter.Fill(ds);
                conn.Close();
                return ds;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 2017/06/07 - 11:30
        /// Metodo que se usa para insertar un nuevo sku especificado
        /// </summary>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param
        /// >
        /// <param name="codeSku">Codigo de sku</param>
        /// <param name="descriptionSku">Descripcion de sku</param>
        /// <param name="classificationSku">Clasificacion de sku</param>
        /// <param name="barcodeSku">Codigo de barras</param>
        /// <param name="codeProvider">Codigo del proveedor</param>
        /// <param name="price">Precio</param>
        /// <param name="measure">Unidad de Medida</param>
        /// <param name="unit"></param>
        /// <param name="weight">Peso de esta sku</param>
        /// <param name="volume"></param>
        /// <param name="lastUpdate">Ultima actualizacion</param>
        /// <param name="lastUpdateBy">Actualizado por</param>
        /// <param name="handleSn"></param>
        /// <param name="handleBatch"></param>
        /// <param name="largo">Medida de largo de sku</param>
        /// <param name="ancho">Medida de ancho de sku</param>
        /// <param name="alto">Medida de alto de sku</param>
        /// <param name="codeFamily">Codigo de familia sku</param>
        /// <param name="handleDimension">Manejo de medidas de sku</param>
        /// <returns>un mensaje que indica si la sku fue creada exitosamente
        /// </returns>
        /// 
        /// 30/04/2020 - Se agrego parámetro para el manejo de pesos y volúmenes.
        [WebMethod]
        public string InsertSku(string cn, string codeSku, string descriptionSku, string classificationSku, string barcodeSku
            , string codeProvider, string price, string measure, int unit, double weight, double volume, string lastUpdate, string lastUpdateBy, string handleSn
            , string handleBatch, double largo, double ancho, double alto, string codeFamily, int handleDimension)
        {

            // Returns "OK" on success. Otherwise it returns the classified database message or the
            // raw exception text, and nothing thrown inside the try reaches the caller.
            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand miCommand = new SqlCommand("SWIFT_SP_INSERTSKU", conn);
                miCommand.CommandType = CommandType.StoredProcedure;

                SqlParameter param1 = miCommand.CreateParameter();
                SqlParameter param2 = miCommand.CreateParameter();
                SqlParameter param3 = miCommand.CreateParameter();
                SqlParameter param4 = miCommand.CreateParameter();
                SqlParameter param5 = miCommand.CreateParameter();
                SqlParameter param6 = miCommand.CreateParameter();
                SqlParameter param7 = miCommand.CreateParameter();
                SqlParameter param8 = miCommand.CreateParameter();
                SqlParameter param9 = miCommand.CreateParameter();
                SqlParameter param10 = miCommand.CreateParameter();
                SqlParameter param11 = miCommand.CreateParameter();
                SqlParameter param12 = miCommand.CreateParameter();
                SqlParameter param13 = miCommand.CreateParameter();
                SqlParameter param14 = miCommand.CreateParameter();
                SqlParameter param15 = miCommand.CreateParameter();
                SqlParameter param16 = miCommand.CreateParameter();
                SqlParameter param17 = miCommand.CreateParameter();
                SqlParameter param18 = miCommand.CreateParameter();
                SqlParameter param19 = miCommand.CreateParameter();

                // For a stored procedure, parameters are bound by name. The Add order is free, but
                // each name must match SWIFT_SP_INSERTSKU exactly. A null string argument is not
                // sent, so the procedure uses its default for it or fails.
                param1.ParameterName = "@CODE_SKU";
                param1.Value = codeSku;

                param2.ParameterName = "@DESCRIPTION_SKU";
                param2.Value = descriptionSku;

                param3.ParameterName = "@CLASSIFICATION_SKU";
                param3.Value = classificationSku;

                param4.ParameterName = "@BARCODE_SKU";
                param4.Value = barcodeSku;

                param5.ParameterName = "@CODE_PROVIDER";
                param5.Value = codeProvider;

                param6.ParameterName = "@COST";
                // price travels as text. If the procedure declares @COST as numeric, SQL Server
                // converts it. Text that is not a number then fails with a database error, and
                // that error comes back as the returned message.
                param6.Value = price;

                param7.ParameterName = "@MEASURE";
                param7.Value = measure;

                param8.ParameterName = "@LAST_UPDATE";
                param8.Value = lastUpdate;

                param9.ParameterName = "@LAST_UPDATE_BY";
                param9.Value = lastUpdateBy;

                param10.ParameterName = "@HANDLE_SERIAL_NUMBER";
                param10.Value = handleSn;

                param11.ParameterName = "@HANDLE_BATCH";
                param11.Value = handleBatch;

                param12.ParameterName = "@UNIT_MEASURE_SKU";
                // The int and double arguments infer Int and Float parameters, so unit, weight,
                // volume and the dimensions keep their numeric types on the way in.
                param12.Value = unit;

                param13.ParameterName = "@WEIGHT_SKU";
                param13.Value = weight;

                param14.ParameterName = "@VOLUME_SKU";
                param14.Value = volume;

                // largo, ancho and alto map to @LONG_SKU, @WIDTH_SKU and @HIGH_SKU. volume is
                // passed on its own and is not computed from them here.
                param15.ParameterName = "@LONG_SKU";
                param15.Value = largo;

                param16.ParameterName = "@WIDTH_SKU";
                param16.Value = ancho;

                param17.ParameterName = "@HIGH_SKU";
                param17.Value = alto;

                param18.ParameterName = "@CODE_FAMILY_SKU";
                param18.Value = codeFamily;

                param19.ParameterName = "@HANDLE_DIMENSION";
                param19.Value = handleDimension;

                miCommand.Parameters.Add(param1);
                miCommand.Parameters.Add(param2);
                miCommand.Parameters.Add(param3);
                miCommand.Parameters.Add(param4);
                miCommand.Parameters.Add(param5);
                miCommand.Parameters.Add(param6);
                miCommand.Parameters.Add(param7);
                miCommand.Parameters.Add(param8);
                miCommand.Parameters.Add(param9);
                miCommand.Parameters.Add(param10);
                miCommand.Parameters.Add(param11);
                miCommand.Parameters.Add(param12);
                miCommand.Parameters.Add(param13);
                miCommand.Parameters.Add(param14);
                miCommand.Parameters.Add(param15);
                miCommand.Parameters.Add(param16);
                miCommand.Parameters.Add(param17);
                miCommand.Parameters.Add(param18);
                miCommand.Parameters.Add(param19);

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
        /// 2017/07/13 - 16:37
        /// Metodo que se usa para actualizar la sku especifica
        /// </summary>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <param name="sku">Codigo de Sku</param>
        /// <param name="descriptionSku">Descripcion de la Sku</param>
        /// <param name="classificationSku">Clasificación de la Sku</param>
        /// <param name="barcodeSku">Codigo de barras de Sku</param>
        /// <param name="codeProvider">Código Proveedor</param>
        /// <param name="price">Precio</param>
        /// <param name="measure">Unidad de Medida</param>
        /// <param name="unit"></param>
        /// <param name="weight">Peso en lb de esta sku</param>
        /// <param name="volume"></param>
        /// <param name="lastUpdate">Ultima Actualización</param>
        /// <param name="lastUpdateBy">Ultima Actualización por</param>
        /// <param name="handleSn">Manejo de Serie</param>
        /// <param name="handleBatch">Manejo de Lote</param>
        /// <param name="largo">Medida de Largo de Sku</param>
        /// <param name="ancho">Medida de Ancho de Sku</param>
        /// <param name="alto">Medida de Alto de Sku</param>
        /// <param name="codeFamily">Código Familia</param>
        /// <param name="handleDimension">Manejo de medidas</param>
        /// <returns>Un mensaje si la operación se realizó exitosamente
        /// </returns

        /// Modificado 27/04/2020 - Se agrego parámetro para guardar la medida de volumen de sku
        [WebMethod]
        public string UpdateSku(string cn, string sku, string descriptionSku, string classificationSku, string barcodeSku
            , string codeProvider, string price, string measure, int unit, double weight, double volume, string lastUpdate, string lastUpdateBy, string handleSn
            , string handleBatch, double largo, double ancho, double alto, string codeFamily, int handleDimension)
        {

            // Same contract and parameter set as InsertSku, except that the key goes in as @SKU
            // instead of @CODE_SKU.
            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand miCommand = new SqlCommand("SWIFT_SP_UPDATESKU", conn);
                miCommand.CommandType = CommandType.StoredProcedure;

                SqlParameter param1 = miCommand.CreateParameter();
                SqlParameter param2 = miCommand.CreateParameter();
                SqlParameter param3 = miCommand.CreateParameter();
                SqlParameter param4 = miCommand.CreateParameter();
                SqlParameter param5 = miCommand.CreateParameter();
                SqlParameter param6 = miCommand.CreateParameter();
                SqlParameter param7 = miCommand.CreateParameter();
                SqlParameter param8 = miCommand.CreateParameter();
                SqlParameter param9 = miCommand.CreateParameter();
                SqlParameter param10 = miCommand.CreateParameter();
                SqlParameter param11 = miCommand.CreateParameter();
                SqlParameter param12 = miCommand.CreateParameter();
                SqlParameter param13 = miCommand.CreateParameter();
                SqlParameter param14 = miCommand.CreateParameter();
                SqlParameter param15 = miCommand.CreateParameter();
                SqlParameter param16 = miCommand.CreateParameter();
                SqlParameter param17 = miCommand.CreateParameter();
                SqlParameter param18 = miCommand.CreateParameter();
                SqlParameter param19 = miCommand.CreateParameter();

                param1.ParameterName = "@SKU";
                param1.Value = sku;

                param2.ParameterName = "@DESCRIPTION_SKU";
                param2.Value = descriptionSku;

                param3.ParameterName = "@CLASSIFICATION_SKU";
                param3.Value = classificationSku;

                param4.ParameterName = "@BARCODE_SKU";
                param4.Value = barcodeSku;

                param5.ParameterName = "@CODE_PROVIDER";
                param5.Value = codeProvider;

                param6.ParameterName = "@COST";
                param6.Value = price;

                param7.ParameterName = "@MEASURE";
                param7.Value = measure;

                param8.ParameterName = "@LAST_UPDATE";
                param8.Value = lastUpdate;

                param9.ParameterName = "@LAST_UPDATE_BY";
                param9.Value = lastUpdateBy;

                param10.ParameterName = "@HANDLE_SERIAL_NUMBER";
                param10.Value = handleSn;

                param11.ParameterName = "@HANDLE_BATCH";
                param11.Value = handleBatch;

                param12.ParameterName = "@UNIT_MEASURE_SKU";
                param12.Value = unit;

                param13.ParameterName = "@WEIGHT_SKU";
                param13.Value = weight;

                param14.ParameterName = "@VOLUME_SKU";
                param14.Value = volume;

                param15.ParameterName = "@LONG_SKU";
                param15.Value = largo;

                param16.ParameterName = "@WIDTH_SKU";
                param16.Value = ancho;

                param17.ParameterName = "@HIGH_SKU";
                param17.Value = alto;

                param18.ParameterName = "@CODE_FAMILY_SKU";
                param18.Value = codeFamily;

                param19.ParameterName = "@HANDLE_DIMENSION";
                param19.Value = handleDimension;

                miCommand.Parameters.Add(param1);
                miCommand.Parameters.Add(param2);
                miCommand.Parameters.Add(param3);
                miCommand.Parameters.Add(param4);
                miCommand.Parameters.Add(param5);
                miCommand.Parameters.Add(param6);
                miCommand.Parameters.Add(param7);
                miCommand.Parameters.Add(param8);
                miCommand.Parameters.Add(param9);
                miCommand.Parameters.Add(param10);
                miCommand.Parameters.Add(param11);
                miCommand.Parameters.Add(param12);
                miCommand.Parameters.Add(param13);
                miCommand.Parameters.Add(param14);
                miCommand.Parameters.Add(param15);
                miCommand.Parameters.Add(param16);
                miCommand.Parameters.Add(param17);
                miCommand.Parameters.Add(param18);
                miCommand.Parameters.Add(param19);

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
        /// 2017/07/05 - 14:36
        /// Metodo que se usa para eliminar una sku especifica
        /// </summary>
        /// <param name="sku">Código Sku a eliminar</param>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <param name="pResult">Resultado de operación</param>
        /// <returns>Un mensaje si la operación se realizó exitosamente
        /// </returns>
        /// 
        [WebMethod]
        public string DeleteSku(string cn, string sku, ref string pResult)
        {
            // pResult must be non-null on entry. The check sits outside the try, so a null becomes
            // a fault instead of a returned message. On success the procedure's message is
            // returned and also copied to pResult. On a caught exception only the return value
            // carries the error.
            if (pResult == null) throw new ArgumentNullException("pResult");
            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand miCommand = new SqlCommand("SWIFT_SP_DELETESKU", conn);
                miCommand.CommandType = CommandType.StoredProcedure;

                SqlParameter param1 = miCommand.CreateParameter();
                SqlParameter param2 = miCommand.CreateParameter();

                param1.ParameterName = "@SKU";
                param1.Value = sku;

                param2.ParameterName = "@pResult";
                // A variable-length output parameter needs a size, or SqlClient rejects the
                // command. Text longer than 250 characters comes back truncated.
                param2.Size = 250;
                param2.Direction = ParameterDirection.Output;
                // No SqlDbType is set, so this string makes the parameter NVarChar.
                param2.Value = "";

                miCommand.Parameters.Add(param1);
                miCommand.Parameters.Add(param2);

                conn.Open();
                miCommand.ExecuteNonQuery();
                conn.Close();
                // Output values are filled in once ExecuteNonQuery completes and survive Close.
                pResult = miCommand.Parameters["@pResult"].Value.ToString();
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

        /// <summary>
        /// 2017/07/25 - 10:40
        /// Metodo que se usa para insertar un PackUnit Sku
        /// </summary>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <param name="codePackUnit">Código de paquete</param>
        /// <param name="codeSku">Código de sku</param>
        /// <returns>Un mensaje si la operación se realizó exitosamente
        /// </returns>

        [WebMethod]
        public string InsertOrUpdatePackUnitSku(string cn, string codePackUnit, string codeSku)
        {

            // Returns "OK" or the error text. The procedure decides whether an existing pack unit
            // and sku pair is updated or a new one is inserted.
            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand miCommand = new SqlCommand("SWIFT_SP_INSERT_OR_UPDATE_SKU_SALE_PACK_UNIT", conn);
                miCommand.CommandType = CommandType.StoredProcedure;

                SqlParameter param1 = miCommand.CreateParameter();
                SqlParameter param2 = miCommand.CreateParameter();

                param1.ParameterName = "@CODE_PACK_UNIT";
                param1.Value = codePackUnit;

                param2.ParameterName = "@CODE_SKU";
                param2.Value = codeSku;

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
        /// 2017/07/26 - 11:08 
        /// Metodo que se usa para eliminar pack unit de la BD
        /// </summary>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <param name="codePackUnit">Código del Paquete</param>
        /// <param name="codeSku">Código del Sku</param>
        /// <returns>un mensaje si su pack fue eliminado exitosamente
        /// </returns
        [WebMethod]
        public DataSet DeletePackUnitSku(string cn, string codePackUnit, string codeSku)
        {
            // Returns whatever rows the delete procedure selects, in a table named "Table". Any
            // exception yields null with no message.
            DataSet nData = new DataSet();

            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand miCommand = new SqlCommand("SWIFT_SP_DELETE_SKU_SALE_PACK_UNIT", conn);
                miCommand.CommandType = CommandType.StoredProcedure;

                // The adapter shares this command, so Fill still sends the parameters added after
                // it.
                SqlDataAdapter dataadapter = new SqlDataAdapter(miCommand);

                SqlParameter param1 = miCommand.CreateParameter();
                SqlParameter param2 = miCommand.CreateParameter();

                param1.ParameterName = "@CODE_PACK_UNIT";
                param1.Value = codePackUnit;

                param2.ParameterName = "@CODE_SKU";
                param2.Value = codeSku;

                miCommand.Parameters.Add(param1);
                miCommand.Parameters.Add(param2);

                conn.Open();
                // The connection is already open, so Fill leaves it open until Close below.
                dataadapter.Fill(nData);
                conn.Close();
                return nData;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 2017/07/26 - 11:12
        /// Metodo que se usa para obtener la lista de units
        /// </summary>
        /// <param name="cn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <param name="pResult">Resultado de la operación</param>
        /// <returns>Una lista de unidades
        /// </returns>
        [WebMethod]
        public DataSet GetPackUnit(string cn, ref string pResult)
        {
            // Same pattern as GetFamilySku. Rows from SWIFT_SP_GET_SKU_SALE_PACK_UNIT land in
            // "Table".
            DataSet nData = new DataSet();

            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                conn.Open();

                SqlCommand miCommand = new SqlCommand("EXECUTE [SWIFT_SP_GET_SKU_SALE_PACK_UNIT] ", conn);
                miCommand.CommandType = CommandType.Text;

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
        /// Caso #3. 
        /// Modifica sku activos o inactivos por medio de un filtro que determina que datos tomar como validos.
        /// </summary>
        [WebMethod]
        public DataSet ActivateInvetory(string login, string skus, string activating, string cn, ref string pResult)
        {
            // skus is sent whole as a single @SKU string, and activating goes as @ACTIVATING.
            // Their format is set by SWIFT_SET_INVENTORY_BY_DISTRIBUTION_CENTER. Returned rows
            // land in "Table". Database errors return null with the message in pResult, and other
            // exceptions reach the caller as a fault.
            DataSet nData = new DataSet();

            try
            {
                using SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand miCommand = new SqlCommand("SWIFT_SET_INVENTORY_BY_DISTRIBUTION_CENTER", conn);
                miCommand.CommandType = CommandType.StoredProcedure;

                // The parameters added below still apply, because the adapter holds this command.
                SqlDataAdapter dataadapter = new SqlDataAdapter(miCommand);

                SqlParameter param0 = miCommand.CreateParameter();
                SqlParameter param1 = miCommand.CreateParameter();
                SqlParameter param2 = miCommand.CreateParameter();

                param0.ParameterName = "@LOGIN";
                param0.Value = login;

                param1.ParameterName = "@SKU";
                param1.Value = skus;

                param2.ParameterName = "@ACTIVATING";
                param2.Value = activating;

                miCommand.Parameters.Add(param0);
                miCommand.Parameters.Add(param1);
                miCommand.Parameters.Add(param2);

                // The procedure runs inside Fill, so its changes and the rows it returns come from
                // the same execution.
                conn.Open();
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

    }
}
