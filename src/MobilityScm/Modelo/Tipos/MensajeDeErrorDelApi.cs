/*
 * Two enums hold the license API's messages. In the first, each Description is the exact text the
 * API sends, so EnumsOperations.GetEnumValueFromStringValue can turn that text back into a member.
 * In the second, each Description is the Spanish text shown to the user.
 */
using System.ComponentModel;

namespace MobilityScm.Modelo.Tipos
{
    /// <summary>
    /// Mensajes de error tal como los envía el API de licencias.
    /// </summary>
    public enum MensajeDeErrorDelApi
    {
        [Description("ALERT_CONNECTION_NUMBER")]
        ALERT_CONNECTION_NUMBER,
        [Description("ALERT_DEVICE_DOESNT_EXISTS")]
        ALERT_DEVICE_DOESNT_EXISTS,
        [Description("ALERT_EXPIRED")]
        ALERT_EXPIRED,
        [Description("ALERT_NO_LICENSE")]
        ALERT_NO_LICENSE,
        [Description("LICENCIA_INVALIDA")]
        LICENCIA_INVALIDA,
        [Description("LICENCIA_VALIDA")]
        LICENCIA_VALIDA
    }

    /// <summary>
    /// Mensajes del API de licencias traducidos para el usuario.
    /// </summary>
    public enum MensajeDeErrorDelApiTraducido
    {
        /// <summary>
        /// Both enums list the same member names in the same order, so a member of one can be
        /// matched to the other by name or by numeric value.
        /// </summary>
        [Description("Se alcanzó el número máximo de conexiones permitidas por la licencia.")]
        ALERT_CONNECTION_NUMBER,
        [Description("El dispositivo no está registrado en la licencia.")]
        ALERT_DEVICE_DOESNT_EXISTS,
        [Description("La licencia ha expirado.")]
        ALERT_EXPIRED,
        [Description("No hay una licencia disponible.")]
        ALERT_NO_LICENSE,
        [Description("La licencia no es válida.")]
        LICENCIA_INVALIDA,
        [Description("La licencia es válida.")]
        LICENCIA_VALIDA
    }
}
