/*
 * Declares two attributes for mapping objects to query results. DbFieldAttribute carries a column
 * Name, a SqlDbType, nullability, a default value, a PropertyName and an OrdinalPosition.
 * DbController's GetFieldsPositions matches Name against the result columns and stores the found
 * ordinal, or -1, on these instances. IgnoreDbField carries no data beyond its disposed flag.
 */
using System;
using System.Data;
namespace MireRex.SSMSTools2019.DataAccess {
    /// <summary>
    /// AllowMultiple lets one member carry several DbFieldAttribute instances, and Inherited =
    /// false keeps them off derived classes and overriding members.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public class DbFieldAttribute : Attribute, IDisposable {
        private bool _isDisposed = false;
        private string _propertyName = null;
        /// <summary>
        /// Every shorter constructor chains to the four-argument one, which fills the missing
        /// values: DataType becomes Variant, IsNullable false and DefaultValue null.
        /// </summary>
        public DbFieldAttribute(string Name) : this(Name, SqlDbType.Variant, false, null) { }
        public DbFieldAttribute(string Name, SqlDbType DataType) : this(Name, DataType, false, null) { }
        public DbFieldAttribute(string Name, SqlDbType DataType, bool IsNullabe) : this(Name, DataType, IsNullabe, null) { }
        public DbFieldAttribute(string Name, SqlDbType DataType, bool IsNullabe, object DefaultValue) {
            _name = Name;
            _dataType = DataType;
            _isNullable = IsNullabe;
            _defaultValue = DefaultValue;
        }
        private string _name = null;
        public string Name { get { return _name; } set { _name = value; } }
        private SqlDbType _dataType = SqlDbType.Variant;
        public SqlDbType DataType { get { return _dataType; } set { _dataType = value; } }
        private bool _isNullable = false;
        public bool IsNullable { get { return _isNullable; } set { _isNullable = value; } }
        private object _defaultValue = null;
        public object DefaultValue { get { return _defaultValue; } set { _defaultValue = value; } }
        public string PropertyName { get { return _propertyName; } set { _propertyName = value; } }
        /// <summary>
        /// -1 stands for a column that is not present in the current result. GetFieldsPositions
        /// overwrites it once per query, before any row is filled.
        /// </summary>
        private int _ordinalPosition = -1;
        public int OrdinalPosition { get { return _ordinalPosition; } set { _ordinalPosition = value; } }
        public bool IsDisposed { get { return _isDisposed; } private set { _isDisposed = value; } }

        /// <summary>
        /// The IsDisposed flag makes a second call do nothing.
        /// </summary>
        public void Dispose() {
            if (!IsDisposed) {
                if (_name is object) GC.ReRegisterForFinalize(_name);
                GC.ReRegisterForFinalize(_dataType);
                GC.ReRegisterForFinalize(IsNullable);
                if (_defaultValue is object) GC.ReRegisterForFinalize(_defaultValue);
                if (_propertyName is object) GC.ReRegisterForFinalize(_propertyName);
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }
    }
    /// <summary>
    /// No AttributeUsage is given, so the framework default applies: any target, one instance per
    /// member, and inherited.
    /// </summary>
    public class IgnoreDbField : Attribute, IDisposable {
        public bool IsDisposed { get { return _isDisposed; } private set { _isDisposed = value; } }
        public void Dispose() {
            if (!IsDisposed) {
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }
        private bool _isDisposed = false;
    }
}
