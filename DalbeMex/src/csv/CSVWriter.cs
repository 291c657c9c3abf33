/*
 * Writes comma-separated lines to a StreamWriter: one header line, then data lines whose field
 * count must match the header. Every line is flushed as soon as it is written, and counters track
 * the header state and the number of records. Cells containing a comma are wrapped in double
 * quotes, and other cells are written unchanged.
 */
using System;
using System.IO;
using System.Text;

namespace DalbeMex.csv
{
    public class CSVWriter
    {
        private string filePath;
        private System.IO.StreamWriter destination;
        private bool headersWritten;
        private int fieldCount;
        private int recordsWritten;

        /// <summary>
        /// This created a StreamWriter on the native text buffer of 1024 
        /// characters (instead of the default of 64) to avoid memory 
        /// fragmentation on the large object heap.
        /// 
        /// filePath is moved to the public property FilePath
        /// added new StreamWriter construct similar to CSVReader
        /// 
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="encoding"></param>
        public CSVWriter(string filePath, Encoding encoding = null) : this(new StreamWriter(filePath, false, encoding != null ? encoding : Encoding.UTF8, 1024))
        {
            // The path constructor overwrites any existing file and defaults to UTF-8. Only this
            // constructor sets FilePath, which stays null for the StreamWriter constructor.
            this.filePath = filePath;
        }

        public CSVWriter(StreamWriter inDestination)
        {
            this.destination = inDestination;
        }

        public void close() 
        {
            // Closing the writer also closes the underlying stream, and later writes throw
            // ObjectDisposedException.
            destination.Close();
        }

        /// <summary>
        /// StreamWriter reports a null BaseStream once it has been closed, so this turns false
        /// after close.
        /// </summary>
        public bool isOpen { get { return destination.BaseStream != null; } } // I copied that from CsvReader, but why would it here (which 
                                                                              // deals with writing) ever be null? That is beyond my understanding.

        public bool HeadersWritten { get { return headersWritten; } }

        public int FieldCount { get { return fieldCount; } }

        public int RecordsWritten { get { return recordsWritten; } }

        public string FilePath { get { return filePath; } }

        private string escapeCellData(string cellData)
        {
            // Only commas trigger quoting, and the separator written is always a comma; quotes
            // inside a quoted cell are doubled. A null cell throws.
            if (cellData.Contains(","))
            {
                return string.Format("\"{0}\"", cellData.Replace("\"", "\"\""));
            }
            return cellData;
        }

        /// <summary>
        /// Writes the header record with cell data from headers,
        /// you can call this only once.
        /// </summary>
        /// <param name="headers"></param>
        public void writeHeader(string[] headers)
        {
            if (this.headersWritten)
                throw new InvalidOperationException("You cannot write the CSV headers more than once.");

            // The header length becomes the field count that every record is checked against.
            this.fieldCount = headers.Length;

            var headerCells = new string[headers.Length];

            for (int i = 0; i < headers.Length; i++)
            {
                headerCells[i] = escapeCellData(headers[i]);
            }
            this.destination.WriteLine(string.Join(",", headerCells));
            this.destination.Flush();          // to immediately save changes of this new file - in case of application failure)

            this.headersWritten = true;
        }

        /// <summary>
        /// Writes a data record with data cells from data.
        /// </summary>
        /// <param name="data"></param>

        public void writeRecord(string[] data)
        {
            // Without a header, FieldCount is 0 and only empty records pass, so writeHeader must
            // come first. Example: a 3-column header and a 2-field record throw FormatException
            // naming 3 and 2.
            if (data.Length != this.FieldCount)
                throw new System.FormatException(string.Format(
                    @"Data does not have the expected number of fields. Expected: {0}, Actual: {1}", this.FieldCount, data.Length));

            var csvCells = new string[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                csvCells[i] = escapeCellData(data[i]);
            }
            this.destination.WriteLine(string.Join(",", csvCells));
            this.destination.Flush();          // to immediately save changes of this new file - in case of application failure)

            // Counts only records that passed the check and were written.
            this.recordsWritten += 1;
        }
    }
}
