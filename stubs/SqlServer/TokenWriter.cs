// Stand-in for SQL Server: writes the TDS tokens of a reply (ENVCHANGE, ERROR, DONE, COLMETADATA,
// ROW) with the types that PostgreSQL's columns map to.
using System;
using System.IO;
using System.Text;
using Npgsql;

namespace SqlServerStandIn
{
    class TokenWriter
    {
        /// <summary>
        /// Every COLMETADATA entry below writes flags 0x09 whatever the column is, so each column
        /// is announced as nullable even where PostgreSQL has NOT NULL, unlike SQL Server, which
        /// reports each column's own nullability.
        /// </summary>
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly DateTime SqlEpoch = new DateTime( 1900, 1, 1 );
        readonly MemoryStream data = new MemoryStream();
        byte[] types;

        public int Length { get { return (int)data.Length; } }
        public byte[] ToArray() { return data.ToArray(); }

        public void Byte( int value ) { data.WriteByte( (byte)value ); }
        public void Bytes( byte[] value ) { data.Write( value, 0, value.Length ); }
        public void UShort( int value ) { Bytes( BitConverter.GetBytes( (ushort)value ) ); }
        public void Int( int value ) { Bytes( BitConverter.GetBytes( value ) ); }

        public void BVarChar( string value )
        {
            Byte( value.Length );
            Bytes( Encoding.Unicode.GetBytes( value ) );
        }

        public void UsVarChar( string value )
        {
            UShort( value.Length );
            Bytes( Encoding.Unicode.GetBytes( value ) );
        }

        /// <summary>An ENVCHANGE; text values are counted in characters, binary ones in bytes.</summary>
        public void EnvChange( int type, byte[] newValue, bool text, byte[] oldValue = null )
        {
            oldValue = oldValue ?? new byte[0];
            int divisor = text ? 2 : 1;
            Byte( 0xE3 );
            UShort( 3 + newValue.Length + oldValue.Length );
            Byte( type );
            Byte( newValue.Length / divisor );
            Bytes( newValue );
            Byte( oldValue.Length / divisor );
            Bytes( oldValue );
        }

        public void Error( int number, string message, int severity = 16 )
        {
            var body = new TokenWriter();
            body.Int( number );
            body.Byte( 1 );
            body.Byte( severity );
            body.UsVarChar( message );
            body.BVarChar( "stand-in" );
            body.BVarChar( "" );
            body.Int( 1 );
            Byte( 0xAA );
            UShort( body.Length );
            Bytes( body.ToArray() );
        }

        /// <summary>A DONE, DONEPROC or DONEINPROC; the client counts affected rows only for a command other than SELECT (0xC1).</summary>
        public void Done( int token, int status, long rows, int command = 0xC1 )
        {
            Byte( token );
            UShort( status );
            UShort( command );
            Bytes( BitConverter.GetBytes( rows ) );
        }

        public void Columns( NpgsqlDataReader reader )
        {
            Byte( 0x81 );
            UShort( reader.FieldCount );
            types = new byte[reader.FieldCount];
            for ( int i = 0; i < reader.FieldCount; i++ )
            {
                Type type = reader.GetFieldType( i );
                Int( 0 );
                UShort( 0x09 );
                if ( type == typeof( short ) || type == typeof( int ) || type == typeof( long ) )
                {
                    types[i] = 0x26;
                    Byte( 0x26 );
                    Byte( type == typeof( short ) ? 2 : type == typeof( int ) ? 4 : 8 );
                }
                else if ( type == typeof( double ) || type == typeof( float ) || type == typeof( decimal ) )
                {
                    types[i] = 0x6D;
                    Byte( 0x6D );
                    Byte( 8 );
                }
                else if ( type == typeof( bool ) )
                {
                    types[i] = 0x68;
                    Byte( 0x68 );
                    Byte( 1 );
                }
                else if ( type == typeof( DateTime ) || type == typeof( DateOnly ) )
                {
                    types[i] = 0x6F;
                    Byte( 0x6F );
                    Byte( 8 );
                }
                else if ( type == typeof( Guid ) )
                {
                    types[i] = 0x24;
                    Byte( 0x24 );
                    Byte( 16 );
                }
                else if ( type == typeof( byte[] ) )
                {
                    types[i] = 0xA5;
                    Byte( 0xA5 );
                    UShort( 0xFFFF );
                }
                else
                {
                    types[i] = 0xE7;
                    Byte( 0xE7 );
                    UShort( 0xFFFF );
                    Bytes( Collation );
                }
                BVarChar( reader.GetName( i ) );
            }
        }

        public void Row( NpgsqlDataReader reader )
        {
            Byte( 0xD1 );
            for ( int i = 0; i < types.Length; i++ )
            {
                object value = reader.IsDBNull( i ) ? null : reader.GetValue( i );
                switch ( types[i] )
                {
                    case 0x26:
                        if ( value == null ) { Byte( 0 ); break; }
                        byte[] integer = value is short ? BitConverter.GetBytes( (short)value ) : value is int ? BitConverter.GetBytes( (int)value ) : BitConverter.GetBytes( (long)value );
                        Byte( integer.Length );
                        Bytes( integer );
                        break;
                    case 0x6D:
                        if ( value == null ) { Byte( 0 ); break; }
                        Byte( 8 );
                        Bytes( BitConverter.GetBytes( Convert.ToDouble( value ) ) );
                        break;
                    case 0x68:
                        if ( value == null ) { Byte( 0 ); break; }
                        Byte( 1 );
                        Byte( (bool)value ? 1 : 0 );
                        break;
                    case 0x6F:
                        if ( value == null ) { Byte( 0 ); break; }
                        TimeSpan since = reader.GetDateTime( i ) - SqlEpoch;
                        Byte( 8 );
                        Int( since.Days );
                        Int( (int)Math.Round( ( since - TimeSpan.FromDays( since.Days ) ).TotalMilliseconds * 0.3 ) );
                        break;
                    case 0x24:
                        if ( value == null ) { Byte( 0 ); break; }
                        Byte( 16 );
                        Bytes( ( (Guid)value ).ToByteArray() );
                        break;
                    default:
                        Plp( value == null ? null : value as byte[] ?? Encoding.Unicode.GetBytes( Convert.ToString( value, System.Globalization.CultureInfo.InvariantCulture ) ) );
                        break;
                }
            }
        }

        void Plp( byte[] value )
        {
            if ( value == null )
            {
                Bytes( BitConverter.GetBytes( ulong.MaxValue ) );
                return;
            }
            Bytes( BitConverter.GetBytes( (ulong)value.Length ) );
            if ( value.Length > 0 )
            {
                Int( value.Length );
                Bytes( value );
            }
            Int( 0 );
        }
    }
}
