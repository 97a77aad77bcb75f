// Stand-in for a SQL Server data reader over a SQLite reader: integers of columns not declared
// bigint come back as Int32, as SQL Server gives them for int columns, COUNT() and the like.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Mono.Data.Sqlite;

namespace SqlServer.StandIn
{
    public sealed class SqlServerDataReader : DbDataReader
    {
        readonly SqliteDataReader inner;
        readonly SqlServerConnection closeOnClose;

        internal SqlServerDataReader(SqliteDataReader inner, SqlServerConnection closeOnClose)
        {
            this.inner = inner;
            this.closeOnClose = closeOnClose;
        }

        public override int Depth => 0;
        public override int FieldCount => inner.FieldCount;
        public override bool HasRows => inner.HasRows;
        public override bool IsClosed => inner.IsClosed;
        public override int RecordsAffected => inner.RecordsAffected;
        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));

        public override bool Read() => inner.Read();
        public override bool NextResult() => inner.NextResult();

        public override void Close()
        {
            inner.Close();
            closeOnClose?.Close();
        }

        public override string GetName(int ordinal) => inner.GetName(ordinal);
        public override int GetOrdinal(string name) => inner.GetOrdinal(name);
        public override string GetDataTypeName(int ordinal) => inner.GetDataTypeName(ordinal);

        public override Type GetFieldType(int ordinal)
        {
            var t = inner.GetFieldType(ordinal);
            return t == typeof(long) && inner.GetDataTypeName(ordinal).IndexOf("bigint", StringComparison.OrdinalIgnoreCase) < 0 ? typeof(int) : t;
        }

        public override object GetValue(int ordinal)
        {
            object v = inner.GetValue(ordinal);
            return v is long l && l >= int.MinValue && l <= int.MaxValue && GetFieldType(ordinal) == typeof(int) ? (object)(int)l : v;
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        public override DataTable GetSchemaTable()
        {
            var t = inner.GetSchemaTable();
            foreach (DataRow row in t.Rows)
                row["DataType"] = GetFieldType((int)row["ColumnOrdinal"]);
            return t;
        }

        public override bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);
        public override bool GetBoolean(int ordinal) => Convert.ToBoolean(GetValue(ordinal), CultureInfo.InvariantCulture);
        public override byte GetByte(int ordinal) => Convert.ToByte(GetValue(ordinal), CultureInfo.InvariantCulture);
        public override char GetChar(int ordinal) => Convert.ToChar(GetValue(ordinal), CultureInfo.InvariantCulture);
        public override DateTime GetDateTime(int ordinal) => Convert.ToDateTime(GetValue(ordinal), CultureInfo.InvariantCulture);
        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal), CultureInfo.InvariantCulture);
        public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal), CultureInfo.InvariantCulture);
        public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal), CultureInfo.InvariantCulture);
        public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal), CultureInfo.InvariantCulture);
        public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal), CultureInfo.InvariantCulture);
        public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal), CultureInfo.InvariantCulture);
        public override string GetString(int ordinal) => Convert.ToString(GetValue(ordinal), CultureInfo.InvariantCulture);
        public override Guid GetGuid(int ordinal) => GetValue(ordinal) is Guid g ? g : new Guid(GetString(ordinal));
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override IEnumerator GetEnumerator() => new DbEnumerator(this, closeOnClose != null);
    }
}
