/*
 * Maps country codes to country names, using a resource text made of ';'-separated rows of
 * "code,name". Line breaks are removed and both parts are trimmed. getNiceCountryName falls back
 * to the code itself when no name is found.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace QuasaVan
{
    class Country
    {
        private Hashtable countryTable;

        public Country() {
            countryTable = new Hashtable();

            String cCodes = QuasaVan.Properties.Resources.countrycodes;
            String removedCRLFs = cCodes.Replace("\r\n", "");

            String[] countryRow = removedCRLFs.Split(new char[] { ';' });
            String[] countryCol;
            foreach (String cRow in countryRow)
            {
                countryCol = cRow.Split(new char[] { ',' });
                // Every row needs a comma and a code not used before; otherwise indexing
                // countryCol[1] or Hashtable.Add throws, and the constructor fails.
                countryTable.Add(countryCol[0].Trim(), countryCol[1].Trim());
            }
        }

        public String getCountryName(String countryCode) {
            if (countryCode != null) {
                // The Hashtable indexer gives null for an unknown code, so callers get null rather
                // than an exception.
                return (String)countryTable[countryCode];
            }
            else {
                return null;
            }
        }

        public String getNiceCountryName(String countryCode) {
            String countryName = getCountryName(countryCode);
            if ((countryName != null) && (countryName.Length > 0)) {
                return countryName;
            }
            return countryCode;
        }
    }
}
