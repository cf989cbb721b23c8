using Logic;
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Garvidex.Tests
{
    public class GenerationTests
    {
        /// <summary>
        /// The worker's path: rooms first, then the generation.
        /// </summary>
        public static Generator Futtat(Generator og, int minimum = 100)
        {
            OrarendGeneratorHelper gh = new OrarendGeneratorHelper();
            Generator gn = new Generator(og);
            gn = gh.TeremGeneralas(gn);
            gn.SzabalyList = new List<string>();
            gn.MinimumReadyStatus = minimum;
            return gh.OrarendGeneralas(gn);
        }

        /// <summary>
        /// Every placed slot as (lesson, day, period, room), read from the lesson tables.
        /// </summary>
        public static List<Tuple<Tanora, int, int, int>> Elhelyezett(Generator og)
        {
            return og.Tanorak.SelectMany(t => og.OrarendiTablak
                .Single(x => x.HivEntitasID == t.HivID && (x.EntitasTipus == (int)OrarendTipusEnum.Tanora || x.EntitasTipus == (int)OrarendTipusEnum.Ures))
                .OraHelyek.Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.VeglegesOra)
                .Select(x => Tuple.Create(t, x.Nap, x.Ora, x.HivTeremID))).ToList();
        }

        [Fact]
        public void GenerationPlacesEveryHourWithoutDoubleBooking()
        {
            Generator og = Iskola.Importalt();
            int osztaly = og.Osztalyok.Single(x => x.Nev == "9.A").HivID;
            foreach (OraHely orahely in og.OrarendiTablak.Single(x => x.EntitasTipus == (int)OrarendTipusEnum.Osztaly && x.HivEntitasID == osztaly).OraHelyek.Where(x => x.Nap == 1))
                orahely.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra;

            Generator eredmeny = Futtat(og);

            Assert.True(eredmeny.Kesz, string.Join("; ", eredmeny.SzabalyList));
            Assert.False(eredmeny.FinishedPartially);
            var helyek = Elhelyezett(eredmeny);
            foreach (Tanora tanora in og.Tanorak)
                Assert.Equal((int)tanora.Oraszam, helyek.Count(x => x.Item1.HivID == tanora.HivID));
            Assert.All(helyek, x => Assert.True(x.Item4 > 0));
            Assert.Equal(helyek.Count, helyek.Select(x => x.Item1.HivPedagogusID + "/" + x.Item2 + "/" + x.Item3).Distinct().Count());
            Assert.Equal(helyek.Count, helyek.Select(x => x.Item4 + "/" + x.Item2 + "/" + x.Item3).Distinct().Count());
            // A class holds one lesson a slot; only the groups of one parallel set may share one.
            foreach (var orahely in helyek.GroupBy(x => x.Item2 + "/" + x.Item3))
            {
                foreach (Osztaly o in og.Osztalyok)
                {
                    var osztalye = orahely.Where(x => x.Item1.HivOsztalyID == o.HivID || og.CsoportOsztalyok.Any(y => y.OsztalyID == o.HivID && y.CsoportID == x.Item1.HivCsoportID)).ToList();
                    Assert.True(osztalye.Count <= 1 || osztalye.All(x => x.Item1.HivCsoportID > 0 && og.Csoportok.Single(y => y.HivID == x.Item1.HivCsoportID).DisztinktCsopID > 0), orahely.Key);
                }
            }
            Assert.DoesNotContain(helyek, x => x.Item2 == 1 && (x.Item1.HivOsztalyID == osztaly || x.Item1.HivCsoportID > 0));
        }

        /// <summary>
        /// The run ended, every hour of og is placed, and no teacher holds two lessons in a slot.
        /// </summary>
        private static void MindenOraTanarUtkozesNelkul(Generator og, Generator eredmeny)
        {
            Assert.True(eredmeny.Kesz, string.Join("; ", eredmeny.SzabalyList));
            var helyek = Elhelyezett(eredmeny);
            Assert.Equal(og.Tanorak.Sum(x => x.Oraszam), helyek.Count);
            Assert.Equal(helyek.Count, helyek.Select(x => x.Item1.HivPedagogusID + "/" + x.Item2 + "/" + x.Item3).Distinct().Count());
        }

        [Fact]
        public void ParallelGroupJoinsASlotOnlyWhereItsTeacherIsFree()
        {
            // Nagy Béla teaches the second English group and history in 9.B; history in 9.B and
            // the first English group may only use the first period of Monday and Tuesday.
            Generator og = Iskola.Importalt();
            int tortenelem = og.Tantargyak.Single(x => x.Nev == "Történelem").HivID;
            foreach (Tanora tanora in og.Tanorak.Where(x => x.HivTantargyID == tortenelem && x.HivOsztalyID == og.Osztalyok[1].HivID || x.HivCsoportID == og.Csoportok[0].HivID))
                foreach (OraHely orahely in Iskola.Tabla(og, OrarendTipusEnum.Tanora, tanora.HivID).OraHelyek.Where(x => x.Nap > 2 || x.Ora > 1))
                    orahely.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra;

            Generator eredmeny = Futtat(og);

            MindenOraTanarUtkozesNelkul(og, eredmeny);
        }

        [Fact]
        public void ParallelSetTaughtByOneTeacherEndsWithEveryHourPlaced()
        {
            // Tóth Csilla teaches both English groups of the parallel set, so no pair of its
            // lessons can share a slot; the split gives up on them instead of trying for ever.
            object[][] felosztas = Iskola.Tantargyfelosztas.Select(x => x.ToArray()).ToArray();
            felosztas[6][4] = "Tóth Csilla";
            Generator og = Iskola.Importalt(felosztas);

            var futas = System.Threading.Tasks.Task.Run(() => Futtat(og));
            Assert.True(futas.Wait(TimeSpan.FromSeconds(60)), "the run did not end");

            Generator eredmeny = futas.Result;
            MindenOraTanarUtkozesNelkul(og, eredmeny);
        }

        [Fact]
        public void ThirdsOfAnHourStayWithThreeRotations()
        {
            Generator og = Iskola.Importalt();
            foreach (string nev in new[] { "A hét", "B hét", "C hét" })
                og.AddHetirend(new Hetirend(nev, og.Hetirendek.Count));
            og.Tanorak[0].Oraszam = 1.33;
            og.Tanorak[1].Oraszam = 2.67;
            og.Tanorak[2].Oraszam = 1.5;

            new OrarendGeneratorHelper().NemMegfeleloOraszamokJavitasa(og);

            Assert.Equal(new[] { 1.33, 2.67, 1 }, og.Tanorak.Take(3).Select(x => x.Oraszam));
        }

        /// <summary>
        /// A school where a run gets stuck: both mathematics lessons of one teacher may only use
        /// the same three slots, one a day.
        /// </summary>
        public static Generator Elakado()
        {
            Generator og = Iskola.Importalt();
            int pedagogus = og.Pedagogusok.Single(x => x.Nev == "Kiss Anna").HivID;
            foreach (Tanora tanora in og.Tanorak.Where(x => x.HivPedagogusID == pedagogus))
                foreach (OraHely orahely in Iskola.Tabla(og, OrarendTipusEnum.Tanora, tanora.HivID).OraHelyek.Where(x => x.Nap > 3 || x.Ora > 1))
                    orahely.OraHelyStatusz = OrarendSzerkesztoOraHelyStatusz.NemLehetsegesOra;
            return og;
        }

        [Fact]
        public void StuckRunEndsPartiallyAboveTheMinimum()
        {
            Generator eredmeny = Futtat(Elakado(), 10);

            Assert.True(eredmeny.Kesz, string.Join("; ", eredmeny.SzabalyList));
            Assert.True(eredmeny.FinishedPartially);
            Assert.InRange(eredmeny.FinishedPercentage, 10, 99);
            Assert.Contains(eredmeny.Tanorak, x => x.Oraszam > 0);
        }

        [Fact]
        public void HalfHoursAlternateInTheWeekRotations()
        {
            Generator og = Iskola.Importalt();
            og = ImportHetirend.Import(og, Iskola.Munkafuzet(Iskola.Hetirendek));
            og.OrarendiTablak = new List<OrarendiTabla>();
            og.DefaultOrarendiTablakGen(og);
            // History: 1.5 hours in 9.A and 0.5 in 9.B, one teacher.
            int tortenelem = og.Tantargyak.Single(x => x.Nev == "Történelem").HivID;
            Tanora a = og.Tanorak.Single(x => x.HivTantargyID == tortenelem && x.HivOsztalyID == og.Osztalyok[0].HivID);
            Tanora b = og.Tanorak.Single(x => x.HivTantargyID == tortenelem && x.HivOsztalyID == og.Osztalyok[1].HivID);
            a.Oraszam = 1.5;
            b.Oraszam = 0.5;

            Generator eredmeny = Futtat(og);

            Assert.True(eredmeny.Kesz, string.Join("; ", eredmeny.SzabalyList));
            var helyek = og.Tanorak.SelectMany(t => Iskola.Tabla(eredmeny, OrarendTipusEnum.Ures, t.HivID).OraHelyek
                .Where(x => x.OraHelyStatusz == OrarendSzerkesztoOraHelyStatusz.VeglegesOra).Select(x => new { t, x.Nap, x.Ora, x.Hetirend })).ToList();
            // A rotation-0 hour counts once, a rotation hour half.
            foreach (Tanora tanora in og.Tanorak)
                Assert.Equal(tanora.Oraszam, helyek.Where(x => x.t.HivID == tanora.HivID).Sum(x => x.Hetirend == 0 ? 1 : 0.5));
            // In each week of the rotation a teacher holds one lesson at a time.
            foreach (int het in new[] { 1, 2 })
            {
                var hete = helyek.Where(x => x.Hetirend == 0 || x.Hetirend == het).ToList();
                Assert.Equal(hete.Count, hete.Select(x => x.t.HivPedagogusID + "/" + x.Nap + "/" + x.Ora).Distinct().Count());
            }
        }
    }
}
