/*
 * Records one row of copied cell values as a list of per-column entries, each holding a one-letter
 * type code and the position that the matching typed value store returned. The values themselves
 * live in five static stores that every instance shares. AddValue writes a value into the right
 * store and records its position, and GetValue reads it back using the same code and position. The
 * stores must be set, through the reference-taking constructor or SetValueListReferences, before
 * either method runs. An instance built by JSON deserialization gets only the parameterless
 * constructor, so it relies on stores that were set earlier.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
	[JsonObject("CopyLineValues")]
	public class CopyLineValues : IDisposable
	{
		#region Private properties

		private bool _isDisposed = false;
		/// <summary>
		/// Index i holds the column at ordinal position i + 1, because the methods below subtract 1
		/// from every ordinal.
		/// </summary>
		private List<CopyValue> _columns = null;
		/// <summary>
		/// These five fields are static, so assigning them through one instance changes them for
		/// every row. Only positions, not these stores, are written to this class's JSON.
		/// </summary>
		private static CopyBinaryValues _binaryValues = null;
		private static CopyBooleanValues _booleanValues = null;
		private static CopyDateTimeValues _dateTimeValues = null;
		private static CopyNumericValues _numericValues = null;
		private static CopyStringValues _stringValues = null;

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

		[JsonProperty("c")]
		public List<CopyValue> Columns
		{
			get
			{
				return _columns;
			}
			set
			{
				_columns = value;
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
		public CopyLineValues()
		{
			_columns = new List<CopyValue>();
		}
		/// <summary>
		/// Copies the five current references into the static fields. Passing them by ref creates
		/// no lasting link, so reassigning a caller's variable afterwards does not reach these
		/// fields.
		/// </summary>
		public CopyLineValues(
			ref CopyBinaryValues BinaryValues
			, ref CopyBooleanValues BooleanValues
			, ref CopyDateTimeValues DateTimeValues
			, ref CopyNumericValues NumericValues
			, ref CopyStringValues StringValues
		)
			:this()
		{
			_binaryValues = BinaryValues;
			_booleanValues = BooleanValues;
			_dateTimeValues = DateTimeValues;
			_numericValues = NumericValues;
			_stringValues = StringValues;
		}

		#endregion

		#region Public methods
		public void AddValue(long OrdinalPosion, char ValueType, object Value)
		{
			try
			{
				// Ordinals are 1-based. With 0 columns and OrdinalPosion 3, three default entries
				// are added and index 2 is written; the gaps keep type 'y' and position -1, which
				// GetValue reports as DBNull. An ordinal of 0 or less reaches index -1 and throws.
				if (Columns.Count < OrdinalPosion)
				{
					while (Columns.Count < OrdinalPosion)
					{
						Columns.Add(new CopyValue());
					}
				}
				Columns[Convert.ToInt32(OrdinalPosion - 1)].ValueType = ValueType;
				// DBNull and null are both recorded as position -1 without touching any store.
				if ( Value == System.DBNull.Value )
				{
					Columns[Convert.ToInt32(OrdinalPosion - 1)].ValuePosition = -1;
				}
				else if ( Value == null )
				{
					Columns[Convert.ToInt32(OrdinalPosion - 1)].ValuePosition = -1;
				}
				else
				{
					// A type code other than n, s, d, y or b sets ValueType but leaves the
					// position as it was: -1 for a new column, or the old position for a reused
					// one.
					switch (ValueType)
					{
						case 'n':
							Columns[Convert.ToInt32(OrdinalPosion - 1)].ValuePosition = _numericValues.Add(Convert.ToDecimal(Value));
							break;
						case 's':
							Columns[Convert.ToInt32(OrdinalPosion - 1)].ValuePosition = _stringValues.Add(Value.ToString());
							break;
						case 'd':
							Columns[Convert.ToInt32(OrdinalPosion - 1)].ValuePosition = _dateTimeValues.Add(Convert.ToDateTime(Value));
							break;
						case 'y':
							Columns[Convert.ToInt32(OrdinalPosion - 1)].ValuePosition = _binaryValues.Add((byte[])Value);
							break;
						case 'b':
							Columns[Convert.ToInt32(OrdinalPosion - 1)].ValuePosition = _booleanValues.Add(Convert.ToBoolean(Value));
							break;
					}
				}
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

				if (_columns != null)
				{
					foreach (CopyValue column in _columns)
					{
						if (column != null)
							column.Dispose();
					}
				}

				GC.ReRegisterForFinalize(this);
				IsDisposed = true;
			}
		}
		public object[] GetValue(long OrdinalPosion)
		{
			object[] returnValue = null;
			try
			{
				// Element 0 gets the value or DBNull, and element 1 gets the type code as a boxed
				// char. For a code outside the switch whose position is not -1, element 0 stays
				// null.
				returnValue = new object[2];
				// Reads the entry at OrdinalPosion - 1, so an ordinal beyond Columns.Count throws
				// instead of padding as AddValue does.
				if (Columns[Convert.ToInt32(OrdinalPosion - 1)].ValuePosition == -1 )
				{
					returnValue[0] = System.DBNull.Value;
				}
				else
				{
					switch (Columns[Convert.ToInt32(OrdinalPosion - 1)].ValueType)
					{
						case 'n':
							returnValue[0] = _numericValues.Get(Columns[Convert.ToInt32(OrdinalPosion - 1)].ValuePosition);
							break;
						case 's':
							returnValue[0] = _stringValues.Get(Columns[Convert.ToInt32(OrdinalPosion - 1)].ValuePosition);
							break;
						case 'd':
							returnValue[0] = _dateTimeValues.Get(Columns[Convert.ToInt32(OrdinalPosion - 1)].ValuePosition);
							break;
						case 'y':
							returnValue[0] = _binaryValues.Get(Columns[Convert.ToInt32(OrdinalPosion - 1)].ValuePosition);
							break;
						case 'b':
							returnValue[0] = _booleanValues.Get(Columns[Convert.ToInt32(OrdinalPosion - 1)].ValuePosition);
							break;
					}
				}
				returnValue[1] = Columns[Convert.ToInt32(OrdinalPosion - 1)].ValueType;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return returnValue;
		}
		/// <summary>
		/// Repoints the shared stores for every instance, including deserialized ones.
		/// CopyTableValues.SetValueListReferences also calls this method.
		/// </summary>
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
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		#endregion
	}
}
