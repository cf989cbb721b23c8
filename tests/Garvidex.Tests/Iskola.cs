/*
 * Builds a small sample school and runs it through the program's importers, so tests start from a
 * Generator filled the way the real import fills it. Munkafuzet turns each row table below into an
 * in-memory worksheet, and Importalt feeds those sheets to the importers in a fixed order. After
 * the imports it sets the per-day flags, runs the enrolment steps and builds the default timetable
 * tables. Tabla then picks one table out of the result.
 */
using Logic;
using OfficeOpenXml;
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Enums;
using System;
using System.Linq;

namespace Garvidex.Tests
{
    /// <summary>
    /// A small school, imported step by step through the program's importers from workbooks made
    /// here, as the import chain of the form does it.
    /// </summary>
    public static class Iskola
    {
        /// <summary>
        /// Item j of row i goes into cell (i+1, j+1), because EPPlus cells are 1-based, on one
        /// sheet named Munka1. Rows may differ in length, and a null item leaves its cell empty.
        /// Only the workbook is returned; the package that owns it is left open.
        /// </summary>
        public static ExcelWorkbook Munkafuzet(params object[][] sorok)
        {
            ExcelPackage csomag = new ExcelPackage();
            ExcelWorksheet lap = csomag.Workbook.Worksheets.Add("Munka1");
            for (int sor = 0; sor < sorok.Length; sor++)
                for (int oszlop = 0; oszlop < sorok[sor].Length; oszlop++)
                    lap.Cells[sor + 1, oszlop + 1].Value = sorok[sor][oszlop];
            return csomag.Workbook;
        }

        /// <summary>
        /// Birth dates are stored as OLE Automation day numbers, the form Excel uses for dates, not
        /// as DateTime values.
        /// </summary>
        public static readonly object[][] Pedagogusok =
        {
            new object[] { "Neve", "Tanév", "Születési dátuma", "Anyja neve", "Oktatási azonosítója" },
            new object[] { "Kiss Anna", "2024/2025", new DateTime(1980, 5, 12).ToOADate(), "-", "1" },
            new object[] { "Nagy Béla", "2024/2025", new DateTime(1975, 1, 3).ToOADate(), "-", "2" },
            new object[] { "Tóth Csilla", "2024/2025", new DateTime(1990, 9, 30).ToOADate(), "-", "3" },
        };

        /// <summary>
        /// Blank strings fill columns D to G, so Aktív lands in column H and the multi-lesson flag
        /// in column I.
        /// </summary>
        public static readonly object[][] Termek =
        {
            new object[] { "Helyiség neve", "Helyiség jellege", "Működési helye", "", "", "", "", "Aktív", "Egyszerre több órát lehet tartani" },
            new object[] { "101", "Tanterem", "Fő épület", "", "", "", "", "Igen", "Nem" },
            new object[] { "102", "Tanterem", "Fő épület", "", "", "", "", "Igen", "Nem" },
            new object[] { "Nyelvi", "Tanterem", "Fő épület", "", "", "", "", "Igen", "Nem" },
        };

        public static readonly object[][] Osztalyok =
        {
            new object[] { "Osztály neve", "Évfolyam neve", "Tanév", "", "", "", "", "Osztályterem" },
            new object[] { "9.A", "9", "2024/2025", "", "", "", "", "101" },
            new object[] { "9.B", "9", "2024/2025", "", "", "", "", "102" },
        };

        /// <summary>
        /// Both groups split 9.A; the first names the Nyelvi room and the second has "-" as its
        /// room.
        /// </summary>
        public static readonly object[][] Csoportok =
        {
            new object[] { "Csoport neve", "Csoporttípus", "", "", "Osztálybontás", "Évfolyam neve", "Terem" },
            new object[] { "9.A angol 1", "Nyelvi", "", "", "9.A", "9", "Nyelvi" },
            new object[] { "9.A angol 2", "Nyelvi", "", "", "9.A", "9", "-" },
        };

