/*
 * Holds a raw string value with the SqlDbType it targets and turns it into a typed CLR value that
 * callers assign to a SqlParameter's SqlValue. Numbers and dates are parsed with the invariant
 * culture, so results do not depend on the server's regional settings. A failed conversion is
 * traced and the original exception is rethrown to the caller.
 */
namespace ImageGear.Web.DataProviders.Internals
{
    using System;
    using System.Data;
    using System.Globalization;
    using System.Web;

    /// <summary>
    /// Converts a string parameter value to the value of its SQL type.
    /// </summary>
    internal sealed class SqlImageParameter
    {
        private object convertedValue;

        private string value;

        private SqlDbType sqlType;

        public SqlImageParameter(SqlDbType sqlType, string value)
        {
            this.sqlType = sqlType;
            this.value = value;
        }

        /// <summary>
        /// Parses the raw value on each access and caches nothing, so a bad value throws every time
        /// it is read.
        /// </summary>
        public Int64 Long
        {
            get { return Convert.ToInt64(this.value, CultureInfo.InvariantCulture); }
        }

        public Guid Guid
        {
            get { return new Guid(this.value); }
        }

        /// <summary>
        /// Converts the value based on the db sqltype.
        /// </summary>
        /// <returns></returns>
        public object ToSqlValue()
        {
            try
            {
                switch (this.sqlType)
                {
                    case SqlDbType.Bit:
                        // Convert.ToBoolean of a string accepts only "True" or "False", ignoring
                        // case and surrounding spaces; "1" or "0" throws FormatException and goes
                        // to the catch.
                        return Convert.ToBoolean(this.value, CultureInfo.InvariantCulture);

                    case SqlDbType.BigInt:
                        return Convert.ToInt64(this.value, CultureInfo.InvariantCulture);

                    case System.Data.SqlDbType.Char:
                        return this.value;

                    case System.Data.SqlDbType.DateTime:
                        return Convert.ToDateTime(this.value, CultureInfo.InvariantCulture);

                    case System.Data.SqlDbType.Int:
                        return Convert.ToInt32(this.value, CultureInfo.InvariantCulture);
                    case System.Data.SqlDbType.NText:
                        return Convert.ToString(this.value, CultureInfo.InvariantCulture);

                    case System.Data.SqlDbType.NVarChar:
                        return Convert.ToString(this.value, CultureInfo.InvariantCulture);

                    case System.Data.SqlDbType.SmallInt:
                        return Convert.ToInt16(this.value, CultureInfo.InvariantCulture);

                    case System.Data.SqlDbType.TinyInt:
                        // TinyInt maps to Byte, so "255" gives 255 while "256" or "-1" throws
                        // OverflowException.
                        return Convert.ToByte(this.value, CultureInfo.InvariantCulture);

                    case System.Data.SqlDbType.Text:
                        return Convert.ToString(this.value, CultureInfo.InvariantCulture);
                    case SqlDbType.UniqueIdentifier:
                        // Guid parsing accepts the standard textual forms and throws
                        // FormatException otherwise.
                        return new Guid(this.value);
                    case System.Data.SqlDbType.Variant:
                        return this.value;
                    case System.Data.SqlDbType.Date:
                        return Convert.ToDateTime(this.value, CultureInfo.InvariantCulture);
                    default:
                        // Any type not listed, such as VarBinary or Decimal, is passed through as
                        // the raw string and also kept in convertedValue.
                        this.convertedValue = this.value;
                        return this.convertedValue;
                }
            }
            catch (Exception e)
            {
                string m = e.Message;
                int level = 0;
                string message = string.Format(CultureInfo.InvariantCulture, "Invalid Image DataProvider Parameter Conversion.  SqlParameter {0} does not used the correct SqlType.", "");
                // Logged at level 0 before the rethrow, which keeps the original exception type
                // and stack trace for the caller to handle.
                DataProviderTrace.Default.Write(level, message, new object[0]);
                throw;
            }
        }
    }
}
