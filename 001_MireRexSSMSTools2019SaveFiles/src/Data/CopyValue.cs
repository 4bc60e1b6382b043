/*
 * Describes one cell of a copied row: a one-letter type code and the position of its value in the
 * matching typed store used by CopyLineValues, serialized under the short keys "t" and "p".
 */
using Newtonsoft.Json;
using System;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
	[JsonObject("CopyValue")]
	public class CopyValue : IDisposable
	{
		#region Private properties

		private bool _isDisposed = false;
		/// <summary>
		/// 'y' is the code that CopyLineValues maps to its binary store. Cells added only as
		/// padding keep this default.
		/// </summary>
		private char _valueType = 'y';
		/// <summary>
		/// -1 marks a null or DBNull value. GetValue returns DBNull for it without reading any
		/// store.
		/// </summary>
		private int _valuePosition = -1;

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

		[JsonProperty("t")]
		public char ValueType
		{
			get
			{
				return _valueType;
			}
			set
			{
				_valueType = value;
			}
		}

		[JsonProperty("p")]
		public int ValuePosition
		{
			get
			{
				return _valuePosition;
			}
			set
			{
				_valuePosition = value;
			}
		}

		#endregion

		#region Public constructor/destructor

		/// <summary>
		/// Constructor.
		/// </summary>
		public CopyValue()
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="ValueType">Value type to use.</param>
		public CopyValue(char ValueType)
		{
			this.ValueType = ValueType;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="ValueType">Value type to use.</param>
		/// <param name="ValuePositon">Value position to use.</param>
		public CopyValue(char ValueType, int ValuePositon)
		:this(ValueType)
		{
			ValuePosition = ValuePositon;
		}

		#endregion

		#region Public methods

		public void Dispose()
		{
			if (!IsDisposed)
			{

				GC.ReRegisterForFinalize(_valueType);
				GC.ReRegisterForFinalize(_valuePosition);
				GC.ReRegisterForFinalize(this);
				IsDisposed = true;
			}
		}
		#endregion
	}
}
