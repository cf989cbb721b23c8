/*
 * Checks the Generator model on its own: saving to XML and loading back, copying, and building the
 * timetable tables. The save tests write with SaveToXML and read the UTF-8 bytes back with
 * LoadModelByXml. They check that names, counts, fractional hours, room links and slot statuses
 * come back, including when the decimal separator is a comma. The copy test edits each kind of
 * nested state on the copy and checks that the original keeps its values. The table test checks
 * one table per entity, one slot per day, period and rotation, and that tables already in place
 * are kept.
 */
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;
using System.Globalization;
using System.Linq;
using System.Text;
using Xunit;

namespace Garvidex.Tests
{
    public class GeneratorTests
    {
        [Fact]
        public void SavedModelLoadsBackWithItsSlotStatuses()
        {
            Generator og = Iskola.Importalt();
            int osztaly = og.Osztalyok.Single(x => x.Nev == "9.A").HivID;
            // Blocks day 2, period 3 for 9.A, so a status other than the default must come back
            // from the XML.
            foreach (OraHely orahely in Iskola.Tabla(og, OrarendTipusEnum.Osztaly, osztaly).OraHelyek.Where(x => x.Nap == 2 && x.Ora == 3))
                orahely.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra;

            // The form's path: "Állapot mentése", then "Betöltés".
            string xml = og.SaveToXML(true);
            Generator betoltott = new Generator();
            betoltott.LoadModelByXml(Encoding.UTF8.GetBytes(xml));
            // Both calls run after loading, and the table count below must still match the saved
            // model. So this rebuild adds no table that was already loaded.
            betoltott.TanorakAznapiBeallitasa();
            betoltott.DefaultOrarendiTablakGen(betoltott);

            Assert.Equal(og.Pedagogusok.Select(x => x.Nev), betoltott.Pedagogusok.Select(x => x.Nev));
            Assert.Equal(og.Termek.Select(x => x.Nev), betoltott.Termek.Select(x => x.Nev));
            // Name, head count and set ID are joined into one string per group, to compare three
            // fields in order at once.
            Assert.Equal(og.Csoportok.Select(x => x.Nev + x.Letszam + x.DisztinktCsopID), betoltott.Csoportok.Select(x => x.Nev + x.Letszam + x.DisztinktCsopID));
            Assert.Equal(og.Tanorak.Select(x => x.HivPedagogusID + "/" + x.Oraszam), betoltott.Tanorak.Select(x => x.HivPedagogusID + "/" + x.Oraszam));
            Assert.Equal(og.CsoportOsztalyok.Count, betoltott.CsoportOsztalyok.Count);
            Assert.Equal(og.OsztalyTermek.Count, betoltott.OsztalyTermek.Count);
            Assert.Equal(og.Hetirendek.Count, betoltott.Hetirendek.Count);
            Assert.Equal(og.OrarendiTablak.Count, betoltott.OrarendiTablak.Count);
            Assert.All(Iskola.Tabla(betoltott, OrarendTipusEnum.Osztaly, osztaly).OraHelyek,
                x => Assert.Equal(x.Nap == 2 && x.Ora == 3 ? OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra : OrarendSzerkesztoOraHelyStatusz.LehetsegesOra, x.OraHelyStatusz));
            // A second save and load keeps the room links as they are.
            Generator masodik = new Generator();
            // Saving the loaded model again and reading it back shows the teacher-room links are
            // written out again.
            masodik.LoadModelByXml(Encoding.UTF8.GetBytes(betoltott.SaveToXML(true)));
            Assert.Equal(og.PedagogusTermek.Count, masodik.PedagogusTermek.Count);
        }

