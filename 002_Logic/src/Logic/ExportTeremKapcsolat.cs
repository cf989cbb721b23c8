/*
 * Lists which rooms are linked to classes, groups, teachers and subjects, one worksheet per kind.
 * It then saves the package and returns it, or returns null if anything throws. Each sheet has a
 * two-column header followed by one row per link whose TeremID is not -1. Each row pairs the
 * entity's name with the room's name, both found by HivID in the generator's lists.
 */
using OfficeOpenXml;
using OfficeOpenXml.FormulaParsing.Excel.Functions.Math;
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;
using System;
using System.Linq;

namespace Logic
{
    public class ExportTeremKapcsolat
    {
        public static ExcelPackage Export(Generator OG, ExcelPackage package)
        {
            Generator _OG = new Generator(OG);

            try
            {
                // There is no room sheet, because the room is already the second column on every
                // sheet.
                ExcelWorksheet ws = package.Workbook.Worksheets.Add("Osztályok");
                ws = ExcelLap(OG, OrarendTipusEnum.Osztaly, ws);

                ws = package.Workbook.Worksheets.Add("Csoportok");
                ws = ExcelLap(OG, OrarendTipusEnum.Csoport, ws);

                ws = package.Workbook.Worksheets.Add("Pedagógusok");
                ws = ExcelLap(OG, OrarendTipusEnum.Pedagogus, ws);

                ws = package.Workbook.Worksheets.Add("Tantárgyak");
                ws = ExcelLap(OG, OrarendTipusEnum.Tantargy, ws);

                package.Save();
                return package;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Only row 1 is written; data starts at row 2 in ExcelLap.
        /// </summary>
        private static ExcelWorksheet AddHeader(ExcelWorksheet ws)
        {
            ws.Cells[1, 1].Value = "Entitás neve";
            ws.Cells[1, 2].Value = "Terem neve";

            return ws;
        }

        private static ExcelWorksheet ExcelLap(Generator OG, OrarendTipusEnum tipus, ExcelWorksheet ws)
        {
            ws = AddHeader(ws);

            int i = 2;
            // tipus selects which link list is read. A value with no case here, such as Terem,
            // leaves the sheet with just its header.
            switch (tipus)
            {
                case OrarendTipusEnum.Osztaly:
                    // A TeremID of -1 marks a link without a room and is skipped. Any other ID
                    // must match exactly one room, or Single throws and Export returns null.
                    foreach (var kapcsolat in OG.OsztalyTermek.Where(x => x.TeremID != -1))
                    {
                        // The link's OsztalyID is compared with the class's HivID, and the same
                        // pattern is used for groups, subjects and teachers below.
                        ws.Cells[i, 1].Value = OG.Osztalyok.Where(x => x.HivID == kapcsolat.OsztalyID).Single().Nev;
                        ws.Cells[i, 2].Value = OG.Termek.Where(x => x.HivID == kapcsolat.TeremID).Single().Nev;
                        i++;
                    }
                    break;
                case OrarendTipusEnum.Csoport:
                    foreach (var kapcsolat in OG.CsoportTermek.Where(x => x.TeremID != -1))
                    {
                        ws.Cells[i, 1].Value = OG.Csoportok.Where(x => x.HivID == kapcsolat.CsoportID).Single().Nev;
                        ws.Cells[i, 2].Value = OG.Termek.Where(x => x.HivID == kapcsolat.TeremID).Single().Nev;
                        i++;
                    }
                    break;
                case OrarendTipusEnum.Tantargy:
                    foreach (var kapcsolat in OG.TantargyTermek.Where(x => x.TeremID != -1))
                    {
                        ws.Cells[i, 1].Value = OG.Tantargyak.Where(x => x.HivID == kapcsolat.TantargyID).Single().Nev;
                        ws.Cells[i, 2].Value = OG.Termek.Where(x => x.HivID == kapcsolat.TeremID).Single().Nev;
                        i++;
                    }
                    break;
                case OrarendTipusEnum.Pedagogus:
                    foreach (var kapcsolat in OG.PedagogusTermek.Where(x => x.TeremID != -1))
                    {
                        Pedagogus pedagogus = OG.Pedagogusok.Where(x => x.HivID == kapcsolat.PedagogusID).Single();
                        // The teacher label uses the same name-and-birth-date format as the
                        // timetable export, so entity names match across both workbooks.
                        ws.Cells[i, 1].Value = pedagogus.Nev + " (" + pedagogus.SzuletesiDatum.ToShortDateString() + ")";
                        ws.Cells[i, 2].Value = OG.Termek.Where(x => x.HivID == kapcsolat.TeremID).Single().Nev;
                        // i advances only after a row is written, so skipped links leave no gaps.
                        i++;
                    }
                    break;
            }

            return ws;
        }
    }
}
