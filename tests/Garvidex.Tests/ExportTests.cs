/*
 * Checks the Excel exports made from one generated timetable: the timetable sheets per class, per
 * room and per teacher, the slot list of ExportKretaOrarend, and the lesson list of
 * ExportHianyzoTanorak. The shared result comes from GenerationTests.Futtat on the imported sample
 * school and is built once. Tests that change the model first copy it with the Generator copy
 * constructor, so their edits stay off the shared result. Placed slots are read through
 * GenerationTests.Elhelyezett, and their day and period map onto sheet cells shifted by one for
 * the header row and column.
 */
using Logic;
using OfficeOpenXml;
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;
using System.Linq;
using Xunit;

namespace Garvidex.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Built once for the whole class at the default minimum of 100, so the tests below expect
        /// a complete timetable.
        /// </summary>
        private static readonly Generator Eredmeny = GenerationTests.Futtat(Iskola.Importalt());

        [Fact]
        public void TimetableSheetsHoldThePlacedLessons()
        {
            // Takes the first placed lesson of a whole class (group ID 0), so it lands on that
            // class's sheet. Item2 is the day, Item3 the period and Item4 the room.
            var hely = GenerationTests.Elhelyezett(Eredmeny).First(x => x.Item1.HivCsoportID == 0);
            Osztaly osztaly = Eredmeny.Osztalyok.Single(x => x.HivID == hely.Item1.HivOsztalyID);
            string tantargy = Eredmeny.Tantargyak.Single(x => x.HivID == hely.Item1.HivTantargyID).Nev;

            // A fresh package is passed in and the filled package is returned. The type argument
            // chooses which kind of entity gets a sheet.
            ExcelPackage csomag = ExportOrarend.Export(Eredmeny, new ExcelPackage(), OrarendTipusEnum.Osztaly);

            Assert.Equal(new[] { "9.A", "9.B" }, csomag.Workbook.Worksheets.Select(x => x.Name));
            ExcelWorksheet lap = csomag.Workbook.Worksheets[osztaly.Nev];
            // Row 1 carries the day names from column 2, and column 1 carries the period labels
            // from row 2. So day d, period p lands at cell (p + 1, d + 1); for example, day 3,
            // period 2 is row 3, column 4.
            Assert.Equal("Hétfő", lap.Cells[1, 2].Value);
            Assert.Equal("1.", lap.Cells[2, 1].Value);
            Assert.Contains(tantargy, lap.Cells[hely.Item3 + 1, hely.Item2 + 1].Value.ToString());

            // The room export must show the same lesson at the same cell, on the sheet of the room
            // it was given.
            ExcelPackage termek = ExportOrarend.Export(Eredmeny, new ExcelPackage(), OrarendTipusEnum.Terem);
            Terem terem = Eredmeny.Termek.Single(x => x.HivID == hely.Item4);
            Assert.Contains(tantargy, termek.Workbook.Worksheets[terem.Nev].Cells[hely.Item3 + 1, hely.Item2 + 1].Value.ToString());
        }

        [Fact]
        public void TeachersWhoShareANameGetASheetEachWithTheirBirthDate()
        {
            Generator og = new Generator(Eredmeny);
            // The renaming gives two teachers the same name, so their sheet names must be told
            // apart.
            og.Pedagogusok.Single(x => x.Nev == "Nagy Béla").Nev = "Kiss Anna";

            ExcelPackage csomag = ExportOrarend.Export(og, new ExcelPackage(), OrarendTipusEnum.Pedagogus);

            Assert.NotNull(csomag);
            // Same-named sheets get the birth date appended, and the order follows the teacher
            // list.
            Assert.Equal(new[] { "Kiss Anna (1980.05.12)", "Kiss Anna (1975.01.03)", "Tóth Csilla" }, csomag.Workbook.Worksheets.Select(x => x.Name));
            // The renamed teacher's lessons must be on the second sheet of the pair, not merged
            // into the first.
            Assert.Contains("Történelem", string.Join("", csomag.Workbook.Worksheets["Kiss Anna (1975.01.03)"].Cells.Select(x => x.Value)));
        }

        [Fact]
        public void KretaSheetListsEverySlotAndLeavesAMissingRoomEmpty()
        {
            Generator og = new Generator(Eredmeny);
            // Picks a final placement from a lesson table (the Ures type) and clears its room ID,
            // so one row of the sheet has no room.
            OraHely szoba = og.OrarendiTablak.First(x => x.EntitasTipus == (int)OrarendTipusEnum.Ures).OraHelyek.First(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.VeglegesOra);
            szoba.HivTeremID = 0;

            ExcelWorksheet lap = ExportKretaOrarend.Export(og, new ExcelPackage()).Workbook.Worksheets["Export"];

            Assert.Equal(new object[] { "Hetirend", "Nap", "Óra (adott napon belül)", "Osztály", "Csoport", "Tantárgy", "Tanár", "Helyiség" },
                Enumerable.Range(1, 8).Select(x => lap.Cells[1, x].Value));
            // One row per placed slot, plus the header row.
            Assert.Equal(GenerationTests.Elhelyezett(og).Count + 1, lap.Dimension.End.Row);
            Assert.Equal("Minden héten", lap.Cells[2, 1].Value);
            Assert.Contains(Enumerable.Range(2, lap.Dimension.End.Row - 1), x => (string)lap.Cells[x, 8].Value == "");
        }

        [Fact]
        public void MissingLessonsListHoldsTheHoursLeft()
        {
            Generator og = new Generator(Eredmeny);
            // A group lesson gets a fractional count. Every other lesson of the complete run stays
            // off the list, so the sheet is the header plus this one row.
            Tanora tanora = og.Tanorak.First(x => x.HivCsoportID > 0);
            tanora.Oraszam = 1.5;

            ExcelWorksheet lap = ExportHianyzoTanorak.Export(og, new ExcelPackage()).Workbook.Worksheets["Export"];

            Assert.Equal(new object[] { "Osztály", "Csoport", "Tantárgy", "Tanár", "Óraszám" }, Enumerable.Range(1, 5).Select(x => lap.Cells[1, x].Value));
            Assert.Equal(2, lap.Dimension.End.Row);
            Assert.Equal(og.Csoportok.Single(x => x.HivID == tanora.HivCsoportID).Nev, lap.Cells[2, 2].Value);
            // The count is written as text formatted by the current culture, so the expected value
            // is formatted the same way.
            Assert.Equal(1.5.ToString(), lap.Cells[2, 5].Value);
        }
    }
}