        /// <summary>
        /// A row names either a class or a group and leaves the other null. Here 9.A gets 3 + 2
        /// class hours plus two parallel English groups of 2 hours each.
        /// </summary>
        public static readonly object[][] Tantargyfelosztas =
        {
            new object[] { "Osztály", "Csoport", "Tantárgy", "Óraszám", "Tanár" },
            new object[] { "9.A", null, "Matematika", 3, "Kiss Anna" },
            new object[] { "9.B", null, "Matematika", 3, "Kiss Anna" },
            new object[] { "9.A", null, "Történelem", 2, "Nagy Béla" },
            new object[] { "9.B", null, "Történelem", 2, "Nagy Béla" },
            new object[] { null, "9.A angol 1", "Angol", 2, "Tóth Csilla" },
            new object[] { null, "9.A angol 2", "Angol", 2, "Nagy Béla" },
        };

        public static readonly object[][] Hetirendek =
        {
            new object[] { "Megnevezés" },
            new object[] { "A hét" },
            new object[] { "B hét" },
        };

        /// <summary>
        /// There is one row per membership, so a student in 9.A and in an English group has two
        /// rows. Diák 4 is only in 9.B.
        /// </summary>
        public static readonly object[][] Besorolasok =
        {
            new object[] { "Tanuló neve", "Oktatási azonosító", "Osztály / Csoport" },
            new object[] { "Diák 1", "71", "9.A" },
            new object[] { "Diák 1", "71", "9.A angol 1" },
            new object[] { "Diák 2", "72", "9.A" },
            new object[] { "Diák 2", "72", "9.A angol 2" },
            new object[] { "Diák 3", "73", "9.A" },
            new object[] { "Diák 3", "73", "9.A angol 2" },
            new object[] { "Diák 4", "74", "9.B" },
        };

        /// <summary>
        /// The whole chain with the Hetirend step skipped, then the tables, as after the last
        /// import step; felosztas stands in for the allocation where it is given.
        /// </summary>
        public static Generator Importalt(object[][] felosztas = null)
        {
            // Each importer takes the generator and returns one, so og is reassigned after every
            // step. Each sheet refers by name to earlier ones: classes to rooms, groups to 9.A and
            // Nyelvi, and the allocation to classes, groups and teachers.
            Generator og = new Generator();
            og = ImportPedagogus.Import(og, Munkafuzet(Pedagogusok));
            og = ImportTerem.Import(og, Munkafuzet(Termek));
            og = ImportOsztaly.Import(og, Munkafuzet(Osztalyok));
            og = ImportCsoport.Import(og, Munkafuzet(Csoportok));
            og = ImportTantargyfelosztas.Import(og, Munkafuzet(felosztas ?? Tantargyfelosztas));
            og.TanorakAznapiBeallitasa();
            og = Besorolas(og);
            // Tables are built last. Tests that change the day or period range clear
            // OrarendiTablak and call this again.
            og.DefaultOrarendiTablakGen(og);
            return og;
        }

        public static OrarendiTabla Tabla(Generator og, OrarendTipusEnum tipus, int id)
        {
            // Single throws unless exactly one table matches the type and id, so a missing or
            // doubled table fails the test here.
            return og.OrarendiTablak.Single(x => x.EntitasTipus == (int)tipus && x.HivEntitasID == id);
        }

        public static Generator Besorolas(Generator og)
        {
            // The head counts are taken after the enrolment import; the class-group links and the
            // distinct group list are generated after that, in this order.
            og = ImportCsoportbesorolasok.Import(og, Munkafuzet(Besorolasok));
            og = OsztalyLetszam.Count(og);
            og = CsoportLetszam.Count(og);
            og = og.CsoportOsztalyGeneration(og);
            og.DisztinktCsoportGenerate();
            return og;
        }
    }
}
