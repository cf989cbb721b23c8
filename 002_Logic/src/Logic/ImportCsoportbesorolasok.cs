/*
 * Reads student assignments from the first worksheet after checking three header titles, adds one
 * TanuloBesorolas per row to the given Generator, and returns it. Column 3 names either a class or
 * a group, and the name is looked up in both lists.
 */
using OfficeOpenXml;
using OrarendGenerator;
using OrarendGenerator.Classes;
using OrarendGenerator.Exceptions;
using System;
using System.Linq;

namespace Logic {
	public class ImportCsoportbesorolasok {
		public static Generator Import(Generator OG, ExcelWorkbook excel) {
			Generator data = new Generator(OG);

			try {
				ExcelWorksheet worksheet = excel.Worksheets[1];

				if (worksheet.Cells[1, 1].Value.ToString() != "Tanuló neve")
					throw new AltalanosException("Az importfájl formátuma nem megfelelő!");
				if (worksheet.Cells[1, 2].Value.ToString() != "Oktatási azonosító")
					throw new AltalanosException("Az importfájl formátuma nem megfelelő!");
				if (worksheet.Cells[1, 3].Value.ToString() != "Osztály / Csoport")
					throw new AltalanosException("Az importfájl formátuma nem megfelelő!");

				for (int row = 2; row <= worksheet.Dimension.End.Row; row++) {
					int osztalyid = 0;
					int csoportid = 0;

					// Column 2 is read without trimming, unlike column 3.
					string neptun = worksheet.Cells[row, 2].Value.ToString();
					string osztalycsoport = worksheet.Cells[row, 3].Value.ToString().Trim();

					// A name matching both a class and a group stores both IDs. A name matching
					// several classes or several groups makes SingleOrDefault throw, which passes
					// up uncaught.
					if (OG.Osztalyok.Where(x => x.Nev == osztalycsoport).Count() > 0) {
						osztalyid = OG.Osztalyok.Where(x => x.Nev == osztalycsoport).SingleOrDefault().HivID;
					}
					if (OG.Csoportok.Where(x => x.Nev == osztalycsoport).Count() > 0) {
						csoportid = OG.Csoportok.Where(x => x.Nev == osztalycsoport).SingleOrDefault().HivID;
					}

					// The error names the failing row; rows before it have already been added.
					if (osztalyid == 0 && csoportid == 0)
						throw new AltalanosException("Nem tudjuk, hogy osztály vagy csoport-e a " + row.ToString() + ". sorban. A tantárgyfelosztásban a csoport nem létezett.");

					// The first constructor argument is always 1.
					OG.AddTanuloBesorolas(new TanuloBesorolas(1, neptun, osztalyid, csoportid));
				}

				return OG;
			} catch (AltalanosException ex) {
				throw new AltalanosException(ex.Message);
			}
		}
	}
}
