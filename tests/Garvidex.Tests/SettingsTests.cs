/*
 * Checks that room links and timetable statuses survive an export to a workbook and an import
 * back. It also checks that a new day and period range rebuilds the tables and the per-day flags.
 * Each test starts from Iskola.Importalt and edits a few values. It then either round-trips them
 * through bytes with Visszaolvas or compares them with counts worked out from the sample school.
 */
using Logic;
using OfficeOpenXml;
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Garvidex.Tests
{
    public class SettingsTests
    {
        private static ExcelWorkbook Visszaolvas(ExcelPackage csomag)
        {
            // Saves the package to a byte array and opens a new package on it, so tests read what
            // a saved file would hold, not the exporter's in-memory workbook.
            return new ExcelPackage(new MemoryStream(csomag.GetAsByteArray())).Workbook;
        }

        [Fact]
        public void RoomLinksSaveAndLoadBack()
        {
            Generator og = Iskola.Importalt();
            int nyelvi = og.Termek.Single(x => x.Nev == "Nyelvi").HivID;
            // Links English to the Nyelvi room and Kiss Anna to room 102, so the subject and
            // teacher link lists have entries to round-trip.
            og.AddTantargyTerem(new TantargyTerem(og.GenerateTantargyTermekId(), og.Tantargyak.Single(x => x.Nev == "Angol").HivID, nyelvi));
            og.AddPedagogusTermek(new PedagogusTermek(og.GeneratePedagogusTermekId(), og.Pedagogusok.Single(x => x.Nev == "Kiss Anna").HivID, og.Termek.Single(x => x.Nev == "102").HivID));

            ExcelWorkbook munkafuzet = Visszaolvas(ExportTeremKapcsolat.Export(og, new ExcelPackage()));
            Assert.Equal(new[] { "Osztályok", "Csoportok", "Pedagógusok", "Tantárgyak" }, munkafuzet.Worksheets.Select(x => x.Name));
            // The only subject link sits in row 2, with the subject in column A and the room's
            // name in column B.
            Assert.Equal("Angol", munkafuzet.Worksheets["Tantárgyak"].Cells[2, 1].Value);
            Assert.Equal("Nyelvi", munkafuzet.Worksheets["Tantárgyak"].Cells[2, 2].Value);

            Generator ures = new Generator(og);
            // A second room of the same name, as after importing the room file twice.
            ures.AddTerem(new Terem(ures.GenerateTeremId(), 0, true, false, "Nyelvi"));
            // Emptying all four link lists leaves the import as the only source of links in
            // betoltott.
            ures.TantargyTermek = new List<TantargyTerem>();
            ures.PedagogusTermek = new List<PedagogusTermek>();
            ures.OsztalyTermek = new List<OsztalyTerem>();
            ures.CsoportTermek = new List<CsoportTerem>();
            // The expected pairs use og's ids, so the "Nyelvi" link must resolve to the first room
            // of that name, not to the one just added with a new id.
            Generator betoltott = ImportTeremKapcsolat.Import(ures, munkafuzet);

            // Each link becomes an "owner-room" id string, and both sides are sorted, so only the
            // set of links counts, not their order.
            foreach (var par in new[] {
                Tuple(og.TantargyTermek.Select(x => x.TantargyID + "-" + x.TeremID), betoltott.TantargyTermek.Select(x => x.TantargyID + "-" + x.TeremID)),
                Tuple(og.PedagogusTermek.Select(x => x.PedagogusID + "-" + x.TeremID), betoltott.PedagogusTermek.Select(x => x.PedagogusID + "-" + x.TeremID)),
                Tuple(og.OsztalyTermek.Select(x => x.OsztalyID + "-" + x.TeremID), betoltott.OsztalyTermek.Select(x => x.OsztalyID + "-" + x.TeremID)),
                Tuple(og.CsoportTermek.Select(x => x.CsoportID + "-" + x.TeremID), betoltott.CsoportTermek.Select(x => x.CsoportID + "-" + x.TeremID)) })
                Assert.Equal(par.Key.OrderBy(x => x), par.Value.OrderBy(x => x));
        }

        /// <summary>
        /// Pairs an expected sequence with a loaded one, so the loop above can walk all four link
        /// kinds.
        /// </summary>
        private static KeyValuePair<IEnumerable<string>, IEnumerable<string>> Tuple(IEnumerable<string> a, IEnumerable<string> b)
        {
            return new KeyValuePair<IEnumerable<string>, IEnumerable<string>>(a, b);
        }

        [Fact]
        public void TablesSaveAndLoadBackWithStatusesAndRooms()
        {
            Generator og = Iskola.Importalt();
            int osztaly = og.Osztalyok.Single(x => x.Nev == "9.B").HivID;
            int terem = og.Termek.Single(x => x.Nev == "Nyelvi").HivID;
            // Day 3, period 2 of class 9.B gets a non-default status and the Nyelvi room, and both
            // must come back.
            OraHely hely = Iskola.Tabla(og, OrarendTipusEnum.Osztaly, osztaly).OraHelyek.Single(x => x.Nap == 3 && x.Ora == 2);
            hely.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4;
            hely.HivTeremID = terem;
            int pedagogus = og.Pedagogusok.Single(x => x.Nev == "Tóth Csilla").HivID;
            // A second change, in a table of another type: teacher Tóth Csilla, day 5, period 7.
            Iskola.Tabla(og, OrarendTipusEnum.Pedagogus, pedagogus).OraHelyek.Single(x => x.Nap == 5 && x.Ora == 7).OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra;

            ExcelWorkbook munkafuzet = Visszaolvas(ExportOrarendiTabla.Export(og, new ExcelPackage()));
            // A row whose room cell is left empty loads without a room.
            munkafuzet.Worksheets["Pedagógusok"].Cells[2, 6].Value = null;
            Generator uj = new Generator(og);
            // Fresh default tables replace the edited ones, so the statuses checked below can only
            // come from the workbook.
            uj.OrarendiTablak = new List<OrarendiTabla>();
            uj.DefaultOrarendiTablakGen(uj);
            Generator betoltott = ImportOrarendiTabla.Import(uj, munkafuzet);

            OraHely vissza = Iskola.Tabla(betoltott, OrarendTipusEnum.Osztaly, osztaly).OraHelyek.Single(x => x.Nap == 3 && x.Ora == 2);
            Assert.Equal(OrarendSzerkesztoOraHelyStatusz.KorlatozottanLehetsegesOra4, vissza.OraHelyStatusz);
            Assert.Equal(terem, vissza.HivTeremID);
            Assert.Equal(OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra, Iskola.Tabla(betoltott, OrarendTipusEnum.Pedagogus, pedagogus).OraHelyek.Single(x => x.Nap == 5 && x.Ora == 7).OraHelyStatusz);
            // Exactly the two edited slots differ from LehetsegesOra across every table, so the
            // import changed nothing else.
            Assert.Equal(2, betoltott.OrarendiTablak.SelectMany(x => x.OraHelyek).Count(x => x.OraHelyStatusz != OrarendSzerkesztoOraHelyStatusz.LehetsegesOra));
        }

        [Fact]
        public void NewDayAndPeriodRangeRebuildsTheTables()
        {
            // What "Alapadatok mentése" does with a changed range.
            Generator og = Iskola.Importalt();
            // Days up to 4 and periods 0 to 5 give 4 × 6 = 24 slots in every rebuilt table, and
            // period 0 shows up on day 4.
            og.Intezmeny.LegutolsoNap = 4;
            og.Intezmeny.LegelsoOra = 0;
            og.Intezmeny.LegutolsoOra = 5;
            og.OrarendiTablak = new List<OrarendiTabla>();
            og.DefaultOrarendiTablakGen(og);
            og.TanorakAznapiBeallitasa();

            Assert.All(og.OrarendiTablak, x => Assert.Equal(4 * 6, x.OraHelyek.Count()));
            Assert.Contains(og.OrarendiTablak.First().OraHelyek, x => x.Nap == 4 && x.Ora == 0);
            // Two days for three hours: some day must take two of them.
            og.Intezmeny.LegutolsoNap = 2;
            og.TanorakAznapiBeallitasa();
            // With two days, Matematika at 3 hours gets LehetAznap true, while the 2-hour
            // Történelem and Angol lessons get false.
            Assert.All(og.Tanorak, x => Assert.Equal(x.Oraszam > 2, x.LehetAznap));
        }

        [Fact]
        public void ClassSlotModelMarksTheClassHoursMandatoryFromTheFirstPeriod()
        {
            Generator og = Iskola.Importalt();
            int osztaly = og.Osztalyok.Single(x => x.Nev == "9.A").HivID;

            List<OraHely> helyek = og.DefaultOrahelyModelForOsztaly(og, osztaly);

            // 3 + 2 hours of the class and 2 of its parallel halves: 7 hours over 5 days.
            var kotelezo = helyek.Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.KotelezoOra).ToList();
            Assert.Equal(7, kotelezo.Count);
            // Seven hours over five days come out as two each on days 1 and 2 and one each on days
            // 3 to 5.
            Assert.Equal(new[] { 2, 2, 1, 1, 1 }, Enumerable.Range(1, 5).Select(n => kotelezo.Count(x => x.Nap == n)));
            // The two-hour days end by period 2, so every mandatory slot sits at the start of its
            // day.
            Assert.All(kotelezo, x => Assert.True(x.Ora <= 2));
            // The 9.A model has 35 slots in all, which is 5 days × 7 periods for the imported
            // range.
            Assert.Equal(35, helyek.Count);
        }
    }
}