        [Fact]
        public void SavedModelKeepsRotationStatusesFractionalHoursAndRoomLinks()
        {
            Generator og = Iskola.Importalt();
            og.AddHetirend(new Hetirend("A hét", 1));
            og.AddHetirend(new Hetirend("B hét", 2));
            og.OrarendiTablak = new System.Collections.Generic.List<OrarendiTabla>();
            og.DefaultOrarendiTablakGen(og);
            int osztaly = og.Osztalyok.Single(x => x.Nev == "9.A").HivID;
            // Only the rotation-1 slot of day 2, period 3 is blocked; the rotation-0 and
            // rotation-2 slots there stay open.
            Iskola.Tabla(og, OrarendTipusEnum.Osztaly, osztaly).OraHelyek.Single(x => x.Nap == 2 && x.Ora == 3 && x.Hetirend == 1).OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra;
            // Fractional hours test the decimal separator: under hu-HU, 1.5 formats as "1,5", yet
            // loading must give 1.5.
            og.Tanorak.First().Oraszam = 1.5;
            og.Tantargyfelosztasok.First().Oraszam = 1.5;
            og.AddTantargyfelosztasTermek(new TantargyfelosztasTermek(1, og.Tantargyfelosztasok.First().HivID, og.Termek.First().HivID));
            // A null teacher-room list must still save; the last assert expects no teacher-room
            // links in the XML.
            og.PedagogusTermek = null;

            // Saved where the decimal separator is a comma, loaded where it is a point.
            CultureInfo kultura = CultureInfo.CurrentCulture;
            string xml;
            try
            {
                // Restored in the finally block, so the thread's culture is back even if saving
                // throws.
                CultureInfo.CurrentCulture = new CultureInfo("hu-HU");
                xml = og.SaveToXML(true);
            }
            finally { CultureInfo.CurrentCulture = kultura; }
            Generator betoltott = new Generator();
            betoltott.LoadModelByXml(Encoding.UTF8.GetBytes(xml));

            Assert.All(Iskola.Tabla(betoltott, OrarendTipusEnum.Osztaly, osztaly).OraHelyek,
                x => Assert.Equal(x.Nap == 2 && x.Ora == 3 && x.Hetirend == 1 ? OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra : OrarendSzerkesztoOraHelyStatusz.LehetsegesOra, x.OraHelyStatusz));
            Assert.Equal(1.5, betoltott.Tanorak.First().Oraszam);
            Assert.Equal(1.5, betoltott.Tantargyfelosztasok.First().Oraszam);
            Assert.Equal(og.TantargyfelosztasTermek.Select(x => x.TantargyfelosztasID), betoltott.TantargyfelosztasTermek.Select(x => x.TantargyfelosztasID));
            // Parses only the teacher-room part of the same XML.
            Assert.Empty(new PedagogusTermek().LoadFromXML(Encoding.UTF8.GetBytes(xml)));
        }

        [Fact]
        public void CopySharesNoEntityWithTheOriginal()
        {
            Generator og = Iskola.Importalt();
            Generator masolat = new Generator(og);

            // One change for each kind of state: a lesson value, a lesson's room ID list, a table
            // slot, a group, the institution and the rule list.
            masolat.Tanorak.First().Oraszam = 99;
            masolat.Tanorak.First().HivTeremIDs.Add(42);
            masolat.OrarendiTablak.First().OraHelyek.First().OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.VeglegesOra;
            masolat.Csoportok.First().DisztinktCsopID = 77;
            masolat.Intezmeny.LegutolsoOra = 3;
            masolat.SzabalyList.Add("x");

            Assert.NotEqual(99, og.Tanorak.First().Oraszam);
            Assert.DoesNotContain(42, og.Tanorak.First().HivTeremIDs);
            Assert.Equal(OrarendSzerkesztoOraHelyStatusz.LehetsegesOra, og.OrarendiTablak.First().OraHelyek.First().OraHelyStatusz);
            Assert.NotEqual(77, og.Csoportok.First().DisztinktCsopID);
            // 7 is the sample institution's last period, as in the seven periods a day of the
            // table test.
            Assert.Equal(7, og.Intezmeny.LegutolsoOra);
            Assert.Empty(og.SzabalyList);
            // Table IDs are kept, so the copy's tables match the original's by ID.
            Assert.Equal(og.OrarendiTablak.Select(x => x.HivID), masolat.OrarendiTablak.Select(x => x.HivID));
        }

        [Fact]
        public void TablesCoverEveryEntityOnceAndKeepExistingOnes()
        {
            Generator og = Iskola.Importalt();
            // Five days and seven periods give 35 slots a table when there is no rotation.
            int napok = 5, orak = 7;
            // One table per lesson, teacher, subject, group, class and room.
            Assert.Equal(og.Tanorak.Count + og.Pedagogusok.Count + og.Tantargyak.Count + og.Csoportok.Count + og.Osztalyok.Count + og.Termek.Count, og.OrarendiTablak.Count);
            Assert.All(og.OrarendiTablak, x => Assert.Equal(napok * orak, x.OraHelyek.Count()));
            Assert.Equal(og.OrarendiTablak.Count, og.OrarendiTablak.Select(x => x.HivID).Distinct().Count());

            og.OrarendiTablak.First().OraHelyek.First().OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.KotelezoOra;
            // Building the tables again over existing ones keeps the edited status, so the tables
            // already in place are left alone.
            og.DefaultOrarendiTablakGen(og);
            Assert.Equal(OrarendSzerkesztoOraHelyStatusz.KotelezoOra, og.OrarendiTablak.First().OraHelyek.First().OraHelyStatusz);

            // With two week rotations every day and period has a slot for each rotation and for 0.
            og.AddHetirend(new Hetirend("A hét", 1));
            og.AddHetirend(new Hetirend("B hét", 2));
            // Emptied first, so every table is built anew with the rotations.
            og.OrarendiTablak = new System.Collections.Generic.List<OrarendiTabla>();
            og.DefaultOrarendiTablakGen(og);
            // 5 × 7 × 3 = 105 slots a table.
            Assert.All(og.OrarendiTablak, x => Assert.Equal(napok * orak * 3, x.OraHelyek.Count()));
        }
    }
}
