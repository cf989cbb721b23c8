/*
 * Adds an "Export" worksheet to the given package with one row for each active lesson that has a
 * positive hour count, under a bold five-column header. For each lesson it looks up the subject,
 * teacher, class and group names by HivID in the generator's lists. It returns the same package,
 * or null if any step throws.
 */
using OfficeOpenXml;
using OfficeOpenXml.FormulaParsing.Excel.Functions.Math;
using OrarendGenerator;
using OrarendGenerator.Classes;
using System;
using System.Linq;

namespace Logic
{
    public class ExportHianyzoTanorak
    {
        public static ExcelPackage Export(Generator OG, ExcelPackage package)
        {
            Generator _OG = new Generator(OG);

            try
            {
                ExcelWorksheet ws = package.Workbook.Worksheets.Add("Export");

                ws.Cells["A1"].Value = "Osztály";
                ws.Cells["B1"].Value = "Csoport";
                ws.Cells["C1"].Value = "Tantárgy";
                ws.Cells["D1"].Value = "Tanár";
                ws.Cells["E1"].Value = "Óraszám";

                ws.Cells["A1:E1"].Style.Font.Bold = true;

                int i = 2;
                // Row 1 holds the header, so i starts at 2. A lesson that is active but has an
                // Oraszam of 0 gets no row.
                foreach(Tanora tanora in OG.Tanorak.Where(x => x.Aktiv).Where(x => x.Oraszam > 0))
                {
                    // Single throws unless exactly one subject has this HivID. That throw lands in
                    // the catch below, which drops the whole export, not just this row.
                    Tantargy tantargy = OG.Tantargyak.Where(x => x.HivID == tanora.HivTantargyID).Single();
                    Pedagogus pedagogus = OG.Pedagogusok.Where(x => x.HivID == tanora.HivPedagogusID).Single();
                    // A class or group ID of zero or less means the lesson has none, and its cell
                    // is written empty. For example, HivOsztalyID 0 with HivCsoportID 7 gives a
                    // blank column A and group 7's name in column B.
                    Osztaly osztaly = tanora.HivOsztalyID > 0 ? OG.Osztalyok.Where(x => x.HivID == tanora.HivOsztalyID).Single() : null;
                    Csoport csoport = tanora.HivCsoportID > 0 ? OG.Csoportok.Where(x => x.HivID == tanora.HivCsoportID).Single() : null;

                    ws.Cells["A" + i.ToString()].Value = osztaly == null ? "" : osztaly.Nev;
                    ws.Cells["B" + i.ToString()].Value = csoport == null ? "" : csoport.Nev;
                    ws.Cells["C" + i.ToString()].Value = tantargy.Nev;
                    ws.Cells["D" + i.ToString()].Value = pedagogus.Nev;
                    // The hour count goes in as text, e.g. "3", not as a number.
                    ws.Cells["E" + i.ToString()].Value = tanora.Oraszam.ToString();

                    i++;
                }

                return package;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
