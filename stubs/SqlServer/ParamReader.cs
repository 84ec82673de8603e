// Stand-in for SQL Server: reads the parameters of a TDS RPC request (name, status, TYPE_INFO and
// value) into .NET values; each is later sent to PostgreSQL as text of unknown type.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    class ParamReader
    {
        readonly byte[] data;
        int position;

        public ParamReader( byte[] data, int position )
        {
            this.data = data;
            this.position = position;
        }

        public bool AtEnd { get { return position >= data.Length || data[position] == 0x80 || data[position] == 0xFF; } }

        public int Byte() { return data[position++]; }

        public int UShort()
        {
            int value = BitConverter.ToUInt16( data, position );
            position += 2;
            return value;
        }

        int Int()
        {
            int value = BitConverter.ToInt32( data, position );
            position += 4;
            return value;
        }

        byte[] Take( int count )
        {
            var value = new byte[count];
            Array.Copy( data, position, value, 0, count );
            position += count;
            return value;
        }

        public string Ucs2( int characters ) { return Encoding.Unicode.GetString( Take( characters * 2 ) ); }

        public KeyValuePair<string, object> Parameter()
        {
            string name = Ucs2( Byte() );
            // The status byte is ignored, so a parameter marked as output is read like an input.
            // SQL Server would return the values of such parameters to the client.
            Byte();
            int type = Byte();
            return new KeyValuePair<string, object>( name, Value( type ) );
        }

        object Value( int type )
        {
            switch ( type )
            {
                case 0xE7: case 0xA7: case 0xEF: case 0xAF: case 0xA5: case 0xAD:
                {
                    int maxLength = UShort();
                    bool text = type != 0xA5 && type != 0xAD;
                    // The five collation bytes are skipped. Further down, single-byte text is
                    // always decoded as Latin1, whereas SQL Server uses the code page of the given
                    // collation.
                    if ( text ) { position += 5; }
                    byte[] bytes = maxLength == 0xFFFF ? Plp() : Short();
                    if ( bytes == null ) { return null; }
                    if ( !text ) { return bytes; }
                    return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString( bytes ) : Encoding.Latin1.GetString( bytes );
                }
                case 0x26: case 0x6D: case 0x68: case 0x6F: case 0x24: case 0x6E:
                {
                    Byte();
                    int length = Byte();
                    return length == 0 ? null : Fixed( type, Take( length ) );
                }
                case 0x6A: case 0x6C:
                {
                    Byte();
                    Byte();
                    int scale = Byte();
                    int length = Byte();
                    if ( length == 0 ) { return null; }
                    bool positive = Byte() == 1;
                    var magnitude = new BigInteger( Take( length - 1 ), isUnsigned: true );
                    decimal value = (decimal)magnitude / (decimal)Math.Pow( 10, scale );
                    return positive ? value : -value;
                }
                case 0x28:
                {
                    int length = Byte();
                    if ( length == 0 ) { return null; }
                    byte[] days = Take( 3 );
                    return new DateTime( 1, 1, 1 ).AddDays( days[0] | days[1] << 8 | days[2] << 16 );
                }
                case 0x2A:
                {
                    int scale = Byte();
                    int length = Byte();
                    if ( length == 0 ) { return null; }
                    byte[] bytes = Take( length );
                    var ticks = new byte[8];
                    Array.Copy( bytes, ticks, length - 3 );
                    int days = bytes[length - 3] | bytes[length - 2] << 8 | bytes[length - 1] << 16;
                    return new DateTime( 1, 1, 1 ).AddDays( days ).AddTicks( BitConverter.ToInt64( ticks, 0 ) * (long)Math.Pow( 10, 7 - scale ) );
                }
                case 0x38: return BitConverter.ToInt32( Take( 4 ), 0 );
                case 0x7F: return BitConverter.ToInt64( Take( 8 ), 0 );
                case 0x3E: return BitConverter.ToDouble( Take( 8 ), 0 );
                case 0x32: return Take( 1 )[0] != 0;
                default:
                    // Any type without a case here is rejected, although SQL Server accepts more
                    // parameter types than this reader handles.
                    throw new NotSupportedException( "Parameter type 0x" + type.ToString( "X2" ) );
            }
        }

        static object Fixed( int type, byte[] bytes )
        {
            switch ( type )
            {
                case 0x26:
                    return bytes.Length == 1 ? bytes[0] : bytes.Length == 2 ? BitConverter.ToInt16( bytes, 0 ) : bytes.Length == 4 ? BitConverter.ToInt32( bytes, 0 ) : (object)BitConverter.ToInt64( bytes, 0 );
                case 0x6D:
                    return bytes.Length == 4 ? BitConverter.ToSingle( bytes, 0 ) : BitConverter.ToDouble( bytes, 0 );
                case 0x68:
                    return bytes[0] != 0;
                case 0x24:
                    return new Guid( bytes );
                case 0x6E:
                    return bytes.Length == 4 ? BitConverter.ToInt32( bytes, 0 ) / 10000m : ( (long)BitConverter.ToInt32( bytes, 0 ) << 32 | BitConverter.ToUInt32( bytes, 4 ) ) / 10000m;
                default:
                    var epoch = new DateTime( 1900, 1, 1 );
                    if ( bytes.Length == 4 ) { return epoch.AddDays( BitConverter.ToUInt16( bytes, 0 ) ).AddMinutes( BitConverter.ToUInt16( bytes, 2 ) ); }
                    return epoch.AddDays( BitConverter.ToInt32( bytes, 0 ) ).AddMilliseconds( BitConverter.ToUInt32( bytes, 4 ) / 0.3 );
            }
        }

        byte[] Short()
        {
            int length = UShort();
            return length == 0xFFFF ? null : Take( length );
        }

        byte[] Plp()
        {
            ulong total = BitConverter.ToUInt64( data, position );
            position += 8;
            if ( total == ulong.MaxValue ) { return null; }
            var value = new MemoryStream();
            for ( int chunk = Int(); chunk != 0; chunk = Int() ) { value.Write( Take( chunk ), 0, chunk ); }
            return value.ToArray();
        }

        /// <summary>The text PostgreSQL is given for a value.</summary>
        public static string Text( object value )
        {
            if ( value is DateTime ) { return ( (DateTime)value ).ToString( "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture ); }
            if ( value is bool ) { return (bool)value ? "1" : "0"; }
            return Convert.ToString( value, CultureInfo.InvariantCulture );
        }
    }
}
