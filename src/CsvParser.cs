/*
 * Splits one text line into columns, treating the characters in Separators as column ends and
 * those in Quotes as marks around a quoted column. SplitLine calls getNextColumn repeatedly,
 * sharing a cursor that moves past each column and its separator.
 */
using System.Collections.Generic;
using System.Text;

namespace De.Torderel.CPWS.Framework.Utils
{
    public class CsvParser
    {
        public string Separators { get; set; }
        public string Quotes { get; set; }

        public CsvParser() 
            : this( ";", "\"'" )
        {
        }

        public CsvParser( string separators, string quotes )       
        {
            this.Separators = separators;
            this.Quotes = quotes;
        }


        /// <summary>
        /// An empty line gives an empty list and a null line throws; a trailing separator adds no
        /// empty column, so "1;a_b;;" gives "1", "a_b" and "".
        /// </summary>
        public List<string> SplitLine( string line )
        {
            List<string> columns = new List<string>();
            int cursor = 0;
            while( cursor < line.Length )
            {
                string column = this.getNextColumn( ref cursor, line );
                columns.Add( column );
            }
            return columns;
        }

        /// <summary>
        /// An opening quote drops the text read before it; inside quotes, separators are kept. Any
        /// quote character closes the column and the rest up to the next separator is skipped, so
        /// x;"a;b"c;y gives x, a;b and y.
        /// </summary>
        private string getNextColumn( ref int cursor, string line )
        {
            StringBuilder column = new StringBuilder();
            bool inQuotes = false;

            while( true )
            {
                if( cursor >= line.Length )
                    return column.ToString();
                char c = line[ cursor ];
                cursor++;
                if( !inQuotes && HelperRoutines.IsCharInString( c, this.Separators ) )
                    return column.ToString();

                if( HelperRoutines.IsCharInString( c, this.Quotes ) )
                {
                    if( inQuotes )
                    {
                        while( cursor < line.Length )
                        {
                            c = line[ cursor ];
                            cursor++;
                            if( HelperRoutines.IsCharInString( c, this.Separators ) )
                                break;
                        }
                        return column.ToString();
                    }
                    column.Length = 0;
                    inQuotes = true;
                }
                else
                {
                    column.Append( c );
                }
            }
        }
    }
}
