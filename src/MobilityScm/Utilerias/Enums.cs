using System;
using System.ComponentModel;

namespace MobilityScm.Utilerias
{
    /// <summary>
    /// Texto asociado a cada miembro de una enumeración.
    /// </summary>
    public static class Enums
    {
        public static string GetStringValue(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                return null;
            }
            var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : null;
        }
    }

    public static class EnumsOperations
    {
        /// <summary>
        /// Devuelve el miembro cuyo texto es el dado; si ninguno lo tiene, un valor que no es ningún miembro.
        /// </summary>
        public static T GetEnumValueFromStringValue<T>(string stringValue)
        {
            foreach (Enum value in Enum.GetValues(typeof(T)))
            {
                if (Enums.GetStringValue(value) == stringValue)
                {
                    return (T)(object)value;
                }
            }
            return (T)Enum.ToObject(typeof(T), -1);
        }
    }
}
