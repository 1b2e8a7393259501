/*
 * Splits a query string into a name/value dictionary whose keys ignore case. Plain pairs are split
 * on the separator's first character and on '=', and their values are percent-decoded. Names
 * listed as complex arguments are found by text search, and their values may be wrapped in double
 * quotes so they can contain separators, with backslash-escaped quotes inside. Every public
 * overload funnels into ParserWorker, which recursively parses the text before and after the
 * earliest complex argument. A null or empty query leaves the dictionary unchanged, and a name
 * that appears again overwrites its earlier value.
 */
using System;
using System.Collections.Generic;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Parses a query string for complex arguments, handling complex values enclosed with double quotes.
    /// </summary>
    /// <example>
    /// <para>This example demonstrates how to use the above class.</para>
    /// <code lang="cs" title="Example of ComplexArgsParser">
    /// //	Sample query
    /// String query = "line=1&amp;file=\"SampleFile.amp\"&amp;start=1&amp;end=\"End\"&amp;b=5&amp;xi=7";
    /// Dictionary&lt;String, string&gt; args = UriQueryParser.Parse( query, new string[] { "file", "end" } ); 
    /// // args: "line" = "1", "file"="SampleFile.amp", "start"="1", "end"="End", 
    /// // and "b"="5", "xi"="7" are added to the collection.
    /// </code>
    /// <code lang="vb" title="Example of ComplexArgsParser">
    /// 'Sample query
    /// Dim query As String = "line=1&amp;file=""SampleFile.amp""&amp;start=1&amp;end=""End""&amp;b=5&amp;xi=7"
    /// Dim args As Dictionary(Of String, String) = UriQueryParser.Parse( query, New String() { "file", "end" } ) 'args: "line" = "1", 
    /// '"file"="SampleFile.amp", "start"="1", "end"="End", and "b"="5", "xi"="7" are added to the collection.
    /// </code>
    /// </example>
    public static class UriQueryParser
    {
        #region Parse( string query )
        /// <summary>
        /// Parses a query string for arguments.
        /// </summary>
        /// <param name="query">
        /// The query to parse for complex arguments.
        /// </param>
        /// <returns>
        /// A collection containing the parsed arguments.
        /// </returns>
        public static Dictionary<string, string> Parse( string query )
        {
            // InvariantCultureIgnoreCase makes "File" and "file" the same key, both when storing
            // and when callers look values up.
            Dictionary<string, string> args = new Dictionary<string, string>( StringComparer.InvariantCultureIgnoreCase );
            Parse( args, query );
            return args;
        }

        /// <summary>
        /// Parses a query string for arguments.
        /// </summary>
        /// <param name="query">
        /// The query to parse for complex arguments.
        /// </param>
        /// <param name="args">
        /// The result of the parse.
        /// </param>
        public static void Parse( Dictionary<string, string> args, string query )
        {
            // Returning early means a null or empty query never reaches the string operations in
            // ParserWorker.
            if( String.IsNullOrEmpty( query ) )
                return;

            ParserWorker( args, query, null, "&" );
        }

        /// <summary>
        /// Parses a query string for arguments.
        /// </summary>
        /// <param name="query">
        /// The query to parse for complex arguments.
        /// </param>
        /// <param name="separator">
        /// The separator to use for parsing (default is &amp;).
        /// </param>
        /// <returns>
        /// A collection containing the parsed arguments.
        /// </returns>
        public static Dictionary<string, string> Parse( string query, string separator )
        {
            Dictionary<string, string> args = new Dictionary<string, string>( StringComparer.InvariantCultureIgnoreCase );
            // Passing null for the complex list selects the four-parameter overload, so every pair
            // is parsed as a plain argument split on the given separator.
            Parse( args, query, null, separator );
            return args;
        }

        /// <summary>
        /// Parses a query string for arguments.
        /// </summary>
        /// <param name="query">
        /// The query to parse for complex arguments.
        /// </param>
        /// <param name="separator">
        /// The separator to use for parsing (default is &amp;).
        /// </param>
        /// <param name="args">
        /// The result of the parse.
        /// </param>
        public static void Parse( Dictionary<string, string> args, string query, string separator )
        {
            if( String.IsNullOrEmpty( query ) )
                return;

            ParserWorker( args, query, null, separator );
        }
        #endregion

        #region Parse( string query, string[] complexArgs )
        /// <summary>
        /// Parses a query string for complex arguments.
        /// </summary>
        /// <param name="query">The query to parse for complex arguments.</param>
        /// <param name="complexArgs">List of arguments to specially parse (can contain complex values).</param>
        /// <returns>A dictionary containing the parsed arguments.</returns>
        public static Dictionary<string, string> Parse( string query, string[] complexArgs )
        {
            Dictionary<string, string> args = new Dictionary<string, string>( StringComparer.InvariantCultureIgnoreCase );
            Parse( args, query, complexArgs );
            return args;
        }

        /// <summary>
        /// Parses a query string for complex arguments.
        /// </summary>
        /// <param name="query">The query to parse for complex arguments.</param>
        /// <param name="complexArgs">List of arguments to specially parse (can contain complex values).</param>
        /// <param name="args">The result of the parse.</param>
        public static void Parse( Dictionary<string, string> args, string query, string[] complexArgs )
        {
            if( String.IsNullOrEmpty( query ) )
                return;

            ParserWorker( args, query, complexArgs, "&" );
        }

        /// <summary>
        /// Parses a query string for complex arguments.
        /// </summary>
        /// <param name="query">The query to parse for complex arguments.</param>
        /// <param name="complexArgs">List of arguments to specially parse (can contain complex values).</param>
        /// <param name="separator">The separator to use for parsing (default is &amp;).</param>
        /// <returns>A dictionary containing the parsed arguments.</returns>
        public static Dictionary<string, string> Parse( string query, string[] complexArgs, string separator )
        {
            Dictionary<string, string> args = new Dictionary<string, string>( StringComparer.InvariantCultureIgnoreCase );
            Parse( args, query, complexArgs, separator );
            return args;
        }

        /// <summary>
        /// Parses a query string for complex arguments.
        /// </summary>
        /// <param name="query">The query to parse for complex arguments.</param>
        /// <param name="complexArgs">List of arguments to specially parse (can contain complex values).</param>
        /// <param name="separator">The separator to use for parsing (default is &amp;).</param>
        /// <param name="args">The result of the parse.</param>
        public static void Parse( Dictionary<string, string> args, string query, string[] complexArgs, string separator )
        {
            if( String.IsNullOrEmpty( query ) )
                return;

            ParserWorker( args, query, complexArgs, separator );
        }
        #endregion


        #region Private methods

        /// <summary>
        /// Worker that actually does most of the logic for both methods for parsing.
        /// </summary>
        /// <param name="args">The dictionary to place the results of the parse.</param>
        /// <param name="query">The query to parse for complex arguments.</param>
        /// <param name="complexArgs">List of arguments to specially parse (can contain complex values).</param>
        /// <param name="separator">The separator to use for parsing (default is &amp;).</param>
        private static void ParserWorker( Dictionary<string, string> args, string query, string[] complexArgs, string separator )
        {
            // indexStart stays -1 when no complex argument occurs in the query. That value selects
            // the plain split branch below.
            int indexStart = -1;
            string currentMatch = null;

            // Search the query for matches in complexArgs, then remember the index and match of the closest match
            if( complexArgs != null )
            {
                foreach( string arg in complexArgs )
                {
                    // This is a case-insensitive search for the name followed by '='. A match counts
                    // only at the start of the query or after the separator, not inside a longer name.
                    int index = query.IndexOf( arg + "=", StringComparison.InvariantCultureIgnoreCase );
                    while( index > 0 && query[ index - 1 ] != separator[ 0 ] )
                        index = query.IndexOf( arg + "=", index + 1, StringComparison.InvariantCultureIgnoreCase );

                    // Found a match, is it earlier than the previous one?
                    if( index != -1 )
                    {
                        // The earliest complex argument in the text wins. Others that appear later
                        // are picked up when the remainder is parsed recursively.
                        if( indexStart == -1 || index < indexStart )
                        {
                            indexStart = index;
                            currentMatch = arg;
                        }
                    }
                }
            }


            // If there is a complex arg in the argument string, parse out all of the arguments
            if( indexStart != -1 )
            {
                // Parse out all of the items before the complex argument
                if( indexStart > 0 )
                {
                    // Remove the leading '&' from the args processed before the complex one
                    ParserWorker( args, query.Substring( 0, indexStart - 1 ), complexArgs, separator );
                }

                // Parse out the complex value
                indexStart += currentMatch.Length + 1;
                int nextIndex = indexStart;
                int len = query.Length;

                bool quotedArg = false;

                // Check if the complex argument is quoted, if so we need to find the closing quote
                // and then the terminating character
                if( indexStart >= len || query[ indexStart ] != '\"' )
                {
                    quotedArg = false;
                    nextIndex = query.IndexOf( separator, nextIndex );

                    // If we don't find a separator, take the rest of the string
                    if( nextIndex == -1 )
                    {
                        nextIndex = len;
                    }
                }
                else
                {
                    quotedArg = true;
                    indexStart++;
                    nextIndex++;

                    while( nextIndex < len )
                    {
                        // The search for the closing quote starts just after the opening quote, or
                        // just after an escaped quote on later passes.
                        int closingQuote = query.IndexOf( '\"', nextIndex );

                        // Closing quote not found?
                        if( closingQuote == -1 )
                        {
                            // If the closing quote is missing, the value runs to the end of the
                            // query.
                            nextIndex = len;
                            break;
                        }
                        else
                        {
                            nextIndex = closingQuote;

                            // Is the quote not escaped?
                            if( query[ nextIndex - 1 ] != '\\' )
                                break;
                        }
                        nextIndex++;
                    }
                }


                // Un-escape quotes
                string complexArgValue = query.Substring( indexStart, nextIndex - indexStart );
                complexArgValue = complexArgValue.Replace( "\\\"", "\"" );

                // save the argument before the remainder is parsed, so a later occurrence overwrites it
                args[ currentMatch ] = complexArgValue;

                // Then the terminating character
                int size = ( quotedArg ? 1 : 0 );
                // The remainder is parsed only when at least one character follows the quote or
                // the separator position. For an unquoted value, nextIndex is the separator's
                // index, and it equals len when no separator follows.
                if( nextIndex < len - size )
                {
                    // Remove the trailing '&' from the parsed complex argument
                    ParserWorker( args, query.Substring( nextIndex + ( size + 1 ) ), complexArgs, separator );
                }
            }

            // No complex args were found, so simply do a Split on the query and return the arguments
            else
            {
                // Only the separator's first character is used for splitting, so a separator such
                // as "&&" splits on each single '&'.
                string[] simpleArgs = query.Split( separator[ 0 ] );
                foreach( string argument in simpleArgs )
                {
                    // The text is split on every '=' but only the first two parts are used. For
                    // example, "a=b=c" stores "b" under "a".
                    string[] parts = argument.Split( '=' );
                    // Empty names come from a leading separator, from doubled separators, or from
                    // a part that starts with '='. They are skipped rather than stored.
                    if( parts[ 0 ].Length == 0 )  //Ignore leading &
                        continue;

                    string name = parts[ 0 ].Trim();

                    // A name with no '=' is stored with an empty string value.
                    if( parts.Length == 1 )
                        args[ name ] = String.Empty;
                    else
                        args[ name ] = Uri.UnescapeDataString( parts[ 1 ] );
                }
            }

        }
        #endregion
    }
}
