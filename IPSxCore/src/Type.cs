/*
 * Describes a type as an optional display name paired with a BaseType, with XML read and write and
 * a PropertyChanged event for name changes. Equality and hashing use only Name, which shows the
 * BaseType's text when no name is set, so an unnamed String type equals one explicitly named
 * "String". The static helpers classify any boxed value as zero or positive. They test double,
 * decimal and int directly, then fall back to IConvertible or to parsing the value's text.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml;

namespace IPSxCore
{
    // Simple type indication
    public class Type : ICloneable, INotifyPropertyChanged
    {
        public Type( Type other )
        {
            Copy( other );
        }
        public Type(XmlReader xml)
        {
            Read(xml);
        }
        /// <summary>
        /// The name defaults to null, so Name reports "String" until it is renamed.
        /// </summary>
        public Type(string name = null) : this(name, BaseType.String) { }
        public Type(BaseType type) : this(null, type) { }
        public Type( string name, BaseType type )
        {
            Name = name;
            this.type = type;
        }

        public void Copy( Type other )
        {
            BaseType = other.type;
            // Copying goes through the Name setter, so it checks the characters again and raises
            // PropertyChanged. A null name is written straight to the field, so the copy falls
            // back to its BaseType text.
            if ( other.name != null ) Name = string.Copy( other.name );
            else name = null;
        }

        public object Clone( )
        {
            return new Type( this );
        }

        public static bool IsNegative( object value )
        {
            // IsPositive(null) is true, so IsNegative(null) is false. Any value IsPositive cannot
            // classify counts as negative.
            return !IsPositive( value );
        }
        public static bool IsZero( object value )
        {
            if ( value == null )
                return true;

            bool result = false;
            if ( value is double )
                result = (double)value == 0;

            else if ( value is decimal )
                result = (decimal)value == 0.0m;

            else if ( value is int )
                result = (int)value == 0;

            else
            {
                int integerValue;
                double doubleValue;

                System.IConvertible conv = value as System.IConvertible;
                if ( conv != null && !( value is string ) )
                    result = (conv.ToDouble( System.Threading.Thread.CurrentThread.CurrentCulture ) == 0.0);

                else if ( int.TryParse( value.ToString( ), out integerValue ) )
                    result = (integerValue == 0);

                else if ( double.TryParse( value.ToString( ), out doubleValue ) )
                    result = (doubleValue == 0.0);
            }
            return result;
        }

        public static bool IsPositive( object value, IFormatProvider provider = null )
        {
            if ( value == null )
                return true;

            bool result = false;
            if ( value is double )
                result = (double)value >= 0.0;

            else if ( value is decimal )
                result = (decimal)value >= 0.0m;

            else if ( value is int )
                result = (int)value >= 0;

            else if ( value is DateTime )
                result = true;

            else
            {
                // The provider reaches only the two TryParse fallbacks below.
                if ( provider == null )
                    provider = System.Threading.Thread.CurrentThread.CurrentCulture;

                int integerValue;
                double doubleValue;

                System.IConvertible conv = value as System.IConvertible;
                // Strings are IConvertible, so they take this branch. "-3" becomes -3.0 and gives
                // false, and a conversion that throws leaves the result false. The parse branches
                // handle only other values, reading their text as hex for int ("FF" is 255) or in
                // currency style for double.
                if ( conv != null )
                {
                    try
                    {
                        result = (conv.ToDouble( System.Threading.Thread.CurrentThread.CurrentCulture ) >= 0.0);
                    }
                    catch ( Exception )
                    {
                        // swallow -- cannot convert -- result is false
                    }
                }
                else if ( int.TryParse( value.ToString( ), System.Globalization.NumberStyles.AllowHexSpecifier, provider,
                    out integerValue ) )
                    result = (integerValue >= 0);
                else if ( double.TryParse( value.ToString( ), System.Globalization.NumberStyles.Currency, provider,
                    out doubleValue ) )
                    result = (doubleValue >= 0.0);
            }
            return result;
        }

        public static char[ ] InvalidCharacters { get { return invalidCharacters; } }
        /// <summary>
        /// These characters are rejected in names by the Name setter.
        /// </summary>
        static char[ ] invalidCharacters = new char[ ] { '<', '>', '&', '"' };

        /// <summary>
        /// Checks the field, not Name, so this is false when only the BaseType fallback is showing.
        /// </summary>
        public bool HasName { get { return !string.IsNullOrEmpty( name ); } }
        public string Name
        {
            get
            {
                return name ?? type.ToString();
            }
            set
            {
                // Assigning the current name returns early without raising an event. Null, empty
                // and whitespace values skip the character check.
                if ( name != null && name.Equals( value ) ) return;
                if ( !string.IsNullOrWhiteSpace( value ) )
                {
                    if ( value.IndexOfAny( InvalidCharacters ) >= 0 )
                        throw new ArgumentException( WPFLocalizeExtension.Engine.LocalizeDictionary.GetString( "IdInvalidCharError" ) );
                }
                name = value;
                OnPropertyChanged( "Name" );
            }
        }
        string name;

        public BaseType BaseType
        {
            get { return type; }
            // Changing the BaseType raises no PropertyChanged, even when Name is showing the
            // BaseType text.
            set
            {
                type = value;
            }
        }
        BaseType type;

        public override bool Equals( object obj )
        {
            if ( obj == null ) return false;

            Type other = obj as Type;
            if ( other == null ) return false;
            return string.Equals( Name, other.Name );
        }

        public override int GetHashCode( )
        {
            return Name.GetHashCode( );
        }

        /// <summary>
        /// A missing or empty name attribute leaves the current Name as it was.
        /// </summary>
        public void Read( XmlReader xml )
        {
            string cur = xml.GetAttribute( "name" );
            if ( !string.IsNullOrEmpty( cur ) )
                Name = cur;

            cur = xml.GetAttribute( "baseType" );
            int curNumber;
            // The baseType attribute may be a number or an enum name. "5" maps to (BaseType)5,
            // numbers of 18 or more leave type unchanged, and unknown text falls back to String
            // and is logged.
            if ( !int.TryParse( cur, out curNumber ) )
            {
                if ( !Enum.TryParse<BaseType>( cur, out type ) )
                {
                    type = BaseType.String;
                    Log.TraceError( "invalid type " + cur );
                }
            }
            else
            {
                // backwards compatibility
                if ( curNumber < 18 ) type = (BaseType)curNumber;
            }
        }

        public void Write( XmlWriter xml )
        {
            xml.WriteStartElement( "Type" );
            // Writes Name with its fallback, so an unnamed type writes its BaseType text. When
            // read back, that text becomes an explicit name and HasName turns true.
            xml.WriteAttributeString( "name", Name );
            xml.WriteAttributeString( "baseType", BaseType.ToString() );
            xml.WriteEndElement( );
        }

        public override string ToString( )
        {
            return Name;
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        internal void OnPropertyChanged( string propertyName )
        {
            // Copying the handler to a local keeps an unsubscribe between the null check and the
            // call from leaving it null.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if ( handler != null )
            {
                handler( this, new System.ComponentModel.PropertyChangedEventArgs( propertyName ) );
            }
        }

        #endregion
    } // end of class Type
}
