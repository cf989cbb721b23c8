/*
 * Runs the Excel importers in the order the model needs, each on a workbook built from the Iskola
 * sample rows, and checks what the steps add. Eddig chains the steps so a test can stop after
 * teachers, rooms, classes, groups or the allocation. Later importers look up names added by
 * earlier ones, as the teacher-name error shows. Other tests cover week rotations, student
 * assignments with the group links and parallel sets built from them, and the messages given for
 * rejected files.
 */
using Logic;
using OrarendGenerator;
using OrarendGenerator.Exceptions;
using System;
using System.Linq;
using Xunit;

namespace Garvidex.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// lepes is the number of steps to run: 0 gives an empty model and 5 adds the allocation.
        /// Each importer returns the model the next step uses.
        /// </summary>
        private static Generator Eddig(int lepes)
        {
            Generator og = new Generator();
            if (lepes > 0) og = ImportPedagogus.Import(og, Iskola.Munkafuzet(Iskola.Pedagogusok));
            if (lepes > 1) og = ImportTerem.Import(og, Iskola.Munkafuzet(Iskola.Termek));
            if (lepes > 2) og = ImportOsztaly.Import(og, Iskola.Munkafuzet(Iskola.Osztalyok));
            if (lepes > 3) og = ImportCsoport.Import(og, Iskola.Munkafuzet(Iskola.Csoportok));
            if (lepes > 4) og = ImportTantargyfelosztas.Import(og, Iskola.Munkafuzet(Iskola.Tantargyfelosztas));
            return og;
        }

        [Fact]
        public void TeachersAndRoomsAreImported()
        {
            Generator og = Eddig(2);
            Assert.Equal(new[] { "Kiss Anna", "Nagy Béla", "Tóth Csilla" }, og.Pedagogusok.Select(x => x.Nev));
            Assert.Equal(new DateTime(1980, 5, 12), og.Pedagogusok[0].SzuletesiDatum);
            // IDs are numbered from 1 in row order.
            Assert.Equal(new[] { 1, 2, 3 }, og.Pedagogusok.Select(x => x.HivID));
            Assert.Equal(new[] { "101", "102", "Nyelvi" }, og.Termek.Select(x => x.Nev));
            // Every room comes in with Aktiv true and TobbOra false.
            Assert.All(og.Termek, x => Assert.True(x.Aktiv && !x.TobbOra));
        }

        [Fact]
        public void ClassesAndGroupsAreImportedWithTheirRooms()
        {
            Generator og = Eddig(4);
            Assert.Equal(new[] { "9.A", "9.B" }, og.Osztalyok.Select(x => x.Nev));
            Assert.Equal(og.Termek.Single(x => x.Nev == "101").HivID, og.OsztalyTermek.Single(x => x.OsztalyID == og.Osztalyok[0].HivID).TeremID);
            Assert.Equal(new[] { "9.A angol 1", "9.A angol 2" }, og.Csoportok.Select(x => x.Nev));
            // Both group links point at 9.A and have OsztalyBontott set.
            Assert.All(og.CsoportOsztalyok, x => Assert.True(x.OsztalyBontott && x.OsztalyID == og.Osztalyok[0].HivID));
            Assert.Equal(2, og.CsoportOsztalyok.Count);
            // Exactly one group is linked to a room.
            Assert.Single(og.CsoportTermek);
        }

        [Fact]
        public void AllocationMakesLessonsAndSubjects()
        {
            Generator og = Eddig(5);
            Assert.Equal(new[] { "Matematika", "Történelem", "Angol" }, og.Tantargyak.Select(x => x.Nev));
            Assert.Equal(6, og.Tantargyfelosztasok.Count);
            // 14 hours in total across the six allocations.
            Assert.Equal(14, og.Tanorak.Sum(x => x.Oraszam));
            var angol = og.Tanorak.Where(x => x.HivCsoportID > 0).ToList();
            Assert.Equal(2, angol.Count);
            // Group lessons carry the group ID and a class ID of 0.
            Assert.All(angol, x => Assert.Equal(0, x.HivOsztalyID));
        }

        [Fact]
        public void WeekRotationsAreNumberedAfterEveryWeek()
        {
            // "Minden héten" is added in front as rotation 0, and Intezmeny.Hetirend counts it
            // with the imported ones: 1 + 2 = 3.
            Generator og = ImportHetirend.Import(Eddig(5), Iskola.Munkafuzet(Iskola.Hetirendek));
            Assert.Equal(new[] { "Minden héten", "A hét", "B hét" }, og.Hetirendek.Select(x => x.Nev));
            Assert.Equal(new[] { 0, 1, 2 }, og.Hetirendek.Select(x => x.Szam));
            Assert.Equal(3, og.Intezmeny.Hetirend);
        }

        [Fact]
        public void AssignmentsSetHeadCountsGroupLinksAndParallelSets()
        {
            // Head counts come from the student assignments: 3 and 1 for the classes, 1 and 2 for
            // the groups.
            Generator og = Iskola.Besorolas(Eddig(5));
            Assert.Equal(new[] { 3, 1 }, og.Osztalyok.Select(x => x.Letszam));
            Assert.Equal(new[] { 1, 2 }, og.Csoportok.Select(x => x.Letszam));
            // The groups were already linked to 9.A by the group import; no link is added twice.
            Assert.Equal(2, og.CsoportOsztalyok.Count);
            // The two halves of 9.A share no student, so they run in parallel.
            var halmaz = Assert.Single(og.DisztinktCsoportok);
            Assert.All(og.Csoportok, x => Assert.Equal(halmaz.HivID, x.DisztinktCsopID));
            Assert.Equal(og.Osztalyok[0].HivID, Assert.Single(og.DisztinktCsoportOsztalyok).OsztalyID);
        }

        [Fact]
        public void GroupsLinkToTheClassesOfTheirStudents()
        {
            Generator og = Eddig(3);
            // A group with no class split whose two students sit in different classes, so it must
            // be linked to both.
            og = ImportCsoport.Import(og, Iskola.Munkafuzet(
                new object[] { "Csoport neve", "Csoporttípus", "", "", "Osztálybontás", "Évfolyam neve", "Terem" },
                new object[] { "9 fizika", "Tantárgyi", "", "", "Nincs", "9", "-" }));
            og = ImportCsoportbesorolasok.Import(og, Iskola.Munkafuzet(
                new object[] { "Tanuló neve", "Oktatási azonosító", "Osztály / Csoport" },
                new object[] { "Diák 1", "71", "9.A" }, new object[] { "Diák 1", "71", "9 fizika" },
                new object[] { "Diák 4", "74", "9.B" }, new object[] { "Diák 4", "74", "9 fizika" }));
            og = og.CsoportOsztalyGeneration(og);
            // Eddig(3) imports no groups, so this is the only group, and no parallel set is made.
            og.DisztinktCsoportGenerate();

            Assert.Equal(new[] { og.Osztalyok[0].HivID, og.Osztalyok[1].HivID }, og.CsoportOsztalyok.Select(x => x.OsztalyID));
            // Linked through students rather than a split, so OsztalyBontott stays false.
            Assert.All(og.CsoportOsztalyok, x => Assert.False(x.OsztalyBontott));
            Assert.Empty(og.DisztinktCsoportok);
        }

        [Fact]
        public void BadFilesGiveTheImportersMessage()
        {
            // A header row with a wrong column, so the file's layout is rejected.
            object[][] rossz = { new object[] { "Név", "Tanév", "Születési dátuma", "Anyja neve", "Oktatási azonosítója" } };
            var fejlec = Assert.Throws<AltalanosException>(() => ImportPedagogus.Import(new Generator(), Iskola.Munkafuzet(rossz)));
            Assert.Equal("Az importfájl formátuma nem megfelelő!", fejlec.Message);

            // A valid allocation header and a row whose teacher was never imported.
            var nev = Assert.Throws<AltalanosException>(() => ImportTantargyfelosztas.Import(Eddig(4), Iskola.Munkafuzet(
                Iskola.Tantargyfelosztas[0], new object[] { "9.A", null, "Kémia", 1, "Senki Sándor" })));
            Assert.Equal("Az alábbi néven nincs pedagógus a rendszerben: Senki Sándor", nev.Message);

            // Seven rows, a header and six rotations, which is over the limit of four.
            var tul = Assert.Throws<AltalanosException>(() => ImportHetirend.Import(new Generator(), Iskola.Munkafuzet(
                new[] { "Megnevezés", "1", "2", "3", "4", "5", "6" }.Select(x => new object[] { x }).ToArray())));
            Assert.Equal("A rendszer maximum négy hetirendet (és a Minden héten opciót) támogatja.", tul.Message);

            // A room row with an empty "Aktív" cell fails the step and leaves no room behind.
            Generator og = Eddig(1);
            // Eddig(1) has no rooms yet; the third room row has an empty Aktív cell.
            Assert.ThrowsAny<Exception>(() => ImportTerem.Import(og, Iskola.Munkafuzet(Iskola.Termek[0], Iskola.Termek[1],
                new object[] { "Üres", "Tanterem", "Fő épület", "", "", "", "", null, "Nem" })));
            // The two valid rows before it were not kept either.
            Assert.Empty(og.Termek);
        }
    }
}
