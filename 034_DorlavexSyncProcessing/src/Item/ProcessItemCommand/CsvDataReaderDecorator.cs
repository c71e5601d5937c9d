/*
 * Base for read-only CSV reader wrappers that expose only forward, by-ordinal reading through
 * IDataReader. Read, FieldCount, IsClosed and Dispose pass straight to the wrapped reader. The
 * other members throw NotSupportedException, except GetValue and IsDBNull, which subclasses supply
 * and which read raw cells through GetDecorateeValue. A consumer must therefore call Read to move
 * to a row and then GetValue per ordinal; typed getters, indexers, schema queries and Close will
 * throw. Disposing this wrapper disposes the wrapped reader.
 */
using System;
using System.Data;

namespace Dorlavex.Sync.Processing.Item.ProcessItemCommand
{
    public abstract class CsvDataReaderDecorator : IDataReader
    {
        /// <summary>
        /// Shared with subclasses so their unsupported members throw with the same text.
        /// </summary>
        protected const string NOT_SUPPORTED_MESSAGE = "Only a subset of IDataReader functionality is supported.";
        
        /// <summary>
        /// Subclasses turn the raw cell from GetDecorateeValue into the value they hand out; this
        /// is the only way values leave the reader.
        /// </summary>
        public abstract object GetValue(int i);
        public abstract bool IsDBNull(int i);

        protected CsvDataReaderDecorator(IDataReader csvDataReader)
        {
            Decoratee = csvDataReader;
        }

        /// <summary>
        /// Held only here; subclasses reach it through GetDecorateeValue, and Dispose releases it.
        /// </summary>
        private IDataReader Decoratee { get; }

        #region Properties

        public int Depth
        {
            get { throw new NotSupportedException(NOT_SUPPORTED_MESSAGE); }
        }

        public int FieldCount
        {
            // Forwarded so the column count seen by consumers equals the wrapped reader's.
            get { return Decoratee.FieldCount; }
        }

        public bool IsClosed
        {
            get { return Decoratee.IsClosed; }
        }

        public int RecordsAffected
        {
            get { throw new NotSupportedException(NOT_SUPPORTED_MESSAGE); }
        }

        /// <summary>
        /// Both indexers throw, so values must be read with GetValue rather than reader[i] or
        /// reader[name].
        /// </summary>
        public object this[int i]
        {
            get { throw new NotSupportedException(NOT_SUPPORTED_MESSAGE); }
        }

        public object this[string name]
        {
            get { throw new NotSupportedException(NOT_SUPPORTED_MESSAGE); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Close throws even though the wrapped reader supports it; use Dispose to release it.
        /// </summary>
        public void Close()
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public void Dispose()
        {
            // Disposes the wrapped reader, so this wrapper owns it once constructed.
            Decoratee.Dispose();
        }

        public bool GetBoolean(int i)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public byte GetByte(int i)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public char GetChar(int i)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public IDataReader GetData(int i)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public string GetDataTypeName(int i)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public DateTime GetDateTime(int i)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public decimal GetDecimal(int i)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public double GetDouble(int i)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public Type GetFieldType(int i)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public float GetFloat(int i)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public Guid GetGuid(int i)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public short GetInt16(int i)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public int GetInt32(int i)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public long GetInt64(int i)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        /// <summary>
        /// Names and ordinals are not available, so columns can only be addressed by position.
        /// </summary>
        public string GetName(int i)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public int GetOrdinal(string name)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public DataTable GetSchemaTable()
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public string GetString(int i)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public int GetValues(object[] values)
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public bool NextResult()
        {
            throw new NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        /// <summary>
        /// Advances the wrapped reader; GetValue then reads from the row it is positioned on.
        /// </summary>
        public bool Read()
        {
            return Decoratee.Read();
        }

        #endregion

        /// <summary>
        /// Returns the wrapped reader's raw value at ordinal i for the current row.
        /// </summary>
        protected object GetDecorateeValue(int i)
        {
            return Decoratee.GetValue(i);
        }

        /// <summary>
        /// Nested enum reachable only from this class and its subclasses.
        /// </summary>
        protected enum ProcessingType
        {
            None, Boolean, DateTime, Guid, Number
        }
    }
}
