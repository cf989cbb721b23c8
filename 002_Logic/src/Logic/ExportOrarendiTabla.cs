/*
 * Writes the timetable of each entity kind on its own worksheet, in the order classes, groups,
 * teachers, rooms and subjects. It then saves the package and returns it, or returns null if
 * anything throws. Each sheet gets the same six-column header from AddHeader. ExcelLap then turns
 * that kind's OrarendiTabla entries into one sheet row per OraHely slot. Entity names are found by
 * HivEntitasID in the matching generator list, and week-pattern names by their Szam.
 */
using OfficeOpenXml;
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;
using System;
using System.Linq;

namespace Logic
{
    public class ExportOrarendiTabla
    {
        public static ExcelPackage Export(Generator OG, ExcelPackage package)
        {
            Generator _OG = new Generator(OG);

            try
            {
                // The sheets appear in the workbook in the order of these Add calls.
                ExcelWorksheet ws = package.Workbook.Worksheets.Add("Osztályok");
                ws = ExcelLap(OG, OrarendTipusEnum.Osztaly, ws);

                ws = package.Workbook.Worksheets.Add("Csoportok");
                ws = ExcelLap(OG, OrarendTipusEnum.Csoport, ws);

                ws = package.Workbook.Worksheets.Add("Pedagógusok");
                ws = ExcelLap(OG, OrarendTipusEnum.Pedagogus, ws);

                ws = package.Workbook.Worksheets.Add("Termek");
                ws = ExcelLap(OG, OrarendTipusEnum.Terem, ws);

                ws = package.Workbook.Worksheets.Add("Tantárgyak");
                ws = ExcelLap(OG, OrarendTipusEnum.Tantargy, ws);

                package.Save();
                // The package is returned after Save, so the caller receives the same saved
                // instance it passed in.
                return package;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Only row 1 is written here; ExcelLap fills data from row 2 down.
        /// </summary>
        private static ExcelWorksheet AddHeader(ExcelWorksheet ws)
        {
            ws.Cells[1, 1].Value = "Entitás neve";
            ws.Cells[1, 2].Value = "Hetirend";
            ws.Cells[1, 3].Value = "Nap";
            ws.Cells[1, 4].Value = "Óra";
            ws.Cells[1, 5].Value = "Státusz";
            ws.Cells[1, 6].Value = "TeremId";

            return ws;
        }

        private static ExcelWorksheet ExcelLap(Generator OG, OrarendTipusEnum tipus, ExcelWorksheet ws)
        {
            ws = AddHeader(ws);

            int i = 2;
            // A table belongs on this sheet only if its stored EntitasTipus equals the enum's
            // integer value.
            foreach(OrarendiTabla tabla in OG.OrarendiTablak.Where(x => x.EntitasTipus == (int)tipus))
            {
                string name = "";

                // The name is resolved once per table and repeated on each of its slot rows.
                switch (tipus)
                {
                    case OrarendTipusEnum.Osztaly:
                        name = OG.Osztalyok.Where(x => x.HivID == tabla.HivEntitasID).Single().Nev;
                        break;
                    case OrarendTipusEnum.Csoport:
                        name = OG.Csoportok.Where(x => x.HivID == tabla.HivEntitasID).Single().Nev;
                        break;
                    case OrarendTipusEnum.Pedagogus:
                        Pedagogus pedagogus = OG.Pedagogusok.Where(x => x.HivID == tabla.HivEntitasID).Single();
                        // A teacher's label gets the short birth date appended in brackets, so two
                        // teachers with the same name still read differently.
                        name = pedagogus.Nev + " (" + pedagogus.SzuletesiDatum.ToShortDateString() + ")";
                        break;
                    case OrarendTipusEnum.Tantargy:
                        name = OG.Tantargyak.Where(x => x.HivID == tabla.HivEntitasID).Single().Nev;
                        break;
                    case OrarendTipusEnum.Terem:
                        name = OG.Termek.Where(x => x.HivID == tabla.HivEntitasID).Single().Nev;
                        break;
                    // Any other type leaves the name as an empty string.
                    default:
                        break;
                }

                // A table with no slots writes no rows. i keeps counting across tables, so two
                // tables with 3 and 2 slots fill rows 2 to 4 and 5 to 6.
                foreach(OraHely oh in tabla.OraHelyek)
                {
                    ws.Cells[i, 1].Value = name;
                    // The week pattern is matched by its Szam to the slot's Hetirend number, and
                    // Single needs exactly one match.
                    ws.Cells[i, 2].Value = OG.Hetirendek.Where(x => x.Szam == oh.Hetirend).Single().Nev;
                    ws.Cells[i, 3].Value = NapConverter.Convert(oh.Nap);
                    ws.Cells[i, 4].Value = oh.Ora;
                    // The status is written as its underlying integer in text form, e.g. a member
                    // numbered 1 gives "1".
                    ws.Cells[i, 5].Value = ((int)oh.OraHelyStatusz).ToString();
                    // The room's ID, as ImportOrarendiTabla reads it back; a room ID of zero or
                    // less leaves it blank.
                    ws.Cells[i, 6].Value = oh.HivTeremID <= 0 ? "" : oh.HivTeremID.ToString();
                    i++;
                }
            }

            return ws;
        }
    }
}
