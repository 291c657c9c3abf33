/*
 * Reads a delimited text file line by line and hands the fields to events: the first line goes to
 * HeaderRead and every later line goes to LineRead. Handlers must be attached before read is
 * called, and an empty file raises neither event.
 */
using System;
using System.IO;

namespace DalbeMex.csv
{
    public class CSVReader
    {
        private readonly string filePath;
        private readonly char splitChar;
        public event Action<string[]> HeaderRead;  // to differenciate between normal line and first line
        public event Action<string[]> LineRead;

        public CSVReader(string filePath, char splitChar = ',') 
        {
            this.filePath = filePath;
            this.splitChar = splitChar;
        }

        public string FilePath { get { return filePath; } }

        public void read()
        {
            using (var reader = new StreamReader(filePath))
            {
                string line = reader.ReadLine();
                if (line != null)
                {
                    // Split does no quote handling, so a quoted field that contains the split
                    // character is cut into parts.
                    string[] fields = line.Split(splitChar);
                    HeaderRead?.Invoke(fields);
                }

                while ((line = reader.ReadLine()) != null)
                {
                    string[] fields = line.Split(splitChar);
                    LineRead?.Invoke(fields);
                }
            }
        }
    }
}
