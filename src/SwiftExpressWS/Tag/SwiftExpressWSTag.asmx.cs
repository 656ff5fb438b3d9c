/*
 * Exposes tag operations as ASMX web methods, each opening its own SqlConnection from the
 * "connectionString" configuration entry and disposing it through a using declaration when the
 * method ends, even on an exception. Read methods fill a DataSet with one named table and return
 * it. On a database error they return null and put a readable message from
 * ExceptionClassifier.HumanReadMessage into pResult. Write methods run stored procedures and
 * report through their string return value: an empty string or the procedure's @pResult output on
 * success, a message on failure. No state is kept between calls, so the methods can be called in
 * any order.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using System.Configuration;
using MobilityScm.Verticial.Excepciones;

namespace SwiftExpressWS.Tag
{
    /// <summary>
    /// Summary description for SwiftExpressWSTag
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]

    public class SwiftExpressWSTag : System.Web.Services.WebService
    {

        /// <summary>
        /// Returns every row of SWIFT_TAGS plus a computed TYPE_DESCRIPTION column, in a table
        /// named "SWIFT_TAGS". On success pResult is left as the caller passed it.
        /// </summary>
        [WebMethod]
        public DataSet GetTag(string cn, ref string pResult)
        {
            DataSet ds = new DataSet();
            try
            {
                using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlDataAdapter da = new SqlDataAdapter();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = sqlConexion;
                // The CASE has no ELSE, so a tag whose TYPE is 'PRODUCT' gets 'Producto',
                // 'CUSTOMER' gets 'Cliente', and any other value, including NULL, gets a NULL
                // TYPE_DESCRIPTION.
                cmd.CommandText = "SELECT * ," +
                                  " CASE [TYPE] " +
                                  " WHEN 'PRODUCT' THEN 'Producto' " +
                                  " WHEN 'CUSTOMER' THEN 'Cliente' " +
                                  " END AS TYPE_DESCRIPTION " +
                                  " FROM SWIFT_TAGS  ";
                da.SelectCommand = cmd;
                // The connection is opened before Fill, so the adapter uses it as is and leaves it
                // open; the explicit Close and the using disposal both release it.
                sqlConexion.Open();
                da.Fill(ds, "SWIFT_TAGS");
                sqlConexion.Close();
                return ds;
            }
            catch (System.Data.Common.DbException err)
            {
                // Only DbException is caught, so the caller sees null plus a message for database
                // errors, while any other exception, such as a missing connection string entry,
                // propagates to the service.
                pResult = ExceptionClassifier.HumanReadMessage(err);
                return null;
            }
        }

        /// <summary>
        /// Reads the SWIFT_VIEW_BATCH_WITH_TAGS view into a table named "SWIFT_BATCH_WITH_TAGS",
        /// with the same null-plus-pResult error contract as GetTag.
        /// </summary>
        [WebMethod]
        public DataSet GetBatchByTag(string cn, ref string pResult)
        {
            DataSet ds = new DataSet();

            try
            {
                using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sqlCmd = new SqlCommand("SELECT * FROM SWIFT_VIEW_BATCH_WITH_TAGS", sqlConexion);
                sqlCmd.CommandType = CommandType.Text;
                sqlConexion.Open();

                SqlDataAdapter sqlData = new SqlDataAdapter(sqlCmd);

                sqlCmd.ExecuteNonQuery();

                // The table name given here is the one clients must use to find the rows in the
                // returned DataSet; it differs from the view's name.
                sqlData.Fill(ds, "SWIFT_BATCH_WITH_TAGS");

                sqlConexion.Close();

                return ds;
            }
            catch (System.Data.Common.DbException err)
            {
                pResult = ExceptionClassifier.HumanReadMessage(err);
                return null;
            }
        }

        [WebMethod]
        public string InsertTag(
            string cn,
            string tagColor,
            string tagValueText,
            int tagPriority,
            string tagComments,
            string lasUpdateBy,
            string pType,
            ref string pResult
            )
        {

            // The caller must pass a non-null pResult; a null one raises ArgumentNullException
            // before any database work and is not turned into a returned message.
            if (pResult == null)
                throw new ArgumentNullException("pResult");

            try
            {
                using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sqlCmd = new SqlCommand("SWIFT_SP_INSERT_TAG", sqlConexion);
                sqlCmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param1 = sqlCmd.CreateParameter();
                SqlParameter param2 = sqlCmd.CreateParameter();
                SqlParameter param3 = sqlCmd.CreateParameter();
                SqlParameter param4 = sqlCmd.CreateParameter();
                SqlParameter param5 = sqlCmd.CreateParameter();
                SqlParameter param6 = sqlCmd.CreateParameter();
                SqlParameter param7 = sqlCmd.CreateParameter();

                param1.ParameterName = "@TAG_COLOR";
                param1.Value = tagColor;

                param2.ParameterName = "@TAG_VALUE_TEXT";
                param2.Value = tagValueText;

                param3.ParameterName = "@TAG_PRIORITY";
                // A priority of 0 is treated as "no priority" and sent as SQL NULL; for example
                // tagPriority 3 is sent as 3, tagPriority 0 as NULL. Negative values are sent
                // unchanged.
                if (tagPriority == 0)
                {
                    param3.Value = DBNull.Value;
                }
                else
                {
                    param3.Value = tagPriority;
                }


                param4.ParameterName = "@TAG_COMMENTS";
                param4.Value = tagComments;

                param5.ParameterName = "@LAST_UPDATE_BY";
                param5.Value = lasUpdateBy;

                // The output parameter needs an explicit Size because SqlClient cannot size a
                // variable-length output string on its own; messages longer than 250 characters
                // come back cut to that length.
                param6.ParameterName = "@pResult";
                param6.Size = 250;
                param6.Direction = ParameterDirection.Output;
                param6.Value = "";

                param7.ParameterName = "@TYPE";
                param7.Value = pType;

                // With CommandType.StoredProcedure the parameters are bound by name, so the order
                // of these Add calls does not have to match the procedure's declaration.
                sqlCmd.Parameters.Add(param1);
                sqlCmd.Parameters.Add(param2);
                sqlCmd.Parameters.Add(param3);
                sqlCmd.Parameters.Add(param4);
                sqlCmd.Parameters.Add(param5);
                sqlCmd.Parameters.Add(param6);
                sqlCmd.Parameters.Add(param7);

                sqlConexion.Open();

                sqlCmd.ExecuteNonQuery();

                sqlConexion.Close();

                // The output value is available only after ExecuteNonQuery has finished; if the
                // procedure leaves it NULL, DBNull.ToString yields an empty string.
                pResult = sqlCmd.Parameters["@pResult"].Value.ToString();

                // The same text is both the return value and pResult, so callers can read either.
                return pResult;
            }
            catch (System.Data.Common.DbException err)
            {
                // On a database error pResult keeps the value the caller passed in; only the
                // return value carries the message.
                return ExceptionClassifier.HumanReadMessage(err);
            }
            catch (Exception err)
            {
                // Any other exception, such as a missing configuration entry, is returned as its
                // plain Message text rather than thrown to the client.
                return err.Message;
            }

        }


        /// <summary>
        /// Updates a tag through SWIFT_SP_UPDATE_TAG with the same inputs as InsertTag but no
        /// output parameter; success is signalled by an empty string, failure by a non-empty
        /// message.
        /// </summary>
        [WebMethod]
        public string UpdateTag(
          string cn,
          string tagColor,
          string tagValueText,
          int tagPriority,
          string tagComments,
          string lasUpdateBy,
          string pType
          )
        {
            try
            {
                using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sqlCmd = new SqlCommand("SWIFT_SP_UPDATE_TAG", sqlConexion);
                sqlCmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param1 = sqlCmd.CreateParameter();
                SqlParameter param2 = sqlCmd.CreateParameter();
                SqlParameter param3 = sqlCmd.CreateParameter();
                SqlParameter param4 = sqlCmd.CreateParameter();
                SqlParameter param5 = sqlCmd.CreateParameter();
                SqlParameter param6 = sqlCmd.CreateParameter();

                param1.ParameterName = "@TAG_COLOR";
                param1.Value = tagColor;

                param2.ParameterName = "@TAG_VALUE_TEXT";
                param2.Value = tagValueText;

                param3.ParameterName = "@TAG_PRIORITY";
                // Same mapping as InsertTag: 0 becomes NULL, any other value is sent as is.
                if (tagPriority == 0)
                {
                    param3.Value = DBNull.Value;
                }
                else
                {
                    param3.Value = tagPriority;
                }


                param4.ParameterName = "@TAG_COMMENTS";
                param4.Value = tagComments;

                param5.ParameterName = "@LAST_UPDATE_BY";
                param5.Value = lasUpdateBy;

                param6.ParameterName = "@TYPE";
                param6.Value = pType;


                sqlCmd.Parameters.Add(param1);
                sqlCmd.Parameters.Add(param2);
                sqlCmd.Parameters.Add(param3);
                sqlCmd.Parameters.Add(param4);
                sqlCmd.Parameters.Add(param5);
                sqlCmd.Parameters.Add(param6);

                sqlConexion.Open();

                sqlCmd.ExecuteNonQuery();

                sqlConexion.Close();

                // An empty string means success, so callers have to treat any non-empty return as
                // an error text.
                return "";
            }
            catch (System.Data.Common.DbException err)
            {
                return ExceptionClassifier.HumanReadMessage(err);
            }
            catch (Exception err)
            {
                return err.Message;
            }

        }

        [WebMethod]
        public string DeleteTag(string cn, string tagColor, ref string pResult)
        {
            // As in InsertTag, a null pResult throws ArgumentNullException to the caller before
            // the database is contacted.
            if (pResult == null)
                throw new ArgumentNullException("pResult");
            try
            {
                using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sqlCmd = new SqlCommand("SWIFT_SP_DELETE_TAG", sqlConexion);
                sqlCmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param = sqlCmd.CreateParameter();
                SqlParameter param_ = sqlCmd.CreateParameter();

                param.ParameterName = "@TAG_COLOR";
                param.Value = tagColor;

                // Sized at 250 for the same reason as the insert's output parameter; longer
                // messages are cut.
                param_.ParameterName = "@pResult";
                param_.Size = 250;
                param_.Direction = ParameterDirection.Output;
                param_.Value = "";

                sqlCmd.Parameters.Add(param);
                sqlCmd.Parameters.Add(param_);

                sqlConexion.Open();

                sqlCmd.ExecuteNonQuery();

                sqlConexion.Close();

                // Read after execution; a NULL output becomes an empty string.
                pResult = sqlCmd.Parameters["@pResult"].Value.ToString();

                return pResult;
            }
            catch (System.Data.Common.DbException err)
            {
                // Only DbException is caught here, so unlike InsertTag other exceptions are not
                // turned into a returned message and reach the service layer.
                return ExceptionClassifier.HumanReadMessage(err);
            }

        }



        /// <summary>
        /// Returns the SKUs of one batch from SWIFT_SP_GET_SKU_BY_BATCH in a table named
        /// "SWIFT_SKU_BY_BATCH", or null with pResult set on a database error.
        /// </summary>
        [WebMethod]
        public DataSet GetSkuByBatch(string cn, string batchId, ref string pResult)
        {
            try
            {
                // The DataSet is created inside the try, so no partly filled DataSet can escape; a
                // failing Fill always yields null.
                DataSet ds = new DataSet();
                using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_GET_SKU_BY_BATCH", sqlConexion);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param = cmd.CreateParameter();

                param.ParameterName = "@BATCH_ID";
                // batchId goes to the procedure as a string parameter; any conversion to the
                // column's type happens on the server.
                param.Value = batchId;

                cmd.Parameters.Add(param);

                sqlConexion.Open();

                SqlDataAdapter da = new SqlDataAdapter(cmd);

                da.Fill(ds, "SWIFT_SKU_BY_BATCH");

                sqlConexion.Close();

                return ds;

            }
            catch (System.Data.Common.DbException err)
            {
                pResult = ExceptionClassifier.HumanReadMessage(err);
                return null;
            }

        }


        /// <summary>
        /// Returns the tags assigned to one SKU within one batch, from SWIFT_SP_GET_TAGS_BY_SKU, in
        /// a table named "SWIFT_TAGS_BY_SKU".
        /// </summary>
        [WebMethod]
        public DataSet GetTagsBySku(string cn, string sku, string batch, ref string pResult)
        {
            try
            {
                DataSet ds = new DataSet();
                using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_GET_TAGS_BY_SKU", sqlConexion);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param_ = cmd.CreateParameter();
                SqlParameter param_2 = cmd.CreateParameter();

                param_.ParameterName = "@SKU";
                param_.Value = sku;

                param_2.ParameterName = "@BATCH";
                param_2.Value = batch;

                cmd.Parameters.Add(param_);
                cmd.Parameters.Add(param_2);

                sqlConexion.Open();

                SqlDataAdapter da = new SqlDataAdapter(cmd);

                da.Fill(ds, "SWIFT_TAGS_BY_SKU");

                sqlConexion.Close();

                return ds;

            }
            catch (System.Data.Common.DbException err)
            {
                pResult = ExceptionClassifier.HumanReadMessage(err);

                return null;
            }

        }



        /// <summary>
        /// Returns the tag list for a lookup for the given batch, from
        /// SWIFT_SP_GET_TAGS_FOR_LOOKUP, in a table named "SWIFT_TAGS_FOR_LOOKUP".
        /// </summary>
        [WebMethod]
        public DataSet GetTagsForLookup(string cn, string batchId, ref string pResult)
        {
            try
            {
                DataSet ds = new DataSet();
                using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_GET_TAGS_FOR_LOOKUP", sqlConexion);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param_ = cmd.CreateParameter();
                param_.ParameterName = "@BATCH_ID";
                param_.Value = batchId;

                cmd.Parameters.Add(param_);
                sqlConexion.Open();

                SqlDataAdapter da = new SqlDataAdapter(cmd);

                da.Fill(ds, "SWIFT_TAGS_FOR_LOOKUP");

                sqlConexion.Close();

                return ds;

            }
            catch (System.Data.Common.DbException err)
            {
                pResult = ExceptionClassifier.HumanReadMessage(err);

                return null;
            }

        }


        /// <summary>
        /// Returns the tags of one batch from SWIFT_SP_GET_TAGS_BY_BATCH in a table named
        /// "SWIFT_TAGS_BY_BATCH", with the same null-plus-pResult error contract.
        /// </summary>
        [WebMethod]
        public DataSet GetTagsByBatch(string cn, string batchId, ref string pResult)
        {
            try
            {
                DataSet ds = new DataSet();
                using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand cmd = new SqlCommand("SWIFT_SP_GET_TAGS_BY_BATCH", sqlConexion);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param_ = cmd.CreateParameter();
                param_.ParameterName = "@BATCH_ID";
                param_.Value = batchId;

                cmd.Parameters.Add(param_);
                sqlConexion.Open();

                SqlDataAdapter da = new SqlDataAdapter(cmd);

                da.Fill(ds, "SWIFT_TAGS_BY_BATCH");

                sqlConexion.Close();

                return ds;

            }
            catch (System.Data.Common.DbException err)
            {
                pResult = ExceptionClassifier.HumanReadMessage(err);

                return null;
            }

        }


        /// <summary>
        /// Removes one tag color from a batch through SWIFT_SP_DELETE_TAG_BY_BATCH; returns an
        /// empty string on success or the readable database message on failure.
        /// </summary>
        [WebMethod]
        public string DeleteTagByBatch(string cn, string tagColor, string batchId)
        {
            try
            {
                using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sqlCmd = new SqlCommand("SWIFT_SP_DELETE_TAG_BY_BATCH", sqlConexion);
                sqlCmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param = sqlCmd.CreateParameter();
                SqlParameter param_ = sqlCmd.CreateParameter();

                // The parameters are bound by name, so @BATCH_ID being added before @TAG_COLOR,
                // the reverse of the method's argument order, has no effect.
                param.ParameterName = "@BATCH_ID";
                param.Value = batchId;

                param_.ParameterName = "@TAG_COLOR";
                param_.Value = tagColor;
                
                sqlCmd.Parameters.Add(param);
                sqlCmd.Parameters.Add(param_);

                sqlConexion.Open();

                sqlCmd.ExecuteNonQuery();

                sqlConexion.Close();

                return "";
            }
            catch (System.Data.Common.DbException err)
            {
                return ExceptionClassifier.HumanReadMessage(err);
            }


        }


        /// <summary>
        /// Attaches a tag color to a SKU in a batch through SWIFT_SP_CREATE_TAG_BY_BATCH; returns
        /// an empty string on success or the readable database message on failure. Only DbException
        /// is caught.
        /// </summary>
        [WebMethod]
        public string CreateTagByBatch(string cn, string sku, string batchId, string tagColor)
        {
            try
            {
                using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sqlCmd = new SqlCommand("SWIFT_SP_CREATE_TAG_BY_BATCH", sqlConexion);
                sqlCmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param = sqlCmd.CreateParameter();
                SqlParameter param_ = sqlCmd.CreateParameter();
                SqlParameter param_2 = sqlCmd.CreateParameter();
                
                param.ParameterName = "@SKU";
                param.Value = sku;

                param_.ParameterName = "@BATCH_ID";
                param_.Value = batchId;

                param_2.ParameterName = "@TAG_COLOR";
                param_2.Value = tagColor;

                sqlCmd.Parameters.Add(param);
                sqlCmd.Parameters.Add(param_);
                sqlCmd.Parameters.Add(param_2);

                sqlConexion.Open();

                sqlCmd.ExecuteNonQuery();

                sqlConexion.Close();

                return "";
            }
            catch (System.Data.Common.DbException err)
            {
                return ExceptionClassifier.HumanReadMessage(err);
            }


        }

    }
}
