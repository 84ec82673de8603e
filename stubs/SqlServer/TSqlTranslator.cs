// Stand-in for SQL Server: turns the T-SQL that the site sends into PostgreSQL statements:
// insert/delete without INTO/FROM, getdate(), isnull(), convert(type,x), top n, alias=expr in a
// select list, '+' joining strings, N'' literals, count() as int; a batch is split at ';'. Each
// use of a parameter becomes a placeholder of its own, so PostgreSQL infers each use's type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    public class Statement
    {
        public string Text;
        /// <summary>The T-SQL parameter behind each placeholder @p0, @p1, ...</summary>
        public List<string> Parameters = new List<string>();
    }

    public static class TSqlTranslator
    {
        public static List<Statement> Translate( string sql )
        {
            var statements = new List<Statement>();
            var current = new List<string>();
            foreach ( string token in Tokenize( sql ).Concat( new[] { ";" } ) )
            {
                if ( token != ";" ) { current.Add( token ); continue; }
                if ( current.Any( t => !IsSpace( t ) ) )
                {
                    var statement = new Statement();
                    List<string> tokens = Rewrite( current );
                    for ( int i = 0; i < tokens.Count; i++ )
                    {
                        if ( !tokens[i].StartsWith( "@" ) ) { continue; }
                        statement.Parameters.Add( tokens[i] );
                        tokens[i] = "@p" + ( statement.Parameters.Count - 1 );
                    }
                    statement.Text = string.Concat( tokens ).Trim();
                    statements.Add( statement );
                }
                current = new List<string>();
            }
            return statements;
        }

        static List<string> Tokenize( string sql )
        {
            var tokens = new List<string>();
            int i = 0;
            while ( i < sql.Length )
            {
                char c = sql[i];
                int start = i;
                if ( ( c == 'N' || c == 'n' ) && i + 1 < sql.Length && sql[i + 1] == '\'' && ( i == 0 || !IsWordChar( sql[i - 1] ) ) )
                {
                    start = ++i;
                    c = '\'';
                }
                if ( c == '\'' )
                {
                    i++;
                    while ( i < sql.Length && !( sql[i] == '\'' && ( i + 1 >= sql.Length || sql[i + 1] != '\'' ) ) ) { i += sql[i] == '\'' ? 2 : 1; }
                    i++;
                }
                else if ( char.IsWhiteSpace( c ) ) { while ( i < sql.Length && char.IsWhiteSpace( sql[i] ) ) { i++; } }
                else if ( IsWordChar( c ) || c == '@' ) { i++; while ( i < sql.Length && IsWordChar( sql[i] ) ) { i++; } }
                else if ( c == '[' ) { i = sql.IndexOf( ']', i ) + 1; }
                else { i++; }
                string token = sql.Substring( start, Math.Min( i, sql.Length ) - start );
                tokens.Add( token.StartsWith( "[" ) ? "\"" + token.Trim( '[', ']' ).ToLowerInvariant() + "\"" : token );
            }
            return tokens;
        }

        static bool IsWordChar( char c ) { return char.IsLetterOrDigit( c ) || c == '_' || c == '#' || c == '.'; }
        static bool IsSpace( string token ) { return token.Length > 0 && char.IsWhiteSpace( token[0] ); }
        static bool Is( string token, string word ) { return string.Equals( token, word, StringComparison.OrdinalIgnoreCase ); }
        static bool IsLiteral( string token ) { return token.StartsWith( "'" ); }

        static int Next( List<string> tokens, int i )
        {
            for ( i++; i < tokens.Count && IsSpace( tokens[i] ); i++ ) { }
            return i;
        }

        static int Previous( List<string> tokens, int i )
        {
            for ( i--; i >= 0 && IsSpace( tokens[i] ); i-- ) { }
            return i;
        }

        /// <summary>The index of the parenthesis that closes the one at open.</summary>
        static int Closing( List<string> tokens, int open )
        {
            int depth = 0;
            for ( int i = open; i < tokens.Count; i++ )
            {
                if ( tokens[i] == "(" ) { depth++; }
                if ( tokens[i] == ")" && --depth == 0 ) { return i; }
            }
            return tokens.Count - 1;
        }

        static string PgType( string type )
        {
            string lower = type.Trim().ToLowerInvariant();
            if ( lower.StartsWith( "datetime" ) || lower == "smalldatetime" ) { return "timestamp"; }
            if ( lower.StartsWith( "nvarchar" ) || lower.StartsWith( "nchar" ) ) { return lower.Substring( 1 ); }
            if ( lower == "float" ) { return "float8"; }
            if ( lower == "bit" || lower == "tinyint" ) { return "smallint"; }
            return lower;
        }

        static List<string> Rewrite( List<string> tokens )
        {
            string limit = null;
            for ( int i = 0; i < tokens.Count; i++ )
            {
                string token = tokens[i];
                int next = Next( tokens, i );
                string following = next < tokens.Count ? tokens[next] : "";
                if ( Is( token, "insert" ) && !Is( following, "into" ) ) { tokens[i] = "insert into"; }
                else if ( Is( token, "delete" ) && !Is( following, "from" ) ) { tokens[i] = "delete from"; }
                else if ( Is( token, "getdate" ) && following == "(" )
                {
                    tokens.RemoveRange( i + 1, Closing( tokens, next ) - i );
                    tokens[i] = "localtimestamp";
                }
                else if ( Is( token, "isnull" ) ) { tokens[i] = "coalesce"; }
                else if ( Is( token, "count" ) && following == "(" )
                {
                    int close = Closing( tokens, next );
                    tokens.Insert( close + 1, " as int)" );
                    tokens[i] = "cast(count";
                }
                else if ( Is( token, "convert" ) && following == "(" )
                {
                    int close = Closing( tokens, next ), comma = next + 1, depth = 0;
                    for ( ; comma < close && !( tokens[comma] == "," && depth == 0 ); comma++ )
                    {
                        depth += tokens[comma] == "(" ? 1 : tokens[comma] == ")" ? -1 : 0;
                    }
                    string type = string.Concat( tokens.GetRange( next + 1, comma - next - 1 ) );
                    tokens[close] = " as " + PgType( type ) + ")";
                    tokens.RemoveRange( next + 1, comma - next );
                    tokens[i] = "cast";
                }
                else if ( token == "+" )
                {
                    int before = Previous( tokens, i );
                    if ( ( before >= 0 && IsLiteral( tokens[before] ) ) || IsLiteral( following ) ) { tokens[i] = "||"; }
                }
                else if ( Is( token, "top" ) && int.TryParse( following, out _ ) )
                {
                    limit = following;
                    tokens.RemoveRange( i, next - i + 1 );
                    i--;
                }
                else if ( Is( token, "select" ) ) { AliasAssignments( tokens, i ); }
            }
            if ( limit != null ) { tokens.Add( " limit " + limit ); }
            return tokens;
        }

        /// <summary>Turns "name=expr" items of the select list that starts after index select into "expr as name".</summary>
        static void AliasAssignments( List<string> tokens, int select )
        {
            int depth = 0, itemStart = select + 1;
            for ( int i = select + 1; i <= tokens.Count; i++ )
            {
                string token = i < tokens.Count ? tokens[i] : ";";
                bool end = depth == 0 && ( token == ";" || token == ")" || Is( token, "from" ) );
                if ( depth == 0 && ( token == "," || end ) )
                {
                    int first = IsSpace( tokens[itemStart] ) ? Next( tokens, itemStart ) : itemStart;
                    int equals = Next( tokens, first );
                    if ( equals < i && tokens[equals] == "=" && Next( tokens, equals ) < i && tokens[Next( tokens, equals )] != "=" && char.IsLetter( tokens[first][0] ) )
                    {
                        string name = tokens[first];
                        tokens.RemoveRange( first, equals - first + 1 );
                        i -= equals - first + 1;
                        tokens.Insert( i, " as " + name + " " );
                        i++;
                    }
                    if ( end ) { return; }
                    itemStart = i + 1;
                }
                if ( token == "(" ) { depth++; }
                if ( token == ")" ) { depth--; }
            }
        }
    }
}
