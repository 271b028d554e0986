/*
 * Reads "name;EAN" lines from standard input into a PLU table, then prints every row that the name
 * checker or the EAN checker lists as repeated, numbered from one and tagged with which fields
 * repeat.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Modules.Core;

namespace UniqueCheck
{
    /// <summary>
    /// Reads PLU items, one "name;EAN" a line, and prints those whose name or EAN repeats
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            DataTable plu = new DataTable("PLU");
            plu.Columns.Add("name", typeof(string));
            plu.Columns.Add("ean", typeof(string));

            NameUniqueChecker names = new NameUniqueChecker(plu, "name");
            BingoEANUniqueChecker eans = new BingoEANUniqueChecker(plu, "ean");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] fields = line.Split(';');
                // A line without a semicolon gets an empty EAN, and any fields after the second
                // are ignored.
                plu.Rows.Add(fields[0].Trim(), fields.Length > 1 ? fields[1].Trim() : string.Empty);
            }

            for (int i = 0; i < plu.Rows.Count; i++)
            {
                DataRow row = plu.Rows[i];
                List<string> repeats = new List<string>();
                if (names.Repeated.Contains(row))
                    repeats.Add("name");
                if (eans.Repeated.Contains(row))
                    repeats.Add("EAN");

                // Rows with no repeats are skipped; a flagged third row prints like "3: Milk;123 -
                // repeated name, EAN".
                if (repeats.Count > 0)
                    Console.WriteLine("{0}: {1};{2} - repeated {3}", i + 1, row["name"], row["ean"], string.Join(", ", repeats));
            }
        }
    }
}
