/*
 * Scans a linker map text file for symbols placed in one named input section and collects their
 * address, size and location into VariableList, keyed by symbol name. A symbol is accepted only
 * through a three-line pattern: a header line naming it, a line with hex address, hex size and
 * location, and a line whose second field repeats the name.
 */
using System.Collections.Generic;
using System.IO;

namespace DalbeMex.file
{
    public class LinkerMapEntry
    {
        public string Name;
        public string Location;
        public int Adress;
        public int Size;
    }

    public class LinkerMapFile
    {
        public const string SECTION_PROGMEM_DATA = "progmem.data";

        public LinkerMapFile()
        {
            VariableList = new Dictionary<string, LinkerMapEntry>();
        }

        public void read(string filename, string sectionname)
        {
            // Example: "progmem.data" becomes " .progmem.data.", so the line "
            // .progmem.data.table" names the symbol "table".
            sectionname = " ." + sectionname + ".";

            string[] lines = File.ReadAllLines(filename);

            string currentVar = "";
            LinkerMapEntry currentMap = null;

            foreach (string line in lines)
            {
                if (currentVar != "" && currentMap == null)
                {
                    string[] pars = line.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                    // Convert.ToInt32 with base 16 accepts a "0x" prefix, so "0x00000068 0x10
                    // main.o" gives address 0x68 and size 16.
                    if (pars.Length == 3)
                    {
                        currentMap = new LinkerMapEntry();
                        currentMap.Name = currentVar;
                        currentMap.Adress = System.Convert.ToInt32(pars[0], 16);
                        currentMap.Size = System.Convert.ToInt32(pars[1], 16);
                        currentMap.Location = pars[2];
                    }
                }
                else if (currentVar != "" && currentMap != null)
                {
                    string[] pars = line.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                    // Any other line after the address line drops the pending symbol. A name
                    // already in VariableList makes Add throw.
                    if (pars.Length == 2 && pars[1] == currentVar)
                    {
                        VariableList.Add(currentMap.Name, currentMap);
                    }
                    currentVar = "";
                    currentMap = null;
                }

                // Checked after the state handling, so a header line also ends any pending symbol
                // and starts a new one.
                if (line.StartsWith(sectionname))
                {
                    currentVar = line.Substring(sectionname.Length);
                    currentMap = null;
                }
            }
        }

        public Dictionary<string, LinkerMapEntry> VariableList { get; private set; }
    }
}
