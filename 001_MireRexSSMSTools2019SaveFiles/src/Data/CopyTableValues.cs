/*
 * Holds the rows copied from one table and persists them as a JSON file named after its schema and
 * table. A caller adds a row with AddNewRow, fills its columns with SetValue, which always writes
 * into the last row, and reads cells back with GetValue by zero-based row and one-based ordinal.
 * Like CopyLineValues, this class keeps five static value stores shared by all instances and
 * passes them to each new row. The stores are not written to the file, so after Load they must be
 * supplied through SetValueListReferences before values are read. Save and Load fall back to
 * Constants.TemporaryPath when no folder is given.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
	[JsonObject("CopyTableValues")]
	public class CopyTableValues : IDisposable
	{
		#region Private properties

		private bool _isDisposed = false;
		private List<CopyLineValues> _lines = null;
		private static CopyBinaryValues _binaryValues = null;
		private static CopyBooleanValues _booleanValues = null;
		private static CopyDateTimeValues _dateTimeValues = null;
		private static CopyNumericValues _numericValues = null;
		private static CopyStringValues _stringValues = null;
		private string _tableSchema = null;
		private string _tableName = null;

		#endregion

		#region Internal properties

		/// <summary>
		/// The schema fills the first slot and the table name the second, so "dbo" and "Orders"
		/// give "dbo.Orders.CopyValues.json". A null part formats as empty text.
		/// </summary>
		internal static readonly string _defaultFileName = "{0}.{1}.CopyValues.json";
		#endregion

		#region Public properties
		
		[JsonIgnore]
		public bool IsDisposed
		{
			get
			{
				return _isDisposed;
			}
			private set
			{
				_isDisposed = value;
			}
		}

		[JsonProperty("l")]
		public List<CopyLineValues> Lines
		{
			get
			{
				return _lines;
			}
			set
			{
				_lines = value;
			}
		}

		/// <summary>
		/// Not serialized; Load sets it from its arguments so that Save builds the same file
		/// name.
		/// </summary>
		[JsonIgnore]
		public string TableSchema
		{
			get
			{
				return _tableSchema;
			}
			set
			{
				_tableSchema = value;
			}
		}

		[JsonIgnore]
		public string TableName
		{
			get
			{
				return _tableName;
			}
			set
			{
				_tableName = value;
			}
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException when no row exists, so AddNewRow must precede the
		/// first SetValue.
		/// </summary>
		[JsonIgnore]
		private CopyLineValues LastLine
		{
			get
			{
				return _lines[_lines.Count - 1];
			}
			set
			{
				_lines[_lines.Count-1] = value;
			}
		}

		internal static CopyBinaryValues BinaryValues {
			get {
				return _binaryValues;
			}
			set {
				_binaryValues = value;
			}
		}
		internal static CopyBooleanValues BooleanValues {
			get {
				return _booleanValues;
			}
			set {
				_booleanValues = value;
			}
		}
		internal static CopyDateTimeValues DateTimeValues {
			get {
				return _dateTimeValues;
			}
			set {
				_dateTimeValues = value;
			}
		}
		internal static CopyNumericValues NumericValues {
			get {
				return _numericValues;
			}
			set {
				_numericValues = value;
			}
		}
		internal static CopyStringValues StringValues {
			get {
				return _stringValues;
			}
			set {
				_stringValues = value;
			}
		}

		#endregion

		#region Public constructor/destructor

		/// <summary>
		/// Constructor.
		/// </summary>
		public CopyTableValues()
		{
			_lines = new List<CopyLineValues>();
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="TableSchema">The table schema.</param>
		/// <param name="TableName">The table name.</param>
		public CopyTableValues(string TableSchema, string TableName)
			:this()
		{
			_tableSchema = TableSchema;
			_tableName = TableName;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="TableSchema">The table schema.</param>
		/// <param name="TableName">The table name.</param>
		public CopyTableValues(
			string TableSchema
			, string TableName
			, ref CopyBinaryValues BinaryValues
			, ref CopyBooleanValues BooleanValues
			, ref CopyDateTimeValues DateTimeValues
			, ref CopyNumericValues NumericValues
			, ref CopyStringValues StringValues
		)
			:this(TableSchema, TableName)
		{
			// Overwrites the shared static stores for every table instance, not only this one.
			_binaryValues = BinaryValues;
			_booleanValues = BooleanValues;
			_dateTimeValues = DateTimeValues;
			_numericValues = NumericValues;
			_stringValues = StringValues;
		}

		#endregion

		#region Public methods
		public void AddNewRow()
		{
			try
			{
				// Passes the table's static stores into the row constructor, which also sets
				// CopyLineValues's static fields, so from here on rows and tables point at the
				// same stores.
				_lines.Add(new CopyLineValues(ref _binaryValues, ref _booleanValues, ref _dateTimeValues, ref _numericValues, ref _stringValues));
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		public void Dispose()
		{
			if (!IsDisposed)
			{

				if (_lines != null)
				{
					foreach (CopyLineValues copyLineValue in _lines)
					{
						if (copyLineValue != null)
							copyLineValue.Dispose();
					}
				}

				GC.ReRegisterForFinalize(this);
				IsDisposed = true;
			}
		}
		public object[] GetValue(int Line, long OrdinalPosion)
		{
			object[] returnValue = null;
			try
			{
				// Line is zero-based while OrdinalPosion is one-based. An invalid Line throws
				// ArgumentOutOfRangeException from the list.
				returnValue = Lines[Line].GetValue(OrdinalPosion);
			}
			catch(Exception ex)
			{
				throw ex;
			}
			return returnValue;
		}
		public static CopyTableValues Load(string DestinationPath, string TableSchema, string TableName)
        {
			CopyTableValues returnValue = null;
			string fileContent = null;
			try
            {
				if (string.IsNullOrEmpty(DestinationPath))
				{
					DestinationPath = Constants.TemporaryPath;
				}
				// A missing folder or a missing file yields null rather than an exception.
				if (Directory.Exists(DestinationPath))
				{
					// fileContent first holds the full path and is then replaced by the file's
					// text.
					fileContent = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
					if (File.Exists(fileContent))
					{
						fileContent = File.ReadAllText(fileContent);
						returnValue = JsonConvert.DeserializeObject<CopyTableValues>(fileContent);
						if (returnValue != null)
						{
							// Schema and name are not stored in the JSON, so they are taken from
							// the arguments used to find the file, which lets Save rebuild the
							// same name.
							returnValue._tableSchema = TableSchema;
							returnValue._tableName = TableName;
						}
					}
				}
			}
			catch ( Exception ex )
            {
				throw ex;
            }
			finally
			{
				if ( !string.IsNullOrEmpty(fileContent))
					GC.ReRegisterForFinalize(fileContent);
			}
			return returnValue;
		}
		public void Save(string DestinationPath)
        {
			string saveFileName=null;
			try
            {
				if (string.IsNullOrEmpty(DestinationPath))
				{
					DestinationPath = Constants.TemporaryPath;
				}
				// Creates the folder if needed. File.WriteAllText then replaces any earlier file
				// with the same name.
				if (!Directory.Exists(DestinationPath))
				{
					Directory.CreateDirectory(DestinationPath);
				}
				saveFileName = Path.Combine(DestinationPath, string.Format( _defaultFileName, _tableSchema, _tableName));
				// Only Lines is serialized, under key "l". The other public properties are
				// JsonIgnore and the stores are static, so the file holds type codes and positions
				// rather than the values themselves.
				File.WriteAllText(saveFileName, JsonConvert.SerializeObject(this));
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (!string.IsNullOrEmpty(saveFileName))
					GC.ReRegisterForFinalize(saveFileName);
			}
		}
		public void SetValue(long OrdinalPosion, char ValueType, object Value)
		{
			try
			{
				// Always targets the newest row, so all columns of a row must be set before the
				// next AddNewRow.
				LastLine.AddValue(OrdinalPosion, ValueType, Value);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		public static void SetValueListReferences(
			ref CopyBinaryValues BinaryValues
			, ref CopyBooleanValues BooleanValues
			, ref CopyDateTimeValues DateTimeValues
			, ref CopyNumericValues NumericValues
			, ref CopyStringValues StringValues
		)
		{
			try
			{
				_binaryValues = BinaryValues;
				_booleanValues = BooleanValues;
				_dateTimeValues = DateTimeValues;
				_numericValues = NumericValues;
				_stringValues = StringValues;
				// Forwards the same stores so that CopyLineValues's static fields match this
				// class's.
				CopyLineValues.SetValueListReferences(
					ref BinaryValues
					, ref BooleanValues
					, ref DateTimeValues
					, ref NumericValues
					, ref StringValues
				);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		#endregion
	}
}
