// Stand-in for the platform's server application and helpers (Welririx.Core), which cannot be had.
// Its components read their rows from one platform data store, a DataSet that the host loads.
namespace Welririx.Core
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using Welririx.Core.Security.Interfaces;

    /// <summary>
    /// Values that stand for "not set" in platform fields and controls.
    /// </summary>
    public static class NullDefault
    {
        public const int IntDefault = int.MinValue;
        public const string StringDefault = "";
    }

    /// <summary>
    /// Converts control values to field values and back; a blank box stands for the null default.
    /// </summary>
    public static class Converter
    {
        public static int CastToInt(object p_objValue)
        {
            string sValue = CastToString(p_objValue);
            return sValue.Trim().Length == 0 ? NullDefault.IntDefault : Convert.ToInt32(sValue);
        }

        public static string CastToString(object p_objValue)
        {
            return p_objValue == null || p_objValue.Equals(NullDefault.IntDefault) ? NullDefault.StringDefault : p_objValue.ToString();
        }
    }

    /// <summary>
    /// Parts of a moniker "Welririx.Family.Component".
    /// </summary>
    public static class Moniker
    {
        public static string GetFamilyName(string p_sMoniker)
        {
            string[] parts = p_sMoniker.Split('.');
            return parts[parts.Length - 2];
        }

        public static string GetCompName(string p_sMoniker)
        {
            return p_sMoniker.Substring(p_sMoniker.LastIndexOf('.') + 1);
        }
    }

    /// <summary>
    /// Creates components by moniker and holds the platform data store and its message table.
    /// </summary>
    public static class ServerApplication
    {
        public static DataSet Data { get; private set; }

        public static LocalStrings Strings { get; private set; }

        /// <summary>
        /// The host hands in the platform data store: one table a component, named after it.
        /// </summary>
        public static void Load(DataSet p_dsData)
        {
            Data = p_dsData;
            Strings = new LocalStrings();
        }

        /// <summary>
        /// Creates the component whose full type name is the moniker, or returns null.
        /// </summary>
        public static object NewComponent(string p_sMoniker, IAccessUser p_objUser)
        {
            Type type = typeof(ServerApplication).Assembly.GetType(p_sMoniker);
            return type == null ? null : Activator.CreateInstance(type);
        }

        internal static IEnumerable<DataRow> Rows(string p_sTable)
        {
            return Data != null && Data.Tables.Contains(p_sTable) ? Data.Tables[p_sTable].Rows.Cast<DataRow>() : Enumerable.Empty<DataRow>();
        }

        internal static string Field(DataRow p_Row, string p_sColumn)
        {
            return Convert.ToString(p_Row[p_sColumn]);
        }
    }

    /// <summary>
    /// The platform's message table: table LocalString, columns Id and Text.
    /// </summary>
    public class LocalStrings
    {
        /// <summary>
        /// Replaces the text with the message of the given id; an id the table lacks leaves it as it is.
        /// </summary>
        public Result LoadLocalString(ref string p_sText, object p_objOwner, string p_sId)
        {
            DataRow row = ServerApplication.Rows("LocalString").FirstOrDefault(r => ServerApplication.Field(r, "Id") == p_sId);

            if (row != null)
            {
                p_sText = ServerApplication.Field(row, "Text");
            }

            return Result.Success;
        }
    }
}
